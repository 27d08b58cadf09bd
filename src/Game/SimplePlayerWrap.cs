/*
 * Holds a short player profile for lists and reads or writes it on a Packet as strings, ints,
 * longs and bools, in one fixed order that Decode and Encode must share.
 */
using System;
using Common.Net.Simple;

namespace Game
{
    public class SimplePlayerWrap : IWrapper
    { 
        public String              UID;
        public String              UserName;
        public Int32               IconID;
        public Int16               Gender;
        public Int16               Constellation;
        public Boolean             LoginState;
        public Int32               Grade;
        public Int32               FansCount;
        /// <summary>
        /// FollowsCount is decoded apart from PlayerWrap's FollowCount, so a layout change in one
        /// class is not mirrored in the other.
        /// </summary>
        public Int32               FollowsCount;
        public Int32               LikeCount;
        public Int32               AgainstCount;
        public Int64               RelationTime;
        public Int64               LastLoginTime;
        public Boolean             IsFollow;
        public Boolean             IsBlacklist;

        #region 序列化和反序列化
        /// <summary>
        /// There are no arrays here, so the record has one fixed shape apart from its strings.
        /// </summary>
        public void Decode(Packet pck)
        {
            UID                  = pck.GetString();
            UserName             = pck.GetString();
            IconID               = pck.GetInt();
            Gender               = pck.GetShort();
            Constellation        = pck.GetShort();
            LoginState           = pck.GetBool();
            Grade                = pck.GetInt();
            FansCount            = pck.GetInt();
            FollowsCount         = pck.GetInt();
            LikeCount            = pck.GetInt();
            AgainstCount         = pck.GetInt();
            // The two times are Int64 values read with GetLong; this class does not fix their
            // unit.
            RelationTime         = pck.GetLong();
            LastLoginTime        = pck.GetLong();
            // The relation flags come last, so a width change in any earlier field moves these
            // reads.
            IsFollow             = pck.GetBool();
            IsBlacklist          = pck.GetBool();
        }

        public void Encode(Packet pck)
        {
            pck.PutString(UID);
            pck.PutString(UserName);
            pck.PutInt(IconID);
            pck.PutShort(Gender);
            pck.PutShort(Constellation);
            pck.PutBool(LoginState);
            pck.PutInt(Grade);
            pck.PutInt(FansCount);
            pck.PutInt(FollowsCount);
            pck.PutInt(LikeCount);
            pck.PutInt(AgainstCount);
            pck.PutLong(RelationTime);
            pck.PutLong(LastLoginTime);
            pck.PutBool(IsFollow);
            pck.PutBool(IsBlacklist);
        }
        #endregion
    };
}
