// Stand-in for the ATOL Online cloud cash-register service, which cannot be reached from here.
// Usage: AtolOnline.exe <port> <login> <password> <group code>; runs until it is stopped.
using System;
using System.Threading;

namespace AtolOnline
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: AtolOnline.exe <port> <login> <password> <group code>");
                return 2;
            }

            var server = new AtolOnlineServer(int.Parse(args[0]), args[1], args[2], args[3]);
            server.Start();
            Console.WriteLine($"ATOL Online stand-in listening on {server.BaseUrl}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
