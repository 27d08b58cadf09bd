/*
 * Wraps a list of SimplePlayerWrap entries so it can be sent as one packet value: a 16-bit count,
 * then each entry's own fields.
 */
using System;
using Common.Net.Simple;
using System.Collections.Generic;

namespace Game
{
    public class SimplePlayerListWrap : IWrapper
    { 
        public SimplePlayerWrap[]              List;

        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            List                 = new SimplePlayerWrap[pck.GetShort()];
            for (Int32 i = 0; i < List.Length; i++)
            {
                List[i] = new SimplePlayerWrap();
                List[i].Decode(pck);
            };
        }

        public void Encode(Packet pck)
        {
            // A null List is written as an empty list, so after a round trip it comes back as an
            // empty array, not null.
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
