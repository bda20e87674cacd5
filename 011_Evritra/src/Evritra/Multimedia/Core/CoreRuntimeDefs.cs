/*
 * Holds values about the running program that are computed once, when the class is first used. It
 * also holds tables that turn 0 and 1 into Off and On and back; the text lookup ignores case.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Evritra.Multimedia.Core
{
	public static class CoreRuntimeDefs
	{
		public static readonly String AssemblyHost = AppDomain.CurrentDomain.FriendlyName;
		public static readonly String AssemblyName = Assembly.GetExecutingAssembly().FullName;
		public static readonly String AssemblyDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		/// <summary>
		/// This is a snapshot of the assemblies loaded at that moment; assemblies loaded later are
		/// not added.
		/// </summary>
		public static readonly Assembly[] Mods = AppDomain.CurrentDomain.GetAssemblies();
		public static readonly String lmsDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\lms";

		public static Dictionary<int, String> StateOnOff = new Dictionary<int, string>
		{
			{ 0, "Off" },
			{ 1, "On" },
		};
		public static Dictionary<String, int> State01 = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
		{
			{ "On", 1 },
			{ "Off", 0 },
		};
	}
}
