/*
 * Reports Dolby DAX support by checking whether one fixed COM class registration exists under
 * HKEY_CLASSES_ROOT, through a single lazily created instance.
 */
using System;

using Microsoft.Win32;

namespace Evritra.Multimedia.Core.CoreDolby.DolbyAudioX2
{
	public sealed class Dax2Access
	{
		private static readonly Lazy<Dax2Access> lazy = new Lazy<Dax2Access>(() => new Dax2Access());
		public static Dax2Access Instance { get { return lazy.Value; } }

		private Dax2Access()
		{
		}

		public Boolean IsSupported()
		{
			Boolean result = false;
			// On a 64-bit OS the 64-bit view is read, so a 32-bit process still finds a class
			// registered for 64-bit callers.
			if (RegistryAccess.IsKeyExists(RegistryHive.ClassesRoot, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default, "CLSID\\" + "{6A28A945-790C-4B68-B0F4-34EEB1626EE3}"))
			{
				Core.Trace.TraceCore.Verbose("Dolby DAX supported.");
				result = true;
			}
			return result;
		}
	}
}
