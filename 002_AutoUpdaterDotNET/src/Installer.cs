/*
 * Checks the downloaded cab through IValidator. It then writes the embedded ZipExtractor bytes
 * next to the cab and starts that executable. The quoted arguments are the cab path, the
 * installation path, the running executable's path and, if present, the first command-line
 * argument. The work runs inside Task.Run, and InstallAsync completes once the process is started,
 * not when extraction finishes. The constructor accepts only a .cab extension, compared
 * case-insensitively, so "Package.CAB" passes.
 */
using System;
using System.Threading.Tasks;
using System.IO;

namespace AutoUpdaterDotNET
{
    class Installer
    {
        private readonly string installtionFile;
        private readonly string installtionPath;
        private readonly ILogger logger;
        private readonly IValidator validator;

        public Installer(string installtionFile, string installtionPath, IValidator validator, ILogger logger)
        {
            if (string.IsNullOrWhiteSpace(installtionFile)) { throw new ArgumentNullException(nameof(installtionFile)); }
            if (string.IsNullOrWhiteSpace(installtionPath)) { throw new ArgumentNullException(nameof(installtionPath)); }
            if(!Path.GetExtension(installtionFile).Equals(".cab", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Installer: only support .cab file type");
            }

            this.installtionFile = installtionFile;
            this.installtionPath = installtionPath;
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.validator = validator ?? throw new ArgumentNullException(nameof(validator));
        }

        /// <summary>
        /// A missing file throws FileNotFoundException and a rejected file throws a plain
        /// Exception; both are logged first, and either one stops InstallAsync before anything is
        /// extracted.
        /// </summary>
        private void ValidationCabFile()
        {
            logger.LoggerInfo("Installer: start to validation installFile");
            if (!File.Exists(this.installtionFile))
            {
                logger.LoggerError("Installer: installFile not exist validation before");
                throw new FileNotFoundException("Installer: validation file not exist");
            }

            if (!this.validator.IsValid(this.installtionFile)) {
                logger.LoggerError("Installer: Digital Signature is UnValid");
                throw new Exception("Installer: Digital Signature is UnValid");
            }
            logger.LoggerInfo("Installer: installFile certificate validation success");
        }

        /// <summary>
        /// Wraps a value in double quotes for a command line. A trailing backslash is doubled so
        /// the closing quote is not read as escaped, for example C:\App\ becomes "C:\App\\". Null
        /// becomes "".
        /// </summary>
        private static string Quote(string value)
        {
            if (value == null) { return "\"\""; }
            return "\"" + value + (value.EndsWith("\\") ? "\\" : string.Empty) + "\"";
        }

        public async Task InstallAsync() {
            await Task.Run(() =>
            {
                // certificate validation check
                this.ValidationCabFile();
                // extra ZipExtractor.exe to targetPath 
                var targetPath = Path.Combine(Path.GetDirectoryName(installtionFile), "ZipExtractor.exe");
                // Overwrites any ZipExtractor.exe already in the download folder.
                File.WriteAllBytes(targetPath, Properties.Resources.ZipExtractor);

                // Full path of the running executable, passed so the extractor knows which program
                // it is replacing.
                var currentFileName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                var argues = Quote(installtionFile) + " " + Quote(installtionPath) + " " + Quote(currentFileName);
                var parameters = Environment.GetCommandLineArgs();
                // Index 0 is the program itself, so index 1 is the first user argument; no later
                // arguments are forwarded.
                if (parameters.Length > 1) { argues += $" {Quote(parameters[1])}"; }

                var startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.FileName = targetPath;
                startInfo.UseShellExecute = true;
                startInfo.Arguments = argues;
                logger.LoggerInfo("Installer: processStartInfo object build finish");

                logger.LoggerInfo("Installer: start to install");
                // The started process is not awaited, and its exit code is not checked.
                System.Diagnostics.Process.Start(startInfo);
            });
        }
    }
}
