/*
 * Persists the RunningAgendaTaskCollection as XML in DPMPlugIn_RunningTasks.xml. It uses the same
 * folder, the same delete-then-write pattern and the same exception swallowing as the other agenda
 * serializers. Unlike the exception serializer, a failed load yields null, so callers must check
 * for it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using Evritra.Modern.Contracts.PowerProfile;

namespace Evritra.Modern.Plugins.ThinkDPMPlugin
{
	public class PowerAgendaRunningTaskSerializer
	{
		/// <summary>
		/// The constructor does nothing; both methods are static and need no instance.
		/// </summary>
		public PowerAgendaRunningTaskSerializer()
		{

		}

		public static void Serializer(Evritra.Modern.Contracts.PowerProfile.RunningAgendaTaskCollection agendas)
		{
			try
			{
				string file = PowerAgendaTaskSerializer.AgendaFile("DPMPlugIn_RunningTasks.xml");
				string directory = Path.GetDirectoryName(file);
				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}

				// The old file is removed first because OpenOrCreate keeps existing bytes, and a
				// smaller new collection would otherwise leave stale XML after its end.
				if (File.Exists(file))
					File.Delete(file);//Delete this file first,else old data is still exist


				FileStream writer = new FileStream(file, FileMode.OpenOrCreate, FileAccess.Write);
				XmlSerializer xs = new XmlSerializer(typeof(Evritra.Modern.Contracts.PowerProfile.RunningAgendaTaskCollection));
				xs.Serialize(writer, agendas);
				writer.Close();
			}
			catch (Exception ex)
			{
				Trace.WriteLine("PowerAgendaExceptionSerializer.Serializer() got exception: " + ex.Message);
			}
		}

		public static Evritra.Modern.Contracts.PowerProfile.RunningAgendaTaskCollection DeSerializer()
		{
			// Assigned only in the catch; a successful read returns directly from inside the using
			// block, which closes the stream on the way out.
			Evritra.Modern.Contracts.PowerProfile.RunningAgendaTaskCollection list;
			try
			{
				string path = PowerAgendaTaskSerializer.AgendaFile("DPMPlugIn_RunningTasks.xml");
				using (FileStream reader = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
				XmlSerializer xs = new XmlSerializer(typeof(Evritra.Modern.Contracts.PowerProfile.RunningAgendaTaskCollection));
				var buf = xs.Deserialize(reader) as Evritra.Modern.Contracts.PowerProfile.RunningAgendaTaskCollection;
				return buf;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("PowerAgendaRunningTaskSerializer.Deserializer() got exception: " + ex.Message);
				list = null;
			}
			return list;
		}
	}
}
