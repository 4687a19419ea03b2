// Stand-in for the game's servers: the command line start (arguments, then each JSON line typed at the console goes to the game clients).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        const string Usage = "usage: GameServer --http PORT --tcp PORT [--root DIR] [--data DIR] [--role FILE] [--game-ver V] [--data-ver V] [--res-ver V]";

        public static int Main(string[] args)
        {
            Server server = new Server();
            int httpPort = 0;
            int tcpPort = 0;
            string root = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--http": httpPort = int.Parse(v); break;
                    case "--tcp": tcpPort = int.Parse(v); break;
                    case "--root": root = v; break;
                    case "--data": server.DataDir = v; break;
                    case "--role": server.RoleFile = v; break;
                    case "--game-ver": server.GameVer = v; break;
                    case "--data-ver": server.DataVer = v; break;
                    case "--res-ver": server.ResVer = v; break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 1;
                }
            }
            if (args.Length % 2 != 0)
            {
                Console.Error.WriteLine(Usage);
                return 1;
            }
            server.Start(httpPort, tcpPort, root);
            Console.WriteLine("# type a JSON line to send it to the game clients");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                try
                {
                    server.SendJson(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("# not sent: " + e.Message);
                }
            }
            // Input closed (e.g. started in the background): keep serving until killed.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
