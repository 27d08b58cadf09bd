/*
 * Pairs an instrument Id with a GameType and encodes both as ints, with Id first.
 */
using System;
using Common.Net.Simple;

namespace Game
{
    public class TakeInstrumentWrap : IWrapper
    { 
        public Int32         Id;
        /// <summary>
        /// GameType is passed through as a raw int; no values are checked here.
        /// </summary>
        public Int32         GameType;
        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            Id = pck.GetInt();
            GameType = pck.GetInt();
        }

        public void Encode(Packet pck)
        {
            pck.PutInt(Id);
            pck.PutInt(GameType);
        }
        #endregion
    } 
}
