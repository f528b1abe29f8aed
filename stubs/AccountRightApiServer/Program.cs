// Stand-in for the AccountRight API server: started as `mono AccountRightApiServer.exe <data file>`,
// it answers until the process is stopped.
using System;
using System.Threading;

namespace AccountRightApiServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono AccountRightApiServer.exe <data file>");
                return 2;
            }
            new ApiServer(args[0]).Start();
            Console.WriteLine("AccountRight API stand-in listening on " + ApiServer.LocalUrl + " (and 127.0.0.1)");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
