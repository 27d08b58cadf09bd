/*
 * Holds a MessagePack extension value: a type code, which the constructor limits to 0..127 and
 * otherwise rejects with MessagePackException, plus its raw bytes. ToString prints the type and a
 * preview of the data.
 */
using System;
using UnityEngine;
using System.Linq;

namespace Common.Net.Gemini
{
	/// <summary>
	/// Ext用于对数据补充描述
	/// </summary>
	class Ext
	{
		private int mType;
		private byte[] mData;

		public Ext(int type, byte[] data)
		{
			if (type < 0 || type > 127)
			{
				throw new MessagePackException(string.Format("[ Ext ]Unknown type:{0}.", type));
			}
			this.mType = type;
			this.mData = data;
		}

		public byte[] Data
		{
			get
			{
				return this.mData;
			}
		}

		public int Type
		{
			get
			{
				return this.mType;
			}
		}

		public override string ToString()
		{
			var toStr = new System.Text.StringBuilder();
			toStr.Append(string.Format("Ext(Type:{0},Data:",this.mType));
			// At most the first eight bytes print, as space-separated decimals; a 10-byte payload
			// shows eight values and then "...".
			for (int i = 0; i < Mathf.Min(this.mData.Length, 8); i++)
			{
                if (i > 0)
				    toStr.Append(" ");
				toStr.Append(this.mData[i]);
			}
			if (this.mData.Length > 8)
			{
				toStr.Append("...");
			}
			return toStr.ToString();
		}
	}
}
