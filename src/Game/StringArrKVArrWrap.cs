/*
 * Nests a second level of key-value lists: a 16-bit count of StringKVArrWrap entries, each
 * carrying its own count and pairs.
 */
using System;
using Common.Net.Simple;

namespace Game
{
    public class StringArrKVArrWrap : IWrapper
    { 
        public StringKVArrWrap[] StringMap;

        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            // A count of 0 gives an empty outer array, and each inner entry then reads its own
            // count and pairs.
            StringMap = new StringKVArrWrap[pck.GetShort()];
            for (Int32 i = 0; i < StringMap.Length; i++)
            {
                StringMap[i] = new StringKVArrWrap();
                StringMap[i].Decode(pck);
            }
        }

        public void Encode(Packet pck)
        {
            // A null outer array is written as count 0 and comes back as an empty array.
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
