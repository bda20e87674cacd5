// Stand-in for the maker's utility library: the serializer's extension forms (value.Serialize(), xml.Deserialize<T>()).
namespace Evritra.Modern.Utilities.Services
{
    public static class SerializerExtensions
    {
        public static string Serialize<T>(this T value) => Serializer.Serialize(value);

        public static T Deserialize<T>(this string xml) => Serializer.Deserialize<T>(xml);
    }
}
