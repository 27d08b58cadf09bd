/*
 * Carries a ranking list plus the requesting player's own entry, encoded as a count-prefixed
 * RankWrap array followed by one more RankWrap.
 */
using System;
using Common.Net.Simple;

namespace Game
{
    public class RankBoardWrap : IWrapper
    { 
        public RankWrap[] TopTen;
        public RankWrap   SelfRank;

        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            // The count comes from the packet, so no limit of ten is checked.
            TopTen   = new RankWrap[pck.GetShort()];
            for (Int32 i = 0; i < TopTen.Length; i++)
            {
                TopTen[i] = new RankWrap();
                TopTen[i].Decode(pck);
            }
            // SelfRank is always decoded, and Encode writes it with no null check, so it must be
            // set; unlike TopTen it has no empty form on the wire.
            SelfRank = new RankWrap();
            SelfRank.Decode(pck);
        }

        public void Encode(Packet pck)
        {
            if (TopTen == null)
            {
                pck.PutShort(0);
            }
            else
            {
                pck.PutShort((Int16)TopTen.Length);
                for (Int32 i = 0; i < TopTen.Length; i++)
                    TopTen[i].Encode(pck);
            };
            SelfRank.Encode(pck);
        }
        #endregion
    };
}
