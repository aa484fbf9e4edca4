// The typed commands that stand in for a person's taps: `tap [PATH:]METHOD [ARG...]`, `state`, `quit`. After each
// command (and at start) the frame loop runs until the game is idle (GameHost.RunUntilIdle).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Host
{
    public sealed class Commands
    {
        readonly GameHost _game;

        public Commands(GameHost game) { _game = game; }

        /// <summary>Reads commands until `quit` or the end of the input, running frames after each.</summary>
        public void Run(TextReader input)
        {
            _game.RunUntilIdle();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!Execute(line)) return;
                _game.RunUntilIdle();
            }
        }

        /// <summary>Runs one command; false for `quit`.</summary>
        public bool Execute(string line)
        {
            List<string> words = Split(line);
            if (words.Count == 0) return true;
            switch (words[0])
            {
                case "quit":
                    return false;
                case "state":
                    _game.Output(_game.State().TrimEnd());
                    return true;
                case "tap":
                    if (words.Count < 2) { _game.Output("usage: tap [PATH:]METHOD [ARG...]"); return true; }
                    try
                    {
                        object returned = _game.Tap(words[1], words.GetRange(2, words.Count - 2).ToArray());
                        if (returned != null) _game.Output("=> " + returned);
                    }
                    catch (Exception e)
                    {
                        _game.Output("tap failed: " + e.GetType().Name + ": " + e.Message);
                    }
                    return true;
                default:
                    _game.Output("commands: tap [PATH:]METHOD [ARG...] | state | quit");
                    return true;
            }
        }

        /// <summary>Splits on spaces; "double quotes" keep an argument with spaces together.</summary>
        static List<string> Split(string line)
        {
            List<string> r = new List<string>();
            StringBuilder cur = null;
            bool quoted = false;
            foreach (char ch in line)
            {
                if (ch == '"') { quoted = !quoted; cur = cur ?? new StringBuilder(); continue; }
                if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (cur != null) r.Add(cur.ToString());
                    cur = null;
                    continue;
                }
                (cur = cur ?? new StringBuilder()).Append(ch);
            }
            if (cur != null) r.Add(cur.ToString());
            return r;
        }
    }
}
