// Stand-in for the game's servers: what the HTTP and the TCP servers share, a listener on
// 127.0.0.1 whose accepted sockets go to Accepted on the accept thread.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Servers
{
    public abstract class Listener : IDisposable
    {
        private TcpListener _listener;
        private volatile bool _stopped;

        public readonly ServerHost Host;
        public readonly State State;
        public readonly string Name;

        protected Listener(ServerHost host, string name)
        {
            Host = host;
            State = host.State;
            Name = name;
        }

        public int Port { get; private set; }

        protected abstract void Accepted(Socket sock);

        internal void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = Name + " accept" }.Start();
        }

        private void AcceptLoop()
        {
            while (!_stopped)
            {
                Socket sock;
                try
                {
                    sock = _listener.AcceptSocket();
                }
                catch (Exception)
                {
                    if (_stopped)
                        return;
                    continue;
                }
                Accepted(sock);
            }
        }

        public virtual void Dispose()
        {
            _stopped = true;
            try { _listener.Stop(); } catch (Exception) { }
        }
    }
}
