// Stand-in of the game's server: the envelope of its answers, as the client reads it (APIBase.Request's success
// callback, SceneManager.HandleResponse / HandleErrorCode / IsUnHandleError):
//   success : {"status":200,"body":{...,"api_id":<the request's api_id>}, <extra top-level fields>}
//             A 2xx status (or none) is success, and "body" must be there; it echoes the request's "api_id" whenever
//             the request carried one (checkstatus and time carry none).
//   error   : {"status":<code>,"message":"...","server_msg":"...","redirect_screen":"","redirect_param":""} with HTTP
//             200: any status outside 200-299 is an error (APIBase.IsAPIError); 409 wipes the local data, 503 is
//             maintenance, 426 a forced update, 423 a ban, 8001/8002 redirect (SceneManager.HandleErrorCode).
// The whole text is sent plain, or Base64(AES(text)) with the session key when the request came encrypted (or the
// path is one the client always decrypts).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>One call as the handlers see it: the path, headers, the request JSON (decrypted), who sent it.</summary>
    public sealed class ApiCall
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public NameValueCollection Query { get; set; }
        public NameValueCollection Headers { get; set; }
        /// <summary>The body text as received.</summary>
        public string RawBody { get; set; }
        /// <summary>The request JSON object (decrypted when it came encrypted); an empty object when there was none.</summary>
        public JsonObject Json { get; set; }
        public bool Encrypted { get; set; }
        public Session Session { get; set; }
        /// <summary>The user whose token (x-token) came with the call, or null.</summary>
        public User User { get; set; }
        /// <summary>The base URL the client reached this server by ("http://" + Host header).</summary>
        public string BaseUrl { get; set; }
        public State State { get; set; }
        public Server Server { get; set; }

        public string ApiId
        {
            get { return Str("api_id"); }
        }

        public string Header(string name)
        {
            return Headers == null ? null : Headers[name];
        }

        public string Str(string key, string def = null)
        {
            return Envelope.Str(Json, key, def);
        }

        public long Long(string key, long def = 0)
        {
            return Envelope.Long(Json, key, def);
        }

        public bool Bool(string key, bool def = false)
        {
            return Envelope.Bool(Json, key, def);
        }
    }

    /// <summary>What a handler answers: an envelope (status, body, extra top-level fields) or raw bytes.</summary>
    public sealed class ApiReply
    {
        public int Status { get; set; } = 200;
        public JsonObject Body { get; set; }
        public JsonObject Top { get; set; }
        public byte[] RawBytes { get; set; }
        public string ContentType { get; set; }
        /// <summary>HTTP status for raw replies (envelopes always go with HTTP 200).</summary>
        public int HttpStatus { get; set; } = 200;
        /// <summary>Encrypt the raw bytes with the session key (the master DB file).</summary>
        public bool EncryptRaw { get; set; }

        public bool IsError
        {
            get { return Status > 0 && Status / 100 != 2; }
        }

        public JsonObject ToJson()
        {
            JsonObject o = new JsonObject();
            o["status"] = Status;
            if (Body != null) o["body"] = Body;
            if (Top != null)
            {
                foreach (var kv in Top) o[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
            }
            return o;
        }
    }

    public static class Envelope
    {
        /// <summary>Status the client treats as an error for a path this server does not answer.</summary>
        public const int UNKNOWN_PATH = 404;
        /// <summary>Error.INVALID_DATA: the request could not be read (not JSON, or not decryptable).</summary>
        public const int INVALID_DATA = 2;
        /// <summary>Error.TOKEN_EXPIRE: no user for the x-token sent.</summary>
        public const int TOKEN_EXPIRE = 406;
        /// <summary>Error.DEVICE_CHANGED: the account's user_key is not the one sent (the client wipes its data).</summary>
        public const int DEVICE_CHANGED = 409;
        /// <summary>Error.USER_NOT_EXISTED.</summary>
        public const int USER_NOT_EXISTED = 410;
        /// <summary>Error.NICKNAME_BLANK.</summary>
        public const int NICKNAME_BLANK = 1001;
        /// <summary>Error.NICKNAME_NOTGOOD_WORD.</summary>
        public const int NICKNAME_NOTGOOD_WORD = 1004;

        /// <summary>Success: body gets the request's api_id (when it had one).</summary>
        public static ApiReply Ok(ApiCall call, JsonObject body, JsonObject top = null)
        {
            if (body == null) body = new JsonObject();
            string apiId = call == null ? null : call.ApiId;
            if (apiId != null && !body.ContainsKey("api_id")) body["api_id"] = apiId;
            return new ApiReply { Status = 200, Body = body, Top = top };
        }

        public static ApiReply Error(int status, string message, string serverMsg = null, string redirectScreen = null, string redirectParam = null)
        {
            JsonObject top = new JsonObject
            {
                ["message"] = message ?? string.Empty,
                ["server_msg"] = serverMsg ?? string.Empty,
                ["redirect_screen"] = redirectScreen ?? string.Empty,
                ["redirect_param"] = redirectParam ?? string.Empty,
            };
            return new ApiReply { Status = status, Top = top };
        }

        public static ApiReply Raw(byte[] bytes, string contentType, bool encrypt)
        {
            return new ApiReply { RawBytes = bytes, ContentType = contentType, EncryptRaw = encrypt };
        }

        // ---- reading request JSON ----
        public static string Str(JsonObject o, string key, string def = null)
        {
            JsonNode n;
            if (o == null || !o.TryGetPropertyValue(key, out n) || n == null) return def;
            JsonValue v = n as JsonValue;
            if (v == null) return n.ToJsonString();
            string s;
            if (v.TryGetValue(out s)) return s;
            return v.ToJsonString().Trim('"');
        }

        public static long Long(JsonObject o, string key, long def = 0)
        {
            JsonNode n;
            if (o == null || !o.TryGetPropertyValue(key, out n) || n == null) return def;
            JsonValue v = n as JsonValue;
            if (v == null) return def;
            long l;
            double d;
            string s;
            if (v.TryGetValue(out l)) return l;
            if (v.TryGetValue(out d)) return (long)d;
            if (v.TryGetValue(out s) && long.TryParse(s, out l)) return l;
            return def;
        }

        public static bool Bool(JsonObject o, string key, bool def = false)
        {
            JsonNode n;
            if (o == null || !o.TryGetPropertyValue(key, out n) || n == null) return def;
            JsonValue v = n as JsonValue;
            if (v == null) return def;
            bool b;
            string s;
            long l;
            if (v.TryGetValue(out b)) return b;
            if (v.TryGetValue(out s)) return s.Equals("true", StringComparison.OrdinalIgnoreCase) || s == "1";
            if (v.TryGetValue(out l)) return l != 0;
            return def;
        }

        /// <summary>Parses record JSON text into an object node (null when it is not a JSON object).</summary>
        public static JsonObject ParseObject(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try
            {
                return JsonNode.Parse(json) as JsonObject;
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }

        /// <summary>A record sent as an object or as JSON text (DataSync.ToDict puts the record's Serialize() text).</summary>
        public static JsonObject AsObject(JsonNode node)
        {
            if (node == null) return null;
            JsonObject o = node as JsonObject;
            if (o != null) return o;
            JsonValue v = node as JsonValue;
            string s;
            if (v != null && v.TryGetValue(out s)) return ParseObject(s);
            return null;
        }

        /// <summary>The id of a record: a string, or a number written as text.</summary>
        public static string IdOf(JsonObject record)
        {
            return Str(record, "id");
        }

        public static JsonArray ToArray(IEnumerable<JsonNode> nodes)
        {
            JsonArray a = new JsonArray();
            foreach (JsonNode n in nodes) a.Add(n);
            return a;
        }
    }
}
