/*
 * Unit-tests the Json reader and writer and the SocketConn loop outside any game host. The Json
 * tests check which CLR types numbers come back as, that text that isn't JSON gives null, and that
 * Serialize output reads back as written. The SocketConn tests pair a connection with a Handler
 * that logs each callback and its thread. They then pump Update through PumpUntil against a
 * loopback TcpListener and check the event order and State changes for a normal session, a refused
 * connect, and a disconnect followed by a reconnect.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Common;
using Common.MiniJSON;
using Common.Net;
using Common.Net.Simple;
using Xunit;

// The game's own classes that the first commit lacked (issue 3), one group a class family.
public class OwnClassesTests
{
    [Fact]
    public void JsonBoxesWholeNumbersAsInt32AndFractionsAsSingleAtAnyDepth()
    {
        // Numbers without a fraction or exponent come back as Int32, and those with either as
        // Single, 2e3 included; the rule holds inside lists and nested objects too.
        var obj = (Dictionary<string, object>)Json.Deserialize(
            "{\"Id\": 7, \"Rate\": 0.5, \"Exp\": 2e3, \"List\": [-3, 2.5, {\"S\": \"a\\u4e2d\\\"\\n\"}, true, null]}");

        Assert.Equal(7, (Int32)obj["Id"]);
        Assert.Equal(0.5f, (Single)obj["Rate"]);
        Assert.Equal(2000f, (Single)obj["Exp"]);
        var list = (List<object>)obj["List"];
        Assert.Equal(-3, (Int32)list[0]);
        Assert.Equal(2.5f, (Single)list[1]);
        Assert.Equal("a\u4e2d\"\n", ((Dictionary<string, object>)list[2])["S"]);
        Assert.True((bool)list[3]);
        Assert.Null(list[4]);
    }

    [Fact]
    public void JsonGivesNullForTextThatIsNotJson()
    {
        // Text that isn't JSON yields null rather than an exception.
        Assert.Null(Json.Deserialize("<html>502</html>"));
    }

    [Fact]
    public void JsonSerializeIsReadBackAsWritten()
    {
        var data = new Dictionary<string, object>
        {
            { "name", "say \"hi\"\n\\" }, { "n", 12 }, { "f", 1.25f }, { "ok", false }, { "none", null },
            { "list", new List<object> { 1, "x" } },
        };

        string text = Json.Serialize(data);
        var back = (Dictionary<string, object>)Json.Deserialize(text);

        Assert.Equal("say \"hi\"\n\\", back["name"]);
        Assert.Equal(12, (Int32)back["n"]);
        Assert.Equal(1.25f, (Single)back["f"]);
        Assert.False((bool)back["ok"]);
        Assert.Null(back["none"]);
        // A nested list reads back with equal items.
        Assert.Equal(new List<object> { 1, "x" }, (List<object>)back["list"]);
    }

    /// <summary>
    /// Records the events SocketConn pumps, reads what OnRecv finds and sends Outgoing on OnSend,
    /// as SimpleRPC does.
    /// </summary>
    private class Handler : ISocketHandler
    {
        /// <summary>
        /// Set by NewConn after construction; OnRecv and OnSend use its socket.
        /// </summary>
        public SocketConn Conn;
        public List<string> Events = new List<string>();
        public StringBuilder Received = new StringBuilder();
        public string Outgoing;
        /// <summary>
        /// Managed thread ID of the latest callback, or -1 until one arrives.
        /// </summary>
        public int CallbackThread = -1;

        public void OnConnect() { Note("connect"); }
        public void OnReconnect() { Note("reconnect"); }
        public void OnDisconnect() { Note("disconnect"); }
        public void OnError() { Note("error"); }
        public void OnException(SocketException se) { Note("exception"); }

        public void OnRecv()
        {
            byte[] buf = new byte[256];
            // Reads at most 256 bytes per call. A result of 0 means the peer closed, so the
            // handler disconnects the connection.
            int n = Conn.Sock.Receive(buf, 0, buf.Length, SocketFlags.None);
            if (n <= 0)
            {
                Conn.Disconnect();
                return;
            }
            Received.Append(Encoding.UTF8.GetString(buf, 0, n));
        }

        public void OnSend()
        {
            // Sends once for each Outgoing that is set, then clears it, which is how the test
            // knows it went.
            if (Outgoing != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(Outgoing);
                Conn.Sock.Send(data, 0, data.Length, SocketFlags.None);
                Outgoing = null;
            }
        }

        private void Note(string e)
        {
            Events.Add(e);
            CallbackThread = Environment.CurrentManagedThreadId;
        }
    }

    private static Handler NewConn()
    {
        var h = new Handler();
        h.Conn = new SocketConn("test");
        h.Conn.RegHandler(h);
        return h;
    }

    private static void PumpUntil(SocketConn conn, Func<bool> done)
    {
        // A ten-second cap, so a connection that never gets there fails the test instead of
        // looping forever.
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            // Update runs the connection's work, and the callbacks it raises run on this calling
            // thread.
            conn.Update();
            Thread.Sleep(5);
        }
    }

    [Fact]
    public void SocketConnConnectsReceivesSendsAndReportsThePeerClosingOnTheUpdatingThread()
    {
        // Port 0 lets the system pick a free port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            Handler h = NewConn();
            h.Conn.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, 5f);
            // Connect returns at once in Preparing; Connected only appears after Update.
            Assert.Equal(ESocketState.Preparing, h.Conn.State);
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                PumpUntil(h.Conn, () => h.Events.Count > 0);
                Assert.Equal(new[] { "connect" }, h.Events);
                Assert.Equal(ESocketState.Connected, h.Conn.State);
                // The connect callback ran on the thread that called Update.
                Assert.Equal(Environment.CurrentManagedThreadId, h.CallbackThread);

                NetworkStream stream = peer.GetStream();
                stream.Write(Encoding.UTF8.GetBytes("ping"));
                PumpUntil(h.Conn, () => h.Received.ToString() == "ping");

                h.Outgoing = "pong";
                PumpUntil(h.Conn, () => h.Outgoing == null);
                byte[] buf = new byte[4];
                int n = 0;
                // Read may return fewer bytes than asked, so the loop continues until all four
                // have arrived.
                while (n < 4)
                    n += stream.Read(buf, n, 4 - n);
                Assert.Equal("pong", Encoding.UTF8.GetString(buf));
            }
            // Leaving the using block closes the peer. SocketConn then reports disconnect and
            // drops its socket.
            PumpUntil(h.Conn, () => h.Conn.State == ESocketState.Disconnected);
            Assert.Equal(new[] { "connect", "disconnect" }, h.Events);
            Assert.Null(h.Conn.Sock);
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void SocketConnReportsARefusedConnectThenCloses()
    {
        // A listener is started and stopped only to get a port with nothing listening on it, so
        // the connect is refused.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        Handler h = NewConn();
        h.Conn.Connect("127.0.0.1", port, 5f);
        PumpUntil(h.Conn, () => h.Conn.State == ESocketState.Disconnected);

        // A refused connect raises exception and then disconnect, never connect.
        Assert.Equal(new[] { "exception", "disconnect" }, h.Events);
    }

    [Fact]
    public void SocketConnDisconnectRaisesTheEventUnlessIgnoredAndReconnectReportsOnReconnect()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            Handler h = NewConn();
            h.Conn.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, 5f);
            PumpUntil(h.Conn, () => h.Conn.State == ESocketState.Connected);

            // Disconnect(true) raises no event, as the final event list shows.
            h.Conn.Disconnect(true);
            h.Conn.Reconnect();
            // Reconnect is in Reconnecting until Update finishes it, and reports through
            // OnReconnect instead of OnConnect.
            Assert.Equal(ESocketState.Reconnecting, h.Conn.State);
            PumpUntil(h.Conn, () => h.Conn.State == ESocketState.Connected);
            h.Conn.Disconnect(false);
            // A second Disconnect(false) on a closed connection adds no further event.
            h.Conn.Disconnect(false);

            Assert.Equal(new[] { "connect", "reconnect", "disconnect" }, h.Events);
        }
        finally
        {
            listener.Stop();
        }
    }
}
