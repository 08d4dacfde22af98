// Stand-in for the game's certification and game servers (a game's server is not rebuilt; this only
// answers what the game's CustomNetwork posts). Usage: GameServerStandIn [PORT] [--client 1.0.0] [--state 0]
using System;

namespace GameServerStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = 0, state = 0;
            string client = "1.0.0";
            for (int i = 0; i < args.Length; i++)
            {
                bool ok = i == 0 && int.TryParse(args[0], out port)
                    || args[i] == "--client" && i + 1 < args.Length && (client = args[++i]) != null
                    || args[i] == "--state" && i + 1 < args.Length && int.TryParse(args[++i], out state);
                if (!ok || port < 0 || port > 65535)
                {
                    Console.Error.WriteLine("usage: GameServerStandIn [PORT] [--client VERSION] [--state N]");
                    return 2;
                }
            }
            string cert = GameServer.Start(port, state, client);
            Console.WriteLine("listening on " + cert.Substring(0, cert.Length - 4));
            Console.In.ReadToEnd();
            GameServer.Stop();
            return 0;
        }
    }
}
