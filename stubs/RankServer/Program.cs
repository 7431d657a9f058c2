// Stand-in for the ranking server: the console program serving RankService on 127.0.0.1 (port argument, default 7079).
using System;
using System.Threading;

namespace RankServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 7079;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: RankServer [PORT]");
                return 2;
            }
            using (RankService service = new RankService())
            {
                service.Start(port);
                Console.WriteLine("RankServer: " + service.Url + " (set RANK_SERVER_URL to it; Ctrl+C stops)");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
