// Stand-in for the game's servers: the TCP framework shared by the main and the in-match game
// servers. Frames are those of the game's SimpleRPC: i32 length (LE), then i16 seq, i16 opcode and
// the arguments, packed with the game's own Packet/PackUtil. Heartbeats (opcode 0) are answered at
// once; every other frame goes to the handler method marked [Op(opcode)].
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Common.Net.Simple;

namespace Servers
{
    /// <summary>
    /// Marks a handler of a client opcode: <c>[Op(11112)] void SetNickname(Conn c, Msg m)</c>.
    /// The server finds its handlers by reflection, so a new partial file only adds methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class OpAttribute : Attribute
    {
        public readonly short Opcode;
        public OpAttribute(short opcode) { Opcode = opcode; }
    }

    /// <summary>Marks <c>void X(float seconds)</c>, called about ten times a second.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class TickAttribute : Attribute { }

    /// <summary>Marks <c>void X(Conn c)</c>, called once when a connection has closed.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClosedAttribute : Attribute { }

    /// <summary>
    /// One received frame. The readers return the default value when the frame is too short
    /// (the client skips null arguments, so short frames happen).
    /// </summary>
    public sealed class Msg
    {
        public readonly short Seq;
        public readonly short Opcode;
        public readonly Packet Pack;

        public Msg(short seq, short opcode, Packet pack)
        {
            Seq = seq;
            Opcode = opcode;
            Pack = pack;
        }

        public short Short() { return Pack.Remaining >= 2 ? Pack.GetShort() : (short)0; }
        public int Int() { return Pack.Remaining >= 4 ? Pack.GetInt() : 0; }
        public bool Bool() { return Pack.Remaining >= 1 && Pack.GetBool(); }

        public string Str()
        {
            if (Pack.Remaining < 2)
                return string.Empty;
            int start = Pack.Position;
            short len = Pack.GetShort();
            if (len < 0 || len > Pack.Remaining)
            {
                Pack.Position = Pack.Size;
                return string.Empty;
            }
            Pack.Position = start;
            return Pack.GetString();
        }

        /// <summary>A wrapper record (e.g. Vector2Wrap); null when the frame is too short.</summary>
        public T Wrap<T>() where T : class, IWrapper, new()
        {
            try
            {
                T w = new T();
                w.Decode(Pack);
                return w;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override string ToString() { return "op " + Opcode + " seq " + Seq; }
    }

    /// <summary>
    /// One client connection. Sends are whole frames under a lock, so they stay in order. Partial:
    /// other files may add per-connection fields.
    /// </summary>
    public sealed partial class Conn
    {
        private readonly Socket _sock;
        private readonly NetworkStream _stream;
        private readonly object _sendLock = new object();
        private volatile bool _closed;

        /// <summary>The server this connection belongs to.</summary>
        public readonly TcpServer Server;
        /// <summary>The logged-in player (main: after 10001/10002; match: after 11009), else null.</summary>
        public PlayerData Player;
        /// <summary>When the connection was accepted (UTC).</summary>
        public readonly DateTime OpenedAt = DateTime.UtcNow;

        internal Conn(TcpServer server, Socket sock)
        {
            Server = server;
            _sock = sock;
            _sock.NoDelay = true;
            _stream = new NetworkStream(sock, false);
        }

        public bool IsOpen { get { return !_closed; } }

        public string RemoteIP
        {
            get
            {
                IPEndPoint ep = _sock.RemoteEndPoint as IPEndPoint;
                return ep == null ? "127.0.0.1" : ep.Address.ToString();
            }
        }

        /// <summary>A push (seq 0).</summary>
        public void Send(short opcode, params object[] args)
        {
            Write(PackUtil.CreatePacket(0, opcode, args));
        }

        /// <summary>The answer to a Call: same seq id as the request.</summary>
        public void Reply(Msg request, short opcode, params object[] args)
        {
            Write(PackUtil.CreatePacket(request.Seq, opcode, args));
        }

        private void Write(Packet packet)
        {
            if (_closed)
                return;
            byte[] frame = new byte[4 + packet.Size];
            BitConverter.GetBytes(packet.Size).CopyTo(frame, 0);
            Array.Copy(packet.Buffer, 0, frame, 4, packet.Size);
            try
            {
                lock (_sendLock)
                {
                    _stream.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception)
            {
                Close();
            }
        }

        /// <summary>Closes the socket; the reader thread then runs the [Closed] handlers.</summary>
        public void Close()
        {
            if (_closed)
                return;
            _closed = true;
            try { _sock.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            _sock.Close();
        }

        /// <summary>Reads one frame; null at the end of the stream or on a bad length.</summary>
        internal Msg Read()
        {
            byte[] head = ReadExactly(4);
            if (head == null)
                return null;
            int len = BitConverter.ToInt32(head, 0);
            if (len < 4 || len > Packet.PACKET_MAX_LEN)
                return null;
            byte[] body = ReadExactly(len);
            if (body == null)
                return null;
            Packet pack = new Packet(body);
            short seq = pack.GetShort();
            short opcode = pack.GetShort();
            return new Msg(seq, opcode, pack);
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buf = new byte[count];
            int got = 0;
            try
            {
                while (got < count)
                {
                    int n = _stream.Read(buf, got, count - got);
                    if (n <= 0)
                        return null;
                    got += n;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return buf;
        }
    }

    /// <summary>
    /// A TCP listener on 127.0.0.1 with one reader thread per connection. Handlers, ticks and close
    /// handlers all run while holding the lock of the shared <see cref="State"/>, one at a time.
    /// </summary>
    public abstract class TcpServer : Listener
    {
        private readonly Dictionary<short, Action<Conn, Msg>> _handlers = new Dictionary<short, Action<Conn, Msg>>();
        private readonly List<Action<float>> _tickers = new List<Action<float>>();
        private readonly List<Action<Conn>> _closers = new List<Action<Conn>>();
        private readonly List<Conn> _conns = new List<Conn>();
        protected TcpServer(ServerHost host, string name) : base(host, name)
        {
            BindHandlers();
        }

        /// <summary>Open connections (a copy).</summary>
        public List<Conn> Connections
        {
            get { lock (_conns) return new List<Conn>(_conns); }
        }

        /// <summary>The newest open connection of the player with this uid, or null.</summary>
        public Conn FindConn(string uid)
        {
            lock (_conns)
            {
                for (int i = _conns.Count - 1; i >= 0; i--)
                {
                    if (_conns[i].IsOpen && _conns[i].Player != null && _conns[i].Player.Uid == uid)
                        return _conns[i];
                }
            }
            return null;
        }

        private void BindHandlers()
        {
            foreach (MethodInfo mi in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                OpAttribute op = mi.GetCustomAttribute<OpAttribute>();
                if (op != null)
                {
                    if (_handlers.ContainsKey(op.Opcode))
                        throw new InvalidOperationException(Name + ": two handlers for opcode " + op.Opcode);
                    _handlers[op.Opcode] = (Action<Conn, Msg>)mi.CreateDelegate(typeof(Action<Conn, Msg>), this);
                }
                if (mi.GetCustomAttribute<TickAttribute>() != null)
                    _tickers.Add((Action<float>)mi.CreateDelegate(typeof(Action<float>), this));
                if (mi.GetCustomAttribute<ClosedAttribute>() != null)
                    _closers.Add((Action<Conn>)mi.CreateDelegate(typeof(Action<Conn>), this));
            }
        }

        protected override void Accepted(Socket sock)
        {
            Conn conn = new Conn(this, sock);
            lock (_conns)
            {
                _conns.Add(conn);
            }
            new Thread(() => ReadLoop(conn)) { IsBackground = true, Name = Name + " conn" }.Start();
        }

        private void ReadLoop(Conn conn)
        {
            ServerHost.Log(Name + ": connection from " + conn.RemoteIP);
            while (true)
            {
                Msg msg = conn.Read();
                if (msg == null)
                    break;
                if (msg.Opcode == 0)
                {
                    conn.Send(0);
                    continue;
                }
                Action<Conn, Msg> handler;
                if (!_handlers.TryGetValue(msg.Opcode, out handler))
                {
                    ServerHost.Log(Name + ": no handler for " + msg);
                    continue;
                }
                ServerHost.Trace(Name + ": " + msg + (conn.Player != null ? " from " + conn.Player.Uid : ""));
                try
                {
                    lock (State)
                    {
                        handler(conn, msg);
                    }
                }
                catch (Exception e)
                {
                    ServerHost.Log(Name + ": " + msg + " failed: " + e);
                }
            }
            conn.Close();
            lock (_conns)
            {
                _conns.Remove(conn);
            }
            ServerHost.Log(Name + ": connection closed" + (conn.Player != null ? " (" + conn.Player.Uid + ")" : ""));
            lock (State)
            {
                foreach (Action<Conn> closer in _closers)
                {
                    try { closer(conn); }
                    catch (Exception e) { ServerHost.Log(Name + ": close handler failed: " + e); }
                }
            }
        }

        /// <summary>Runs the [Tick] handlers; the host calls it under the State lock.</summary>
        internal void Tick(float seconds)
        {
            foreach (Action<float> ticker in _tickers)
            {
                try { ticker(seconds); }
                catch (Exception e) { ServerHost.Log(Name + ": tick failed: " + e); }
            }
        }

        internal bool HasTickers { get { return _tickers.Count > 0; } }

        public override void Dispose()
        {
            base.Dispose();
            foreach (Conn c in Connections)
                c.Close();
        }
    }
}
