// Stand-in for the maker's service utility library: JSON serialization of its models over Json.NET.
using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities.SerializeUtil
{
    public class Serialization<T>
    {
        public static T FromJson(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public static class JsonExtensions
    {
        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
