/*
 * Sends a list of string key-value pairs as a 16-bit count followed by each pair's key and value.
 */
using System;
using Common.Net.Simple;

namespace Game
{
    public class StringKVArrWrap : IWrapper
    { 
        /// <summary>
        /// This is an array, not a map: duplicate keys are kept as separate entries, and no lookup
        /// is done.
        /// </summary>
        public StringKVWrap[] StringMap;

        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            StringMap = new StringKVWrap[pck.GetShort()];
            for (Int32 i = 0; i < StringMap.Length; i++)
            {
                StringMap[i] = new StringKVWrap();
                StringMap[i].Decode(pck);
            }
        }

        public void Encode(Packet pck)
        {
            // A null array is written as an empty list.
            if (StringMap == null)
            {
                pck.PutShort(0);
            }
            else
            {
                pck.PutShort((Int16)StringMap.Length);
                for (Int32 i = 0; i < StringMap.Length; i++)
                    StringMap[i].Encode(pck);
            }
        }
        #endregion
    };
}
