/*
 * Describes a link between two players by their UIDs, with an int type and an int count, written
 * as two strings and then two ints.
 */
using System;
using Common.Net.Simple;

namespace Game
{
    public class RelationShipWrap : IWrapper
    { 
        public String                     MyUID;
        public String                     OtherUID;
        public Int32                      RelationType;
        public Int32                      RelationCount;

        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            MyUID                = pck.GetString();
            OtherUID             = pck.GetString();
            // RelationType is passed through as a raw int; no values are checked.
            RelationType         = pck.GetInt();
            RelationCount        = pck.GetInt();
        }

        public void Encode(Packet pck)
        {
            pck.PutString(MyUID);
            pck.PutString(OtherUID);
            pck.PutInt(RelationType);
            pck.PutInt(RelationCount);
        }
        #endregion
    };
}
