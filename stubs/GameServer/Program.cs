// Stand-in of the game's server: the console start. `dotnet run --project stubs/GameServer -- [--port N]
// [--master PATH] [--state FILE]` runs it until Enter (or Ctrl+C); it prints the URL and the GAME_HOST_MAP value.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string master = null, state = null;
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                string next = i + 1 < args.Length ? args[i + 1] : null;
                if (a == "--port" && next != null) { port = int.Parse(next); i++; }
                else if (a == "--master" && next != null) { master = next; i++; }
                else if (a == "--state" && next != null) { state = next; i++; }
                else
                {
                    Console.Error.WriteLine("usage: GameServer [--port N] [--master PATH] [--state FILE]");
                    return 2;
                }
            }
            using (Server server = new Server(master, state))
            {
                server.Start(port);
                Console.WriteLine("GAME_HOST_MAP=" + server.HostMapSpec);
                ManualResetEventSlim quit = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
                if (!Console.IsInputRedirected)
                {
                    new Thread(() => { Console.ReadLine(); quit.Set(); }) { IsBackground = true }.Start();
                }
                quit.Wait();
            }
            return 0;
        }
    }
}
