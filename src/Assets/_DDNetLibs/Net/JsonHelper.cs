using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Assets._DDNetLibs.Net
{
    /// <summary>
    /// The JSON form of everything sent to and received from the servers. Type names are written
    /// where a declared type is an interface or base class (signals in an EndTurnSignal, messages
    /// in a TurnStep, a game's additional data), so they come back as their own types; a type name
    /// read may name only the game's own types and the framework's collections of them.
    /// </summary>
    public static class JsonHelper
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            SerializationBinder = new GameTypesBinder(),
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

    /// <summary>
    /// Binds a type name read from JSON only to a type of the game's own assembly or of the
    /// framework's core library, with type arguments of those.
    /// </summary>
    public class GameTypesBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = base.BindToType(assemblyName, typeName);
            if (!IsGameType(type))
            {
                throw new JsonSerializationException("Type not allowed: " + typeName);
            }
            return type;
        }

        private static bool IsGameType(Type type)
        {
            return (type.Assembly == typeof(GameTypesBinder).Assembly || type.Assembly == typeof(object).Assembly)
                && type.GetGenericArguments().All(IsGameType) && (!type.HasElementType || IsGameType(type.GetElementType()));
        }
    }
}
