// Stand-in for the maker's core types: XML serialization of contract parameters (the utility library's Serializer).
namespace Evritra.Modern.CoreTypes.Utilities
{
    public static class Serializer
    {
        public static string Serialize<T>(T value) => Evritra.Modern.Utilities.Services.Serializer.Serialize(value);
    }
}
