// Stand-in for the game's servers: starts the four of them and the short-link service on 127.0.0.1
// over one shared State.
// Tests: using (ServerHost host = ServerHost.Start()) { ... host.OssPort ... } (0 = a free port).
using System;
using System.Diagnostics;
using System.Threading;

namespace Servers
{
    public sealed class ServerHost : IDisposable
    {
        public const int DefaultOssPort = 18080;
        public const int DefaultLoginPort = 18081;
        public const int DefaultShortUrlPort = 18082;
        public const int DefaultMainPort = 18090;
        public const int DefaultMatchPort = 18091;

        /// <summary>No log lines at all.</summary>
        public static bool Quiet;
        /// <summary>Also a line per received message.</summary>
        public static bool Verbose;

        public readonly State State = new State();
        public OssServer Oss { get; private set; }
        public LoginServer Login { get; private set; }
        public ShortUrlServer ShortUrl { get; private set; }
        public MainServer Main { get; private set; }
        public MatchServer Match { get; private set; }

        public int OssPort { get { return Oss.Port; } }
        public int LoginPort { get { return Login.Port; } }
        public int ShortUrlPort { get { return ShortUrl.Port; } }
        public int MainPort { get { return Main.Port; } }
        public int MatchPort { get { return Match.Port; } }

        /// <summary>The base URLs for ExportSetting's OssUrl and LoginUrl.</summary>
        public string OssUrl { get { return "http://127.0.0.1:" + OssPort; } }
        public string LoginUrl { get { return "http://127.0.0.1:" + LoginPort; } }
        /// <summary>The URL for ExportSetting's ShortUrlServiceUrl.</summary>
        public string ShortUrlServiceUrl { get { return "http://127.0.0.1:" + ShortUrlPort + "/short_url/shorten.json"; } }

        private Thread _ticker;
        private volatile bool _stopped;

        private ServerHost() { }

        /// <summary>
        /// Loads the data tables (those not loaded yet in this process) and starts the four
        /// servers and the short-link service; a port of 0 picks a free one.
        /// </summary>
        public static ServerHost Start(int ossPort = 0, int loginPort = 0, int mainPort = 0, int matchPort = 0, int shortUrlPort = 0)
        {
            Tables.LoadAll();
            ServerHost host = new ServerHost();
            try
            {
                host.Oss = new OssServer(host);
                host.Login = new LoginServer(host);
                host.ShortUrl = new ShortUrlServer(host);
                host.Main = new MainServer(host);
                host.Match = new MatchServer(host);
                host.Main.Start(mainPort);
                host.Match.Start(matchPort);
                host.Oss.Start(ossPort);
                host.Login.Start(loginPort);
                host.ShortUrl.Start(shortUrlPort);
            }
            catch (Exception)
            {
                host.Dispose();
                throw;
            }
            host._ticker = new Thread(host.TickLoop) { IsBackground = true, Name = "servers tick" };
            host._ticker.Start();
            return host;
        }

        private void TickLoop()
        {
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (!_stopped)
            {
                Thread.Sleep(100);
                double now = clock.Elapsed.TotalSeconds;
                float dt = (float)(now - last);
                last = now;
                if (!Main.HasTickers && !Match.HasTickers)
                    continue;
                lock (State)
                {
                    Main.Tick(dt);
                    Match.Tick(dt);
                }
            }
        }

        public void Dispose()
        {
            _stopped = true;
            if (Oss != null) Oss.Dispose();
            if (Login != null) Login.Dispose();
            if (ShortUrl != null) ShortUrl.Dispose();
            if (Main != null) Main.Dispose();
            if (Match != null) Match.Dispose();
        }

        public static void Log(string line)
        {
            if (!Quiet)
                Console.Error.WriteLine("[servers] " + line);
        }

        public static void Trace(string line)
        {
            if (Verbose)
                Log(line);
        }
    }
}
