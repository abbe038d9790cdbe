// Stand-in for the SimpleJSON parser: a node over Newtonsoft's JToken.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode
    {
        private readonly JToken token;

        private JSONNode(JToken token)
        {
            this.token = token;
        }

        public static JSONNode Parse(string json)
        {
            return new JSONNode(JToken.Parse(json));
        }

        /// <summary>
        /// Elements of an array, members of an object, 0 for a plain value.
        /// </summary>
        public int Count
        {
            get { return token is JContainer ? ((JContainer)token).Count : 0; }
        }

        public JSONNode this[int index]
        {
            get
            {
                JToken child = token is JArray ? token[index] : token is JObject ? ((JObject)token).Properties().ElementAtOrDefault(index)?.Value : null;
                return child != null ? new JSONNode(child) : null;
            }
        }

        /// <summary>
        /// A plain value's text; empty for null, arrays and objects.
        /// </summary>
        internal string Value
        {
            get { return token is JValue && token.Type != JTokenType.Null ? (string)token : string.Empty; }
        }

        public static implicit operator string(JSONNode node)
        {
            return node != null ? node.Value : null;
        }
    }
}
