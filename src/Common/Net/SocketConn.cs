using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Net
{
    /// <summary>
    /// One TCP connection. Only the connect runs in the background; every handler call is made on
    /// the thread that calls Update, Disconnect or Reconnect (the main thread):
    /// - OnConnect (OnReconnect after Reconnect) once the connect succeeds; if it fails, OnException
    ///   for a socket error or OnError for the timeout, then the close below.
    /// - While connected, each Update: OnRecv when Sock has bytes to read or the peer has closed
    ///   (the handler does the Receive; 0 bytes means closed), then OnSend (the handler sends what
    ///   it has queued). A SocketException thrown there goes to OnException, then the close.
    /// - OnDisconnect when a connection that was open or opening is closed, by Disconnect or a
    ///   failure, unless Disconnect was told to ignore the event. Closing an already closed
    ///   connection raises nothing, so OnDisconnect may call Disconnect again.
    /// </summary>
    public class SocketConn
    {
        private string _name;
        private ISocketHandler _handler;
        private Socket _sock;
        private ESocketState _state = ESocketState.Disconnected;
        private string _ip;
        private int _port;
        private float _timeout;
        private Task _connecting;

        public SocketConn(string name)
        {
            _name = name;
        }

        public Socket Sock
        {
            get { return _sock; }
        }

        /// <summary>
        /// Preparing while a connect is under way, Reconnecting while a reconnect is, then
        /// Connected, and Disconnected before the first connect and after a close.
        /// </summary>
        public ESocketState State
        {
            get { return _state; }
        }

        public void RegHandler(ISocketHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// Returns at once; a connection already open is closed first without an event.
        /// </summary>
        public void Connect(string ip, int port, float timeoutSeconds)
        {
            _ip = ip;
            _port = port;
            _timeout = timeoutSeconds;
            Close();
            Start(ESocketState.Preparing);
        }

        /// <summary>
        /// Connects again to the last address, closing the current connection without an event.
        /// Does nothing before the first Connect.
        /// </summary>
        public void Reconnect()
        {
            if (string.IsNullOrEmpty(_ip))
            {
                return;
            }
            Close();
            Start(ESocketState.Reconnecting);
        }

        public void Disconnect()
        {
            Disconnect(false);
        }

        public void Disconnect(bool ignoreEvent)
        {
            bool wasOpen = _state != ESocketState.Disconnected;
            Close();
            if (wasOpen && !ignoreEvent && _handler != null)
            {
                _handler.OnDisconnect();
            }
        }

        public void Update()
        {
            if (_connecting != null)
            {
                if (_connecting.IsCompleted)
                {
                    OnConnectDone(_connecting);
                }
                return;
            }
            if (_state != ESocketState.Connected || _sock == null || _handler == null)
            {
                return;
            }
            try
            {
                if (_sock.Poll(0, SelectMode.SelectRead))
                {
                    _handler.OnRecv();
                }
                if (_state == ESocketState.Connected)
                {
                    _handler.OnSend();
                }
            }
            catch (SocketException se)
            {
                Fail(se);
            }
        }

        private void Start(ESocketState state)
        {
            Socket sock = new Socket(SocketType.Stream, ProtocolType.Tcp);
            sock.NoDelay = true;
            _sock = sock;
            _state = state;
            string ip = _ip;
            int port = _port;
            TimeSpan timeout = _timeout > 0 ? TimeSpan.FromSeconds(_timeout) : Timeout.InfiniteTimeSpan;
            _connecting = Task.Run(async () =>
            {
                using (CancellationTokenSource cts = new CancellationTokenSource(timeout))
                {
                    await sock.ConnectAsync(ip, port, cts.Token);
                }
            });
        }

        private void OnConnectDone(Task task)
        {
            _connecting = null;
            if (task.Status != TaskStatus.RanToCompletion)
            {
                // Canceled means the timeout ran out.
                Fail(task.Exception == null ? null : task.Exception.GetBaseException() as SocketException);
                return;
            }
            bool reconnect = _state == ESocketState.Reconnecting;
            _state = ESocketState.Connected;
            if (_handler == null)
            {
                return;
            }
            if (reconnect)
            {
                _handler.OnReconnect();
            }
            else
            {
                _handler.OnConnect();
            }
        }

        private void Fail(SocketException se)
        {
            if (_handler != null)
            {
                if (se != null)
                {
                    _handler.OnException(se);
                }
                else
                {
                    _handler.OnError();
                }
            }
            // The handler may have closed already (SimpleRPC does, in OnException).
            if (_state != ESocketState.Disconnected)
            {
                Disconnect(false);
            }
        }

        /// <summary>
        /// A connect still in flight is dropped: closing its socket ends it, and its result is
        /// never looked at.
        /// </summary>
        private void Close()
        {
            _connecting = null;
            if (_sock != null)
            {
                try
                {
                    if (_sock.Connected)
                    {
                        _sock.Shutdown(SocketShutdown.Both);
                    }
                }
                catch (SocketException)
                {
                }
                _sock.Close();
                _sock = null;
            }
            _state = ESocketState.Disconnected;
        }
    }
}
