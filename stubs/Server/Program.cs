// Stand-in for the TaldaDor web service: starts StubServer on 127.0.0.1.
// Usage: TaldaDor.ServiceStub.exe [port (5080)] [seed file (seed.json beside the program)]
using System;
using System.IO;
using System.Threading;

namespace TaldaDor.ServiceStub
{
    static class Program
    {
        static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            var seed = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            new StubServer(seed).Start(port);
            Console.WriteLine($"Service stand-in listening on http://127.0.0.1:{port}/API.aspx/ (seed {seed})");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
