// Stand-in for the game's servers: the main server's share, gift-code and ad opcodes, and the
// gifts they give (reference/protocol.md 4).
using System;
using System.Linq;
using Game;

namespace Servers
{
    public sealed partial class MainServer
    {
        public const int NO_SHARE_REWARD = 110;
        public const int GIFT_CODE_UNKNOWN = 108;
        public const int GIFT_CODE_USED = 109;

        /// <summary>11113 NOTIFYLOG: i16 share type, i32 1 → a share made: GlobalConfig 100 diamonds to claim.</summary>
        [Op(11113)]
        private void Shared(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            if (p == null)
                return;
            p.ValidShareReward += (int)GlobalConfig.Dic[100].Value;
            c.Send(ClientCmdsCodes.UPDATE_SHARE_REWARD_INFO, p.TotalShareReward, p.ValidShareReward);
            // The daily share task of AchievementConfig (type 13).
            Progress(p, 13, 1);
        }

        /// <summary>11110: the share rewards to claim become diamonds → UPDATE_SHARE_REWARD_INFO, UPDATE_MONEY; or PLAYER_ERROR 110.</summary>
        [Op(11110)]
        private void ClaimShareReward(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            if (p == null)
                return;
            int n = p.ValidShareReward;
            if (n <= 0)
            {
                c.Send(ClientCmdsCodes.PLAYER_ERROR, NO_SHARE_REWARD);
                return;
            }
            p.ValidShareReward = 0;
            p.TotalShareReward += n;
            c.Send(ClientCmdsCodes.UPDATE_SHARE_REWARD_INFO, p.TotalShareReward, p.ValidShareReward);
            Give(c, p, ItemDef.DIAMOND, n);
        }

        /// <summary>11043: str code, a GiftCodeConfig Desc; once a player → its gifts, or PLAYER_ERROR 108/109.</summary>
        [Op(11043)]
        private void UseGiftCode(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            string code = m.Str();
            if (p == null)
                return;
            GiftCodeConfig g = GiftCodeConfig.Arr.FirstOrDefault(r => string.Equals(r.Desc, code, StringComparison.OrdinalIgnoreCase));
            if (g == null || !p.GiftCodes.Add(g.Id))
            {
                c.Send(ClientCmdsCodes.PLAYER_ERROR, g == null ? GIFT_CODE_UNKNOWN : GIFT_CODE_USED);
                return;
            }
            for (int i = 0; i < g.ItemIDs.Length; i++)
                Give(c, p, g.ItemIDs[i], g.Quality[i]);
        }

        /// <summary>
        /// 11044: i16 where (1 hall, 2 match result) → counted for the day; the hall's next ad
        /// waits GlobalConfig 106 minutes (UPDATE_DAILY_DATA, UPDATE_DATA AdRemainTime).
        /// </summary>
        [Op(11044)]
        private void WatchedAd(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            short where = m.Short();
            if (p == null)
                return;
            p.RollDay();
            if (where == 1)
            {
                p.DailyWatchAdCnt1++;
                p.AdReadyAt = State.Now + (long)(GlobalConfig.Dic[106].Value * 60);
                c.Send(ClientCmdsCodes.UPDATE_DATA, Data("AdRemainTime", p.AdReadyAt - State.Now));
            }
            else
                p.DailyWatchAdCnt2++;
            c.Send(ClientCmdsCodes.UPDATE_DAILY_DATA, new PlayerDataWrap { DataKey = new[] { "WatchAdCnt1", "WatchAdCnt2" }, DataValue = new long[] { p.DailyWatchAdCnt1, p.DailyWatchAdCnt2 } });
        }

        /// <summary>Gives n of an item id (ItemDef diamonds, coins, score, else an item) and tells the player.</summary>
        public void Give(Conn c, PlayerData p, int id, int n)
        {
            switch (id)
            {
                case ItemDef.DIAMOND: p.Money += n; c.Send(ClientCmdsCodes.UPDATE_MONEY, p.Money); break;
                case ItemDef.COIN: p.Coin += n; c.Send(ClientCmdsCodes.UPDATE_COIN, p.Coin); break;
                case ItemDef.SCORE: AddScore(p, n); break;
                default:
                    int had;
                    p.Instruments.TryGetValue(id, out had);
                    p.Instruments[id] = had + n;
                    c.Send(ClientCmdsCodes.BUY_INSTRUMENT_RESULT, 0, new StringKVWrap { Key = id.ToString(), Value = (had + n).ToString() });
                    break;
            }
        }

        private static PlayerDataWrap Data(string key, long value)
        {
            return new PlayerDataWrap { DataKey = new[] { key }, DataValue = new[] { value } };
        }
    }
}
