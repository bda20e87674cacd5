// Stand-in for the maker's telemetry library: the channels an app's telemetry is sent on.
namespace Evritra.ImController.EventLogging
{
    public static class KnownConstants
    {
        public enum AppChannel
        {
            Production,
            AC
        }
    }
}
