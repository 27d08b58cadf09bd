/*
 * Sends a set of snakes as one packet value: a 16-bit count, then each SnakeWrap encoded in full.
 */
using System;
using Common.Net.Simple;

namespace Game
{
    public class SnakeArrWrap : IWrapper
    { 
        public SnakeWrap[]      Snakes;

        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            Snakes = new SnakeWrap[pck.GetShort()];
            for (Int32 i = 0; i < Snakes.Length; i++)
            {
                Snakes[i] = new SnakeWrap();
                Snakes[i].Decode(pck);
            };
        }

        public void Encode(Packet pck)
        {
            // A null Snakes is written as count 0; Decode always yields an array, which is empty
            // in that case.
            if (Snakes == null)
            {
                pck.PutShort(0);
            }
            else
            {
                pck.PutShort((Int16)Snakes.Length);
                for (Int32 i = 0; i < Snakes.Length; i++)
                    Snakes[i].Encode(pck);
            }
        }
        #endregion
    };
}
