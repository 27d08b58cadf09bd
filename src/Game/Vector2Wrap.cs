/*
 * Sends a 2D vector as two 16-bit integers, X then Y, so only whole values from -32768 to 32767
 * can be carried.
 */
using System;
using Common.Net.Simple;

namespace Game
{
    public class Vector2Wrap : IWrapper
    { 
        public Int16               X;
        public Int16               Y;

        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            X                    = pck.GetShort();
            Y                    = pck.GetShort();
        }

        public void Encode(Packet pck)
        {
            pck.PutShort(X);
            pck.PutShort(Y);
        }
        #endregion
    };
}
