// Stand-in for the game's servers: the main server's rank lists (reference/protocol.md 11114 and
// TOPRANKLIST). Every player the state knows is ranked by the record of the kind asked; the state
// keeps no records per day or week, so each period ranks the same records.
using System.Collections.Generic;
using System.Linq;
using Game;

namespace Servers
{
    public sealed partial class MainServer
    {
        public const int RANK_LIST_SIZE = 50;

        /// <summary>The record a kind (RankTypeDef) ranks by.</summary>
        private static long RankValue(PlayerData p, short kind)
        {
            switch (kind)
            {
                case RankTypeDef.TopKindLength: return p.MaxLength;
                case RankTypeDef.TopKindScore: return p.TotalScore;
                case RankTypeDef.TopKindConKill: return p.MaxConKill;
                case RankTypeDef.TopKindmatchKill: return p.MaxMatchKill;
                case RankTypeDef.TopKindMoney: return p.Money;
                case RankTypeDef.TopKindItem: return p.TotalBuffItem;
                case RankTypeDef.TopKindShare: return p.TotalShareReward;
                case RankTypeDef.TopKindLike: return p.LikeCount;
                default: return 0;
            }
        }

        /// <summary>
        /// 11114 GETTOPLIST: i16 period, i16 kind → TOPRANKLIST(TopListWrap{kind, period, the first
        /// RANK_LIST_SIZE players, best first}, i16 the asker's place or 0). Each row's Data is
        /// {grade, value} for the kinds the client shows with a grade, else {seconds online, value}.
        /// </summary>
        [Op(11114)]
        private void GetTopList(Conn c, Msg m)
        {
            short period = m.Short();
            short kind = m.Short();
            bool byGrade = kind != RankTypeDef.TopKindScore && kind != RankTypeDef.TopKindShare && kind != RankTypeDef.TopKindLike;
            List<PlayerData> ranked = State.Players.Values.OrderByDescending(p => RankValue(p, kind)).ThenBy(p => p.Uid).ToList();
            TopListWrap list = new TopListWrap { Kind = kind, Period = period };
            list.List = ranked.Take(RANK_LIST_SIZE).Select(p => new TopRankWrap
            {
                UID = p.Uid,
                Name = p.NickName.Length > 0 ? p.NickName : p.UserName,
                IconID = p.IconId,
                Data = new[] { byGrade ? p.Grade : (int)(p.OnlineTime + p.SessionSeconds), (int)RankValue(p, kind) },
            }).ToArray();
            c.Send(ClientCmdsCodes.TOPRANKLIST, list, (short)(ranked.IndexOf(c.Player) + 1));
        }
    }
}
