// Stand-in for the game's renamed copy of Json.NET (KoNewtonsoft.Json, .Linq): every name is handed on to Newtonsoft.Json.
global using JToken = Newtonsoft.Json.Linq.JToken;
global using JObject = Newtonsoft.Json.Linq.JObject;
global using JProperty = Newtonsoft.Json.Linq.JProperty;
global using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;
using System;
using System.Reflection;

namespace KoNewtonsoft.Json.Linq
{
}

namespace KoNewtonsoft.Json
{
    /// <summary>
    /// Newtonsoft's own attribute is sealed, so this one is honoured by the resolver below.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JsonIgnoreAttribute : Attribute
    {
    }

    public static class JsonConvert
    {
        private static readonly Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new Resolver() };

        public static string SerializeObject(object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value, settings);
        }

        public static T DeserializeObject<T>(string value)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value, settings);
        }

        private sealed class Resolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
            {
                Newtonsoft.Json.Serialization.JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Ignored |= member.IsDefined(typeof(JsonIgnoreAttribute), true);
                return property;
            }
        }
    }
}
