// The start of the game outside the engine: `dotnet run --project host [-- --server URL] [--data DIR]`.
// Starts the server stand-in on 127.0.0.1 (or uses URL), loads the first scene, runs the frame loop and reads typed
// commands from stdin (see Commands) until `quit` or the end of the input.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = null, data = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: Host [--server URL] [--data DIR]");
                    return 2;
                }
            }
            using (GameHost game = GameHost.Start(data, server))
            {
                game.Output("commands: tap [PATH:]METHOD [ARG...] | state | quit");
                new Commands(game).Run(Console.In);
            }
            return 0;
        }
    }
}
