/*
 * Pairs a skin ID with an expiry value and encodes them as an int followed by a long.
 */
using System;
using Common.Net.Simple;

namespace Game
{
    public class SkinWrap : IWrapper
    { 
        public Int32               SkinID = 0;
        /// <summary>
        /// Both fields start at 0 until Decode or the caller sets them.
        /// </summary>
        public Int64               ExpireTime = 0;

        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            SkinID               = pck.GetInt();
            ExpireTime           = pck.GetLong();
        }

        public void Encode(Packet pck)
        {
            pck.PutInt(SkinID);
            pck.PutLong(ExpireTime);
        }
        #endregion
    };
}
