/*
 * Holds one player's full profile and reads or writes it on a Packet in a single fixed field
 * order. The stream carries no names or tags, so Decode and Encode must stay in step field for
 * field, each using the getter or putter that matches the field's type. Every array goes out as a
 * 16-bit count followed by its elements, and nested wrappers decode themselves from the same
 * packet. Adding, removing or retyping a field means changing both methods at the same position.
 */
using System;
using Common.Net.Simple;

namespace Game
{
    public class PlayerWrap : IWrapper
    { 
        public String                UID;
        public String                GUID;
        public String                PID;
        public String                UserName;
        public String                NickName;
        public String                IP;
        /// <summary>
        /// Each field's C# type chooses its Get/Put pair (GetInt/PutInt for Int32,
        /// GetShort/PutShort for Int16, GetLong/PutLong for Int64), so retyping a field changes
        /// what both methods must call.
        /// </summary>
        public Int32                 IconID;
        public Int32                 SkinID;
        public Int32                 DesignationID;
        public Int16                 Gender;
        public Int16                 Constellation;
        public Int32                 Money;
        public Int32                 Coin;
        public Int32                 Grade;
        public Int32                 MaxMatchKill;
        public Int32                 MaxConKill;
        public Int32                 MaxLength;
        public Int64                 TotalScore;
        public Int64                 TotalAwardGet;
        public Int64                 TotalBuffItem;
        public Int64                 LongestLiveTime;
        public Int64                 ChangeNameTime;
        public Int64                 LoginTime;
        public Int64                 OnlineTime;
        public Int64                 CreateTime;
        /// <summary>
        /// From here the fields mix scalars with count-prefixed arrays; after a successful read
        /// Decode always leaves each array non-null, possibly empty.
        /// </summary>
        public SkinWrap[]            BuyedSkinIDs;
        public Int32                 TotalShareReward;
        public Int32                 ValidShareReward;
        public FightRecordWrap[]     FightRecords;
        public AchievementWrap[]     Achievements;
        public DesignationWrap[]     Designations;/*添加称号*/
        public InstrumentWrap[]      Instruments; /*添加乐器*/
        public TakeInstrumentWrap[]  TakeInstruments;

        public Int32                 FansCount;
        public Int32                 FollowCount;
        public Int32                 LikeCount;
        public Int32                 BlackCount;
        public Int32                 AgainstCount;
        public Boolean               IsFollow;
        public Boolean               IsBlacklist;

        public Int32                 DailyOnlineTime;
        public Int16                 DailyWatchAdCnt1;
        public Int16                 DailyWatchAdCnt2;
        public Int32                 AdRemainTime;

        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            UID                  = pck.GetString();
            GUID                 = pck.GetString();
            PID                  = pck.GetString();
            UserName             = pck.GetString();
            NickName             = pck.GetString();
            IP                   = pck.GetString();
            IconID               = pck.GetInt();
            SkinID               = pck.GetInt();
            DesignationID        = pck.GetInt();
            Gender               = pck.GetShort();
            Constellation        = pck.GetShort();
            Money                = pck.GetInt();
            Coin                 = pck.GetInt();
            Grade                = pck.GetInt();
            MaxMatchKill         = pck.GetInt();
            MaxConKill           = pck.GetInt();
            MaxLength            = pck.GetInt();
            TotalScore           = pck.GetLong();
            TotalAwardGet        = pck.GetLong();
            TotalBuffItem        = pck.GetLong();
            LongestLiveTime      = pck.GetLong();
            ChangeNameTime       = pck.GetLong();
            LoginTime            = pck.GetLong();
            OnlineTime           = pck.GetLong();
            CreateTime           = pck.GetLong();
            // The count is read as a signed short before any element. A count of 0 gives an empty
            // array and skips the loop; otherwise each new SkinWrap reads its own int and long
            // from the packet.
            BuyedSkinIDs         = new SkinWrap[pck.GetShort()];
            for (Int32 i = 0; i < BuyedSkinIDs.Length; i++)
            {
                BuyedSkinIDs[i] = new SkinWrap();
                BuyedSkinIDs[i].Decode(pck);
            };
            // These two ints sit between the skin list and the fight records, so they are read
            // only after every skin element has used up its bytes.
            TotalShareReward     = pck.GetInt();
            ValidShareReward     = pck.GetInt();
            FightRecords         = new FightRecordWrap[pck.GetShort()];
            for (Int32 i = 0; i < FightRecords.Length; i++)
            {
                FightRecords[i] = new FightRecordWrap();
                FightRecords[i].Decode(pck);
            };
            Achievements         = new AchievementWrap[pck.GetShort()];
            for (Int32 i = 0; i < Achievements.Length; i++)
            {
                Achievements[i] = new AchievementWrap();
                Achievements[i].Decode(pck);
            };
            Designations         = new DesignationWrap[pck.GetShort()];
            for (Int32 i = 0; i < Designations.Length; i++)
            {   
                Designations[i] = new DesignationWrap();
                Designations[i].Decode(pck);
            }
            Instruments          = new InstrumentWrap[pck.GetShort()];
            for (Int32 i = 0; i < Instruments.Length; i++)
            {
                Instruments[i] = new InstrumentWrap();
                Instruments[i].Decode(pck);
            }
            // TakeInstruments is the last list, and a wrong element layout in any earlier list
            // shifts every later read, including the counters below.
            TakeInstruments    = new TakeInstrumentWrap[pck.GetShort()];
            for (Int32 i = 0; i < TakeInstruments.Length; i++)
            {
                TakeInstruments[i] = new TakeInstrumentWrap();
                TakeInstruments[i].Decode(pck);
            }
            // Social counters and flags follow the last list, and the daily counters close the
            // record.
            FansCount            = pck.GetInt();
            FollowCount          = pck.GetInt();
            LikeCount            = pck.GetInt();
            BlackCount           = pck.GetInt();
            AgainstCount         = pck.GetInt();
            IsFollow             = pck.GetBool();
            IsBlacklist          = pck.GetBool();

            DailyOnlineTime      = pck.GetInt();
            DailyWatchAdCnt1     = pck.GetShort();
            DailyWatchAdCnt2     = pck.GetShort(); 
            AdRemainTime         = pck.GetInt();
        }

        public void Encode(Packet pck)
        {
            pck.PutString(UID);
            pck.PutString(GUID);
            pck.PutString(PID);
            pck.PutString(UserName);
            pck.PutString(NickName);
            pck.PutString(IP);
            pck.PutInt(IconID);
            pck.PutInt(SkinID);
            pck.PutInt(DesignationID);
            pck.PutShort(Gender);
            pck.PutShort(Constellation);
            pck.PutInt(Money);
            pck.PutInt(Coin);
            pck.PutInt(Grade);
            pck.PutInt(MaxMatchKill);
            pck.PutInt(MaxConKill);
            pck.PutInt(MaxLength);
            pck.PutLong(TotalScore);
            pck.PutLong(TotalAwardGet);
            pck.PutLong(TotalBuffItem);
            pck.PutLong(LongestLiveTime);
            pck.PutLong(ChangeNameTime);
            pck.PutLong(LoginTime);
            pck.PutLong(OnlineTime);
            pck.PutLong(CreateTime);
            // A null array is written as count 0, which Decode reads back as an empty array rather
            // than null.
            if (BuyedSkinIDs == null)
            {
                pck.PutShort(0);
            }
            else
            {
                // The length is narrowed to Int16, so only lists of up to 32767 elements
                // round-trip; 32768, for example, is written as -32768 in an unchecked build and
                // cannot be read back.
                pck.PutShort((Int16)BuyedSkinIDs.Length);
                for (Int32 i = 0; i < BuyedSkinIDs.Length; i++)
                    BuyedSkinIDs[i].Encode(pck);
            };
            pck.PutInt(TotalShareReward);
            pck.PutInt(ValidShareReward);
            if (FightRecords == null)
            {
                pck.PutShort(0);
            }
            else
            {
                pck.PutShort((Int16)FightRecords.Length);
                for (Int32 i = 0; i < FightRecords.Length; i++)
                    FightRecords[i].Encode(pck);
            };
            if (Achievements == null)
            {
                pck.PutShort(0);
            }
            else
            {
                pck.PutShort((Int16)Achievements.Length);
                for (Int32 i = 0; i < Achievements.Length; i++)
                    Achievements[i].Encode(pck);
            };
            if (Designations == null)
            {
                pck.PutShort(0);
            }
            else
            {
                pck.PutShort((Int16)Designations.Length);
                for (Int32 i = 0; i < Designations.Length; i++)
                    Designations[i].Encode(pck);
            };
            if (Instruments == null)
            {
                pck.PutShort(0);
            }
            else
            {
                pck.PutShort((Int16)Instruments.Length);
                for (Int32 i = 0; i < Instruments.Length; i++)
                    Instruments[i].Encode(pck);
            };
            if (TakeInstruments == null)
            {
                pck.PutShort(0);
            }
            else
            {
                pck.PutShort((Int16)TakeInstruments.Length);
                for (Int32 i = 0; i < TakeInstruments.Length; i++)
                    TakeInstruments[i].Encode(pck);
            };
            // This trailing block mirrors Decode's order exactly: five ints, two bools, an int,
            // two shorts and an int.
            pck.PutInt(FansCount);
            pck.PutInt(FollowCount);
            pck.PutInt(LikeCount);
            pck.PutInt(BlackCount);
            pck.PutInt(AgainstCount);
            pck.PutBool(IsFollow);
            pck.PutBool(IsBlacklist);
            pck.PutInt(DailyOnlineTime);
            pck.PutShort(DailyWatchAdCnt1);
            pck.PutShort(DailyWatchAdCnt2);
            pck.PutInt(AdRemainTime);
        }
        #endregion
    };
}
