// Stand-in of the game's server: the banned-word check (NotGoodWordService: chat, passcodes). The server keeps its list
// of banned words (State.NotGoodWords, empty unless a test or run adds some through State.AddNotGoodWords; kept in the
// state file), which change_nickname checks too.
//   /api/check/notgoodword  {message_content} -> body.not_good_word: whether the text holds one of the banned words
//                           (case-insensitive).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class State
    {
        /// <summary>The banned words the check looks for.</summary>
        public List<string> NotGoodWords { get; set; } = new List<string>();

        public void AddNotGoodWords(params string[] words)
        {
            lock (SyncRoot) NotGoodWords.AddRange(words);
        }
    }

    internal static class WordCheck
    {
        public static void Map(Server s)
        {
            s.Map("/api/check/notgoodword", Check, Access.Token);
        }

        private static ApiReply Check(ApiCall call)
        {
            return Envelope.Ok(call, new JsonObject { ["not_good_word"] = HasNotGoodWord(call.State, call.Str("message_content") ?? string.Empty) });
        }

        /// <summary>Whether the text holds one of the banned words (also the nickname check of change_nickname).</summary>
        public static bool HasNotGoodWord(State state, string text)
        {
            lock (state.SyncRoot)
                return state.NotGoodWords.Any(w => !string.IsNullOrEmpty(w) && text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
