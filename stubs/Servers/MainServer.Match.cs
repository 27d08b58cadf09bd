// Stand-in for the game's servers: the main server's part of online matches (protocol.md 4, 6.4-6.5):
// items carried into a mode and used in a match, joining a player's room, back to the hall, and
// MATCH_NOTEND after a login with an unfinished match. The match opcodes the client sends here when
// the game server can't be reached go to the match server's handlers.
using Game;

namespace Servers
{
    public sealed partial class MainServer
    {
        // ErrorConfig ids.
        public const int ITEM_UNKNOWN = 103;
        public const int ITEM_CARRY_LIMIT = 104;
        public const int ITEM_NOT_OWNED = 105;
        public const int PLAYER_NOT_FOUND = 115;
        public const int NOT_IN_MATCH = 116;

        /// <summary>
        /// 11031 TAKE_INSTRUMENTS: i32 id, i32 gameType → SET_INSTRUMENT_RESULT(code, id, gameType):
        /// an owned item, within the carry limit of the player's grade.
        /// </summary>
        [Op(11031)]
        private void TakeInstrument(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            int id = m.Int(), type = m.Int();
            if (p == null)
                return;
            int owned, max = 0;
            foreach (InstrumentMaxTakeCountConfig t in InstrumentMaxTakeCountConfig.Arr)
                if (p.Grade >= t.Ins_lv)
                    max = t.Ins_take_max;
            int code = 0;
            if (!InstrumentConfig.Dic.ContainsKey(id))
                code = ITEM_UNKNOWN;
            else if (!p.Instruments.TryGetValue(id, out owned) || owned <= 0)
                code = ITEM_NOT_OWNED;
            else if (!p.TakeInstruments.Exists(t => t.Id == id && t.GameType == type))
            {
                if (p.TakeInstruments.FindAll(t => t.GameType == type).Count >= max)
                    code = ITEM_CARRY_LIMIT;
                else
                    p.TakeInstruments.Add(new TakeInstrumentWrap { Id = id, GameType = type });
            }
            c.Send(ClientCmdsCodes.SET_INSTRUMENT_RESULT, code, id, type);
        }

        /// <summary>11032 CANCEL_INSTRUMENTS: i32 id, i32 gameType → CANCEL_INSTRUMENT_RESULT(0, id, gameType).</summary>
        [Op(11032)]
        private void CancelInstrument(Conn c, Msg m)
        {
            int id = m.Int(), type = m.Int();
            if (c.Player == null)
                return;
            c.Player.TakeInstruments.RemoveAll(t => t.Id == id && t.GameType == type);
            c.Send(ClientCmdsCodes.CANCEL_INSTRUMENT_RESULT, 0, id, type);
        }

        /// <summary>
        /// 11033 USE_INSTRUMENTS: i32 id → USE_INSTRUMENT_OK(id) while the match has some left; one
        /// is spent, and BUY_INSTRUMENT_RESULT tells the client the count it still owns.
        /// </summary>
        [Op(11033)]
        private void UseInstrument(Conn c, Msg m)
        {
            int id = m.Int(), left;
            MatchSnake s = State.SnakeOf(State.MatchOf(c.Player), c.Player);
            if (s == null || s.Dead || !s.Items.TryGetValue(id, out left) || left <= 0)
                return;
            s.Items[id] = left - 1;
            int owned = c.Player.Instruments[id] = c.Player.Instruments[id] - 1;
            c.Send(ClientCmdsCodes.USE_INSTRUMENT_OK, id);
            c.Send(ClientCmdsCodes.BUY_INSTRUMENT_RESULT, 0, new StringKVWrap { Key = id.ToString(), Value = owned.ToString() });
        }

        /// <summary>11034 GET_TAKE_INSTRUMENTS → GET_TAKE_INSTRUMENT(id → count left, gameType) of the player's match.</summary>
        [Op(11034)]
        private void GetTakeInstruments(Conn c, Msg m)
        {
            Match match = State.MatchOf(c.Player);
            MatchSnake s = State.SnakeOf(match, c.Player);
            var items = new System.Collections.Generic.List<StringKVWrap>();
            if (s != null)
                foreach (var kv in s.Items)
                    items.Add(new StringKVWrap { Key = kv.Key.ToString(), Value = kv.Value.ToString() });
            c.Send(ClientCmdsCodes.GET_TAKE_INSTRUMENT, new StringKVArrWrap { StringMap = items.ToArray() }, match == null ? 0 : match.Map.GameType);
        }

        /// <summary>11108 BACKHALL: the player leaves the match.</summary>
        [Op(11108)]
        private void BackHall(Conn c, Msg m)
        {
            if (c.Player != null)
                Host.Match.Leave(c.Player);
        }

        /// <summary>11124 JOINGAME_BY_USER: str targetUid, str myNick → GAME_ROOM_INFO(room of the target's match).</summary>
        [Op(11124)]
        private void JoinByUser(Conn c, Msg m)
        {
            PlayerData target = State.FindPlayer(m.Str());
            Match match = target == null ? null : State.MatchOf(target);
            if (match == null)
                c.Send(ClientCmdsCodes.PLAYER_ERROR, target == null ? PLAYER_NOT_FOUND : NOT_IN_MATCH);
            else
                c.Send(ClientCmdsCodes.GAME_ROOM_INFO, match.Room);
        }

        [AfterLogin]
        private void MatchNotEnd(Conn c, PlayerData p)
        {
            Match match = State.MatchOf(p);
            if (match != null)
                c.Send(ClientCmdsCodes.MATCH_NOTEND, (short)match.Map.GameType, (short)match.Map.SubType);
        }

        [Op(11100)] private void EnterGameHere(Conn c, Msg m) { Host.Match.EnterGame(c, m); }
        [Op(11042)] private void EnterRoomHere(Conn c, Msg m) { Host.Match.EnterRoom(c, m); }
        [Op(11101)] private void ChangeDirHere(Conn c, Msg m) { Host.Match.ChangeDir(c, m); }
        [Op(11102)] private void SpeedUpHere(Conn c, Msg m) { Host.Match.SpeedUp(c, m); }
        [Op(11107)] private void RebornHere(Conn c, Msg m) { Host.Match.Reborn(c, m); }
        [Closed] private void AwayHere(Conn c) { Host.Match.Away(c); }
    }
}
