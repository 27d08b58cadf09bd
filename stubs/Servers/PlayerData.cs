// Stand-in for the game's servers: one player as the stand-in keeps it in memory. Partial: other
// files may add fields for their areas.
using System;
using System.Collections.Generic;
using Game;

namespace Servers
{
    public sealed partial class PlayerData
    {
        // Who: the uid, and the login (platform PID and platform user GUID) that leads to it.
        public string Uid;
        public string Guid;
        public string Pid;
        public string UserName;
        public string NickName = string.Empty;

        // Looks.
        public int IconId;
        public int SkinId;
        public int DesignationId;
        public short Gender;
        public short Constellation;

        // Wealth and grade (TotalScore is the experience the grade bar shows).
        public int Money;
        public int Coin;
        public int Grade;
        public long TotalScore;

        // Records.
        public int MaxMatchKill;
        public int MaxConKill;
        public int MaxLength;
        public long TotalAwardGet;
        public long TotalBuffItem;
        public long LongestLiveTime;
        /// <summary>Newest first; the wrap carries the first 20.</summary>
        public readonly List<FightRecordWrap> FightRecords = new List<FightRecordWrap>();

        // Times, in Unix seconds; OnlineTime and DailyOnlineTime in seconds, without the session
        // under way (see OnlineSince).
        public long ChangeNameTime;
        public long LoginTime;
        public long CreateTime;
        public long OnlineTime;
        public int DailyOnlineTime;
        /// <summary>Start of the current main-server session (UTC), or null when offline.</summary>
        public DateTime? OnlineSince;
        /// <summary>The day (local) the daily counters belong to.</summary>
        public DateTime DailyDate = DateTime.Today;

        // Belongings.
        /// <summary>Bought skins: skin id → expire time (Unix seconds, 0 = never).</summary>
        public readonly Dictionary<int, long> Skins = new Dictionary<int, long>();
        /// <summary>Items (instruments): id → count owned.</summary>
        public readonly Dictionary<int, int> Instruments = new Dictionary<int, int>();
        /// <summary>Items taken into a mode: (Id, GameType) pairs.</summary>
        public readonly List<TakeInstrumentWrap> TakeInstruments = new List<TakeInstrumentWrap>();
        public readonly List<AchievementWrap> Achievements = new List<AchievementWrap>();
        /// <summary>Titles (designation ids) earned.</summary>
        public readonly List<int> Designations = new List<int>();
        public int TotalShareReward;
        public int ValidShareReward;

        // Relations: other player's uid → since when (Unix seconds). Fans are the players whose
        // Follows hold this uid (State.FansOf).
        public readonly Dictionary<string, long> Follows = new Dictionary<string, long>();
        public readonly Dictionary<string, long> Blacks = new Dictionary<string, long>();
        public readonly Dictionary<string, long> Against = new Dictionary<string, long>();
        public int LikeCount;

        // Ads.
        public short DailyWatchAdCnt1;
        public short DailyWatchAdCnt2;
        /// <summary>When the next ad may be watched (Unix seconds).</summary>
        public long AdReadyAt;

        /// <summary>The key sent in GAMESERVER_INFO and checked by the match server's 11009.</summary>
        public string GameKey = string.Empty;
        /// <summary>
        /// Set by a rename (10008): the client then sends 11112 with the new user name to have the
        /// server refresh its QR data (ClientCmds.UpdateUName); that one 11112 is not a nickname.
        /// </summary>
        public string PendingUserNameEcho;

        public bool IsOnline { get { return OnlineSince.HasValue; } }

        /// <summary>Starts the daily counters afresh on a new day.</summary>
        public void RollDay()
        {
            if (DailyDate == DateTime.Today)
                return;
            DailyDate = DateTime.Today;
            DailyOnlineTime = 0;
            DailyWatchAdCnt1 = 0;
            DailyWatchAdCnt2 = 0;
            Achievements.RemoveAll(a => a.TaskType != 0);
        }

        /// <summary>Seconds of the session under way.</summary>
        public int SessionSeconds
        {
            get { return OnlineSince.HasValue ? (int)(DateTime.UtcNow - OnlineSince.Value).TotalSeconds : 0; }
        }

        /// <summary>
        /// The record the client reads (PlayerWrap), as seen by <paramref name="viewer"/> (IsFollow
        /// and IsBlacklist are the viewer's relations to this player; null for the player itself).
        /// </summary>
        public PlayerWrap ToWrap(State state, PlayerData viewer = null)
        {
            RollDay();
            long now = State.Now;
            PlayerWrap w = new PlayerWrap();
            w.UID = Uid;
            w.GUID = Guid;
            w.PID = Pid;
            w.UserName = UserName;
            w.NickName = NickName ?? string.Empty;
            w.IP = "127.0.0.1";
            w.IconID = IconId;
            w.SkinID = SkinId;
            w.DesignationID = DesignationId;
            w.Gender = Gender;
            w.Constellation = Constellation;
            w.Money = Money;
            w.Coin = Coin;
            w.Grade = Grade;
            w.MaxMatchKill = MaxMatchKill;
            w.MaxConKill = MaxConKill;
            w.MaxLength = MaxLength;
            w.TotalScore = TotalScore;
            w.TotalAwardGet = TotalAwardGet;
            w.TotalBuffItem = TotalBuffItem;
            w.LongestLiveTime = LongestLiveTime;
            w.ChangeNameTime = ChangeNameTime;
            w.LoginTime = LoginTime;
            w.OnlineTime = OnlineTime + SessionSeconds;
            w.CreateTime = CreateTime;

            List<SkinWrap> skins = new List<SkinWrap>();
            foreach (KeyValuePair<int, long> kv in Skins)
                skins.Add(new SkinWrap { SkinID = kv.Key, ExpireTime = kv.Value });
            w.BuyedSkinIDs = skins.ToArray();
            w.TotalShareReward = TotalShareReward;
            w.ValidShareReward = ValidShareReward;
            w.FightRecords = FightRecords.GetRange(0, Math.Min(20, FightRecords.Count)).ToArray();
            w.Achievements = Achievements.ToArray();
            List<DesignationWrap> des = new List<DesignationWrap>();
            foreach (int id in Designations)
                des.Add(new DesignationWrap { DesId = id });
            w.Designations = des.ToArray();
            List<InstrumentWrap> items = new List<InstrumentWrap>();
            foreach (KeyValuePair<int, int> kv in Instruments)
                items.Add(new InstrumentWrap { Id = kv.Key, Count = kv.Value });
            w.Instruments = items.ToArray();
            w.TakeInstruments = TakeInstruments.ToArray();

            w.FansCount = state.FansOf(Uid);
            w.FollowCount = Follows.Count;
            w.LikeCount = LikeCount;
            w.BlackCount = Blacks.Count;
            w.AgainstCount = Against.Count;
            w.IsFollow = viewer != null && viewer.Follows.ContainsKey(Uid);
            w.IsBlacklist = viewer != null && viewer.Blacks.ContainsKey(Uid);

            w.DailyOnlineTime = DailyOnlineTime + SessionSeconds;
            w.DailyWatchAdCnt1 = DailyWatchAdCnt1;
            w.DailyWatchAdCnt2 = DailyWatchAdCnt2;
            w.AdRemainTime = (int)Math.Max(0, AdReadyAt - now);
            return w;
        }
    }
}
