// Stand-in for the game's web API, as a console program: serves data/ until killed.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = Server.Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
            Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
