// Stand-in for the maker's core types: XML serialization of contract parameters (as the utility library's Serializer).
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Evritra.Modern.CoreTypes.Utilities
{
    public static class Serializer
    {
        public static string Serialize<T>(T value)
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            using (var text = new StringWriter())
            {
                using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    new XmlSerializer(typeof(T)).Serialize(writer, value, namespaces);
                return text.ToString();
            }
        }
    }
}
