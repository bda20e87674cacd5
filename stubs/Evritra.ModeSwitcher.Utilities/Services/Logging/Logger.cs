// Stand-in for the maker's ModeSwitcher utility library: the logger that takes packed 64-bit log codes.
// It writes one log file per log identifier, in the folder that LOG_DIR names (else a "Evritra/Logs"
// folder in the temporary folder), and rolls the file over past FileSizeRollOverKb.
using System;
using System.Globalization;
using System.IO;

namespace Evritra.ModeSwitcher.Utilities.Services.Logging
{
    public static class Logger
    {
        public enum LogSeverity
        {
            Critical,
            Error,
            Warning,
            Information
        }

        public class Configuration
        {
            public bool IsEnabled { get; set; } = true;
            public string LogIdentifier { get; set; } = "ModeSwitcher";
            public int FileSizeRollOverKb { get; set; } = 1024;
        }

        private static readonly object _lock = new object();
        private static Configuration _configuration = new Configuration();

        private static string LogFilePath
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("LOG_DIR");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Path.GetTempPath(), "Evritra", "Logs");
                return Path.Combine(folder, _configuration.LogIdentifier + ".log");
            }
        }

        public static void Setup(Configuration configuration)
        {
            _configuration = configuration ?? new Configuration();
        }

        public static void Log(LogSeverity severity, ulong code)
        {
            if (!_configuration.IsEnabled)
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
                    File.AppendAllText(path, string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] 0x{2:X16}{3}", DateTime.Now, severity, code, Environment.NewLine));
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
