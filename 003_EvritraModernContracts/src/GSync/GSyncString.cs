/*
 * Holds the lowercase on and off strings used as GSync status values.
 */
namespace Evritra.Modern.Contracts.GSync
{
    public static class GSyncString
    {
        public const string GSyncStatusOn = "on";
        public const string GSyncStatusOff = "off";
    }

}
