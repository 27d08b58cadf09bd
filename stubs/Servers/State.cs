// Stand-in for the game's servers: everything they remember, in memory. One State per ServerHost;
// every handler runs while holding its lock (lock (state)). Partial: other files may add the state
// of their areas (matches, ranks, ...).
using System;
using System.Collections.Generic;
using Game;

namespace Servers
{
    public sealed partial class State
    {
        public readonly Random Rng = new Random();

        /// <summary>Login ("openid") server accounts: user name → password.</summary>
        public readonly Dictionary<string, string> Accounts = new Dictionary<string, string>();

        /// <summary>Short-link service: the short link's code → the long link.</summary>
        public readonly Dictionary<string, string> ShortLinks = new Dictionary<string, string>();

        /// <summary>Players by uid.</summary>
        public readonly Dictionary<string, PlayerData> Players = new Dictionary<string, PlayerData>();

        // (PID, GUID) → player; a player has exactly one such login.
        private readonly Dictionary<string, PlayerData> _byLogin = new Dictionary<string, PlayerData>();
        private int _nextUid = 100001;

        /// <summary>Unix seconds now.</summary>
        public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

        private static string LoginKey(string pid, string guid) { return pid + "\n" + guid; }

        public PlayerData FindPlayer(string uid)
        {
            PlayerData p;
            return uid != null && Players.TryGetValue(uid, out p) ? p : null;
        }

        public PlayerData FindByLogin(string pid, string guid)
        {
            PlayerData p;
            return _byLogin.TryGetValue(LoginKey(pid, guid), out p) ? p : null;
        }

        /// <summary>
        /// A new player for this login, with what the first CreatePlayerConfig row gives: InitMoney,
        /// a random skin from RandSkinIDs and a random icon from RandIconIDs; the lowest grade; the
        /// default user name "#" + uid; no nickname (the client then picks one and sends 11112).
        /// </summary>
        public PlayerData CreatePlayer(string pid, string guid)
        {
            PlayerData p = new PlayerData();
            p.Uid = (_nextUid++).ToString();
            p.Pid = pid;
            p.Guid = guid;
            p.UserName = "#" + p.Uid;
            p.CreateTime = Now;
            CreatePlayerConfig cfg = CreatePlayerConfig.Arr.Count > 0 ? CreatePlayerConfig.Arr[0] : null;
            if (cfg != null)
            {
                p.Money = cfg.InitMoney;
                p.SkinId = Pick(cfg.RandSkinIDs);
                p.IconId = Pick(cfg.RandIconIDs);
            }
            // The icon must be a SkinConfig id (the client loads its head sprite before the hall).
            if (!SkinConfig.Dic.ContainsKey(p.IconId) && SkinConfig.Arr.Count > 0)
                p.IconId = SkinConfig.Arr[0].Id;
            p.Grade = 1;
            if (GradeConfig.Arr.Count > 0)
            {
                p.Grade = GradeConfig.Arr[0].Id;
                foreach (GradeConfig g in GradeConfig.Arr)
                    p.Grade = Math.Min(p.Grade, g.Id);
            }
            Players[p.Uid] = p;
            _byLogin[LoginKey(pid, guid)] = p;
            return p;
        }

        /// <summary>Moves the player's login to (pid, guid); false if another player has it.</summary>
        public bool Rebind(PlayerData p, string pid, string guid)
        {
            PlayerData owner = FindByLogin(pid, guid);
            if (owner != null)
                return owner == p;
            _byLogin.Remove(LoginKey(p.Pid, p.Guid));
            p.Pid = pid;
            p.Guid = guid;
            _byLogin[LoginKey(pid, guid)] = p;
            return true;
        }

        /// <summary>How many players follow this uid.</summary>
        public int FansOf(string uid)
        {
            int n = 0;
            foreach (PlayerData p in Players.Values)
            {
                if (p.Follows.ContainsKey(uid))
                    n++;
            }
            return n;
        }

        /// <summary>A random element, or 0 for an empty or missing list.</summary>
        public int Pick(int[] ids)
        {
            return ids == null || ids.Length == 0 ? 0 : ids[Rng.Next(ids.Length)];
        }
    }
}
