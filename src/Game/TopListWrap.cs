/*
 * Carries one leaderboard: two 16-bit values for its kind and period, then a count-prefixed array
 * of TopRankWrap entries.
 */
using System;
using Common.Net.Simple;
using System.Collections.Generic;

namespace Game
{
    public class TopListWrap : IWrapper
    { 
        public Int16                     Kind;
        public Int16                     Period;
        public TopRankWrap[]             List;

        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            Kind                 = pck.GetShort();
            Period               = pck.GetShort();
            // Kind and Period are read before the count, so all three shorts come first on the
            // wire; a count of 0 yields an empty array.
            List                 = new TopRankWrap[pck.GetShort()];
            for (Int32 i = 0; i < List.Length; i++)
            {
                List[i]          = new TopRankWrap();
                List[i].Decode(pck);
            }
        }

        public void Encode(Packet pck)
        {
            pck.PutShort(Kind);
            pck.PutShort(Period);
            // A null List is written as count 0, which reads back as an empty array.
            if (List == null)
            {
                pck.PutShort(0);
            }
            else
            {
                pck.PutShort((Int16)List.Length);
                for (Int32 i = 0; i < List.Length; i++)
                    List[i].Encode(pck);
            };
        }
        #endregion
    };
}
