// Stand-in for the maker's telemetry library: where the events go. Each app's events are appended, one XML line
// each, to "<app name>.events" in the folder that TELEMETRY_DIR names (else "Evritra/Telemetry" in the temporary folder).
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Evritra.Modern.ImController.EventLogging.Models;

namespace Evritra.Modern.ImController.EventLogging
{
    public static class EventFile
    {
        private static readonly object _lock = new object();

        public static string PathOf(string appName)
        {
            var folder = Environment.GetEnvironmentVariable("TELEMETRY_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Path.GetTempPath(), "Evritra", "Telemetry");
            return Path.Combine(folder, appName + ".events");
        }

        public static bool Append(string appName, EventRecord record)
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            var line = new StringBuilder();
            using (var writer = XmlWriter.Create(line, new XmlWriterSettings { OmitXmlDeclaration = true, NewLineHandling = NewLineHandling.Entitize }))
                new XmlSerializer(typeof(EventRecord)).Serialize(writer, record, namespaces);
            lock (_lock)
            {
                try
                {
                    var path = PathOf(appName);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.AppendAllText(path, line + Environment.NewLine, new UTF8Encoding(false));
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }
    }
}
