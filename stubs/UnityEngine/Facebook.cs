// Stand-in for the Facebook SDK (Facebook.Unity, Facebook.MiniJSON): a sign-in service, so no network.
// The host sets the device's account in FB.User; Graph requests are answered from it
// in a later frame of the host's loop, as a network answer comes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook.Unity {
    public enum HttpMethod { GET }

    public delegate void FacebookDelegate<T>(T result);

    public interface IGraphResult {
        string RawResult { get; }
    }

    public class FacebookUser {
        public string Id;
        public string Name;
        public string PictureUrl;
        public int AgeMin;
    }

    public static class FB {
        private class GraphResult : IGraphResult {
            public string RawResult { get; set; }
        }

        /// <summary>The account on the device, set by the host; null when there is none.</summary>
        public static FacebookUser User { get; set; }
        public static bool IsLoggedIn { get; private set; }
        private const float ResponseDelay = 0.1f;

        public static bool LogIn() {
            IsLoggedIn = User != null;
            return IsLoggedIn;
        }

        public static void LogOut() {
            IsLoggedIn = false;
        }

        /// <summary>Answers "/me?fields=..." with the requested fields of the signed-in user, as Graph JSON, a moment later.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback) {
            var answer = new Dictionary<string, object>();
            if (!IsLoggedIn) {
                answer["error"] = new Dictionary<string, object> { { "message", "not signed in" } };
            } else {
                answer["id"] = User.Id;
                var fields = query.Substring(query.IndexOf("fields=") + "fields=".Length).Split(',').Select(f => f.Split('.')[0]);
                foreach (var field in fields) {
                    if (field == "name")
                        answer["name"] = User.Name;
                    else if (field == "picture")
                        answer["picture"] = new { data = new { url = User.PictureUrl } };
                    else if (field == "age_range")
                        answer["age_range"] = new { min = User.AgeMin };
                }
            }
            var result = new GraphResult { RawResult = JsonSerializer.Serialize(answer) };
            UnityEngine.Host.Schedule(ResponseDelay, () => callback(result));
        }
    }

    public static class Utilities {
        /// <summary>Seconds since the Unix epoch.</summary>
        public static long TotalSeconds(this DateTime dateTime) {
            return new DateTimeOffset(dateTime).ToUnixTimeSeconds();
        }
    }
}

namespace Facebook.MiniJSON {
    public static class Json {
        /// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, numbers long or double.</summary>
        public static object Deserialize(string json) {
            using (var document = JsonDocument.Parse(json))
                return Convert(document.RootElement);
        }

        private static object Convert(JsonElement element) {
            switch (element.ValueKind) {
                case JsonValueKind.Object:
                    return element.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out long l) ? l : (object)element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
