// Stand-in for the web helpers of Xamarin.Auth (namespace Xamarin.Utilities), which no registry
// serves: form encoding and decoding, JSON decoding of token responses, and response text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Utilities
{
    public static class WebUtilities
    {
        /// <summary>"key=value&amp;..." with both sides escaped.</summary>
        public static string FormEncode(IDictionary<string, string> inputs)
        {
            return string.Join("&", inputs.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
        }
    }

    public static class WebEx
    {
        /// <summary>The pairs of a form-encoded text (a query or fragment; a leading ? or # is skipped).</summary>
        public static IDictionary<string, string> FormDecode(string encodedString)
        {
            var inputs = new Dictionary<string, string>();
            foreach (var pair in (encodedString ?? "").TrimStart('?', '#').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                var key = equals < 0 ? pair : pair.Substring(0, equals);
                var value = equals < 0 ? "" : pair.Substring(equals + 1);
                inputs[Unescape(key)] = Unescape(value);
            }
            return inputs;
        }

        /// <summary>The members of a JSON object: strings as they are, other values as JSON text.</summary>
        public static IDictionary<string, string> JsonDecode(string encodedString)
        {
            JObject json;
            using (var reader = new JsonTextReader(new StringReader(encodedString)) { DateParseHandling = DateParseHandling.None })
            {
                json = JObject.Load(reader);
            }
            return json.Properties().ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None));
        }

        public static string GetResponseText(this WebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }
}
