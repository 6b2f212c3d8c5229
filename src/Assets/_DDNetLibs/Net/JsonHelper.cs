using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Assets._DDNetLibs.Net
{
    /// <summary>
    /// The JSON form of everything sent to and received from the servers. Type names are written
    /// where a declared type is an interface or base class (signals in an EndTurnSignal, messages
    /// in a TurnStep, a game's additional data), so they come back as their own types.
    /// </summary>
    public static class JsonHelper
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        private static readonly JsonSerializer serializer = JsonSerializer.Create(Settings);

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.None, Settings);
        }

        public static string SerializePretty(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented, Settings);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static object Deserialize(JToken token, Type type)
        {
            return token.ToObject(type, serializer);
        }
    }
}
