// Stand-in for the game's servers: the console program.
//   dotnet run --project stubs/Servers [-- --oss N --login N --short-url N --main N --match N --match-seconds N --verbose --quiet]
// Runs until Ctrl+C (or SIGTERM); it does not stop when standard input closes, so it can run in
// the background.
using System;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int oss = ServerHost.DefaultOssPort;
            int login = ServerHost.DefaultLoginPort;
            int shortUrl = ServerHost.DefaultShortUrlPort;
            int main = ServerHost.DefaultMainPort;
            int match = ServerHost.DefaultMatchPort;
            int matchSeconds = 0;
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                if (a == "--verbose" || a == "-v") { ServerHost.Verbose = true; continue; }
                if (a == "--quiet" || a == "-q") { ServerHost.Quiet = true; continue; }
                int value;
                if (i + 1 >= args.Length || !int.TryParse(args[i + 1], out value) || value < 0 || value > 65535)
                    return Usage(a);
                i++;
                switch (a)
                {
                    case "--oss": oss = value; break;
                    case "--login": login = value; break;
                    case "--short-url": shortUrl = value; break;
                    case "--main": main = value; break;
                    case "--match": match = value; break;
                    case "--match-seconds": matchSeconds = value; break;
                    default: return Usage(a);
                }
            }

            ServerHost host;
            try
            {
                host = ServerHost.Start(oss, login, main, match, shortUrl);
                host.Match.MatchSeconds = matchSeconds;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("cannot start the servers: " + e.Message);
                return 1;
            }
            Console.WriteLine("OSS    http://127.0.0.1:" + host.OssPort);
            Console.WriteLine("login  http://127.0.0.1:" + host.LoginPort);
            Console.WriteLine("short  " + host.ShortUrlServiceUrl);
            Console.WriteLine("main   127.0.0.1:" + host.MainPort);
            Console.WriteLine("match  127.0.0.1:" + host.MatchPort);
            Console.WriteLine("Running; Ctrl+C stops.");

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            host.Dispose();
            return 0;
        }

        private static int Usage(string arg)
        {
            Console.Error.WriteLine("bad argument: " + arg);
            Console.Error.WriteLine("usage: Servers [--oss N] [--login N] [--short-url N] [--main N] [--match N] [--match-seconds N] [--verbose] [--quiet]");
            return 2;
        }
    }
}
