// Stand-in for the game's servers: the main server's social opcodes (reference/protocol.md 4):
// relations, lists, search, shake, radar and constellation.
using System;
using System.Collections.Generic;
using System.Linq;
using Game;

namespace Servers
{
    public sealed partial class MainServer
    {
        // PLAYER_ERROR codes (ErrorConfig): done and, one above, failed for each action of 11117.
        private static readonly int[] RelateCodes = { 0, 201, 207, 203, 209, 205 };

        /// <summary>
        /// 11117: i32 action (1 follow, 2 unfollow, 3 block, 4 unblock, 5 like, once a day), str
        /// uid → PLAYER_ERROR with the action's code when done, that code + 1 when not.
        /// </summary>
        [Op(11117)]
        private void Relate(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            int action = m.Int();
            PlayerData t = State.FindPlayer(m.Str());
            if (p == null || action < 1 || action > 5)
                return;
            bool done = t != null && t != p;
            if (done)
            {
                switch (action)
                {
                    case 1: done = p.Follows.TryAdd(t.Uid, State.Now); break;
                    case 2: done = p.Follows.Remove(t.Uid); break;
                    case 3: done = p.Blacks.TryAdd(t.Uid, State.Now); break;
                    case 4: done = p.Blacks.Remove(t.Uid); break;
                    default:
                        DateTime day;
                        done = !p.Liked.TryGetValue(t.Uid, out day) || day != DateTime.Today;
                        if (done)
                        {
                            p.Liked[t.Uid] = DateTime.Today;
                            t.LikeCount++;
                        }
                        break;
                }
            }
            c.Send(ClientCmdsCodes.PLAYER_ERROR, RelateCodes[action] + (done ? 0 : 1));
        }

        /// <summary>
        /// 11118: i32 type (1 follows, 2 fans, 3 rivals, 4 blocked), i16 sort (0 online, 1 grade,
        /// 2 fans, 3 newest first), i32 page (from 1), i32 page size → SHOW_SOCIALS(i16 type, i32
        /// page (0 when there is none), i32 total, the page's players).
        /// </summary>
        [Op(11118)]
        private void Relations(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            int type = m.Int();
            short sort = m.Short();
            int page = m.Int();
            int size = Math.Max(1, m.Int());
            if (p == null)
                return;
            Dictionary<string, long> since;
            switch (type)
            {
                case 1: since = p.Follows; break;
                case 2: since = State.Players.Values.Where(f => f.Follows.ContainsKey(p.Uid)).ToDictionary(f => f.Uid, f => f.Follows[p.Uid]); break;
                case 3: since = p.Against; break;
                case 4: since = p.Blacks; break;
                default: return;
            }
            Func<PlayerData, long> key = o => sort == 0 ? (o.IsOnline ? 1 : 0) : sort == 1 ? o.Grade : sort == 2 ? State.FansOf(o.Uid) : since[o.Uid];
            List<PlayerData> all = since.Keys.Select(State.FindPlayer).Where(o => o != null)
                .OrderByDescending(key).ThenByDescending(o => since[o.Uid]).ToList();
            page = Math.Min(Math.Max(1, page), (all.Count + size - 1) / size);
            SimplePlayerWrap[] list = all.Skip((page - 1) * size).Take(size).Select(o => Simple(o, p, since[o.Uid])).ToArray();
            c.Send(ClientCmdsCodes.SHOW_SOCIALS, (short)type, page, all.Count, new SimplePlayerListWrap { List = list });
        }

        /// <summary>11119: str uid, user name or nickname → SHOW_SIMPLE_INFO, or PLAYER_ERROR 115.</summary>
        [Op(11119)]
        private void SimpleInfo(Conn c, Msg m)
        {
            string s = m.Str();
            PlayerData t = State.FindPlayer(s) ?? State.Players.Values.FirstOrDefault(o => o.UserName == s)
                ?? State.Players.Values.FirstOrDefault(o => string.Equals(o.NickName, s, StringComparison.OrdinalIgnoreCase));
            SendSimple(c, ClientCmdsCodes.SHOW_SIMPLE_INFO, t);
        }

        /// <summary>11121 shake and 11122 radar: another player, not blocked, by chance.</summary>
        [Op(11121)]
        private void Shake(Conn c, Msg m) { SendSimple(c, ClientCmdsCodes.SHOW_SHAKE_INFO, Someone(c.Player)); }

        [Op(11122)]
        private void Radar(Conn c, Msg m) { SendSimple(c, ClientCmdsCodes.SHOW_RADAR_INFO, Someone(c.Player)); }

        /// <summary>11123 → SHOW_CONSTELLATION: up to 7 other players of the player's sign.</summary>
        [Op(11123)]
        private void SameSign(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            if (p == null)
                return;
            SimplePlayerWrap[] list = State.Players.Values.Where(o => o != p && p.Constellation != 0 && o.Constellation == p.Constellation)
                .Take(7).Select(o => Simple(o, p, 0)).ToArray();
            c.Send(ClientCmdsCodes.SHOW_CONSTELLATION, new SimplePlayerListWrap { List = list });
        }

        private PlayerData Someone(PlayerData p)
        {
            List<PlayerData> all = State.Players.Values.Where(o => p != null && o != p && !p.Blacks.ContainsKey(o.Uid)).ToList();
            return all.Count == 0 ? null : all[State.Rng.Next(all.Count)];
        }

        private void SendSimple(Conn c, short op, PlayerData t)
        {
            if (c.Player == null)
                return;
            if (t == null)
                c.Send(ClientCmdsCodes.PLAYER_ERROR, ERR_NO_PLAYER);
            else
                c.Send(op, Simple(t, c.Player, 0));
        }

        /// <summary>The player as a list row seen by the viewer.</summary>
        private SimplePlayerWrap Simple(PlayerData o, PlayerData viewer, long relationTime)
        {
            return new SimplePlayerWrap
            {
                UID = o.Uid, UserName = o.UserName, IconID = o.IconId, Gender = o.Gender, Constellation = o.Constellation,
                LoginState = o.IsOnline, Grade = o.Grade, FansCount = State.FansOf(o.Uid), FollowsCount = o.Follows.Count,
                LikeCount = o.LikeCount, AgainstCount = o.Against.Count, RelationTime = relationTime, LastLoginTime = o.LoginTime,
                IsFollow = viewer.Follows.ContainsKey(o.Uid), IsBlacklist = viewer.Blacks.ContainsKey(o.Uid)
            };
        }
    }
}
