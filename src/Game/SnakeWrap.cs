/*
 * Carries one snake's state and reads or writes it on a Packet in a fixed order. Scalars come
 * first, then nested Vector2Wrap values for position and direction, then count-prefixed arrays of
 * node positions, buff IDs and buff times. Decode and Encode must match field for field.
 */
using System;
using Common.Net.Simple;

namespace Game
{
    public class SnakeWrap : IWrapper
    { 
        public Int16        SnakeID;
        public String       Name;
        public Int16        AchieveID;
        public Int16        SkinID;
        public Vector2Wrap  Pos;
        public Vector2Wrap  Dir;
        public Boolean      SpdUp;
        public Int32        Len;
        /// <summary>
        /// NodesPos has its own count on the wire, and nothing here ties that count to Len.
        /// </summary>
        public Vector2Wrap[]NodesPos;
        public Boolean      Protect;
        public Vector2Wrap  WantedDir;
        public Int16        GroupID;
        /// <summary>
        /// BuffIDs and BuffTimes each carry their own count, and nothing here checks that the two
        /// are equal, so code that pairs them by index must check both lengths.
        /// </summary>
        public Int16[]      BuffIDs;
        public Single[]     BuffTimes;

        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            SnakeID              = pck.GetShort();
            Name                 = pck.GetString();
            AchieveID            = pck.GetShort();
            SkinID               = pck.GetShort();
            // Each vector is built fresh and reads two shorts, so positions and directions arrive
            // as whole 16-bit values.
            Pos                  = new Vector2Wrap();
            Pos.Decode(pck);
            Dir                  = new Vector2Wrap();
            Dir.Decode(pck);
            SpdUp                = pck.GetBool();
            Len                  = pck.GetInt();
            NodesPos             = new Vector2Wrap[pck.GetShort()];
            for (Int32 i = 0; i < NodesPos.Length; i++)
            {
                NodesPos[i] = new Vector2Wrap();
                NodesPos[i].Decode(pck);
            }
            Protect              = pck.GetBool();
            WantedDir            = new Vector2Wrap();
            WantedDir.Decode(pck);
            GroupID              = pck.GetShort();
            BuffIDs              = new Int16[pck.GetShort()];
            // Buff IDs are read as raw shorts and buff times as floats, not as wrappers.
            for (Int32 i = 0; i < BuffIDs.Length; i++)
                BuffIDs[i] = pck.GetShort();
            BuffTimes            = new Single[pck.GetShort()];
            for (Int32 i = 0; i < BuffTimes.Length; i++)
                BuffTimes[i] = pck.GetFloat();
        }

        public void Encode(Packet pck)
        {
            pck.PutShort(SnakeID);
            pck.PutString(Name);
            pck.PutShort(AchieveID);
            pck.PutShort(SkinID);
            // Pos, Dir and WantedDir are written with no null check, so they must be set before
            // Encode; only the arrays fall back to count 0 when null.
            Pos.Encode(pck);
            Dir.Encode(pck);
            pck.PutBool(SpdUp);
            pck.PutInt(Len);
            if (NodesPos == null)
            {
                pck.PutShort(0);
            }
            else
            {
                pck.PutShort((Int16)NodesPos.Length);
                for (Int32 i = 0; i < NodesPos.Length; i++)
                    NodesPos[i].Encode(pck);
            };
            pck.PutBool(Protect);
            WantedDir.Encode(pck);
            pck.PutShort(GroupID);
            if (BuffIDs == null)
            {
                pck.PutShort(0);
            }
            else
            {
                pck.PutShort((Int16)BuffIDs.Length);
                for (Int32 i = 0; i < BuffIDs.Length; i++)
                    pck.PutShort(BuffIDs[i]);
            }; 
            if (BuffTimes == null)
            {
                pck.PutShort(0);
            }
            else
            {
                pck.PutShort((Int16)BuffTimes.Length);
                for (Int32 i = 0; i < BuffTimes.Length; i++)
                    pck.PutFloat(BuffTimes[i]);
            }
        }
        #endregion
    };
} 
