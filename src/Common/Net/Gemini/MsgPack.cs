/*
 * Encodes values built from strings, booleans, numbers, lists, string-keyed dictionaries and Ext
 * into MessagePack bytes, and decodes such bytes back. Each public static method creates a fresh
 * _Serializer or _Parser, so no state is shared between calls. _Serializer walks the value
 * recursively through _packb, which picks a per-type writer. Each writer appends a type code, any
 * big-endian length or value bytes, and the payload to one MemoryStream. _Parser holds a byte
 * array and a read offset, and _unpackb reads one type code and dispatches to a reader that
 * consumes exactly the bytes it needs. Arrays and maps recurse and come back as List<object> and
 * Dictionary<string, object>.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace Common.Net.Gemini
{
	public class MsgPack
	{
		public MsgPack ()
		{
		}

		/// <summary>
		/// Returns the packed bytes as an ISO-8859-1 string with one char per byte, which
		/// Deserialize(string) turns back into the same bytes.
		/// </summary>
		public static string Serialize (object obj)
		{
			return _Serializer.Serialize (obj);
		}

		public static byte[] SerializeBytes (object obj)
		{
			return _Serializer.SerializeBytes (obj);
		}

		/// <summary>
		/// Expects a string produced by Serialize; only the first encoded value is read and any
		/// bytes after it are left unread.
		/// </summary>
		public static object Deserialize (string stream)
		{
			return _Parser.Deserialize (stream);
		}

		public static object DeserializeBytes (byte[] stream)
		{
			return _Parser.Deserialize (stream);
		}


		sealed class _Serializer
		{
			/// <summary>
			/// Single-use output buffer: _SerializeBytes disposes it and sets it to null, so each
			/// instance packs exactly one value.
			/// </summary>
			MemoryStream stream;

			_Serializer ()
			{
				stream = new MemoryStream ();
			}

			public static string Serialize (object obj)
			{
				_Serializer serializer = new _Serializer ();
				return serializer.SerializeValue (obj);
			}

			public static byte[] SerializeBytes (object obj)
			{
				_Serializer serializer = new _Serializer ();
				return serializer._SerializeBytes (obj);
			}

			/// <summary>
			/// Packs the whole value, copies the written bytes out, then releases the stream, which
			/// ties one call to one instance.
			/// </summary>
			public byte[] _SerializeBytes (object obj)
			{
				_packb (obj);
				byte[] buffer = stream.ToArray ();
				stream.Dispose ();
				stream = null;
				return buffer;
			}

			public string SerializeValue (object obj)
			{
				byte[] buffer = _SerializeBytes (obj);
				// ISO-8859-1 maps each of the 256 byte values to its own char, so no byte is lost
				// in the string form.
				return Encoding.GetEncoding ("iso-8859-1").GetString (buffer);
			}

			void _pack_nil ()
			{
				byte[] buffer = BitConverter.GetBytes (0xc0);
				stream.Write (buffer, 0, 1);
			}

			/// <summary>
			/// Writes one byte: the first of BitConverter's four bytes for the int, which is its
			/// low-order byte on a little-endian host.
			/// </summary>
			void _pack_byte (int code)
			{
				byte[] buffer = BitConverter.GetBytes (code);
				stream.Write (buffer, 0, 1);
			}

			/// <summary>
			/// Writes the low-order offset bytes of value, most significant first:
			/// HostToNetworkOrder puts the high byte at the front, so the tail of the array holds
			/// the low end. For example, 300 with offset 2 becomes 00 00 01 2C, and 01 2C is
			/// written.
			/// </summary>
			void _pack_bytes (int value, int offset)
			{
				byte[] buffer = BitConverter.GetBytes (IPAddress.HostToNetworkOrder (value));
				stream.Write (buffer, buffer.Length - offset, offset);
			}

			void _pack_bytes (long value, int offset)
			{
				byte[] buffer = BitConverter.GetBytes (IPAddress.HostToNetworkOrder (value));
				stream.Write (buffer, buffer.Length - offset, offset);
			}

			/// <summary>
			/// Picks the smallest integer form for the range of v. For negatives, -32..-1 become a
			/// single byte whose two's-complement bits already start with 111, and -128..-33 use
			/// 0xd0 plus one byte, followed by the 16-, 32- and 64-bit forms. For non-negatives,
			/// 0..127 are one byte, 200 becomes cc c8 and 300 becomes cd 01 2c.
			/// </summary>
			void _pack_long (long v)
			{
				if (v < 0) {
					if (v >= -(1 << 5)) {   //int fixed, negative small int [111xxxxx]
						_pack_bytes (v, sizeof(byte));
					} else if (v >= -UnityEngine.Mathf.Pow (2, 7)) {
						_pack_byte (0xd0);  //int 8 [11010000]
						_pack_bytes (v, sizeof(byte));
					} else if (v >= -UnityEngine.Mathf.Pow (2, 15)) {
						_pack_byte (0xd1);  //int 16 [11010001]
						_pack_bytes (v, sizeof(short));
					} else if (v >= -UnityEngine.Mathf.Pow (2, 31)) {
						_pack_byte (0xd2);  //int 32 [11010010]
						_pack_bytes (v, sizeof(int));
					} else if (v >= -UnityEngine.Mathf.Pow (2, 63)) {
						_pack_byte (0xd3);  //int 64 [11010011]
						_pack_bytes (v, sizeof(long));
					} else {
						throw new MessagePackException ("[ _pack_long ]huge signed int");
					}
				} else {
					if (v <= (1 << 7) - 1) { //int fixed, positive small int [0xxxxxxx]
						_pack_bytes (v, sizeof(byte));
					} else if (v <= UnityEngine.Mathf.Pow (2, 8) - 1) { //uint fixed, positive small int
						_pack_byte (0xcc);  //uint 8 [11001100]
						_pack_bytes (v, sizeof(byte));
					} else if (v <= UnityEngine.Mathf.Pow (2, 16) - 1) {
						_pack_byte (0xcd);  //uint 16 [11001101]
						_pack_bytes (v, sizeof(short));
					} else if (v <= UnityEngine.Mathf.Pow (2, 32) - 1) {
						_pack_byte (0xce);  //uint 32 [11001110]
						_pack_bytes (v, sizeof(int));
					} else if (v <= UnityEngine.Mathf.Pow (2, 64) - 1) {
						_pack_byte (0xcf);  //uint 64 [11001111]
						_pack_bytes (v, sizeof(long));
					} else {
						throw new MessagePackException ("[ _pack_long ]huge unsigned int");
					}
				}
			}

			void _pack_boolean (bool b)
			{
				if (b) {
					_pack_byte (0xc3); //[11000011]
				} else {
					_pack_byte (0xc2); //[11000010]
				}
			}

			/// <summary>
			/// BitConverter returns four bytes for a float, so the 0xca header is the one taken.
			/// The bytes are then reversed so that, on a little-endian host, the most significant
			/// byte comes first, as _Parser reads it.
			/// </summary>
			void _pack_float (float f)
			{
				byte[] buffer = BitConverter.GetBytes (f);
				if (buffer.Length == sizeof(float)) {
					_pack_byte (0xca); //float 32
				} else {
					_pack_byte (0xcb); //float 64
				}
				Array.Reverse (buffer);
				stream.Write (buffer, 0, buffer.Length);
			}

			void _pack_double (double d)
			{
				byte[] buffer = BitConverter.GetBytes (d);
				_pack_byte (0xcb); //float 64
				Array.Reverse (buffer);
				stream.Write (buffer, 0, buffer.Length);
			}

			/// <summary>
			/// Length is counted in UTF-8 bytes, not chars. Up to 31 bytes the length sits in the
			/// low five bits of the header, so "abc" is written a3 61 62 63. Longer strings get a
			/// str 8, 16 or 32 code followed by a separate length.
			/// </summary>
			void _pack_string (string s)
			{
				byte[] buf = Encoding.UTF8.GetBytes (s);
				if (buf.Length <= 31) {
					_pack_byte (0xa0 | buf.Length); //fixstr [101xxxxx]
				} else if (buf.Length <= UnityEngine.Mathf.Pow (2, 8) - 1) {
					_pack_byte (0xd9);  //str 8 [11011001]
					_pack_byte (buf.Length);
				} else if (buf.Length <= UnityEngine.Mathf.Pow (2, 16) - 1) {
					_pack_byte (0xda);  //str 16 [11011010]
					_pack_bytes (buf.Length, sizeof(short));
				} else if (buf.Length <= (long)(UnityEngine.Mathf.Pow (2, 32) - 1)) {
					_pack_byte (0xdb);  //str 32 [11011011]
					_pack_bytes (buf.Length, sizeof(int));
				} else {
					throw new MessagePackException ("[ _pack_string ]huge string");
				}
				stream.Write (buf, 0, buf.Length);
			}

			/// <summary>
			/// Same as _pack_string but for the older raw layout, which has no one-byte length
			/// form, so lengths from 32 to 65535 take 0xda and a two-byte length.
			/// </summary>
			void _pack_oldspec_raw (string s)
			{
				byte[] buf = Encoding.UTF8.GetBytes (s);

				if (buf.Length <= 31) {
					_pack_byte (0xa0 | buf.Length); //fixraw [101xxxxx]
				} else if (buf.Length <= UnityEngine.Mathf.Pow (2, 16) - 1) {
					_pack_byte (0xda);  //raw 16 [11011010]
					_pack_bytes (buf.Length, sizeof(short));
				} else if (buf.Length <= (long)(UnityEngine.Mathf.Pow (2, 32) - 1)) {
					_pack_byte (0xdb);  //raw 32 [11011011]
					_pack_bytes (buf.Length, sizeof(int));
				} else {
					throw new MessagePackException ("[ _pack_oldspec_raw ]huge string");
				}

				stream.Write (buf, 0, buf.Length);
			}

			void _pack_binary (byte[] b)
			{
				if (b.Length <= UnityEngine.Mathf.Pow (2, 8) - 1) {
					_pack_byte (0xc4); //bin 8 [11000100]
					_pack_byte (b.Length);
				} else if (b.Length <= UnityEngine.Mathf.Pow (2, 16) - 1) {
					_pack_byte (0xc5);  //bin 16 [11000101]
					_pack_bytes (b.Length, sizeof(short));
				} else if (b.Length <= (long)(UnityEngine.Mathf.Pow (2, 32) - 1)) {
					_pack_byte (0xc6);  //bin 32 [11000110]
					_pack_bytes (b.Length, sizeof(int));
				} else {
					throw new MessagePackException ("[ _pack_binary ]huge binary");
				}

				stream.Write (b, 0, b.Length);
			}

			/// <summary>
			/// Payload sizes 1, 2, 4, 8 and 16 take a fixext code with no length field. Any other
			/// size writes its length after an ext 8, 16 or 32 code; a 3-byte payload, for example,
			/// gives c7 03. Then come the type byte (low eight bits of Type) and the raw data, in
			/// the order _unpack_ext reads them.
			/// </summary>
			void _pack_ext (Ext ext)
			{
				switch (ext.Data.Length) {
				case 1:
					_pack_byte (0xd4);  //fixext 1 stores an integer and a byte array whose length is 1 byte [11010100]
					break;
				case 2:
					_pack_byte (0xd5);  //fixext 2 stores an integer and a byte array whose length is 2 bytes [11010101]
					break;
				case 4:
					_pack_byte (0xd6);  //fixext 4 stores an integer and a byte array whose length is 4 bytes [11010110]
					break;
				case 8:
					_pack_byte (0xd7);  //fixext 8 stores an integer and a byte array whose length is 8 bytes [11010111]
					break;
				case 16:
					_pack_byte (0xd8);  //fixext 16 stores an integer and a byte array whose length is 16 bytes [11011000]
					break;
				default:
					if (ext.Data.Length < UnityEngine.Mathf.Pow (2, 8) - 1) {
						_pack_byte (0xc7);  //ext 8 stores an integer and a byte array whose length is up to 2^8-1 bytes [11000111]
						_pack_byte (ext.Data.Length);
					} else if (ext.Data.Length < UnityEngine.Mathf.Pow (2, 16) - 1) {
						_pack_byte (0xc8);  //ext 16 stores an integer and a byte array whose length is up to 2^16-1 bytes [11001000]
						_pack_bytes (ext.Data.Length, sizeof(short));
					} else if (ext.Data.Length < UnityEngine.Mathf.Pow (2, 32) - 1) {
						_pack_byte (0xc9);  //ext 32 stores an integer and a byte array whose length is up to 2^32-1 bytes [11001001]
						_pack_bytes (ext.Data.Length, sizeof(int));
					} else {
						throw new MessagePackException ("[ _pack_ext ]huge ext data");
					}
					break;
				}
				_pack_byte (ext.Type & 0xff);
				stream.Write (ext.Data, 0, ext.Data.Length);
			}

			/// <summary>
			/// Counts up to 15 go into the low four bits of the header, so three items give 0x93.
			/// Larger counts are written as 0xdd with a four-byte count. Each element is then
			/// packed recursively, so nested lists and maps follow in place.
			/// </summary>
			void _pack_array (IList list)
			{
				if (list.Count <= 0xf) {
					_pack_byte (0x9 << 4 | list.Count);   //fixarray [1001xxxx]
				} else if (list.Count <= UnityEngine.Mathf.Pow (2, 16) - 1) {
					_pack_byte (0xdd);  //array 32 [11011101]
					_pack_bytes (list.Count, sizeof(int));
				} else if (list.Count <= UnityEngine.Mathf.Pow (2, 32) - 1) {
					_pack_byte (0xdd);  //array 32 [11011101]
					_pack_bytes (list.Count, sizeof(int));
				} else {
					throw new MessagePackException ("[ _pack_array ]huge array");
				}

				for (int i = 0; i < list.Count; i++) {
					_packb (list [i]);
				}
			}

			/// <summary>
			/// The header follows the same rules as _pack_array, using 0x8 and 0xdf. The foreach
			/// casts every key to string, so a map with non-string keys throws
			/// InvalidCastException. Each key is written immediately before its value.
			/// </summary>
			void _pack_map (IDictionary map)
			{
				if (map.Count <= 0xf) {
					_pack_byte (0x8 << 4 | map.Count); //fixmap [1000xxxx]
				} else if (map.Count <= UnityEngine.Mathf.Pow (2, 16) - 1) {
					_pack_byte (0xdf);  //map 32 [11011111]
					_pack_bytes (map.Count, sizeof(int));
				} else if (map.Count <= UnityEngine.Mathf.Pow (2, 32) - 1) {
					_pack_byte (0xdf);  //map 32 [11011111]
					_pack_bytes (map.Count, sizeof(int));
				} else {
					throw new MessagePackException ("[ _pack_map ]huge map");
				}

				foreach (string k in map.Keys) {
					_packb (k);
					_packb (map [k]);
				}
			}

			/// <summary>
			/// Dispatches on the runtime type. A char is sent as a one-character string, and an int
			/// is widened to long so both share _pack_long's smallest-form choice. Any type not
			/// listed, such as short, byte or decimal, throws MessagePackException.
			/// </summary>
			void _packb (object o)
			{
				if (o == null) {
					_pack_nil ();
				} else if (o is string) {
					_pack_string (o as string);
				} else if (o is bool) {
					_pack_boolean ((bool)o);
				} else if (o is IList) {
					_pack_array ((IList)o);
				} else if (o is IDictionary) {
					_pack_map ((IDictionary)o);
				} else if (o is char) {
					_pack_string (o.ToString ());
				} else if (o is float) {
					_pack_float ((float)o);
				} else if (o is double) {
					_pack_double ((double)o);
				} else if (o is int) {
					_pack_long ((int)o);
				} else if (o is long) {
					_pack_long ((long)o);
				} else if (o is Ext) {
					_pack_ext ((Ext)o);
				} else {
					throw new MessagePackException (string.Format ("[ _packb ]unsupported type:{0}.", o.GetType ()));
				}
			}
		}


		/// <summary>
		/// Stateful reader whose only state is mStream and mOffset, both advanced by readBytes, so
		/// the unpack methods must consume bytes in exactly the order they were written.
		/// </summary>
		sealed class _Parser
		{
			int mOffset;
			byte[] mStream;

			public _Parser ()
			{ 
			}

			public static object Deserialize (string stream)
			{
				_Parser parser = new _Parser ();
				return parser.DeSerializeValue (stream);
			}

			public static object Deserialize (byte[] stream)
			{
				_Parser parser = new _Parser ();
				return parser.DeSerializeValue (stream);
			}

			/// <summary>
			/// Returns the next n bytes and advances mOffset, throwing if fewer than n remain. On
			/// little-endian hosts multi-byte numbers are reversed so BitConverter reads them as
			/// big-endian. Strings, binary and ext data pass reverse=false to keep their order.
			/// </summary>
			byte[] readBytes (int n, bool reverse = true)
			{
				if (n < 0 || n > mStream.Length - mOffset) {
					throw new MessagePackException ("[ readValue ]Insufficien Data");
				}
				byte[] value = new byte[n];
				for (int i = 0; i < n; i++) {
					value [i] = mStream [mOffset + i];
				}
				mOffset += n;

				if (n > 1 && reverse == true && BitConverter.IsLittleEndian) {
					Array.Reverse (value);
				}

				return value;
			}

			byte readCode ()
			{
				byte[] v = readBytes (1, true);
				return v [0];
			}

			/// <summary>
			/// Rejects a count that cannot fit in the remaining bytes before any loop runs, using
			/// the smallest encoding of one item. For a map with 2 bytes per entry and 10 bytes
			/// left, a count of 6 fails because 10 / 2 = 5.
			/// </summary>
			void checkCount (int count, int minBytesEach)
			{
				if (count < 0 || count > (mStream.Length - mOffset) / minBytesEach) {
					throw new MessagePackException (string.Format ("[ checkCount ]invalid count:{0}, offset:{1}.", count, mOffset));
				}
			}

			/// <summary>
			/// Binds the buffer, decodes one value from offset 0, then clears the state; trailing
			/// bytes are not examined.
			/// </summary>
			object DeSerializeValue (byte[] stream)
			{
				mStream = stream;
				mOffset = 0;
				object o = _unpackb ();
				mStream = null;
				mOffset = 0;
				return o;
			}

			object DeSerializeValue (string stream)
			{
				// ISO-8859-1 turns each char back into its original byte, undoing SerializeValue.
				mStream = Encoding.GetEncoding ("iso-8859-1").GetBytes (stream);
				mOffset = 0;
				return _unpackb ();
			}

			object _unpackb ()
			{
				// The first byte decides the type, and each range tested below hands off to the
				// matching reader. The fixint codes 0x00..0x7f and 0xe0..0xff carry their value in
				// the code itself, so nothing more is read for them.
				int code = readCode ();

				if ((code >= 0x00 && code <= 0x7f) || //int fixed,  positive small int
				    (code >= 0xcc && code <= 0xcf) || //uint16 8 32 64
				    (code >= 0xd0 && code <= 0xd3) || //int 8 16 32 64
				    (code >= 0xe0 && code <= 0xff)) {   //int fixed,  negative small int
					return _unpack_integer (code);
				}

				if ((code >= 0x80 && code <= 0x8f) || //fixmap
				    (code == 0xde || code == 0xdf)) {   //map 16 32
					return _unpack_map (code);
				}

				if ((code >= 0x90 && code <= 0x9f) || //fixarry
				    (code == 0xdc || code == 0xdd)) {   //array 16 32
					return _unpack_array (code);
				}

				if ((code >= 0xa0 && code <= 0xbf) || //fixstr
				    (code >= 0xd9 && code <= 0xdb)) {   //str 8 16 32
					return _unpack_string (code);
				}

				if (code == 0xc0) {     //nil
					return _unpack_nil (code);
				}
				if (code == 0xc1) {     //reserved
					return _unpack_reserved (code);
				}
				if (code == 0xc2 || code == 0xc3) {  //bool false true
					return _unpack_boolean (code);
				}

				if (code >= 0xc4 && code <= 0xc6) {  //bin 8 16 32
					return _unpack_binary (code);
				}

				if ((code >= 0xc7 && code <= 0xc9) ||//ext 8 16 32
				    (code >= 0xd4 && code <= 0xd8)) {  //fixext 1 2 4 8 16
					return _unpack_ext (code);
				}

				if (code == 0xca) {     //float 
					return _unpack_float (code);
				}
				if (code == 0xcb) {     //double
					return _unpack_double (code);
				}

				throw new MessagePackException (string.Format ("[ _unpackb ]unsupported code: {0}.", code));
			}

			float _unpack_float (int code)
			{
				if (code == 0xca) {
					byte[] tbuf = readBytes (sizeof(float));
					return BitConverter.ToSingle (tbuf, 0);
				} else {
					throw new MessagePackException (string.Format ("[ _unpack_float ]logic error, not float. code:{0}, offset:{1}.", code, mOffset));
				}
			}

			double _unpack_double (int code)
			{
				if (code == 0xcb) {
					byte[] tbuf = readBytes (sizeof(double));
					return BitConverter.ToDouble (tbuf, 0);
				} else {
					throw new MessagePackException (string.Format ("[ _unpack_double ]logic error, not float. code:{0}, offset:{1}.", code, mOffset));
				}
			}

			Ext _unpack_ext (int code)
			{
				int count;
				Ext ext = null;
				if (code == 0xd4) {
					count = 1;
				} else if (code == 0xd5) {
					count = 2;
				} else if (code == 0xd6) {
					count = 4;
				} else if (code == 0xd7) {
					count = 8;
				} else if (code == 0xd8) {
					count = 16;
				} else if (code == 0xc7) {
					count = readBytes (1) [0];
				} else if (code == 0xc8) {
					count = BitConverter.ToUInt16 (readBytes (sizeof(short)), 0);
				} else if (code == 0xc9) {
					count = BitConverter.ToInt32 (readBytes (sizeof(int)), 0);
				} else {
					throw new MessagePackException (string.Format ("[ _unpack_binary ]logic error, not string. code:{0}, offset:{1}.", code, mOffset));
				}

				// C# evaluates arguments left to right, so the type byte is read before the data,
				// matching the order _pack_ext writes them.
				ext = new Ext (readBytes (1) [0], readBytes (count, false));

				return ext;
			}

			/// <summary>
			/// Reads a bin payload with a 1-, 2- or 4-byte length and returns it decoded as UTF-8
			/// text rather than as a byte array.
			/// </summary>
			string _unpack_binary (int code)
			{
				int count;
				if (code == 0xc4) {
					count = readBytes (1) [0];
				} else if (code == 0xc5) {
					count = BitConverter.ToUInt16 (readBytes (sizeof(short)), 0);
				} else if (code == 0xc6) {
					count = BitConverter.ToInt32 (readBytes (sizeof(int)), 0);
				} else {
					throw new MessagePackException (string.Format ("[ _unpack_binary ]logic error, not string. code:{0}, offset:{1}.", code, mOffset));
				}

				return Encoding.UTF8.GetString (readBytes (count, false));
			}

			bool _unpack_boolean (int code)
			{
				if (code == 0xc3) {
					return true;
				} else if (code == 0xc2) {
					return false;
				} else {
					throw new MessagePackException (string.Format ("[ _unpack_boolean ]logic error, not boolean. code:{0}, offset:{1}.", code, mOffset));
				}
			}

			object _unpack_reserved (int code)
			{
				throw new MessagePackException (string.Format ("[ _unpack_reserved ]logic or reserved error. code:{0}, offset:{1}.", code, mOffset));
			}

			object _unpack_nil (int code)
			{
				if (code == 0xc0) {
					return null;
				} else {
					throw new MessagePackException (string.Format ("[ _unpack_nil ]logic error, not boolean. code:{0}, offset:{1}.", code, mOffset));
				}
			}

			string _unpack_string (int code)
			{
				int count;
				// fixstr keeps the length in the low five bits, so 0xa5 means five bytes follow.
				if ((code & 0xe0) == 0xa0) {
					count = code & ~0xe0;
				} else if (code == 0xd9) {
					count = readBytes (1) [0];
				} else if (code == 0xda) {
					count = BitConverter.ToUInt16 (readBytes (sizeof(short)), 0);
				} else if (code == 0xdb) {
					count = BitConverter.ToInt32 (readBytes (sizeof(int)), 0);
				} else {
					throw new MessagePackException (string.Format ("[ _unpack_string ]logic error, not string. code:{0}, offset:{1}.", code, mOffset));
				}

				string value = Encoding.UTF8.GetString (readBytes (count, false));
				return value;
			}

			List<object> _unpack_array (int code)
			{
				int count;
				List<object> value = new List<object> ();

				// fixarray keeps the element count in the low four bits, so 0x93 means three
				// elements.
				if ((code & 0xf0) == 0x90) {
					count = code & ~0xf0;
				} else if (code == 0xdc) {
					count = BitConverter.ToUInt16 (readBytes (sizeof(short)), 0);
				} else if (code == 0xdd) {
					count = BitConverter.ToInt32 (readBytes (sizeof(int)), 0);
				} else {
					throw new MessagePackException (string.Format ("[ _unpack_array ]logic error, not array. code:{0}, offset:{1}.", code, mOffset));
				}

				checkCount (count, 1);

				for (int i = 0; i < count; i++) {
					value.Add (_unpackb ());
				}

				return value;
			}

			Dictionary<string, object> _unpack_map (int code)
			{
				int count;
				string key;
				Dictionary<string, object> map = new Dictionary<string, object> ();

				if ((code & 0xf0) == 0x80) {
					count = code & ~0xf0;
				} else if (code == 0xde) {
					count = BitConverter.ToUInt16 (readBytes (sizeof(short)), 0);
				} else if (code == 0xdf) {
					count = BitConverter.ToInt32 (readBytes (sizeof(int)), 0);
				} else {
					throw new MessagePackException (string.Format ("[ _unpack_map ]logic error, not map. code:{0}, offset:{1}.", code, mOffset));
				}

				// Each map entry takes at least one key byte and one value byte.
				checkCount (count, 2);

				for (int i = 0; i < count; i++) {
					// A key may be any decoded value and is turned into a string with ToString. A
					// repeated key throws, so a later value never replaces an earlier one.
					key = _unpackb ().ToString ();
					if (key == null || map.ContainsKey (key)) {
						throw new MessagePackException (string.Format ("[ _unpack_map ]logic error, unknown key:{2}. code:{0}, offset:{1}.", code, mOffset, key));
					}
					object obj = _unpackb ();
					map [key] = obj;
				}

				return map;
			}

			/// <summary>
			/// Negative fixint and int 8 rebuild the value from the two's-complement byte: 0xff
			/// gives -(0x00 + 1) = -1, and 0xe0 gives -(0x1f + 1) = -32. Larger forms decode the
			/// big-endian bytes with BitConverter after readBytes has reversed them, and uint 64 is
			/// cast to long.
			/// </summary>
			long _unpack_integer (int code)
			{
				if ((code & 0xe0) == 0xe0) {
					return -((~code & 0xff) + 1);
				}

				if ((code & 0x80) == 0) {
					return code;
				}

				if (code == 0xd0) {
					byte[] tbuf = readBytes (sizeof(byte));
					return -((~tbuf [0] & 0xff) + 1);
				}

				if (code == 0xcc) {
					return readBytes (sizeof(byte)) [0];
				}

				if (code == 0xd1) {
					return BitConverter.ToInt16 (readBytes (sizeof(short)), 0);
				}

				if (code == 0xcd) {
					return BitConverter.ToUInt16 (readBytes (sizeof(short)), 0);
				}

				if (code == 0xd2) {
					return BitConverter.ToInt32 (readBytes (sizeof(int)), 0);
				}

				if (code == 0xce) {
					return BitConverter.ToUInt32 (readBytes (sizeof(int)), 0);
				}

				if (code == 0xd3) {
					return BitConverter.ToInt64 (readBytes (sizeof(long)), 0);
				}

				if (code == 0xcf) {
					return (long)BitConverter.ToUInt64 (readBytes (sizeof(long)), 0);
				}

				throw new MessagePackException (string.Format ("[ _unpack_integer ]logic error, not integer. code:{0}, offset:{1}.", code, mOffset));
			}
		}
	}
}
