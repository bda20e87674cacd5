/*
 * Runs DirectUninstall.ps1 from the application's folder in a hidden PowerShell window, but only
 * when both it and Uninstall.ps1 pass the file trust check; any exception is silently dropped.
 */
using System;
using System.Diagnostics;
using System.IO;
using Evritra.CertificateValidation;

namespace TelraTec
{
  internal static class Program
  {
    private const string POWERSHELLSCRIPT = "-ExecutionPolicy bypass -NoProfile -NonInteractive -WindowStyle Hidden -File ";

    private static void Main()
    {
      try
      {
        var directUninstallFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DirectUninstall.ps1");
        var uninstallFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Uninstall.ps1");

        // If either script's check returns anything other than TRUST_E_SUCCESS, no process starts.
        if(FileValidator.GetTrustStatus(directUninstallFile) == TrustStatus.TRUST_E_SUCCESS
          &&
           FileValidator.GetTrustStatus(uninstallFile) == TrustStatus.TRUST_E_SUCCESS)
        {
          Process pps = new Process();
          pps.StartInfo.FileName = "powershell.exe";
          // Quoting the path keeps a folder name with spaces as one argument.
          pps.StartInfo.Arguments = POWERSHELLSCRIPT + " \"" + directUninstallFile + "\"";
          // Main returns without waiting for the script to finish.
          pps.Start();
        }
      }
      catch { }
    }
  }
}
