// Stand-in for the game's servers: the matches on the in-match game server (protocol.md 6.4-6.5).
// A match is plain: on the map the mode names, the players' snakes and a few robots (played as the
// seeded other players) move, eat food and die when their head hits another snake; rank and clock
// are sent each second; a timed mode ends with MATCH_RESULT. Each life's length is paid as coins
// (a tenth) and score, and kept in the player's records.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Game;

namespace Servers
{
    public sealed partial class MatchServer
    {
        /// <summary>Seconds a timed match lasts; 0 = the map's PlayTime.</summary>
        public float MatchSeconds;
        private const int Robots = 3;
        /// <summary>Seconds a dead robot waits before it comes back.</summary>
        private const float RobotRespawn = 3;

        /// <summary>11100 ENTERGAME: i16 gameMode, i16 subMode, str nickName, i32 skinId.</summary>
        [Op(11100)]
        internal void EnterGame(Conn c, Msg m)
        {
            short mode = m.Short(), sub = m.Short();
            string nick = m.Str();
            int skin = m.Int();
            GameMapConfig map = GameMapConfig.Arr.Find(x => x.GameType == mode && x.SubType == sub);
            if (c.Player == null || map == null)
                return;
            // Back to the player's unfinished match of that map, else a new one.
            Match match = State.MatchOf(c.Player);
            if (match == null || match.Map != map)
            {
                Leave(c.Player);
                match = NewMatch(map, c.Player);
            }
            Join(match, c, nick, skin);
        }

        /// <summary>11042 ENTERGAME_BYID: i32 roomId (from GAME_ROOM_INFO).</summary>
        [Op(11042)]
        internal void EnterRoom(Conn c, Msg m)
        {
            int room = m.Int();
            Match match = State.Matches.Find(x => x.Room == room && !x.Ended);
            if (c.Player == null)
                return;
            if (match == null)
            {
                c.Send(ClientCmdsCodes.PLAYER_ERROR, MainServer.NOT_IN_MATCH);
                return;
            }
            if (State.MatchOf(c.Player) != match)
                Leave(c.Player);
            Join(match, c, c.Player.NickName, c.Player.SkinId);
        }

        /// <summary>11101 CHANGEDIR: Vec2 unit direction × 10000.</summary>
        [Op(11101)]
        internal void ChangeDir(Conn c, Msg m)
        {
            Match match;
            MatchSnake s = Own(c, out match);
            Vector2Wrap d = m.Wrap<Vector2Wrap>();
            if (s == null || d == null || (d.X == 0 && d.Y == 0))
                return;
            s.Dir = Vector2.Normalize(new Vector2(d.X, d.Y));
            SendDir(match, s);
        }

        /// <summary>11102 SPEEDUP: bool on.</summary>
        [Op(11102)]
        internal void SpeedUp(Conn c, Msg m)
        {
            Match match;
            MatchSnake s = Own(c, out match);
            if (s == null)
                return;
            s.SpdUp = m.Bool();
            All(match, ClientCmdsCodes.SNAKE_SPEED_UP, s.Id, s.SpdUp, V(s.Pos));
        }

        /// <summary>11107 REBORN: a new snake for a dead player, and the world sent again.</summary>
        [Op(11107)]
        internal void Reborn(Conn c, Msg m)
        {
            Match match = State.Matches.Find(x => !x.Ended && x.Snakes.Exists(s => s.Conn == c && s.Dead));
            if (match != null)
                Join(match, c, null, 0);
        }

        /// <summary>A closed link leaves an ended match; an unfinished one keeps the player, away.</summary>
        [Closed]
        internal void Away(Conn c)
        {
            foreach (Match match in State.Matches)
            {
                MatchSnake s = match.Snakes.Find(x => x.Conn == c);
                if (s == null)
                    continue;
                s.Conn = null;
                if (match.Ended)
                    match.Snakes.Remove(s);
            }
        }

        /// <summary>Takes the player out of any match (11108, or joining another).</summary>
        public void Leave(PlayerData p)
        {
            foreach (Match match in State.Matches)
            {
                MatchSnake s = State.SnakeOf(match, p);
                if (s == null)
                    continue;
                match.Snakes.Remove(s);
                if (!s.Dead)
                    All(match, ClientCmdsCodes.SNAKE_REMOVE, s.Id, false);
            }
        }

        /// <summary>A match on the map, with robots played as seeded players other than <paramref name="player"/>.</summary>
        private Match NewMatch(GameMapConfig map, PlayerData player)
        {
            Match match = new Match { Room = State.NextRoom++, Map = map, Left = MatchSeconds > 0 ? MatchSeconds : map.PlayTime };
            List<PlayerData> robots = new List<PlayerData>(State.Players.Values).FindAll(p => p.Pid == "Robot" && p != player);
            for (int i = 0; i < Robots && robots.Count > 0; i++)
            {
                PlayerData p = robots[State.Rng.Next(robots.Count)];
                robots.Remove(p);
                MatchSnake s = new MatchSnake { Player = p, Robot = true, Name = p.NickName, Skin = (short)p.SkinId, Group = GroupFor(match) };
                match.Snakes.Add(s);
                Spawn(match, s);
            }
            AddFood(match);
            State.Matches.Add(match);
            ServerHost.Log("match: room " + match.Room + " on map " + map.Id);
            return match;
        }

        /// <summary>
        /// Puts the player's snake into the match (a new one, or a new life for a dead one; a
        /// living one is kept) and sends ENTER_GAME with the world.
        /// </summary>
        private void Join(Match match, Conn c, string nick, int skin)
        {
            PlayerData p = c.Player;
            MatchSnake s = State.SnakeOf(match, p);
            if (s == null)
            {
                s = new MatchSnake { Player = p, Name = nick, Skin = (short)(SkinConfig.Dic.ContainsKey(skin) ? skin : SkinConfig.Arr[0].Id), Group = GroupFor(match) };
                int use = 0;
                foreach (InstrumentMaxUseCountConfig u in InstrumentMaxUseCountConfig.Arr)
                    if (p.Grade >= u.Ins_lv)
                        use = u.Ins_use_max;
                foreach (TakeInstrumentWrap t in p.TakeInstruments)
                {
                    int owned;
                    if (t.GameType == match.Map.GameType && p.Instruments.TryGetValue(t.Id, out owned))
                        s.Items[t.Id] = Math.Min(owned, use);
                }
                match.Snakes.Add(s);
            }
            s.Conn = c;
            bool born = s.Dead || s.Len == 0;
            if (born)
                Spawn(match, s);
            c.Send(ClientCmdsCodes.ENTER_GAME, match.Map.Id, match.Left, Wrap(s));
            foreach (MatchSnake o in match.Snakes)
            {
                if (o != s && !o.Dead)
                    c.Send(ClientCmdsCodes.SNAKE_ADD, Wrap(o));
            }
            c.Send(ClientCmdsCodes.FOOD_ADD, new FoodArrWrap { Foods = match.Foods.ToArray() });
            if (born)
                Others(match, s, ClientCmdsCodes.SNAKE_ADD, Wrap(s));
            SendRanks(match);
            ServerHost.Log("match: room " + match.Room + ": " + p.Uid + " plays snake " + s.Id);
        }

        private short GroupFor(Match match)
        {
            if (match.Map.GroupNum == 0)
                return 0;
            List<GameGroupConfig> groups = GameGroupConfig.Arr;
            GameGroupConfig g = groups[match.Snakes.Count % groups.Count];
            return (short)g.Id;
        }

        private void Spawn(Match match, MatchSnake s)
        {
            GameMapConfig map = match.Map;
            s.Id = match.NextSnake++;
            s.Pos = new Vector2(State.Rng.Next(-map.Width / 2 + 256, map.Width / 2 - 256), State.Rng.Next(-map.Height / 2 + 256, map.Height / 2 - 256));
            double a = State.Rng.NextDouble() * 2 * Math.PI;
            s.Dir = new Vector2((float)Math.Cos(a), (float)Math.Sin(a));
            s.Len = (int)GlobalConfig.Dic[7].Value;
            s.MaxLen = Math.Max(s.MaxLen, s.Len);
            s.Protect = GlobalConfig.Dic[27].Value;
            s.Dead = s.SpdUp = false;
            s.Lived = s.DeadFor = 0;
            s.Body.Clear();
            LevelConfig lv = Level(s.Len);
            for (int i = 0; i < lv.Node; i++)
                s.Body.Add(s.Pos - s.Dir * lv.Radius * i);
        }

        [Tick]
        private void RunMatches(float dt)
        {
            foreach (Match match in State.Matches.ToArray())
            {
                if (!match.Snakes.Exists(s => !s.Robot))
                {
                    State.Matches.Remove(match);
                    ServerHost.Log("match: room " + match.Room + " closed");
                    continue;
                }
                if (!match.Ended)
                    Step(match, dt);
            }
        }

        private void Step(Match match, float dt)
        {
            GameMapConfig map = match.Map;
            match.Clock += dt;
            if (map.GameType != 0 && (match.Left -= dt) <= 0)
            {
                End(match);
                return;
            }
            foreach (MatchSnake s in match.Snakes.ToArray())
            {
                if (s.Dead)
                {
                    if (s.Robot && (s.DeadFor += dt) > RobotRespawn)
                    {
                        Spawn(match, s);
                        All(match, ClientCmdsCodes.SNAKE_ADD, Wrap(s));
                    }
                    continue;
                }
                s.Lived += dt;
                bool turned = false;
                if (s.Robot && State.Rng.NextDouble() < dt * 0.5)
                {
                    s.Dir = Vector2.Transform(s.Dir, Matrix3x2.CreateRotation((float)(State.Rng.NextDouble() * 3 - 1.5)));
                    turned = true;
                }
                // At the map's edge a snake turns back toward the centre.
                if ((Math.Abs(s.Pos.X) > map.Width / 2 - 150 || Math.Abs(s.Pos.Y) > map.Height / 2 - 150) && Vector2.Dot(s.Dir, s.Pos) > 0)
                {
                    s.Dir = Vector2.Normalize(-s.Pos);
                    turned = true;
                }
                if (turned)
                    SendDir(match, s);
                s.Pos += s.Dir * (s.SpdUp ? map.HasteSpeed : map.NormalSpeed) * dt;
                Trail(s);
                if (s.Protect > 0 && (s.Protect -= dt) <= 0)
                    All(match, ClientCmdsCodes.SNAKE_PROTECT, s.Id, false);
                Eat(match, s);
            }
            foreach (MatchSnake s in match.Snakes.ToArray())
            {
                MatchSnake killer = s.Dead || s.Protect > 0 ? null : match.Snakes.Find(o => o != s && !o.Dead
                    && o.Body.Exists(b => Vector2.Distance(b, s.Pos) < Level(s.Len).Radius + Level(o.Len).Radius));
                if (killer != null)
                    Die(match, s, killer);
            }
            AddFood(match);
            if ((int)match.Clock != (int)(match.Clock - dt))
            {
                foreach (MatchSnake s in match.Snakes)
                {
                    if (!s.Dead)
                        SendDir(match, s);
                }
                SendRanks(match);
                ServerHost.Trace("match: room " + match.Room + ": " + string.Join(", ", match.Snakes.FindAll(s => !s.Dead).ConvertAll(s => s.Name + " at " + (int)s.Pos.X + "," + (int)s.Pos.Y)));
            }
        }

        /// <summary>The head's track, cut at the body's length.</summary>
        private static void Trail(MatchSnake s)
        {
            s.Body.Insert(0, s.Pos);
            LevelConfig lv = Level(s.Len);
            float left = lv.Node * lv.Radius;
            for (int i = 1; i < s.Body.Count; i++)
            {
                if ((left -= Vector2.Distance(s.Body[i], s.Body[i - 1])) < 0)
                {
                    s.Body.RemoveRange(i + 1, s.Body.Count - i - 1);
                    break;
                }
            }
        }

        private void Eat(Match match, MatchSnake s)
        {
            float r = Level(s.Len).Radius;
            foreach (FoodWrap f in match.Foods.FindAll(f => Vector2.Distance(new Vector2(f.Pos.X, f.Pos.Y), s.Pos) < r + FoodConfig.Dic[f.Id].C_radius))
            {
                match.Foods.Remove(f);
                s.Len += f.Res;
                s.MaxLen = Math.Max(s.MaxLen, s.Len);
                All(match, ClientCmdsCodes.FOOD_REMOVE, f.Uid, s.Id);
                All(match, ClientCmdsCodes.SNAKE_LENGTH_EX, s.Id, s.Len);
            }
        }

        /// <summary>Keeps FreshNum foods of each of the map's pools on the map.</summary>
        private void AddFood(Match match)
        {
            int want = 0;
            List<int> ids = new List<int>();
            foreach (int pool in match.Map.PoolID)
            {
                FoodPoolConfig fp;
                if (FoodPoolConfig.Dic.TryGetValue(pool, out fp))
                {
                    want += fp.FreshNum;
                    ids.AddRange(fp.ItemIDs);
                }
            }
            List<FoodWrap> added = new List<FoodWrap>();
            int w = match.Map.Width / 2 - 64, h = match.Map.Height / 2 - 64;
            while (match.Foods.Count < want)
            {
                FoodWrap f = new FoodWrap { Uid = match.NextFood++, Id = (short)ids[State.Rng.Next(ids.Count)], Pos = new Vector2Wrap { X = (short)State.Rng.Next(-w, w), Y = (short)State.Rng.Next(-h, h) }, Res = (short)State.Rng.Next(1, 4) };
                match.Foods.Add(f);
                added.Add(f);
            }
            if (added.Count > 0)
                All(match, ClientCmdsCodes.FOOD_ADD, new FoodArrWrap { Foods = added.ToArray() });
        }

        private void Die(Match match, MatchSnake s, MatchSnake killer)
        {
            s.Dead = true;
            s.SpdUp = false;
            s.Death++;
            killer.Kill++;
            All(match, ClientCmdsCodes.SNAKE_REMOVE, s.Id, true);
            ServerHost.Log("match: room " + match.Room + ": " + s.Name + " ran into " + killer.Name);
            if (s.Robot)
                return;
            // The killer becomes the player's rival (the social lists' third tab).
            s.Player.Against[killer.Player.Uid] = State.Now;
            int history = s.Player.MaxLength;
            Record(match, s);
            if (s.Conn != null)
                s.Conn.Send(ClientCmdsCodes.MATCH_ABORT, new MatchAbortWrap
                {
                    KillerName = killer.Name, LiveTime = (int)s.Lived, Length = s.Len, HistoryLength = history,
                    KillTipIDs = new int[0], KillTipCounts = new int[0], AwardCoin = s.Len / 10, AwardScore = s.Len,
                });
        }

        /// <summary>Time is up: each linked player gets the result; players away leave.</summary>
        private void End(Match match)
        {
            match.Ended = true;
            List<MatchSnake> ranked = new List<MatchSnake>(match.Snakes);
            ranked.Sort((a, b) => b.Len.CompareTo(a.Len));
            List<MatchRankWrap> ranks = ranked.ConvertAll(s => new MatchRankWrap
            {
                UID = s.Player.Uid, Name = s.Name, IconID = (short)s.Player.IconId, Rank = (short)(ranked.IndexOf(s) + 1),
                Kill = (short)s.Kill, MaxLength = s.MaxLen, MaxKill = (short)s.Kill, GroupID = s.Group, CanFollow = true,
            });
            foreach (MatchSnake s in ranked)
            {
                if (s.Robot)
                    continue;
                if (s.Conn == null)
                {
                    match.Snakes.Remove(s);
                    continue;
                }
                int history = s.Player.MaxLength;
                if (!s.Dead)
                    Record(match, s);
                int kills = GroupSum(match, s.Group, x => x.Kill);
                int groupRank = s.Group == 0 ? 0 : 1 + GameGroupConfig.Arr.Count(g => GroupSum(match, g.Id, x => x.Kill) > kills);
                s.Conn.Send(ClientCmdsCodes.MATCH_RESULT, new MatchResultWrap
                {
                    Length = s.Len, MaxLength = s.MaxLen, HistoryLength = history, Rank = Rank(match, s), Kill = s.Kill, MaxKill = s.Kill,
                    KillTipIDs = new int[0], KillTipCounts = new int[0], AwardCoin = s.Dead ? 0 : s.Len / 10, AwardScore = s.Dead ? 0 : s.Len,
                    MatchRank = ranks.ToArray(), GroupKillRank = groupRank, ExAwardItemID = new int[0], ExAwardItemCnt = new int[0],
                });
            }
            ServerHost.Log("match: room " + match.Room + " ended");
        }

        /// <summary>A life's pay and records, pushed on the main link.</summary>
        private void Record(Match match, MatchSnake s)
        {
            PlayerData p = s.Player;
            int rank = Rank(match, s);
            p.Coin += s.Len / 10;
            p.MaxLength = Math.Max(p.MaxLength, s.Len);
            p.MaxMatchKill = Math.Max(p.MaxMatchKill, s.Kill);
            FightRecordWrap fr = new FightRecordWrap { NickName = s.Name, Rank = (short)rank, Kill = (short)s.Kill, Die = (short)s.Death, LiveTime = (int)s.Lived, Score = s.Len, MapID = (short)match.Map.Id };
            p.FightRecords.Insert(0, fr);
            Host.Main.Push(p, ClientCmdsCodes.UPDATE_COIN, p.Coin);
            Host.Main.Push(p, ClientCmdsCodes.UPDATE_DATA, new PlayerDataWrap
            {
                DataKey = new[] { "MaxSnakeLength", "MaxMatchKill" },
                DataValue = new long[] { p.MaxLength, p.MaxMatchKill },
            });
            Host.Main.AddScore(p, s.Len);
            Host.Main.Push(p, ClientCmdsCodes.ADD_FIGHTRECORD, fr);
            // The tasks of AchievementConfig: kills (1, today 12), best length (2), matches (3, today 11).
            Host.Main.Progress(p, 1, s.Kill);
            Host.Main.Progress(p, 12, s.Kill);
            Host.Main.Progress(p, 2, s.Len, true);
            Host.Main.Progress(p, 3, 1);
            Host.Main.Progress(p, 11, 1);
        }

        private static int Rank(Match match, MatchSnake s)
        {
            return 1 + match.Snakes.FindAll(o => o.Len > s.Len).Count;
        }

        private static int GroupSum(Match match, int group, Func<MatchSnake, int> f)
        {
            return match.Snakes.Where(s => s.Group == group).Sum(f);
        }

        /// <summary>RANK_UPDATE to each player, the clock, and the team board in team modes.</summary>
        private void SendRanks(Match match)
        {
            List<MatchSnake> top = match.Snakes.FindAll(s => !s.Dead);
            top.Sort((a, b) => b.Len.CompareTo(a.Len));
            RankWrap[] topTen = top.GetRange(0, Math.Min(10, top.Count)).ConvertAll(s => RankOf(match, s)).ToArray();
            foreach (MatchSnake s in match.Snakes)
            {
                if (s.Conn != null)
                    s.Conn.Send(ClientCmdsCodes.RANK_UPDATE, new RankBoardWrap { TopTen = topTen, SelfRank = RankOf(match, s) });
            }
            if (match.Map.GameType != 0)
                All(match, ClientCmdsCodes.ENDTIME_UPDATE, match.Left);
            if (match.Map.GroupNum > 0)
            {
                List<GameGroupConfig> groups = GameGroupConfig.Arr;
                All(match, ClientCmdsCodes.MATCH_GROUP_KILL_LIST, new GroupKillWrap
                {
                    GroupID = groups.ConvertAll(g => (short)g.Id).ToArray(),
                    Kill = groups.ConvertAll(g => (short)GroupSum(match, g.Id, s => s.Kill)).ToArray(),
                    Death = groups.ConvertAll(g => (short)GroupSum(match, g.Id, s => s.Death)).ToArray(),
                });
            }
        }

        private static RankWrap RankOf(Match match, MatchSnake s)
        {
            return new RankWrap
            {
                Name = s.Name, GroupID = s.Group, SkinID = s.Skin, Length = s.Len, Rank = (short)Rank(match, s),
                Kill = (short)s.Kill, Dead = (short)s.Death, Score = s.Len, IconID = (short)s.Player.IconId,
            };
        }

        private void SendDir(Match match, MatchSnake s)
        {
            All(match, ClientCmdsCodes.SNAKE_UPDATE_DIR, s.Id, V(s.Pos), V(s.Dir * 100), V(s.Dir * 100));
        }

        private static void All(Match match, short op, params object[] args)
        {
            Others(match, null, op, args);
        }

        /// <summary>To every linked player of the match but <paramref name="except"/>.</summary>
        private static void Others(Match match, MatchSnake except, short op, params object[] args)
        {
            foreach (MatchSnake s in match.Snakes)
            {
                if (s.Conn != null && s != except)
                    s.Conn.Send(op, args);
            }
        }

        /// <summary>The living snake the link plays.</summary>
        private MatchSnake Own(Conn c, out Match match)
        {
            foreach (Match m in State.Matches)
            {
                MatchSnake s = m.Snakes.Find(x => x.Conn == c && !x.Dead);
                if (s != null && !m.Ended)
                {
                    match = m;
                    return s;
                }
            }
            match = null;
            return null;
        }

        private static SnakeWrap Wrap(MatchSnake s)
        {
            return new SnakeWrap
            {
                SnakeID = s.Id, Name = s.Name, AchieveID = (short)s.Player.DesignationId, SkinID = s.Skin, Pos = V(s.Pos), Dir = V(s.Dir * 100),
                SpdUp = s.SpdUp, Len = s.Len, NodesPos = s.Body.ConvertAll(V).ToArray(), Protect = s.Protect > 0, WantedDir = V(s.Dir * 100),
                GroupID = s.Group, BuffIDs = new short[0], BuffTimes = new float[0],
            };
        }

        private static Vector2Wrap V(Vector2 v)
        {
            return new Vector2Wrap { X = (short)v.X, Y = (short)v.Y };
        }

        private static LevelConfig Level(int len)
        {
            LevelConfig lv = LevelConfig.Arr[0];
            foreach (LevelConfig l in LevelConfig.Arr)
                if (len >= l.Length)
                    lv = l;
            return lv;
        }
    }
}
