/*
 * Runs a length-prefixed request/reply protocol over a SocketConn that calls back into this class,
 * with optional DES encryption. Callers queue outgoing packets with Call, which expects a reply
 * and allows only one outstanding request, or with Send, which is fire-and-forget with sequence id
 * 0. Update must be pumped regularly: it drives the socket, dispatches queued incoming packets to
 * the invoker, then runs the heartbeat. OnSend frames queued packets into a shared send buffer,
 * and OnRecv reassembles frames from the receive buffer into the receive queue. Init must run
 * before any other method, since it creates the connection, buffers, queues and lock.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using Common.Utils;

namespace Common.Net.Simple
{
    public class SimpleRPC : ISocketHandler
    {
        /// <summary>
        /// Both buffers hold whole frames. A frame body longer than RECV_BUFF_SIZE is rejected in
        /// OnRecv, and a frame that would overflow the send buffer waits in the queue for a later
        /// OnSend.
        /// </summary>
        private const int RECV_BUFF_SIZE = 1024 * 1024;
        private const int SEND_BUFF_SIZE = 1024 * 1024;
        /// <summary>
        /// A heartbeat is sent once this many seconds have passed since the last heartbeat reply,
        /// provided none is pending.
        /// </summary>
        private const float HEART_BEAT_INTERVAL = 3f; // 3 seconds
        /// <summary>
        /// Used as the connect timeout passed to SocketConn, and as how long a heartbeat may go
        /// unanswered before the connection is dropped.
        /// </summary>
        private const float CONNECTION_TIMEOUT = 5f; // 5 seconds
        private string _name;
        private string _ip;
        private int _port;
        private SocketConn _sockConn; // socket connection
        /// <summary>
        /// Bytes framed into _sendBuffer that the socket has not yet accepted.
        /// </summary>
        private int _sendSize; // total size we want to send
        /// <summary>
        /// Bytes in _recvBuffer not yet consumed as a complete frame.
        /// </summary>
        private int _recvSize; // total size we received
        private byte[] _encryptKey;
        private byte[] _sendBuffer;
        private byte[] _recvBuffer;
        private Queue<Packet> _sendQueue;
        private Queue<Packet> _recvQueue;
        /// <summary>
        /// Set by Call and cleared when a reply carrying its sequence id arrives. While it is set,
        /// further Call attempts are refused, and OnReconnect resends its packet.
        /// </summary>
        private Request _lastRequest; ///< the last request
        private Int16 _seqID; ///< sequence id
        private object _locker;
        /// <summary>
        /// -1 means no heartbeat is awaiting a reply.
        /// </summary>
        private float _heartBeatSendTime = -1; ///< the client sends heartbeat packet, in seconds
        private float _heartBeatRecvTime = -1; ///< the client receives heartbeat packet, in seconds
        private float _heartBeatDelay = -1; ///< the heartbeat delay between client and server
        private IInvoker _invoker;
        ///< listen event callbacks
        public Action OnConnectEvent;
        public Action OnReconnectEvent;
        public Action OnDisconnectEvent;
        public Action OnSendEvent;
        public Action OnRecvEvent;

        public SimpleRPC(string name = "")
        {
            _name = name;
        }
        public string Name
        {
            get { return _name; }
        }
        public string IP
        {
            get { return _ip; }
        }
        public int Port
        {
            get { return _port; }
        }
        public float DelayTime
        {
            get { return _heartBeatDelay; }
        }
        ///< Whether connected successfully
        public bool IsConnected
        {
            // The connection, its socket, the socket's own Connected flag and the SocketConn state
            // must all agree; any missing piece counts as not connected.
            get
            {
                if (_sockConn == null)
                {
                    return false;
                }
                if (_sockConn.Sock == null)
                {
                    return false;
                }
                if (!_sockConn.Sock.Connected)
                {
                    return false;
                }
                return _sockConn.State == ESocketState.Connected;
            }
        }
        ///< Whether connecting
        public bool IsConnecting
        {
            get
            {
                if (_sockConn == null)
                {
                    return false;
                }
                if (_sockConn.Sock == null)
                {
                    return false;
                }
                return _sockConn.State == ESocketState.Preparing || _sockConn.State == ESocketState.Reconnecting;
            }
        }
        /// <summary>
        /// Registers this object as the socket handler so the SocketConn reports connect, receive,
        /// send and error events back here. A null encryptKey means frames are sent and received as
        /// plaintext.
        /// </summary>
        public void Init(IInvoker invoker, byte[] encryptKey = null)
        {
            _sockConn = new SocketConn(_name);
            _sockConn.RegHandler(this);
            _sendBuffer = new byte[SEND_BUFF_SIZE];
            _recvBuffer = new byte[RECV_BUFF_SIZE];
            _seqID = 0;
            _locker = new object();
            _sendQueue = new Queue<Packet>();
            _recvQueue = new Queue<Packet>();
            _invoker = invoker;
            _encryptKey = encryptKey;
        }
        /// <summary>
        /// Clears any pending request so that a fresh connection never replays an old one.
        /// </summary>
        public void Connect(string ip, int port)
        {
            _ip = ip;
            _port = port;
            _lastRequest = null;
            _sockConn.Connect(ip, port, CONNECTION_TIMEOUT);
        }
        /// <summary>
        /// With lastReqRecall true the pending request survives and OnReconnect queues its packet
        /// again; with false it is dropped first.
        /// </summary>
        public void Reconnect(bool lastReqRecall)
        {
            if(!lastReqRecall)
            {
                _lastRequest = null;   
            }
            _sockConn.Reconnect();
        }
        /// <summary>
        /// Tears down the current connection without raising events, then connects. A null callback
        /// keeps the previously set event rather than clearing it.
        /// </summary>
        public void TryConnectCall(string ip, int port, Action onConnect, Action onDisconnect = null)
        {
            Disconnect(true);
            if (onConnect != null)
            {
                OnConnectEvent = onConnect;
            }
            if (onDisconnect != null)
            {
                OnDisconnectEvent = onDisconnect;
            }
            Connect(ip, port);
        }
        /// <summary>
        /// Drops all queued packets and partial buffer contents and resets heartbeat timing and the
        /// address, but leaves _lastRequest in place, so a later Reconnect(true) can replay it.
        /// </summary>
        public void Disconnect(bool ignoreEvent = false)
        {
            Log.Logger.Log("Disconnect");
            _sockConn.Disconnect(ignoreEvent);
            _sendQueue.Clear();
            _recvQueue.Clear();
            _sendSize = 0;
            _recvSize = 0;
            _heartBeatSendTime = -1;
            _heartBeatRecvTime = -1;
            _heartBeatDelay = -1;
            _ip = string.Empty;
            _port = 0;
        }
        /// <summary>
        /// 请求处理
        /// </summary>
        public bool Call(Int16 opcode, params object[] args)
        {
            if (!IsConnected)
            {
                Disconnect();
                return false;
            }
            if (_lastRequest != null)
            {
                Log.Logger.Error("last request is waiting for callback, opcode=" + opcode);
                return false;
            }
            Int16 seqID = IncreaseSeqID();
            var packet = PackUtil.CreatePacket(seqID, opcode, args);
            _sendQueue.Enqueue(packet);
            Request req = new Request(seqID, opcode, packet);
            _lastRequest = req;
            return true;
        }
        /// <summary>
        /// 推送处理
        /// </summary>
        public void Send(Int16 opcode, params object[] args)
        {
            if (!IsConnected)
            {
                Disconnect();
                return;
            }
            var packet = PackUtil.CreatePacket(0, opcode, args);
            _sendQueue.Enqueue(packet);
        }
        /// <summary>
        /// Ids run from 1 to 32767: at Int16.MaxValue the counter resets to 0 and then increments,
        /// so 32767 is followed by 1 and 0 stays reserved for pushes.
        /// </summary>
        Int16 IncreaseSeqID()
        {
            lock (_locker)
            {
                if (_seqID >= Int16.MaxValue)
                {
                    _seqID = 0;
                }
                _seqID += 1;
                return _seqID;
            }
        }
        /// <summary>
        /// Socket events run first so that frames received in this tick are dispatched in the same
        /// tick, before the heartbeat check.
        /// </summary>
        public void Update()
        {
            _sockConn.Update();
            ProcessMsg();
            CheckHeartBeat();
        }
        /// <summary>
        /// Records the round-trip time; for example, a beat sent at 10.00 s and answered at 10.25 s
        /// gives a DelayTime of 0.25. Clearing the send time lets CheckHeartBeat schedule the next
        /// beat 3 s after this reply.
        /// </summary>
        public void HeartBeatCallBack()
        {
            _heartBeatRecvTime = UnityEngine.Time.realtimeSinceStartup;
            _heartBeatDelay = _heartBeatRecvTime - _heartBeatSendTime;
            _heartBeatSendTime = -1;
        }
        public void HeartBeatReset()
        {
            _heartBeatSendTime = -1;
            _heartBeatRecvTime = -1;
            _heartBeatDelay = -1;
        }
        private void CheckHeartBeat()
        {
            if (_sockConn.State != ESocketState.Connected)
            {
                return;
            }
            // Because _heartBeatRecvTime starts at -1 and is reset to -1 by Disconnect, the first
            // heartbeat goes out on the first connected Update.
            if (_heartBeatSendTime < 0 && UnityEngine.Time.realtimeSinceStartup - _heartBeatRecvTime > HEART_BEAT_INTERVAL)
            {
                Send(0);
                _heartBeatSendTime = UnityEngine.Time.realtimeSinceStartup;
            }
            // A beat that has gone unanswered for longer than CONNECTION_TIMEOUT closes the
            // connection.
            if(_heartBeatSendTime > 0 && UnityEngine.Time.realtimeSinceStartup - _heartBeatSendTime > CONNECTION_TIMEOUT)
            {
                Log.Logger.Error("heart beat timeout");
                Disconnect();
            }
        }
        /// <summary>
        /// Drains the whole receive queue on each Update. Every packet starts with a sequence id
        /// and an opcode, and a reply matching the pending request frees the slot for the next Call
        /// before the invoker runs.
        /// </summary>
        private void ProcessMsg()
        {
            while (_recvQueue.Count > 0)
            {
                var packet = _recvQueue.Dequeue();
                if(packet == null)
                {
                    continue;
                }
                // Exceptions are logged per packet, so one bad packet does not stop the rest of
                // the queue from being processed.
                try
                {
                    var seqID = packet.GetShort();
                    var opcode = packet.GetShort();
                    if (seqID > 0 && _lastRequest != null && _lastRequest.SeqID == seqID)
                    {
                        _lastRequest = null;
                    }
                    Command cmd = new Command(seqID, opcode, packet);
                    _invoker.Invoke(cmd);
                }
                catch (Exception e)
                {
                    Log.Logger.Exception(e.Message, e);
                }
            }
        }

        /// <summary>
        /// A freshly established connection discards any pending request.
        /// </summary>
        public void OnConnect()
        {
            _lastRequest = null;
            if (OnConnectEvent != null)
            {
                OnConnectEvent();
            }
        }
        /// <summary>
        /// Re-queues the pending request's packet so that its reply can still arrive after the link
        /// comes back.
        /// </summary>
        public void OnReconnect()
        {
            if(_lastRequest != null)
            {
                _sendQueue.Enqueue(_lastRequest.Pack);
            }
            if (OnReconnectEvent != null)
            {
                OnReconnectEvent();
            }
        }
        public void OnDisconnect()
        {
            if (OnDisconnectEvent != null)
            {
                OnDisconnectEvent();
            }
        }
        /// <summary>
        /// Frame format is a 4-byte length in BitConverter byte order, followed by that many body
        /// bytes, which are decrypted when a key is set. Example: with 10 bytes buffered and a
        /// length of 4, one 8-byte frame is consumed and the remaining 2 bytes move to the buffer
        /// start to await more data.
        /// </summary>
        public void OnRecv()
        {
            if (_sockConn.Sock == null || _sockConn.State != ESocketState.Connected)
            {
                return;
            }
            int bytesReceived = _sockConn.Sock.Receive(_recvBuffer, _recvSize, _recvBuffer.Length - _recvSize, SocketFlags.None);
            // A read of zero bytes or fewer is treated as the peer closing the connection.
            if (bytesReceived <= 0)
            {
                Disconnect();
                return;
            }
            _recvSize += bytesReceived;
            // Loops so that several frames arriving in one read are all queued.
            while (_recvSize >= 4)
            {
                var packetLen = BitConverter.ToInt32(_recvBuffer, 0);
                // Rejects lengths that could never fit in the buffer, since waiting for such a
                // frame would stall reception.
                if (packetLen > RECV_BUFF_SIZE || packetLen < 0)
                {
                    throw new Exception("too huge package on receive, len=" + packetLen);
                }
                if (_recvSize < packetLen + 4)
                {
                    // Read so far, not enough to process this message.
                    break;
                }
                byte[] data;
                if (_encryptKey != null)
                {
                    data = EncryptHelper.DecryptDES(_recvBuffer, 4, packetLen, _encryptKey);
                }
                else
                {
                    data = new byte[packetLen];
                    Array.Copy(_recvBuffer, 4, data, 0, packetLen);
                }
                var packet = new Packet(data);
                _recvQueue.Enqueue(packet);
                if (OnRecvEvent != null)
                {
                    OnRecvEvent();
                }
                _recvSize -= packetLen + 4;
                if (_recvSize > 0)
                {
                    Array.Copy(_recvBuffer, packetLen + 4, _recvBuffer, 0, _recvSize);
                }
            }
        }

        /// <summary>
        /// Encryption happens before the size check, so both the buffer limit and the length prefix
        /// use the encrypted size.
        /// </summary>
        public void OnSend()
        {
            if (_sockConn.Sock == null || _sockConn.State != ESocketState.Connected)
            {
                return;
            }
            while (_sendQueue.Count > 0)
            {
                Packet packet = _sendQueue.Peek();
                // encrypt it
                if (_encryptKey != null)
                {
                    packet = new Packet(EncryptHelper.EncryptDES(packet.Buffer, _encryptKey));
                }
                // a packet that does not fit stays queued for a later OnSend
                if (packet.Size + 4 + _sendSize > SEND_BUFF_SIZE)
                {
                    break;
                }
                _sendQueue.Dequeue();
                int size = packet.Size;
                // add size prefix
                Array.Copy(BitConverter.GetBytes(size), 0, _sendBuffer, _sendSize, 4);
                // rewind packet
                packet.Rewind();
                // copy to send buffer, note: don't override Size
                packet.GetBytes(_sendBuffer, _sendSize + 4, size);
                _sendSize += size + 4;
            }
            // send data
            if (_sendSize > 0)
            {
                var bytesSent = _sockConn.Sock.Send(_sendBuffer, 0, _sendSize, SocketFlags.None);
                // A partial send keeps the unsent tail: with 100 bytes buffered and 60 sent, the
                // last 40 bytes move to the front and _sendSize becomes 40.
                Array.Copy(_sendBuffer, bytesSent, _sendBuffer, 0, _sendSize - bytesSent);
                _sendSize = _sendSize - bytesSent;
                if (OnSendEvent != null)
                {
                    OnSendEvent();
                }
            }
        }

        public void OnError()
        {
        }

        /// <summary>
        /// Any socket exception is logged and ends the connection.
        /// </summary>
        public void OnException(SocketException se)
        {
            Log.Logger.Exception(se.Message, se);
            Disconnect();
        }
    }
}
