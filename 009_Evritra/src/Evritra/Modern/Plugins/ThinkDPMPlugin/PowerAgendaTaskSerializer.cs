/*
 * Stores the power agenda task list as XML in DPMPlugIn_PowerAgendas.xml and offers it to callers
 * as a dictionary keyed by agenda ID. GetAgendaDict loads the file into that dictionary, and
 * SaveBack writes a dictionary back as a whole new file. AgendaFile builds the folder path shared
 * by all three agenda serializers. Two more helpers prepare that folder on disk: one moves an
 * older plug-in data folder to the SystemPluginData location, and the other restricts the folder's
 * access control list by running icacls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using Evritra.Modern.Contracts.PowerProfile;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.ThinkDPMPlugin
{
	public class PowerAgendaTaskSerializer
	{
		/// <summary>A file of the plug-in's PowerAgenda folder under CommonApplicationData (C:\ProgramData on Windows).</summary>
		internal static string AgendaFile(string name)
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evritra", "ImController", "SystemPluginData", "ThinkDPMPlugin", "PowerAgenda", name);
		}
		
		public static void Serializer(Evritra.Modern.Contracts.PowerProfile.PowerAgendaTaskList agendas)
		{
			try
			{
				string file = AgendaFile("DPMPlugIn_PowerAgendas.xml");
				string directory = Path.GetDirectoryName(file);
				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}
				// Delete first because FileMode.OpenOrCreate does not truncate; a shorter list
				// written over a longer file would otherwise leave old XML trailing after it.
				if (File.Exists(file))
					File.Delete(file);//Delete this file first,else old data is still exist
				FileStream writer = new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite);
				XmlSerializer xs = new XmlSerializer(typeof(Evritra.Modern.Contracts.PowerProfile.PowerAgendaTaskList));
				xs.Serialize(writer, agendas);
				writer.Close();
			}
			catch (Exception ex)
			{
				Trace.WriteLine("PowerAgendaTaskSerializer.Serializer() got exception: " + ex.Message);
			}
		}

		public static Evritra.Modern.Contracts.PowerProfile.PowerAgendaTaskList DeSerializer()
		{
			// Returns null when the file is missing or cannot be parsed; GetAgendaDict treats that
			// as an empty list.
			Evritra.Modern.Contracts.PowerProfile.PowerAgendaTaskList list;
			try
			{
				string path = AgendaFile("DPMPlugIn_PowerAgendas.xml");
				using (FileStream reader = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					XmlSerializer xs = new XmlSerializer(typeof(Evritra.Modern.Contracts.PowerProfile.PowerAgendaTaskList));
					var buf = xs.Deserialize(reader) as Evritra.Modern.Contracts.PowerProfile.PowerAgendaTaskList;
					return buf;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("PowerAgendaTaskSerializer.Deserializer() got exception: " + ex.Message);
				list = null;
			}
			return list;
		}

		/// <summary>
		/// Flattens the dictionary values into a PowerAgendaTaskList and rewrites the file. An
		/// empty dictionary still writes a file with an empty TaskList, and the task order follows
		/// the dictionary's enumeration.
		/// </summary>
		public static void SaveBack(Dictionary<string, Evritra.Modern.Contracts.PowerProfile.PowerAgenda> dict)
		{
			List<Evritra.Modern.Contracts.PowerProfile.PowerAgenda> l = new List<Evritra.Modern.Contracts.PowerProfile.PowerAgenda>();
			if (dict.Count > 0)
			{
				foreach (var v in dict.Values)
				{
					l.Add(v as Evritra.Modern.Contracts.PowerProfile.PowerAgenda);
				}
			}
			
			Evritra.Modern.Contracts.PowerProfile.PowerAgendaTaskList l2 = new Evritra.Modern.Contracts.PowerProfile.PowerAgendaTaskList();
			l2.TaskList = l.ToArray();

			Serializer(l2);
			
		}

		/// <summary>
		/// A missing file or a null TaskList yields an empty dictionary. Dictionary.Add throws on a
		/// repeated or null ID, and nothing here catches it, so two tasks with ID "A" make the
		/// whole call fail.
		/// </summary>
		public static Dictionary<string, Evritra.Modern.Contracts.PowerProfile.PowerAgenda> GetAgendaDict()
		{
			Dictionary<string, Evritra.Modern.Contracts.PowerProfile.PowerAgenda> dict = new Dictionary<string, Evritra.Modern.Contracts.PowerProfile.PowerAgenda>();
		
			Evritra.Modern.Contracts.PowerProfile.PowerAgendaTaskList l = DeSerializer();
			if (l != null && l.TaskList!=null)
			{
				var buf= l.TaskList;
				foreach (var task in buf)
				{
					dict.Add(task.ID, task as Evritra.Modern.Contracts.PowerProfile.PowerAgenda);
				}
			}
			return dict;
		}


		public static void MigrateConfigFilesAndSetDirectoryPermission()
		{
			// Runs only when the older PluginData folder exists. The parent SystemPluginData
			// folder is created first because Directory.Move needs the destination's parent to
			// exist.
			if (System.IO.Directory.Exists(@"C:\ProgramData\Evritra\ImController\PluginData\ThinkDPMPlugin"))
			{
				if (!System.IO.Directory.Exists(@"C:\ProgramData\Evritra\ImController\SystemPluginData\"))
				{
					System.IO.Directory.CreateDirectory(@"C:\ProgramData\Evritra\ImController\SystemPluginData\");
				}

				// Directory.Move fails if the destination already exists, for example when both
				// folders are present; that failure is logged and the old folder is left where it
				// is.
				try
				{
					System.IO.Directory.Move(@"C:\ProgramData\Evritra\ImController\PluginData\ThinkDPMPlugin", @"C:\ProgramData\Evritra\ImController\SystemPluginData\ThinkDPMPlugin");
				}
				catch (Exception ex)
				{
					Utilities.Services.Logging.Logger.Log(Utilities.Services.Logging.Logger.LogSeverity.Error, "Exception:" + ex.Message);
				}
			}
		}

		public static void SetPerConfigFolderPermission()
		{
			string FolderPath = @"C:\ProgramData\Evritra\ImController\SystemPluginData\ThinkDPMPlugin";

			if (!Directory.Exists(FolderPath))
			{
				Directory.CreateDirectory(FolderPath);
			}

			if (Directory.Exists(FolderPath))
			{
				try
				{
					// Runs icacls twice with one Process object. The first run removes the grants
					// for the listed principals. The second replaces the grants with full control
					// for the listed SID and SYSTEM, inherited by files and subfolders; it also
					// drops inherited entries, recurses, continues on errors and runs quietly.
					ProcessStartInfo processStartInfo = new ProcessStartInfo();
					processStartInfo.FileName = @"icacls.exe";
					processStartInfo.Arguments = @FolderPath + " /remove:g *S-1-5-32-545 everyone";
					processStartInfo.CreateNoWindow = true;
					processStartInfo.UseShellExecute = false;
					using (Process p = new Process())
					{
						p.StartInfo = processStartInfo;
						p.Start();
						p.WaitForExit();
						// Changing Arguments after the first run works because p.StartInfo is this
						// same object, so the second Start uses the new command line.
						processStartInfo.Arguments = @FolderPath + " /grant:r *S-1-5-32-544:(OI)(CI)F SYSTEM:(OI)(CI)F /inheritance:r /t /c /q";
						p.Start();
						p.WaitForExit();
					}
				}
				catch (Exception ex)
				{
					Utilities.Services.Logging.Logger.Log(Utilities.Services.Logging.Logger.LogSeverity.Error, "Exception:" + ex.Message);
				}
			}
		}


	}
}
