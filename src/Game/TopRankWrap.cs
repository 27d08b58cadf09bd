/*
 * Holds one leaderboard entry: a UID, a name, an icon ID and an open-ended array of int values,
 * written in that order.
 */
using System;
using Common.Net.Simple;

namespace Game
{
    public class TopRankWrap : IWrapper
    { 
        public String                    UID;
        public String                    Name;
        public Int32                     IconID;
        /// <summary>
        /// Data's length travels on the wire, so entries can carry different numbers of values;
        /// this class gives no meaning to any index.
        /// </summary>
        public Int32[]                   Data;

        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            UID                  = pck.GetString();
            Name                 = pck.GetString();
            IconID               = pck.GetInt();
            Data                 = new Int32[pck.GetShort()];
            for (Int32 i = 0; i < Data.Length; i++)
                Data[i]          = pck.GetInt();
        }

        public void Encode(Packet pck)
        {
            pck.PutString(UID);
            pck.PutString(Name);
            pck.PutInt(IconID);
            // Null Data is written as count 0 and becomes an empty array after decoding.
            if (Data == null)
            {
                pck.PutShort(0);
            }
            else
            {
                pck.PutShort((Int16)Data.Length);
                for (Int32 i = 0; i < Data.Length; i++)
                    pck.PutInt(Data[i]);
            };
        }
        #endregion
    } 
}
