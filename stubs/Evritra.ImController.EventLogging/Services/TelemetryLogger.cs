// Stand-in for the maker's telemetry library: the logger an app sends its telemetry events through.
// Here each event goes, with the app's channel, name and version, to the app's local event file (see EventFile).
using Evritra.ImController.EventLogging.EventManager;
using Evritra.ImController.EventLogging.Model;
using Evritra.Modern.ImController.EventLogging;

namespace Evritra.ImController.EventLogging.Services
{
    public class TelemetryLogger
    {
        private readonly KnownConstants.AppChannel _channel;
        private readonly string _appName;
        private readonly string _appVersion;

        public TelemetryLogger(KnownConstants.AppChannel channel, string appName, string appVersion)
        {
            _channel = channel;
            _appName = appName;
            _appVersion = appVersion;
        }

        /// <summary>Logs one event; false when there is none or it could not be written.</summary>
        public bool LogEvent(UserEvent userEvent)
        {
            if (userEvent == null)
                return false;
            return EventFile.Append(_appName, EventRecordFactory.Create(_channel, _appName, _appVersion, userEvent));
        }
    }
}
