using System;
using UnityEngine;
using Common;
using Common.Net.Simple;

namespace Game
{
    /// <summary>
    /// 0 is ACHIEVEMENT, so an unset task type reads as an achievement.
    /// </summary>
    public enum AchievementTaskTypeEnum:int
    {
        /// <summary>
        /// 成就
        /// </summary>
        ACHIEVEMENT = 0,
        /// <summary>
        /// 每日
        /// </summary>
        DAILY = 1,
    }

    /// <summary>
    /// 0 is ONGING, so an unset status reads as in progress.
    /// </summary>
    public enum AchievementStatuEnum : int
    {
        /// <summary>
        /// 进行中
        /// </summary>
        ONGING = 0,
        /// <summary>
        /// 完成
        /// </summary>
        FINISHED = 1,
        /// <summary>
        /// 已领取
        /// </summary>
        GOTTEN = 2,


    }


    /// <summary>
    /// One achievement or daily task of the player, as AchievementInfo reads it. The wire layout
    /// is not known from the client, so it is fixed here as five Int32 in this order: AchId,
    /// AchType, AchScore, AchState (1 finished, 2 claimed, else in progress), TaskType (0
    /// achievement, else daily).
    /// </summary>
    public class AchievementWrap : IWrapper
    {
        public Int32               AchId;
        public Int32               AchType;
        public Int32               AchScore;
        public Int32               AchState;
        public Int32               TaskType;

        #region 序列化和反序列化
        public void Decode(Packet pck)
        {
            AchId                = pck.GetInt();
            AchType              = pck.GetInt();
            AchScore             = pck.GetInt();
            AchState             = pck.GetInt();
            TaskType             = pck.GetInt();
        }

        public void Encode(Packet pck)
        {
            pck.PutInt(AchId);
            pck.PutInt(AchType);
            pck.PutInt(AchScore);
            pck.PutInt(AchState);
            pck.PutInt(TaskType);
        }
        #endregion
    };
}
