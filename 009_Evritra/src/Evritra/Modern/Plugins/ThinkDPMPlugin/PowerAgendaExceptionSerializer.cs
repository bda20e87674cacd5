/*
 * Saves and loads a single PowerAgendaException object as XML in DPMPlugIn_Exceptions.xml, inside
 * the folder given by PowerAgendaTaskSerializer.AgendaFile. Serializer creates the folder if
 * needed and replaces the whole file; DeSerializer reads it back. Both trace and swallow any
 * exception instead of throwing, so callers never see a failure directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using Evritra.Modern.Contracts.PowerProfile;

namespace Evritra.Modern.Plugins.ThinkDPMPlugin
{
	public class PowerAgendaExceptionSerializer
	{
		public static void Serializer(Evritra.Modern.Contracts.PowerProfile.PowerAgendaException agendas)
		{
			try
			{
				string file = PowerAgendaTaskSerializer.AgendaFile("DPMPlugIn_Exceptions.xml");
				string directory = Path.GetDirectoryName(file);
				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}
				
				// Deleting before opening matters: FileMode.OpenOrCreate does not truncate, so a
				// shorter new document would otherwise leave the tail of the old one behind.
				if (File.Exists(file))
					File.Delete(file);//Delete this file first,else old data is still exist

				FileStream writer = new FileStream(file, FileMode.OpenOrCreate, FileAccess.Write);
				XmlSerializer xs = new XmlSerializer(typeof(Evritra.Modern.Contracts.PowerProfile.PowerAgendaException));
				xs.Serialize(writer, agendas);
				writer.Close();
			}
			catch (Exception ex)
			{
				Trace.WriteLine("PowerAgendaExceptionSerializer.Serializer() got exception: " + ex.Message);
			}
		}

		public static Evritra.Modern.Contracts.PowerProfile.PowerAgendaException DeSerializer()
		{
			// Fallback result: if the file is missing or unreadable, the caller gets a new empty
			// PowerAgendaException instead of null. A successful read returns the deserialized
			// object instead.
			Evritra.Modern.Contracts.PowerProfile.PowerAgendaException list = new Evritra.Modern.Contracts.PowerProfile.PowerAgendaException();
			try
			{
				string path = PowerAgendaTaskSerializer.AgendaFile("DPMPlugIn_Exceptions.xml");
				using (FileStream reader = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					XmlSerializer xs = new XmlSerializer(typeof(Evritra.Modern.Contracts.PowerProfile.PowerAgendaException));
					var buf = xs.Deserialize(reader) as Evritra.Modern.Contracts.PowerProfile.PowerAgendaException;
					return buf;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("PowerAgendaExceptionSerializer.Deserializer() got exception: " + ex.Message);
			}
			return list;
		}
	}
}
