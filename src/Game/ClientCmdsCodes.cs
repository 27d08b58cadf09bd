/*
 * Turns incoming client-bound messages into handler calls on an IClientCmds implementation.
 * ClientCmdsCodes defines the opcode values in numbered blocks: 0–7, 10–18, 20–24, 30–35, 40–55,
 * 60–65 and 70–75. ClientCmdsInvoker switches on a command's opcode and reads that message's
 * arguments from the command's packet in wire order. It then passes them, together with the
 * command, to the matching handler method. Any exception thrown while reading or handling is
 * caught and logged, so it does not leave Invoke.
 */
using System;

using Common.Log;
using Common.Net;

namespace Game
{
    /// <summary>
    /// These constants are case labels in ClientCmdsInvoker.Invoke, so each value must stay
    /// distinct; a repeated value fails to compile once it has a case. The numbers are what travels
    /// on the wire. Renaming a constant leaves the protocol unchanged, but changing a value does
    /// not.
    /// </summary>
    public class ClientCmdsCodes
    {
        public const short HEART_BEAT = 0;
        public const short LOGIN_SUCCESS = 1;
        public const short LOGIN_FAILED = 2;
        public const short BIND_RESULT = 3;
        public const short PLAYER_ERROR = 4;
        public const short GAMESERVER_INFO = 5;
        public const short LOGIN_GS_RESULT = 6;
        public const short GAME_ROOM_INFO = 7;

        /// <summary>
        /// Numbers in the gaps between blocks (8–9, 19, 25–29, 36–39, 56–59 and 66–69) have no case
        /// in Invoke, so messages carrying them are dropped.
        /// </summary>
        public const short ENTER_GAME = 10;
        public const short SNAKE_ADD = 11;
        public const short SNAKE_UPDATE_DIR = 12;
        public const short SNAKE_SPEED_UP = 13;
        public const short SNAKE_LENGTH = 14;
        public const short SNAKE_REMOVE = 15;
        public const short SNAKE_PROTECT = 16;
        public const short KILL_TIP = 17;
        public const short SNAKE_LENGTH_EX = 18;

        public const short FOOD_ADD = 20;
        public const short FOOD_REMOVE = 21;
        public const short BUFF_ADD = 22;
        public const short BUFF_REMOVE = 23;
        public const short GRID_FOOD_ADD = 24;

        public const short RANK_UPDATE = 30;
        public const short MATCH_RESULT = 31;
        public const short MATCH_ABORT = 32;
        public const short MATCH_NOTEND = 33;
        public const short WATCH_COUNT_UPDATE = 34;
        public const short ENDTIME_UPDATE = 35;

        public const short UPDATE_UNAME = 40;
        public const short UPDATE_ICON = 41;
        public const short UPDATE_SKIN = 42;
        /// <summary>
        /// Dispatched to UpdateConstellation.
        /// </summary>
        public const short UPDATE_CONSELLATION = 43;
        public const short UPDATE_GENDER = 44;
        public const short UPDATE_NICKNAME = 45;
        public const short UPDATE_MONEY = 46;
        public const short BUY_SKIN_RESULT = 47;
        public const short UPDATE_SHARE_REWARD_INFO = 48;
        public const short ADD_FIGHTRECORD = 49;
        public const short TOPRANKLIST = 50;
        public const short UPDATE_DATA = 51;
        public const short UPDATE_COIN = 52;
        public const short UPDATE_ACHIEVEMENT = 53;
        /// <summary>
        /// Dispatched to AddDesination.
        /// </summary>
        public const short ADD_DESIGNATION = 54;
        public const short UPDATE_DAILY_DATA = 55;

        public const short SHOW_SOCIALS = 60;
        public const short SHOW_DETAIL_INFO = 61;
        public const short SHOW_SIMPLE_INFO = 62;
        public const short SHOW_SHAKE_INFO = 63;
        public const short SHOW_RADAR_INFO = 64;
        public const short SHOW_CONSTELLATION = 65;

        /// <summary>
        /// BUY_INSTRUMENT_RESULT is dispatched to UpdateInstruments, and USE_INSTRUMENT_OK is
        /// dispatched to UseInstrument.
        /// </summary>
        public const short BUY_INSTRUMENT_RESULT = 70;
        public const short SET_INSTRUMENT_RESULT = 71;
        public const short CANCEL_INSTRUMENT_RESULT = 72;
        public const short GET_TAKE_INSTRUMENT = 73;
        public const short USE_INSTRUMENT_OK = 74;
        public const short MATCH_GROUP_KILL_LIST = 75;
    }

    /// <summary>
    /// Keeps the handler set passed to the constructor and has no other state. Each call to Invoke
    /// is handled on its own, using only that handler set and the command.
    /// </summary>
    public class ClientCmdsInvoker : Common.Net.Simple.IInvoker
    {
        /// <summary>
        /// If this is null, every case that reaches a handler throws inside the try block, and the
        /// error is only logged.
        /// </summary>
        private IClientCmds _cmds;

        public ClientCmdsInvoker(IClientCmds cmds)
        {
            _cmds = cmds;
        }

        /// <summary>
        /// Arguments are read directly inside each handler call's argument list. C# evaluates
        /// arguments left to right, so the order of the Get and Unpack calls in a case is the order
        /// of the fields in that message. Reordering a handler's parameters therefore changes what
        /// gets read.
        /// </summary>
        public void Invoke(Common.Net.Simple.Command cmd)
        {
            try
            {
                // Every read in a case uses this one packet, so consecutive calls take consecutive
                // fields.
                var pck = cmd.Pack;
                // There is no default branch. An opcode without a case is skipped silently, with
                // no log entry.
                switch (cmd.Opcode)
                {
                    case ClientCmdsCodes.HEART_BEAT:
                        _cmds.HeartBeat(cmd);
                        break;
                    case ClientCmdsCodes.LOGIN_SUCCESS:
                        _cmds.LoginSuccess(cmd, (PlayerWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(PlayerWrap), pck)));
                        break;
                    case ClientCmdsCodes.LOGIN_FAILED:
                        // For example, a LOGIN_FAILED message must carry a short followed by a
                        // string, and they reach LoginFailed in that order.
                        _cmds.LoginFailed(cmd, pck.GetShort(), pck.GetString());
                        break;
                    case ClientCmdsCodes.BIND_RESULT:
                        _cmds.BindResult(cmd, pck.GetShort(), pck.GetString(), pck.GetString());
                        break;
                    case ClientCmdsCodes.PLAYER_ERROR:
                        _cmds.PlayerError(cmd, pck.GetInt());
                        break;
                    case ClientCmdsCodes.GAMESERVER_INFO:
                        _cmds.GameServerInfo(cmd, pck.GetString(), pck.GetInt(), pck.GetString());
                        break;
                    case ClientCmdsCodes.LOGIN_GS_RESULT:
                        _cmds.LoginGSResult(cmd, pck.GetInt());
                        break;
                    case ClientCmdsCodes.GAME_ROOM_INFO:
                        _cmds.GameRoomInfo(cmd, pck.GetInt());
                        break;
                    case ClientCmdsCodes.ENTER_GAME:
                        _cmds.EnterGame(cmd, pck.GetInt(), pck.GetFloat(), (SnakeWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(SnakeWrap), pck)));
                        break;
                    case ClientCmdsCodes.SNAKE_ADD:
                        _cmds.SnakeAdd(cmd, (SnakeWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(SnakeWrap), pck)));
                        break;
                    case ClientCmdsCodes.SNAKE_UPDATE_DIR:
                        // One short is read first, then three Vector2Wrap values are unpacked one
                        // after another in argument order.
                        _cmds.SnakeUpdateDir(cmd, pck.GetShort(), (Vector2Wrap)(Common.Net.Simple.PackUtil.Unpack(typeof(Vector2Wrap), pck)), (Vector2Wrap)(Common.Net.Simple.PackUtil.Unpack(typeof(Vector2Wrap), pck)), (Vector2Wrap)(Common.Net.Simple.PackUtil.Unpack(typeof(Vector2Wrap), pck)));
                        break;
                    case ClientCmdsCodes.SNAKE_SPEED_UP:
                        _cmds.SnakeSpdUp(cmd, pck.GetShort(), pck.GetBool(), (Vector2Wrap)(Common.Net.Simple.PackUtil.Unpack(typeof(Vector2Wrap), pck)));
                        break;
                    case ClientCmdsCodes.SNAKE_LENGTH:
                        _cmds.SnakeLen(cmd, pck.GetShort(), pck.GetShort());
                        break;
                    case ClientCmdsCodes.SNAKE_REMOVE:
                        _cmds.SnakeRemove(cmd, pck.GetShort(), pck.GetBool());
                        break;
                    case ClientCmdsCodes.SNAKE_PROTECT:
                        _cmds.SnakeProtect(cmd, pck.GetShort(), pck.GetBool());
                        break;
                    case ClientCmdsCodes.KILL_TIP:
                        // The fields are read as an int, a string and then two shorts.
                        _cmds.KillTip(cmd, pck.GetInt(), pck.GetString(), pck.GetShort(), pck.GetShort());
                        break;
                    case ClientCmdsCodes.SNAKE_LENGTH_EX:
                        _cmds.SnakeLenEx(cmd, pck.GetShort(), pck.GetInt());
                        break;
                    case ClientCmdsCodes.FOOD_ADD:
                        _cmds.FoodAdd(cmd, (FoodArrWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(FoodArrWrap), pck)));
                        break;
                    case ClientCmdsCodes.FOOD_REMOVE:
                        _cmds.FoodRemove(cmd, pck.GetInt(), pck.GetShort());
                        break;
                    case ClientCmdsCodes.BUFF_ADD:
                        _cmds.BuffAdd(cmd, pck.GetShort(), pck.GetInt(), pck.GetFloat());
                        break;
                    case ClientCmdsCodes.BUFF_REMOVE:
                        _cmds.BuffRemove(cmd, pck.GetShort(), pck.GetInt());
                        break;
                    case ClientCmdsCodes.GRID_FOOD_ADD:
                        // Two shorts come first, then a FoodArrWrap, which brings its own short
                        // count and its elements.
                        _cmds.GridFoodAdd(cmd, pck.GetShort(), pck.GetShort(), (FoodArrWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(FoodArrWrap), pck)));
                        break;
                    case ClientCmdsCodes.RANK_UPDATE:
                        _cmds.RankUpdate(cmd, (RankBoardWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(RankBoardWrap), pck)));
                        break;
                    case ClientCmdsCodes.MATCH_RESULT:
                        _cmds.MatchResult(cmd, (MatchResultWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(MatchResultWrap), pck)));
                        break;
                    case ClientCmdsCodes.MATCH_ABORT:
                        _cmds.MatchAbort(cmd, (MatchAbortWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(MatchAbortWrap), pck)));
                        break;
                    case ClientCmdsCodes.MATCH_NOTEND:
                        _cmds.MatchNotEnd(cmd, pck.GetShort(), pck.GetShort());
                        break;
                    case ClientCmdsCodes.WATCH_COUNT_UPDATE:
                        _cmds.WatchCountUpdate(cmd, pck.GetInt());
                        break;
                    case ClientCmdsCodes.ENDTIME_UPDATE:
                        _cmds.EndTimeUpdate(cmd, pck.GetFloat());
                        break;
                    case ClientCmdsCodes.UPDATE_UNAME:
                        _cmds.UpdateUName(cmd, pck.GetShort(), pck.GetString(), pck.GetLong());
                        break;
                    case ClientCmdsCodes.UPDATE_ICON:
                        _cmds.UpdateIcon(cmd, pck.GetInt());
                        break;
                    case ClientCmdsCodes.UPDATE_SKIN:
                        _cmds.UpdateSkin(cmd, pck.GetInt());
                        break;
                    case ClientCmdsCodes.UPDATE_CONSELLATION:
                        _cmds.UpdateConstellation(cmd, pck.GetInt());
                        break;
                    case ClientCmdsCodes.UPDATE_GENDER:
                        _cmds.UpdateGender(cmd, pck.GetInt());
                        break;
                    case ClientCmdsCodes.UPDATE_NICKNAME:
                        _cmds.UpdateNickname(cmd, pck.GetString());
                        break;
                    case ClientCmdsCodes.UPDATE_MONEY:
                        _cmds.UpdateMoney(cmd, pck.GetInt());
                        break;
                    case ClientCmdsCodes.BUY_SKIN_RESULT:
                        _cmds.BuySkinResult(cmd, pck.GetShort(), pck.GetInt(), pck.GetLong());
                        break;
                    case ClientCmdsCodes.UPDATE_SHARE_REWARD_INFO:
                        _cmds.UpdateShareRewardInfo(cmd, pck.GetInt(), pck.GetInt());
                        break;
                    case ClientCmdsCodes.ADD_FIGHTRECORD:
                        _cmds.AddFightRecord(cmd, (FightRecordWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(FightRecordWrap), pck)));
                        break;
                    case ClientCmdsCodes.TOPRANKLIST:
                        // The wrapper is read into a local before the trailing short, which makes
                        // it explicit that the index follows the list on the wire.
                        var topListWrap = (TopListWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(TopListWrap), pck));
                        short idx = pck.GetShort();
                        _cmds.TopRankList(cmd, topListWrap, idx);
                        break;
                    case ClientCmdsCodes.UPDATE_DATA:
                        _cmds.UpdateData(cmd, (PlayerDataWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(PlayerDataWrap), pck)));
                        break;
                    case ClientCmdsCodes.UPDATE_COIN:
                        _cmds.UpdateCoin(cmd, pck.GetInt());
                        break;
                    case ClientCmdsCodes.UPDATE_ACHIEVEMENT:
                        _cmds.UpdateAchievement(cmd, (AchievementWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(AchievementWrap), pck)));
                        break;
                    case ClientCmdsCodes.ADD_DESIGNATION:
                        _cmds.AddDesination(cmd, pck.GetInt());
                        break;
                    case ClientCmdsCodes.UPDATE_DAILY_DATA:
                        _cmds.UpdateDailyData(cmd, (PlayerDataWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(PlayerDataWrap), pck)));
                        break;
                    case ClientCmdsCodes.SHOW_SOCIALS://social
                        // These three header values come before the player list, so they are read
                        // into locals first.
                        short tyi = pck.GetShort();
                        int resMax = pck.GetInt();
                        int reqIdx = pck.GetInt();
                        _cmds.ShowSocials(cmd, tyi, resMax, reqIdx, (SimplePlayerListWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(SimplePlayerListWrap), pck)));
                        break;
                    case ClientCmdsCodes.SHOW_DETAIL_INFO:
                        _cmds.ShowDetailInfo(cmd, (PlayerWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(PlayerWrap), pck)));
                        break;
                    case ClientCmdsCodes.SHOW_SIMPLE_INFO:
                        _cmds.ShowSimpleInfo(cmd, ((SimplePlayerWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(SimplePlayerWrap), pck))));
                        break;
                    case ClientCmdsCodes.SHOW_SHAKE_INFO:
                        _cmds.ShowShakeInfo(cmd, (SimplePlayerWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(SimplePlayerWrap), pck)));
                        break;
                    case ClientCmdsCodes.SHOW_RADAR_INFO:
                        _cmds.ShowRadarInfo(cmd, (SimplePlayerWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(SimplePlayerWrap), pck)));
                        break;
                    case ClientCmdsCodes.SHOW_CONSTELLATION:
                        _cmds.ShowConstellation(cmd, (SimplePlayerListWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(SimplePlayerListWrap), pck)));
                        break;
                    case ClientCmdsCodes.BUY_INSTRUMENT_RESULT:
                        _cmds.UpdateInstruments(cmd, pck.GetInt(), (StringKVWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(StringKVWrap), pck)));
                        break;
                    case ClientCmdsCodes.SET_INSTRUMENT_RESULT:
                        _cmds.SetInstruments(cmd, pck.GetInt(), pck.GetInt(), pck.GetInt());
                        break;
                    case ClientCmdsCodes.CANCEL_INSTRUMENT_RESULT:
                        _cmds.CancelInstruments(cmd, pck.GetInt(), pck.GetInt(), pck.GetInt());
                        break;
                    case ClientCmdsCodes.GET_TAKE_INSTRUMENT:
                        // The int comes after the wrapper, so it is read only once the wrapper has
                        // been unpacked.
                        _cmds.GetTakeInstruments(cmd, (StringKVArrWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(StringKVArrWrap), pck)), pck.GetInt());
                        break;
                    case ClientCmdsCodes.USE_INSTRUMENT_OK:
                        _cmds.UseInstrument(cmd, pck.GetInt());
                        break;
                    case ClientCmdsCodes.MATCH_GROUP_KILL_LIST:
                        _cmds.MatchGroupKillList(cmd, (GroupKillWrap)(Common.Net.Simple.PackUtil.Unpack(typeof(GroupKillWrap), pck)));
                        break;
				}
            }
            catch (Exception ex)
            {
                // If an error occurs during reading, the handler is never called. If the handler
                // itself throws, the exception is also caught here, after whatever the handler had
                // already done. In both cases the rest of the command is abandoned.
                Logger.Exception(ex.Message, ex);
            }
        }
    }
}
