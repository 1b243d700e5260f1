// Stand-in for SimpleJson: hands JSON (de)serialization on to Newtonsoft.Json, not SimpleJson's code.
using Newtonsoft.Json;

namespace SimpleJson
{
    public static class SimpleJson
    {
        // Public fields and properties, mapped by name; a member given in the JSON replaces the
        // member's initial value (lists and dictionaries are not appended to).
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static string SerializeObject(object json)
        {
            return JsonConvert.SerializeObject(json, Settings);
        }
    }
}
