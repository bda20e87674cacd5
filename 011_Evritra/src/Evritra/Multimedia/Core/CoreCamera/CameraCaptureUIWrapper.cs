/*
 * Opens the Windows Camera app by passing its shell:appsfolder path to explorer.exe, waits for
 * that explorer process to exit, and traces the message and stack of any exception.
 */
using System;
using System.Diagnostics;
using Evritra.Multimedia.Native.Dispatch;
using Evritra.Multimedia.Core.Trace;

namespace Evritra.Multimedia.Core.CoreCamera
{
    public class CameraCaptureUIWrapper
    {
        public void ShowCameraCaptureUI()
        {
            try
            {
                ProcessStartInfo pInfo = new ProcessStartInfo()
                {
                    Arguments = @"shell:appsfolder\Microsoft.WindowsCamera_8wekyb3d8bbwe!App",
                    FileName = "explorer.exe"
                };

                // Start can return null when no new process starts; the following call then throws
                // and ends in the catch block.
                var p = System.Diagnostics.Process.Start(pInfo);
                p.WaitForExit();
                p.Close();
            }
            catch (Exception e)
            {
                TraceCore.Verbose(e.Message);
                TraceCore.Verbose(e.StackTrace);
            }
        }
    }
}
