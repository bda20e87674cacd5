/*
 * Holds string constants for three friendly names and a page identifier, shared as compile-time
 * values.
 */
namespace Evritra.Messaging.Desktop.Ui
{
    public static class Constants
    {
        public const string OnePageFriendlyName = "Vantage.SLRecs.OnePage";
        public const string TwoPageFriendlyName = "Vantage.SLRecs";
        public const string OnePageNoVantageFriendlyName = "Vantage.SLRecs.OnePageNoVantage";
        public const string PageOne = "PageOne";
    }
}
