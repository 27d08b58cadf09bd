/*
 * Holds one string key and value, read and written as two strings with the key first.
 */
using System;
using Common.Net.Simple;

namespace Game
{
    public class StringKVWrap : IWrapper
    { 
        public String Key;
        public String Value;

        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            // The order matters, because swapping these reads swaps keys and values.
            Key = pck.GetString();
            Value = pck.GetString();
        }

        public void Encode(Packet pck)
        {
            pck.PutString(Key);
            pck.PutString(Value);
        }
        #endregion
    };
}
