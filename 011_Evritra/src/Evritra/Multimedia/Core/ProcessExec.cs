/*
 * Starts an external program with a hidden or normal window and can wait for it to end, returning
 * its exit code when waiting, 0 when not waiting, and -1 when starting or waiting fails.
 */
using System;

using System.Diagnostics;

namespace Evritra.Multimedia.Core
{
	public static class ProcessExec
	{
		private static Int32 ExecuteSync(ProcessWindowStyle winStyle, String exe, String param, Boolean wait)
		{
			Int32 result = 0;

			ProcessStartInfo si = new ProcessStartInfo();
			si.Arguments = param;
			// Wraps the path in quotes unless it already starts with one, so a path with spaces
			// stays one file name.
			si.FileName = exe.StartsWith("\"") ? exe : "\"" + exe + "\"";
			si.WindowStyle = winStyle;

			try
			{
				using (Process p = Process.Start(si))
				{
					if (wait)
					{
						p.WaitForExit();
						result = p.ExitCode;
					}
				}
			}
			catch (Exception)
			{
				result = -1;
			}
			return result;
		}

		public static Int32 HiddenExecuteSync(String exe, String param, Boolean wait)
		{
			return ExecuteSync(ProcessWindowStyle.Hidden, exe, param, wait);
		}

		public static Int32 NormalExecuteSync(String exe, String param, Boolean wait)
		{
			return ExecuteSync(ProcessWindowStyle.Normal, exe, param, wait);
		}
	}
}
