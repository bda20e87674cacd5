// Stand-in for the maker's utility library: the plug-in logger. It writes one log file per log identifier,
// in the folder that LOG_DIR names (else a "Evritra/Logs" folder in the temporary folder).
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Evritra.Modern.Utilities.Services.Logging
{
    public static class Logger
    {
        public enum LogSeverity
        {
            Verbose,
            Debug,
            DEBUG = Debug,
            Info,
            Information = Info,
            Informational = Info,
            Warning,
            Warn = Warning,
            Error,
            ERROR = Error,
            Critical,
            Always
        }

        public class Configuration
        {
            public bool IsEnabled { get; set; } = true;
            public string LogIdentifier { get; set; } = "Plugin";
            public string FileNameEnding { get; set; } = ".log";
            public int FileSizeRollOverKb { get; set; } = 1024;
        }

        private static readonly object _lock = new object();
        private static Configuration _configuration = new Configuration();

        public static bool IsLoggingEnabled { get; set; } = true;

        public static string LogFilePath
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("LOG_DIR");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Path.GetTempPath(), "Evritra", "Logs");
                return Path.Combine(folder, _configuration.LogIdentifier + (_configuration.FileNameEnding ?? ".log"));
            }
        }

        public static void Setup(Configuration configuration)
        {
            _configuration = configuration ?? new Configuration();
            IsLoggingEnabled = _configuration.IsEnabled;
        }

        public static void Setup(string logIdentifier)
        {
            Setup(new Configuration { LogIdentifier = logIdentifier });
        }

        public static void Log(LogSeverity severity, string format, params object[] args)
        {
            Write(severity, Format(format, args));
        }

        /// <summary>A message and the exception that caused it.</summary>
        public static void Log(LogSeverity severity, string logMessage, Exception exception)
        {
            Write(severity, logMessage + Environment.NewLine + exception);
        }

        /// <summary>Also the form that callers use with the named argument logMessage.</summary>
        public static void Log(Exception exception, string logMessage, LogSeverity severity = LogSeverity.Error)
        {
            Write(severity, logMessage + Environment.NewLine + exception);
        }

        public static void Log(Exception exception, string format, params object[] args)
        {
            Write(LogSeverity.Error, Format(format, args) + Environment.NewLine + exception);
        }

        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
                return format;
            try
            {
                return string.Format(CultureInfo.InvariantCulture, format, args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(", ", args);
            }
        }

        private static void Write(LogSeverity severity, string message)
        {
            if (!IsLoggingEnabled)
                return;
            lock (_lock)
            {
                try
                {
                    var path = LogFilePath;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    var file = new FileInfo(path);
                    if (file.Exists && file.Length > _configuration.FileSizeRollOverKb * 1024L)
                    {
                        File.Copy(path, path + ".old", true);
                        File.Delete(path);
                    }
                    File.AppendAllText(path, string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, severity, message, Environment.NewLine), Encoding.UTF8);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
