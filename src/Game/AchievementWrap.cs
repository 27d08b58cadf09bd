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

}
