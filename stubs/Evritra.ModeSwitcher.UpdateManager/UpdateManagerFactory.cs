// Stand-in for the maker's ModeSwitcher update manager library: the factory and a folder-based update manager.
// Start downloads (copies) the files of the update source, the folder that MODESWITCHER_UPDATE_SOURCE names,
// into the pending-updates folder; ApplyPendingUpdates copies the pending files over the program's folder.
// No update source set: nothing is downloaded.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Evritra.ModeSwitcher.UpdateManager.Services;

namespace Evritra.ModeSwitcher.UpdateManager
{
    public static class UpdateManagerFactory
    {
        private static FolderUpdateManager _instance;

        public static IUpdateManager GetUpdateManagerInstance()
        {
            return _instance ?? (_instance = new FolderUpdateManager());
        }

        public static void DisposeUpdateManager()
        {
            _instance = null;
        }

        private sealed class FolderUpdateManager : IUpdateManager
        {
            private Task _download = Task.CompletedTask;

            private static string PendingFolder =>
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evritra", "ModeSwitcher", "PendingUpdates");

            public void Start(CancellationToken token)
            {
                var source = Environment.GetEnvironmentVariable("MODESWITCHER_UPDATE_SOURCE");
                if (string.IsNullOrEmpty(source) || !Directory.Exists(source))
                    return;
                _download = Task.Run(() => CopyFiles(source, PendingFolder, token), token);
            }

            public void StopAndWait()
            {
                try
                {
                    _download.Wait();
                }
                catch (AggregateException)
                {
                }
            }

            public void ApplyPendingUpdates()
            {
                if (!Directory.Exists(PendingFolder))
                    return;
                CopyFiles(PendingFolder, AppDomain.CurrentDomain.BaseDirectory, CancellationToken.None);
                Directory.Delete(PendingFolder, true);
            }

            private static void CopyFiles(string from, string to, CancellationToken token)
            {
                foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                {
                    token.ThrowIfCancellationRequested();
                    var target = Path.Combine(to, file.Substring(from.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target, true);
                }
            }
        }
    }
}
