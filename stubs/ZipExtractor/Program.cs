// Stand-in for ZipExtractor.exe, the extractor program that AutoUpdaterDotNET's Installer writes out
// (embedded resource "ZipExtractor") and starts as: "<package.cab>" "<installation path>" "<caller's path>" ["<caller's argument>"].
// It unpacks the cabinet into the installation path with gcab (Debian's gcab); then, where the caller's
// program lies in the installation path (the program that was just updated), it starts that program again with its argument.
// Under Mono the caller's path is the mono binary (Process.MainModule), which lies outside the installation path: no restart.
using System;
using System.Diagnostics;
using System.IO;

namespace ZipExtractor
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: ZipExtractor <package.cab> <installation path> <caller's path> [argument]");
                return 2;
            }
            string package = Path.GetFullPath(args[0]), installationPath = Path.GetFullPath(args[1]), caller = Path.GetFullPath(args[2]);
            Directory.CreateDirectory(installationPath);
            using (var gcab = Process.Start(new ProcessStartInfo("gcab", $"-x -C {Quote(installationPath)} {Quote(package)}") { UseShellExecute = false }))
            {
                gcab.WaitForExit();
                if (gcab.ExitCode != 0)
                {
                    Console.Error.WriteLine($"ZipExtractor: gcab could not unpack {package} (exit code {gcab.ExitCode})");
                    return 1;
                }
            }
            Console.WriteLine($"ZipExtractor: unpacked {package} into {installationPath}");

            if (caller.StartsWith(installationPath + Path.DirectorySeparatorChar) && File.Exists(caller))
            {
                Process.Start(new ProcessStartInfo(caller, args.Length > 3 ? Quote(args[3]) : string.Empty) { UseShellExecute = true });
            }
            return 0;
        }

        private static string Quote(string value) => "\"" + value.Replace("\"", "\\\"") + "\"";
    }
}
