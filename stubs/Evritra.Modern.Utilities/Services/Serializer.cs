// Stand-in for the maker's utility library: XML serialization of contract types over XmlSerializer.
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Evritra.Modern.Utilities.Services
{
    public static class Serializer
    {
        public static string Serialize<T>(T value)
        {
            var serializer = new XmlSerializer(value == null ? typeof(T) : value.GetType());
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = false, Encoding = new UTF8Encoding(false) };
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            using (var text = new StringWriter())
            {
                using (var writer = XmlWriter.Create(text, settings))
                {
                    serializer.Serialize(writer, value, namespaces);
                }
                return text.ToString();
            }
        }

        public static T Deserialize<T>(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return default(T);
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
