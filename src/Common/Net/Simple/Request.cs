using System.Net.Sockets;

namespace Common.Net.Simple
{
	/// <summary>
	/// Request means that client(we) call the server, and wiat for result.
	/// </summary>
	public class Request
	{
		/// <summary>
		/// The sequence id is an int here, while Command and PackUtil.CreatePacket use short.
		/// </summary>
		private Packet _pack;
		private int _seqID;
		private short _opcode;

		/// <summary>
		/// Initializes a new instance of the <see cref="Common.Net.Simple.Request"/> class.
		/// </summary>
		/// <param name="seqID">Sequence identifier.</param>
		/// <param name="opcode">Opcode.</param>
		/// <param name="pack">Pack.</param>
		public Request (int seqID, short opcode, Packet pack)
		{
			_seqID = seqID;
			_opcode = opcode;
			_pack = pack;
		}

		public int SeqID {
			get {
				return _seqID;
			}
		}

		public short Opcode {
			get {
				return _opcode;
			}
		}

		public Packet Pack {
			get {
				return _pack;
			}
		}
	}
}
