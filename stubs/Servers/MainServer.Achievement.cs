// Stand-in for the game's servers: the main server's achievements, daily tasks, titles and
// experience (reference/protocol.md 11115, 11116, UPDATE_DATA, UPDATE_ACHIEVEMENT, ADD_DESIGNATION).
// A player's tasks are AchievementWrap records (PlayerData.Achievements), one per AchievementConfig
// row it has made progress on; claiming a finished one gives its reward (Rew_type 0 diamonds, 1
// coins, 2 experience) and its title.
using System;
using System.Collections.Generic;
using System.Linq;
using Game;

namespace Servers
{
    public sealed partial class MainServer
    {
        // AchievementWrap.AchState.
        public const int ACH_FINISHED = 1;
        public const int ACH_CLAIMED = 2;
        // ErrorConfig ids.
        public const int ERR_CLAIMED = 112;
        public const int ERR_NOT_FINISHED = 113;
        public const int ERR_NO_TITLE = 114;

        /// <summary>
        /// Progress on every task of this Ach_type not yet claimed: the value is added (or, with
        /// best, kept if higher); a task that reaches Ach_num is finished. The player hears each
        /// change (UPDATE_ACHIEVEMENT). For the areas that make progress (matches, shares).
        /// </summary>
        public void Progress(PlayerData p, int achType, int value, bool best = false)
        {
            foreach (AchievementConfig conf in AchievementConfig.Arr.Where(a => a.Ach_type == achType))
            {
                AchievementWrap a = p.Achievements.Find(x => x.AchId == conf.Id);
                if (a == null)
                    p.Achievements.Add(a = new AchievementWrap { AchId = conf.Id, AchType = achType, TaskType = conf.Task_type });
                int score = best ? Math.Max(a.AchScore, value) : a.AchScore + value;
                if (a.AchState == ACH_CLAIMED || score == a.AchScore)
                    continue;
                a.AchScore = score;
                if (score >= conf.Ach_num)
                    a.AchState = ACH_FINISHED;
                Push(p, ClientCmdsCodes.UPDATE_ACHIEVEMENT, a);
            }
        }

        /// <summary>
        /// Experience: TotalScore grows and the grade follows it (the first GradeConfig row whose
        /// Scores the total has not reached; it never falls). The player hears UPDATE_DATA
        /// "Score", and "Grade" when it rose (the client's level-up popup).
        /// </summary>
        public void AddScore(PlayerData p, long score)
        {
            p.TotalScore += score;
            GradeConfig next = GradeConfig.Arr.OrderBy(g => g.Id).FirstOrDefault(g => p.TotalScore < g.Scores);
            int grade = Math.Max(p.Grade, next != null ? next.Id : GradeConfig.Arr.Max(g => g.Id));
            List<string> keys = new List<string> { "Score" };
            List<long> values = new List<long> { p.TotalScore };
            if (grade != p.Grade)
            {
                keys.Add("Grade");
                values.Add(p.Grade = grade);
            }
            Push(p, ClientCmdsCodes.UPDATE_DATA, new PlayerDataWrap { DataKey = keys.ToArray(), DataValue = values.ToArray() });
        }

        /// <summary>
        /// 11116 GETACHIEVEMENT: i32 id of a finished task → its reward (UPDATE_MONEY, UPDATE_COIN
        /// or experience), its title if new (ADD_DESIGNATION), then UPDATE_ACHIEVEMENT (claimed).
        /// </summary>
        [Op(11116)]
        private void ClaimAchievement(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            if (p == null)
                return;
            int id = m.Int();
            AchievementWrap a = p.Achievements.Find(x => x.AchId == id);
            AchievementConfig conf;
            if (a == null || a.AchState != ACH_FINISHED || !AchievementConfig.Dic.TryGetValue(id, out conf))
            {
                c.Send(ClientCmdsCodes.PLAYER_ERROR, a != null && a.AchState == ACH_CLAIMED ? ERR_CLAIMED : ERR_NOT_FINISHED);
                return;
            }
            a.AchState = ACH_CLAIMED;
            if (conf.Rew_type == 0)
                c.Send(ClientCmdsCodes.UPDATE_MONEY, p.Money += conf.Ach_gold);
            else if (conf.Rew_type == 1)
                c.Send(ClientCmdsCodes.UPDATE_COIN, p.Coin += conf.Ach_gold);
            else if (conf.Rew_type == 2)
                AddScore(p, conf.Ach_gold);
            if (DesignationConfig.Dic.ContainsKey(conf.Ach_designation) && !p.Designations.Contains(conf.Ach_designation))
            {
                p.Designations.Add(conf.Ach_designation);
                c.Send(ClientCmdsCodes.ADD_DESIGNATION, conf.Ach_designation);
            }
            c.Send(ClientCmdsCodes.UPDATE_ACHIEVEMENT, a);
        }

        /// <summary>11115 SETDESIGNATION: i32 id of an earned title, or 0 to clear → UPDATE_DATA "DesId".</summary>
        [Op(11115)]
        private void SetDesignation(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            int id = m.Int();
            if (p == null)
                return;
            if (id != 0 && !p.Designations.Contains(id))
            {
                c.Send(ClientCmdsCodes.PLAYER_ERROR, ERR_NO_TITLE);
                return;
            }
            p.DesignationId = id;
            c.Send(ClientCmdsCodes.UPDATE_DATA, new PlayerDataWrap { DataKey = new[] { "DesId" }, DataValue = new long[] { id } });
        }
    }
}
