/*
 * Converts between boxed values and Packet's untagged byte layout, and builds outgoing packets.
 * Pack and Unpack must handle types in matching order, because the packet carries no type markers.
 * Arrays are written as a short count followed by their elements, each handled recursively.
 */
using System;

namespace Common.Net.Simple
{
	public class PackUtil
	{
		public PackUtil ()
		{
		}

		/// <summary>
		/// The caller supplies the expected type. An IWrapper type needs a parameterless
		/// constructor, which Activator uses before Decode reads the wrapper's fields.
		/// </summary>
		public static object Unpack (Type type, Packet pack)
		{
			if (type == typeof(int)) {
				return pack.GetInt ();
			} else if (type == typeof(long)) {
				return pack.GetLong ();
			} else if (type == typeof(short)) {
				return pack.GetShort ();
			} else if (type == typeof(bool)) {
				return pack.GetBool ();
			} else if (type == typeof(float)) {
				return pack.GetFloat ();
			} else if (type == typeof(double)) {
				return pack.GetDouble ();
			} else if (type == typeof(string)) {
				return pack.GetString ();
			} else if (typeof(IWrapper).IsAssignableFrom (type)) {
				IWrapper wrapper = Activator.CreateInstance (type) as IWrapper;
				wrapper.Decode (pack);
				return wrapper;
			} else if (type.IsArray) {
				// A negative count is rejected before allocation, and a count of zero yields an
				// empty array.
				short size = pack.GetShort ();
				if (size < 0)
					throw new Exception ("invalid packet array size: " + size);
				Type elType = type.GetElementType ();
				Array arry = Array.CreateInstance (elType, size);
				for (int i = 0; i < arry.Length; i++) {
					arry.SetValue (Unpack (elType, pack), i);
				}

				return arry;
			} else
				throw new Exception ("invalid packet argument type: " + type);
		}

		public static void Pack (Packet pack, object val)
		{
			Type type = val.GetType ();
			if (type == typeof(int)) {
				pack.PutInt ((int)val);
			} else if (type == typeof(long)) {
				pack.PutLong ((long)val);
			} else if (type == typeof(short)) {
				pack.PutShort ((short)val);
			} else if (type == typeof(bool)) {
				pack.PutBool ((bool)val);
			} else if (type == typeof(float)) {
				pack.PutFloat ((float)val);
			} else if (type == typeof(double)) {
				pack.PutDouble ((double)val);
			} else if (type == typeof(string)) {
				pack.PutString (val as string);
			} else if (typeof(IWrapper).IsAssignableFrom (type)) {
				IWrapper wrapper = val as IWrapper;
				wrapper.Encode (pack);
			} else if (type.IsArray) {
				Array arry = (Array)val;
				if (null == arry) {
					pack.PutShort (0);
					return;
				}
				// The length goes through Pack as a short, so it is written with PutShort, just as
				// Unpack reads it with GetShort.
				Pack (pack, (short)arry.Length);
				for (int i = 0; i < arry.Length; i++) {
					Pack (pack, arry.GetValue (i));
				}
			} else {
				throw new Exception ("invalid packet argument type:" + type);
			}
		}

		/// <summary>
		/// Layout is seqID, then opcode, then each argument in order. Null arguments are logged and
		/// skipped, so the receiver sees one value fewer for each. Rewind moves the position back
		/// to 0 so the packet is read from its header.
		/// </summary>
		public static Packet CreatePacket (short seqID, short opcode, object[] args)
		{
			Packet pack = new Packet ();
			pack.PutShort (seqID);
			pack.PutShort (opcode);
			if (args != null) {
				for (int i = 0; i < args.Length; i++) {
					object arg = args [i];
					if (arg == null) {
						//参数为空的情况，打印出具体的opcode
						Log.Logger.Error ("CallServer, arg is null, opcode=" + opcode);
						continue;
					}
					PackUtil.Pack (pack, arg);
				}
			}
			pack.Rewind ();
			return pack;
		}
	}
}
