/*
 * Holds one player's ranking entry and writes it as a name followed by shorts and ints in
 * declaration order.
 */
using System;
using Common.Net.Simple;

namespace Game
{
    public class RankWrap : IWrapper
    { 
        public String              Name;
        /// <summary>
        /// SkinID and IconID are shorts here, unlike the Int32 IDs in PlayerWrap, so they only hold
        /// values up to 32767 in this record.
        /// </summary>
        public Int16               GroupID;
        public Int16               SkinID;
        public Int32               Length;
        public Int16               Rank;
        public Int16               Kill;
        public Int16               Dead;
        public Int32               Score;
        public Int16               IconID;

        #region 序列化和反序列化
        /// <summary>
        /// Decode and Encode share one order and width for every field: Length and Score are the
        /// only 32-bit numbers, and every other number is 16-bit.
        /// </summary>
        public void Decode(Packet pck)
        {
            Name                 = pck.GetString();
            GroupID              = pck.GetShort();
            SkinID               = pck.GetShort();
            Length               = pck.GetInt();
            Rank                 = pck.GetShort();
            Kill                 = pck.GetShort();
            Dead                 = pck.GetShort();
            Score                = pck.GetInt();
            IconID               = pck.GetShort();
        }

        public void Encode(Packet pck)
        {
            pck.PutString(Name);
            pck.PutShort(GroupID);
            pck.PutShort(SkinID);
            pck.PutInt(Length);
            pck.PutShort(Rank);
            pck.PutShort(Kill);
            pck.PutShort(Dead);
            pck.PutInt(Score);
            pck.PutShort(IconID);
        }
        #endregion
    };
}
