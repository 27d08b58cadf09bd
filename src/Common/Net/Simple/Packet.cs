using System;
using System.Net.Sockets;
using System.Text;

namespace Common.Net.Simple
{
	/// <summary>
	/// Packet position, size and capacity
	/// 
	///  --------------------------------
	/// |              size              |
	///  --------------------------------
	///  -------------------------------
	/// |    position   |   remaining   |
	///  -------------------------------
	///  -------------------------------
	/// |           capacity            |
	///  -------------------------------
	///  
	/// % Body Format
	/// | option      | option      | option      |
	/// |-------------|-------------|-------------|
	/// |field(short) |field(short) |field(short) |
	/// 
	/// | int/short/byte | string/bytes |
	/// |----------------|--------------|
	/// | length(short)  | data         |
	/// 
	/// </summary>
	public class Packet
	{
		#region fields and constructors
		/// <summary>
		/// Values are stored in host byte order through BitConverter, unlike MsgPack, which writes
		/// big-endian.
		/// </summary>
		public const int PACKET_DEFAULT_LEN = 256;
		public const int PACKET_MAX_LEN = 1048576;		//1M

		protected byte[] buffer;
		protected int pos;
		protected int size;

		public Packet ()
		{
			this.pos = 0;
			this.size = 0;
			this.buffer = new byte[PACKET_DEFAULT_LEN];
		}

		public Packet (int length)
		{
			if (length > PACKET_MAX_LEN)
				throw new Exception ("init len is larger than max length: " + PACKET_MAX_LEN);
			
			this.pos = 0;
			this.size = 0;
			this.buffer = new byte[length];
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Common.Net.Simple.Packet"/> class with a byte array.
		/// </summary>
		/// <param name="bytes">Bytes(packet).</param>
		public Packet (byte[] bytes)
		{
			// The array is used directly, not copied. Later writes to bytes are visible through
			// this packet.
			if (bytes.Length > PACKET_MAX_LEN)
				throw new Exception ("byte array is larger than max length:" + PACKET_MAX_LEN);
			
			this.pos = 0;
			this.buffer = bytes;
			this.size = bytes.Length;
		}

		public Packet (byte[] bytes, int length)
		{
			if (length > PACKET_MAX_LEN)
				throw new Exception ("init len is larger than max length: " + PACKET_MAX_LEN);
			
			this.pos = 0;
			this.buffer = bytes;
			this.size = length;
		}

		/// <summary>
		/// length is the end offset in bytes, not a count from index. Reading starts at index and
		/// stops at length.
		/// </summary>
		public Packet (byte[] bytes, int index, int length)
		{
			if (length > PACKET_MAX_LEN)
				throw new Exception ("init len is larger than max length: " + PACKET_MAX_LEN);
			if (index < 0 || index >= length)
				throw new Exception ("invalid index of bytes, index: " + index);
			
			this.buffer = bytes;
			this.pos = index;
			this.size = length;
		}
		#endregion

		#region properties
		/// <summary>
		/// Packet position
		/// </summary>
		public int Position {
			get {
				return pos;
			}
			set {
				this.pos = value;
			}
		}

		/// <summary>
		/// Packet size
		/// </summary>
		/// <value>The size.</value>
		public int Size {
			get {
				return size;
			}
		}

		/// <summary>
		/// Packet bytes capacty
		/// </summary>
		/// <value>The capaciy.</value>
		public int Capability {
			get {
				return buffer.Length;
			}
		}

		/// <summary>
		/// Gets the remaining bytes to read
		/// </summary>
		/// <value>The remaining.</value>
		public int Remaining {
			get {
				return size - pos;
			}
		}

		/// <summary>
		/// Gets the packet bytes buffer.
		/// </summary>
		/// <value>The buffer.</value>
		public byte[] Buffer {
			get {
				return buffer;
			}
		}
		#endregion
		#region methods
		/// <summary>
		/// Flip the packet buffer
		/// </summary>
		public void Flip ()
		{
			// Turns a just-written packet into a readable one. The readable size becomes the bytes
			// written so far.
			this.size = pos;
			this.pos = 0;
		}

		/// <summary>
		/// Rewind the packet readable by set position to 0.
		/// </summary>
		public void Rewind ()
		{
			this.pos = 0;
		}

		/// <summary>
		/// Clear the packet.
		/// </summary>
		public void Clear ()
		{
			this.pos = 0;
			this.size = 0;
		}

		/// <summary>
		/// Are end of data ?
		/// </summary>
		/// <returns>return true if it's end</returns>
		public bool End ()
		{
			return pos == size;
		}

		/// <summary>
		/// Gets the packet bytes data.
		/// </summary>
		/// <returns>The data.</returns>
		public byte[] GetData ()
		{
			// Copies the first size bytes, regardless of the current position.
			byte[] bytes = new byte[size];
			Array.Copy (buffer, bytes, size);
			return bytes;
		}
		#endregion 
		#region basic data methods
		/// <summary>
		/// Puts the bytes.
		/// </summary>
		/// <param name="bytes">Bytes.</param>
		public void PutBytes (byte[] bytes)
		{
			EnsureCapacity (bytes.Length);
			Array.Copy (bytes, 0, this.buffer, this.pos, bytes.Length);
			this.pos += bytes.Length;
			// Overwriting earlier bytes after moving Position back never shrinks size.
			if (this.size < this.pos)
				this.size = this.pos;
		}

		/// <summary>
		/// Gets the bytes.
		/// </summary>
		/// <returns>The bytes.</returns>
		/// <param name="dest"> Bytes destination.</param>
		public void GetBytes (byte[] dest)
		{
			GetBytes (dest, 0, dest.Length);
		}

		/// <summary>
		/// Gets the bytes.
		/// </summary>
		/// <returns>The bytes.</returns>
		/// <param name="start">Index of start.</param>
		/// <param name="length">Copy length.</param>
		public void GetBytes (byte[] dest, int start, int length)
		{
			Array.Copy (buffer, pos, dest, start, length);
			this.pos += length;
		}

		/// <summary>
		/// Puts the bool.
		/// </summary>
		/// <param name="value">If set to <c>true</c> value.</param>
		public void PutBool (bool value)
		{
			EnsureCapacity (1);
			byte[] bytes = BitConverter.GetBytes (value);
			Array.Copy (bytes, 0, this.buffer, this.pos, bytes.Length);
			this.pos += bytes.Length;
			if (this.size < this.pos)
				this.size = this.pos;
		}

		/// <summary>
		/// Gets the bool.
		/// </summary>
		/// <returns>The bool.</returns>
		public bool GetBool ()
		{
			// Any nonzero byte reads as true.
			bool value = BitConverter.ToBoolean (buffer, pos);
			this.pos += 1;

			return value;
		}

		/// <summary>
		/// Puts the short.
		/// </summary>
		/// <param name="value">Value.</param>
		public void PutShort (short value)
		{
			EnsureCapacity (2);
			byte[] bytes = BitConverter.GetBytes (value);
			Array.Copy (bytes, 0, this.buffer, this.pos, bytes.Length);
			this.pos += bytes.Length;
			if (this.size < this.pos)
				this.size = this.pos;
		}

		/// <summary>
		/// Gets the short.
		/// </summary>
		/// <returns>The short.</returns>
		public short GetShort ()
		{
			short value = BitConverter.ToInt16 (buffer, pos);
			this.pos += 2;

			return value;
		}

		/// <summary>
		/// Puts the int.
		/// </summary>
		/// <param name="value">Value.</param>
		public void PutInt (int value)
		{
			EnsureCapacity (4);
			byte[] bytes = BitConverter.GetBytes (value);
			Array.Copy (bytes, 0, this.buffer, this.pos, bytes.Length);
			this.pos += bytes.Length;
			if (this.size < this.pos)
				this.size = this.pos;
		}

		/// <summary>
		/// Gets the int.
		/// </summary>
		/// <returns>The int.</returns>
		public int GetInt ()
		{
			int value = BitConverter.ToInt32 (buffer, pos);
			this.pos += 4;

			return value;
		}

		/// <summary>
		/// Puts the long.
		/// </summary>
		/// <param name="value">Value.</param>
		public void PutLong (Int64 value)
		{
			EnsureCapacity (8);
			byte[] bytes = BitConverter.GetBytes (value);
			Array.Copy (bytes, 0, this.buffer, this.pos, bytes.Length);
			this.pos += bytes.Length;
			if (this.size < this.pos)
				this.size = this.pos;
		}

		/// <summary>
		/// Gets the long.
		/// </summary>
		/// <returns>The long.</returns>
		public Int64 GetLong ()
		{
			Int64 value = BitConverter.ToInt64 (buffer, pos);
			this.pos += 8;

			return value;
		}

		/// <summary>
		/// Puts the float.
		/// </summary>
		/// <param name="value">Value.</param>
		public void PutFloat (float value)
		{
			EnsureCapacity (4);
			byte[] bytes = BitConverter.GetBytes (value);
			Array.Copy (bytes, 0, this.buffer, this.pos, bytes.Length);
			this.pos += bytes.Length;
			if (this.size < this.pos)
				this.size = this.pos;
		}

		/// <summary>
		/// Gets the float.
		/// </summary>
		/// <returns>The float.</returns>
		public float GetFloat ()
		{
			float value = BitConverter.ToSingle (buffer, pos);
			this.pos += 4;

			return value;
		}

		/// <summary>
		/// Puts the double.
		/// </summary>
		/// <param name="value">Value.</param>
		public void PutDouble (double value)
		{
			EnsureCapacity (8);
			byte[] bytes = BitConverter.GetBytes (value);
			Array.Copy (bytes, 0, this.buffer, this.pos, bytes.Length);
			this.pos += bytes.Length;
			if (this.size < this.pos)
				this.size = this.pos;
		}

		/// <summary>
		/// Gets the double.
		/// </summary>
		/// <returns>The double.</returns>
		public double GetDouble ()
		{
			double value = BitConverter.ToDouble (buffer, pos);
			this.pos += 8;

			return value;
		}

		/// <summary>
		/// Puts the string.
		/// </summary>
		/// <param name="value">Value.</param>
		public void PutString (string value)
		{
			// A null string is written as empty, with length 0.
			if (null == value)
				value = string.Empty;

			//utf8 bytes count
			short len = (short)Encoding.UTF8.GetByteCount (value);

			// Reserves the 2-byte length and the data in one check, before PutShort advances the
			// position. The length counts UTF-8 bytes, so "é" counts as 2.
			EnsureCapacity (2 + len);
			this.PutShort (len);
			byte[] bytes = Encoding.UTF8.GetBytes (value);
			Array.Copy (bytes, 0, this.buffer, this.pos, bytes.Length);
			this.pos += bytes.Length;
			if (this.size < this.pos)
				this.size = this.pos;
		}

		/// <summary>
		/// Gets the string.
		/// </summary>
		/// <returns>The string.</returns>
		public string GetString ()
		{
			short len = GetShort ();
			// Zero length returns without touching the buffer.
			if (len == 0)
				return string.Empty;

			string value = Encoding.UTF8.GetString (buffer, pos, len);
			this.pos += len;

			return value;
		}
		#endregion

		/// <summary>
		/// Check writable capacity
		/// </summary>
		/// <param name="increament">Length of content to put</param>
		private void EnsureCapacity (int increament)
		{
			// Grows to at least double the capacity. For example, capacity 256 at position 250
			// needing 10 bytes becomes 512. Only the first size bytes are copied, and requests
			// past PACKET_MAX_LEN throw.
			if (this.Capability - this.Position >= increament)
				return;
			
			//推荐大小
			int length = Position + increament;
			if (length > PACKET_MAX_LEN)
				throw new Exception ("required buffer is too long to pck max length: " + PACKET_MAX_LEN);
			
			//选择大小
			int newLen = length > Capability * 2 ? length : Capability * 2;
			newLen = length > PACKET_MAX_LEN ? PACKET_MAX_LEN : newLen;

			byte[] newBuf = new byte[newLen];
			Array.Copy (this.buffer, newBuf, size);
			this.buffer = newBuf;
		}
	}// end packet
}
