// Stand-in for the game's servers' addresses: rewrites the host[:port] of a URL according to a map, so that the
// client's placeholder host names reach the local server stand-in. The map comes from the environment variable
// GAME_HOST_MAP ("api.game.example=127.0.0.1:5123,*.game.example=127.0.0.1:5123"; "*." matches any subdomain) or from
// Set. A mapped https URL becomes http. Requests to hosts other than loopback are refused unless AllowNonLoopback.
using System;
using System.Collections.Generic;
using System.Net;

namespace UnityEngine
{
    public static class WebHostMap
    {
        static List<KeyValuePair<string, string>> s_Map;
        static readonly object s_Lock = new object();

        /// <summary>When false (default) a web request whose (mapped) host is not a loopback address fails at once.</summary>
        public static bool AllowNonLoopback { get; set; }

        /// <summary>Sets the map from a spec like "a.example=127.0.0.1:5123,*.example=127.0.0.1:5123" (null or "" clears it).</summary>
        public static void Set(string spec)
        {
            List<KeyValuePair<string, string>> m = new List<KeyValuePair<string, string>>();
            if (!string.IsNullOrEmpty(spec))
                foreach (string part in spec.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = part.IndexOf('=');
                    if (eq <= 0) continue;
                    m.Add(new KeyValuePair<string, string>(part.Substring(0, eq).Trim().ToLowerInvariant(), part.Substring(eq + 1).Trim()));
                }
            lock (s_Lock) s_Map = m;
        }

        static List<KeyValuePair<string, string>> Entries
        {
            get
            {
                lock (s_Lock)
                {
                    if (s_Map == null) Set(Environment.GetEnvironmentVariable("GAME_HOST_MAP"));
                    return s_Map;
                }
            }
        }

        static bool Matches(string pattern, string host)
        {
            if (pattern.StartsWith("*.")) return host.EndsWith(pattern.Substring(1), StringComparison.OrdinalIgnoreCase) && host.Length > pattern.Length - 1;
            return string.Equals(pattern, host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The URL with its host[:port] replaced when the host is in the map; other URLs unchanged.
        /// Works for http(s) and ws(s) URLs (a mapped wss becomes ws).</summary>
        public static string Map(string url)
        {
            Uri u;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out u) || string.IsNullOrEmpty(u.Host)) return url;
            foreach (var e in Entries)
            {
                if (!Matches(e.Key, u.Host)) continue;
                string target = e.Value;
                string host = target;
                int port = -1;
                int colon = target.LastIndexOf(':');
                if (colon > 0 && target.IndexOf(']') < colon && int.TryParse(target.Substring(colon + 1), out int p)) { host = target.Substring(0, colon); port = p; }
                UriBuilder b = new UriBuilder(u);
                if (b.Scheme == "https") b.Scheme = "http";
                else if (b.Scheme == "wss") b.Scheme = "ws";
                b.Host = host.Trim('[', ']');
                b.Port = port > 0 ? port : (b.Scheme == "http" || b.Scheme == "ws" ? 80 : b.Port);
                return b.Uri.AbsoluteUri;
            }
            return url;
        }

        /// <summary>True when the URL's host is a loopback address (or a file URL).</summary>
        public static bool IsLoopback(string url)
        {
            Uri u;
            if (!Uri.TryCreate(url, UriKind.Absolute, out u)) return false;
            if (u.IsFile) return true;
            if (u.IsLoopback) return true;
            IPAddress ip;
            return IPAddress.TryParse(u.Host.Trim('[', ']'), out ip) && IPAddress.IsLoopback(ip);
        }

        /// <summary>Whether a request to this (already mapped) URL may go out.</summary>
        public static bool Allowed(string url) { return AllowNonLoopback || IsLoopback(url); }
    }
}
