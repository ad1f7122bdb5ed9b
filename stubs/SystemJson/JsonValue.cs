// Stand-in for System.Json (the Mono/Xamarin JSON DOM), which no registry serves: parsing a JSON
// text and reading an object's members as strings, built on Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Json
{
    public class JsonValue
    {
        private readonly JToken _token;

        private JsonValue(JToken token)
        {
            _token = token;
        }

        /// <summary>Parses a JSON text; strings stay strings (dates are not converted).</summary>
        public static JsonValue Parse(string jsonString)
        {
            using (var reader = new JsonTextReader(new StringReader(jsonString)) { DateParseHandling = DateParseHandling.None })
            {
                return new JsonValue(JToken.ReadFrom(reader));
            }
        }

        /// <summary>A member of a JSON object; a missing key throws, a JSON null gives null.</summary>
        public virtual JsonValue this[string key]
        {
            get
            {
                if (!(_token is JObject obj))
                {
                    throw new InvalidOperationException("The JSON value is not an object.");
                }
                if (!obj.TryGetValue(key, out var value))
                {
                    throw new KeyNotFoundException($"The key '{key}' was not present in the JSON object.");
                }
                return value.Type == JTokenType.Null ? null : new JsonValue(value);
            }
        }

        /// <summary>A JSON string's text; any other kind of value cannot be cast.</summary>
        public static implicit operator string(JsonValue value)
        {
            if (value == null)
            {
                return null;
            }
            if (value._token.Type != JTokenType.String)
            {
                throw new InvalidCastException($"A JSON {value._token.Type} cannot be cast to a string.");
            }
            return (string)value._token;
        }
    }
}
