// Stands in for the cloud service: request and response helpers shared by its endpoints.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CloudServer
{
    public static class Http
    {
        /// <summary>Field names go out exactly as written (the client's names are case-sensitive).</summary>
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { PropertyNamingPolicy = null, IncludeFields = true };

        /// <summary>
        /// A query value read from the raw query: the client puts values in unescaped, so "+" stays
        /// "+" (Base64) and "&&" is tolerated.
        /// </summary>
        public static string Q(HttpContext ctx, string name)
        {
            string raw = ctx.Request.QueryString.Value ?? "";
            foreach (string part in raw.TrimStart('?').Split('&'))
            {
                int eq = part.IndexOf('=');
                string key = eq < 0 ? part : part.Substring(0, eq);
                if (key == name)
                    return eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1));
            }
            return null;
        }

        public static async Task<JsonNode> Body(HttpContext ctx)
        {
            using StreamReader reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
            string text = await reader.ReadToEndAsync();
            if (string.IsNullOrWhiteSpace(text))
                return new JsonObject();
            try
            {
                return JsonNode.Parse(text) ?? new JsonObject();
            }
            catch (JsonException)
            {
                return new JsonObject();
            }
        }

        public static string Str(JsonNode node, string name)
        {
            JsonNode v = node is JsonObject o ? o[name] : null;
            if (v == null)
                return "";
            return v is JsonValue value && value.TryGetValue(out string s) ? s : v.ToJsonString();
        }

        public static IResult Json(object o)
        {
            return Results.Text(JsonSerializer.Serialize(o, JsonOptions), "application/json; charset=utf-8");
        }

        /// <summary>The error body the client maps: {errorCode, userMessage, developerMessage, moreInfo}.</summary>
        public static IResult Error(int status, int errorCode, string message)
        {
            string body = JsonSerializer.Serialize(new { errorCode, userMessage = message, developerMessage = message, moreInfo = "" }, JsonOptions);
            return Results.Text(body, "application/json; charset=utf-8", Encoding.UTF8, status);
        }

        /// <summary>This server's own address as the client reached it, e.g. http://127.0.0.1:8080.</summary>
        public static string Base(HttpContext ctx)
        {
            return ctx.Request.Scheme + "://" + ctx.Request.Host.Value;
        }
    }
}
