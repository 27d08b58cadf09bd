/*
 * Runs a request/response RPC over a SocketConn, wrapping MessagePack payloads in a small binary
 * header. Call and Send serialize [function name, args] into GeminiMsg objects on a send queue.
 * OnSend packs queued messages into a 1 MiB buffer and writes it out, while OnRecv cuts complete
 * frames from the receive buffer into a receive queue. Update must run regularly: it drives the
 * socket, then ProcessMsg dispatches incoming requests to registered functions and matches
 * responses to the single pending request by sequence id, then the heartbeat check runs.
 * Disconnect drops queues and partial buffers but keeps any pending request.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Common.Utils;
using Common.Log;
using UnityEngine;
using Logger = Common.Log.Logger;

namespace Common.Net.Gemini
{
    /*
	 * message pack detail: http://wiki.msgpack.org/display/MSGPACK/Format+Specification
	 *
	 * req header:
	 * 1    msg type
	 * 4    seq id
	 * 4    content length
	 * 4    crc, ignore here
	 * *    content
	 * 
	 * resp:
	 * seq id
	 * 
	 * for crc:
	 * connType + seqID + contentLen
	 */

    class GeminiMsg {
		/// <summary>
		/// The outgoing header is 13 bytes (type 1, seq id 4, length 4, hash 4). The incoming
		/// header has no hash, so it is 9. CRC_INDEX is where the four hash characters are taken
		/// from the MD5 string.
		/// </summary>
		public const int REQ_HEADER_LEN = 13;
        public const int RECV_HEADER_LEN = 9;
		public const int CRC_INDEX = 4;
		const int CRC_LEN = 4;

		EGeminiMessageType _msgType;
		int _seqID;
		byte[] _content;

		public GeminiMsg(EGeminiMessageType type, int seqID, byte[] content)
		{
			_msgType = type;
			_seqID = seqID;
			_content = content;
		}
			
		public int SeqID { 
			get{ return _seqID; }
		}

		public EGeminiMessageType MsgType {
			get{ return _msgType; }
		}

		public int ContentLen {
			get{ return _content.Length; }
		}

		/// <summary>
		/// Size of the whole outgoing frame, which OnSend checks against the buffer; 20 content
		/// bytes give 33.
		/// </summary>
		public int TotalLen {
			get{ return _content.Length + REQ_HEADER_LEN; }
		}

		public byte[] Content {
			get{ return _content; }
			set{ _content = value; }
		}
			
		/// <summary>
		/// Hashes the string "0" + seq id + content length and casts MD5 characters 4..7 to bytes;
		/// seq id 12 with 5 content bytes hashes "0125". A new array is built on every read.
		/// </summary>
		public byte[] HashCode{
			get{
				byte[] crc = new byte[CRC_LEN];
				string md5 = MD5HashGenerator.GenerateKeyFromString (
					string.Format("{0}{1}{2}", 0, SeqID, ContentLen));

				for (int i = 0; i < CRC_LEN; ++i) {
					crc [i] = (byte)md5 [CRC_INDEX + i];
				}

				return crc;
			}
		}
	}

    public class GeminiRPC : ISocketHandler
    {
        const int RECV_BUFF_SIZE = 1 << 20;
        const int SEND_BUFF_SIZE = 1 << 20;
        const float HEART_BEAT_INTERVAL = 3.0f;

        const float CONNECTION_TIMEOUT = HEART_BEAT_INTERVAL;
        const string HEART_BEAT = "HeartBeat";

        SocketConn _sockConn;
        int _sendSize;
        int _recvSize;
        byte[] _sendBuffer;
        byte[] _recvBuffer;
        /// <summary>
        /// Negative means no heartbeat is outstanding. It holds the send time once a heartbeat goes
        /// out, and any received data resets it.
        /// </summary>
        float _heartBeatSendTime = -1.0f;
        float _lastRecvTime;
        Queue<GeminiMsg> _sendQueue;
        Queue<GeminiMsg> _recvQueue;
        /// <summary>
        /// The one request awaiting a reply; while it is set, Call refuses new requests. Connect,
        /// OnConnect, Reconnect(false) and its matching response clear it, but Disconnect does not.
        /// </summary>
        GeminiRequest _lastRequest;

        Dictionary<string, Action<object>> _funcDic;

        /// <summary>
        /// Only IncreaseSeqID changes this, and only there is _locker taken.
        /// </summary>
        int _seqID;
        object _locker;

        public Action OnConnectEvent;
        public Action OnReconnectEvent;
        public Action OnDisconnectEvent;

        public GeminiRPC()
        {
            _sockConn = new SocketConn(string.Empty);
            _sockConn.RegHandler(this);
            _sendBuffer = new byte[SEND_BUFF_SIZE];
            _recvBuffer = new byte[RECV_BUFF_SIZE];
            _seqID = 0;
            _locker = new object();

            _sendQueue = new Queue<GeminiMsg>();
            _recvQueue = new Queue<GeminiMsg>();

            _funcDic = new Dictionary<string, Action<object>>();
        }

        public void Connect(string ip, int port){
            _lastRequest = null;
            // Any pending request is dropped, so the first Call on the new connection is not
            // refused.
            _sockConn.Connect (ip, port, 1.0f);
        }

        public void Reconnect(bool lastReqRecall){
            // With lastReqRecall true the pending request survives, and OnReconnect queues its
            // original message again under the same seq id, so the reply still matches.
            if (!lastReqRecall) {
                _lastRequest = null;
            }
            _sockConn.Reconnect ();
        }

        public void Disconnect(){
            _sockConn.Disconnect (false);
            _sendQueue.Clear ();
            _recvQueue.Clear();
            // Resetting the fill levels keeps stale partial frames from being parsed or sent on
            // the next connection.
            _sendSize = _recvSize = 0;
            _lastRecvTime = 0;
            _heartBeatSendTime = -1.0f;
        }

		/**
		 * caller will receive an object arg
		 */
		public void RegisterFunc(string func, Action<object> caller){
			// The first registration for a name wins; later ones are logged and ignored.
			if (_funcDic.ContainsKey(func)) {
				Logger.Error("function regiestered already, name=" + func);
				return;
			}
			_funcDic.Add (func, caller);
		}

        public bool Call(string func, List<object> args, Action<List<object>> callback, Action<int> onError = null)
        {
            // Returns false and queues nothing while an earlier request is pending. The request is
            // tracked only when a callback or onError is given. A call with neither can repeat
            // freely, and its reply is ignored.
            if (_lastRequest != null)
            {
                Logger.Error("last request is waiting for callback ");
                return false;
            }

			List<object> wrapArgs = new List<object>();
			wrapArgs.Add(func);
			wrapArgs.Add(args);

            byte[] content = MsgPack.SerializeBytes(wrapArgs);
            int seqID = IncreaseSeqID();
			GeminiMsg msg = new GeminiMsg(EGeminiMessageType.REQUEST, seqID, content);
			_sendQueue.Enqueue(msg);

            if(callback != null || onError != null)
            {
                GeminiRequest req = new GeminiRequest(msg, callback, onError);
                _lastRequest = req;
            }
            return true;
        }

        /// <summary>
        /// Same framing as Call but never tracked, so ProcessMsg drops any reply; the heartbeat
        /// goes out this way.
        /// </summary>
        public void Send(string func, List<object> args)
        {
            List<object> wrapArgs = new List<object>();
            wrapArgs.Add(func);
            wrapArgs.Add(args);

            byte[] content = MsgPack.SerializeBytes(wrapArgs);
            int seqID = IncreaseSeqID();
            GeminiMsg msg = new GeminiMsg(EGeminiMessageType.REQUEST, seqID, content);
            _sendQueue.Enqueue(msg);
        }

        int IncreaseSeqID(){
            lock (_locker) {
                // Ids run from 1 to int.MaxValue. At int.MaxValue the counter drops to 0 before
                // incrementing, so the next id is 1 again.
                if (_seqID >= int.MaxValue) {
                    _seqID = 0;
                }
                _seqID ++;
                return _seqID;
            }
        }

        public void Update(){
			// Socket work runs first, then ProcessMsg dispatches what OnRecv queued, so handlers
			// and callbacks run on the thread calling Update; the heartbeat check comes last.
			_sockConn.Update ();
			ProcessMsg ();
            CheckHeartBeat();
        }

        void CheckHeartBeat()
        {
            if (_sockConn.State != ESocketState.Connected)
            {
                return;
            }

            // After more than 3 seconds with no data, one heartbeat is sent and its time kept.
            // _lastRecvTime starts at 0, so once startup is over 3 seconds past, the first check
            // after connecting usually sends one.
            if (Time.realtimeSinceStartup - _lastRecvTime > HEART_BEAT_INTERVAL)
            {
                if (_heartBeatSendTime < 0)
                {
                    Send (HEART_BEAT, new List<object>());
                    _heartBeatSendTime = Time.realtimeSinceStartup;
                } 

                // With no data after the heartbeat, a heartbeat sent at t=10 disconnects on the
                // first Update after t=13; any received data resets both times in OnRecv.
                if(Time.realtimeSinceStartup - _heartBeatSendTime > HEART_BEAT_INTERVAL){
                    Logger.Error("heart beat timeout");
                    Disconnect();
                }
            }
        }

        void ProcessMsg(){

            while (_recvQueue.Count > 0) {
                GeminiMsg msg = _recvQueue.Dequeue ();
                if (msg == null)
					continue;

				// Each message has its own try, so a payload that fails to deserialize or cast, or
				// a throwing handler, is logged and the loop goes on.
				try
                {
                    List<object> obj = (List<object>)MsgPack.DeserializeBytes(msg.Content);
                    switch (msg.MsgType)
                    {
                    case EGeminiMessageType.REQUEST:
                    {
                        // Incoming requests are [function name, args]; args reaches the handler
                        // unchanged.
                        string funcName = (string)obj[0];
                        object args = obj[1];

                        if (_funcDic.ContainsKey(funcName))
                        {
                            _funcDic[funcName](args);
                        }
                        else
                        {
                            Logger.Error("unregister function, name={0}", funcName);
                        }
    						break;
    					}

    				case EGeminiMessageType.RESPONSE:
    					{
    						// Replies whose seq id differs from the pending request, including
    						// replies to Send, are dropped silently.
    						if (_lastRequest != null && _lastRequest.SeqID == msg.SeqID)
    						{
                                // Cleared before the reply is read, so neither a bad reply nor a
                                // throwing callback keeps Call from accepting a new request.
                                GeminiRequest req = _lastRequest;
                                _lastRequest = null;
                                // obj[0] is a list whose first item is the error code, read as a
                                // long; obj[1] is the return value, cast to a list for the
                                // callback.
                                List<object> respInfo = (List<object>)obj[0];
                                int errno = (int)(long)respInfo[0];
                                if (errno == 0)
                                {
                                    object objret = obj[1];
                                    if (req.Callback != null)
                                    {
                                        req.Callback((List<object>)objret);
                                    }
                                }
                                else
                                {
                                    // On a nonzero code only OnError runs, given the code; the
                                    // return value is not read.
                                    Logger.Error("receive msg error, seq id = {0}, reasion = {1}", msg.SeqID, respInfo[0]);
                                    if (null != req.OnError)
                                    {
                                        req.OnError(errno);
                                    }
                                }
                            }
                            break;
                        }
					
						default:
							Logger.Error("invalid pack type, type="+msg.MsgType);
							break;
					}

						
				} catch(Exception exp){
					Logger.Exception(exp.Message, exp);
				}
			}
		}

		public void OnConnect(){
            _lastRequest = null;
			if (OnConnectEvent != null)
				OnConnectEvent ();
		}

        public void OnReconnect()
        {
            if (_lastRequest != null)
            {
                _sendQueue.Enqueue(_lastRequest.Msg);
            }

            if (OnReconnectEvent != null)
                OnReconnectEvent();
        }
			
		public void OnDisconnect(){
			if (OnDisconnectEvent != null)
				OnDisconnectEvent ();
		}

		public void OnRecv(){
			if (_sockConn.Sock == null || _sockConn.State != ESocketState.Connected)
				return;

			// Reads into the free tail after the bytes already buffered. A result of zero or less
			// counts as the peer closing and disconnects.
			int recvLen = _sockConn.Sock.Receive (_recvBuffer, _recvSize, _recvBuffer.Length - _recvSize, SocketFlags.None);
			if (recvLen <= 0) {
				Disconnect ();
				return;
			}
            _lastRecvTime = Time.realtimeSinceStartup;
            _heartBeatSendTime = -1.0f;
            _recvSize += recvLen;

			// Takes every complete frame: a type byte, a big-endian seq id at 1, a body size at 5,
			// then the body. With 150 bytes buffered and bodySize 100, 109 are consumed and 41
			// move to the start. A partial header or body waits for the next read.
			while (true) {
                if (_recvSize < GeminiMsg.RECV_HEADER_LEN)
					break;
				
				EGeminiMessageType type = (EGeminiMessageType)_recvBuffer[0];
				int seqID = BigEndianHelper.ToInt32(_recvBuffer, 1);
				int bodySize = BigEndianHelper.ToInt32(_recvBuffer, 5);

                // A body declared larger than the 1 MiB buffer could never complete, so it throws
                // instead of waiting.
                if(bodySize > RECV_BUFF_SIZE)
                {
                    throw new Exception("too huge package on receive");
                }

                if (_recvSize < bodySize + GeminiMsg.RECV_HEADER_LEN)
					break;

				byte[] content = new byte[bodySize];
                Array.Copy(_recvBuffer, GeminiMsg.RECV_HEADER_LEN, content, 0, bodySize);

				GeminiMsg msg = new GeminiMsg(type, seqID, content);
				_recvQueue.Enqueue(msg);

                _recvSize -= (bodySize + GeminiMsg.RECV_HEADER_LEN);
                if (_recvSize > 0)
                {
                    Array.Copy(_recvBuffer, bodySize + GeminiMsg.RECV_HEADER_LEN, _recvBuffer, 0, _recvSize);
                }
			}
		}

		public void OnSend(){
			if (_sockConn.Sock == null || _sockConn.State != ESocketState.Connected)
				return;

			// Packs whole frames until the next would overflow the buffer; that message stays
			// queued for a later call.
			while (_sendQueue.Count > 0) {
				GeminiMsg msg = _sendQueue.Peek ();
				if(msg.TotalLen + _sendSize > SEND_BUFF_SIZE){
					break;
				}
				_sendQueue.Dequeue ();

				// Header written at the current fill level: type, big-endian seq id, content
				// length, then the four hash bytes.
				_sendBuffer [_sendSize]  = (byte)msg.MsgType;
				Array.Copy (BigEndianHelper.GetBytes (msg.SeqID), 0, _sendBuffer, _sendSize + 1, 4);
				Array.Copy (BigEndianHelper.GetBytes (msg.ContentLen), 0, _sendBuffer, _sendSize + 5, 4);
				Array.Copy (msg.HashCode, 0, _sendBuffer, _sendSize + 9, 4);
				Array.Copy (msg.Content, 0, _sendBuffer, _sendSize + GeminiMsg.REQ_HEADER_LEN, msg.ContentLen);
				_sendSize += msg.TotalLen;
			}

			if (_sendSize > 0) {
				// Send may write only part; the unsent tail moves to the front. With 500 buffered
				// and 300 sent, 200 bytes wait at offset 0 for the next OnSend.
				int sendLen = _sockConn.Sock.Send (_sendBuffer, 0, _sendSize, SocketFlags.None);
				Array.Copy (_sendBuffer, sendLen, _sendBuffer, 0, _sendSize - sendLen);
				_sendSize = _sendSize - sendLen;
			}
		}

        public void OnError()
        {
            
        }

        public void OnException(SocketException se)
        {
            // A socket exception ends the connection, which also empties both queues.
            Logger.Exception(se.Message, se);
            Disconnect();
        }
    }
}
