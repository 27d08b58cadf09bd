using System.Net.Sockets;

namespace Common.Net
{
    /// <summary>
    /// Socket lifecycle states, including the transitional ones.
    /// </summary>
    public enum ESocketState
    {
        // A connect is in flight, from Connect until it succeeds or fails.
        Preparing,
        Connecting,
        Reconnecting,
        Connected,
        Disconnecting,
        Disconnected
    }

    /// <summary>
    /// Callbacks for socket events. Exceptions are passed in with their socket error.
    /// </summary>
    public interface ISocketHandler
    {
        void OnConnect();
        void OnReconnect();
        void OnDisconnect();
        void OnRecv();
        void OnSend();
        void OnError();
        void OnException(SocketException se);
    }
}
