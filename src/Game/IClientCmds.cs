/*
 * Callbacks, one per command kind, for login, the game-server address, rooms, snakes, food, buffs,
 * matches, profile and currency, achievements, social lists and instruments. Each method takes the
 * Command first, then that command's fields as plain values or wrap objects such as PlayerWrap,
 * SnakeWrap or FoodArrWrap. Snakes are named by a short snakeId and foods by an int foodUID, so an
 * implementation matches later updates and removals to earlier adds through these ids. The
 * interface itself fixes no order of calls.
 */
using Common;
using Common.Net.Simple;
using UnityEngine;
using Game.UI;

namespace Game
{
    public interface IClientCmds
    {
        void HeartBeat(Command cmd);

        void LoginSuccess(Command cmd, PlayerWrap player);
        /// <summary>
        /// The error code here is short, while PlayerError takes an int.
        /// </summary>
        void LoginFailed(Command cmd, short errorCode, string errMsg);

        //绑定
        void BindResult(Command cmd, short errCode, string GUID, string pID);

        void PlayerError(Command cmd, int errorCode);
        /// <summary>
        /// The address comes as a separate ip string and int port, plus a key string.
        /// </summary>
        void GameServerInfo(Command cmd, string ip, int port, string key);
        void LoginGSResult(Command cmd, int errorCode);

        void GameRoomInfo(Command cmd, int roomID);
        void EnterGame(Command cmd, int mapId, float leftSeconds, SnakeWrap snake);
        void SnakeAdd(Command cmd, SnakeWrap snake);
        /// <summary>
        /// Each update carries three vectors: head position, head direction and wanted direction.
        /// </summary>
        void SnakeUpdateDir(Command cmd, short snakeId, Vector2Wrap headPos, Vector2Wrap headDir, Vector2Wrap wantedDir);
        void SnakeSpdUp(Command cmd, short snakeId, bool spdUp, Vector2Wrap headPos);
        /// <summary>
        /// The length is a short, which stops at 32767; SnakeLenEx has the same shape with an int
        /// length.
        /// </summary>
        void SnakeLen(Command cmd, short snakeId, short len);
        void SnakeRemove(Command cmd, short snakeId, bool isDead);
        void SnakeProtect(Command cmd, short snakeId, bool protect);
        void KillTip(Command cmd, int tipID, string nickname, short GroupID, short SkinID);

        void SnakeLenEx(Command cmd, short snakeId, int len);

        void FoodAdd(Command cmd, FoodArrWrap foods);
        /// <summary>
        /// Removal names both the food's uid and a snakeId.
        /// </summary>
        void FoodRemove(Command cmd, int foodUID, short snakeId);

        /// <summary>
        /// Only adding takes a float time; BuffRemove identifies the buff by snake and buff id
        /// alone.
        /// </summary>
        void BuffAdd(Command cmd, short snakeId, int buffID, float time);
        void BuffRemove(Command cmd, short snakeId, int buffID);
    
        /// <summary>
        /// The cell comes as short x and y, followed by the foods for it.
        /// </summary>
        void GridFoodAdd(Command cmd, short x, short y, FoodArrWrap foods);
        void RankUpdate(Command cmd, RankBoardWrap rb);

        void MatchResult(Command cmd, MatchResultWrap mr);
        void MatchAbort(Command cmd, MatchAbortWrap mr);
        void MatchNotEnd(Command cmd, short gametype, short subtype);

        void WatchCountUpdate(Command cmd, int count);
        void EndTimeUpdate(Command cmd, float leftSeconds);
        
        /// <summary>
        /// The result pairs a short error code with the name and a long timestamp.
        /// </summary>
        void UpdateUName(Command cmd, short errCode, string name, long timestamp);
        void UpdateIcon(Command cmd, int iconID);
        void UpdateSkin(Command cmd, int skinID);
        void UpdateConstellation(Command cmd, int constellation);
        void UpdateGender(Command cmd, int gender);
        void UpdateNickname(Command cmd, string nickname);
        void UpdateMoney(Command cmd, int money);
        /// <summary>
        /// The expiry comes as a long, alongside the short error code and skin id.
        /// </summary>
        void BuySkinResult(Command cmd, short errCode, int skinID, long expiredTime);
        void UpdateShareRewardInfo(Command cmd, int totalreward, int validreward);
        //战绩
        void AddFightRecord(Command cmd, FightRecordWrap records);
        //战绩排行榜
        void TopRankList(Command cmd, TopListWrap toplist, short selfRank);
        //更新玩家数据
        void UpdateData(Command cmd, PlayerDataWrap data);
        void UpdateCoin(Command cmd, int coin);
       
        /// <summary>
        /// Each call carries one AchievementWrap.
        /// </summary>
        void UpdateAchievement(Command cmd, AchievementWrap records);
        void AddDesination(Command cmd, int desid);
        void UpdateDailyData(Command cmd, PlayerDataWrap data);

        //社交
        void ShowSocials(Command cmd, short relationType, int page, int totalCount, SimplePlayerListWrap wraps);
        //详细信息
        void ShowDetailInfo(Command cmd, PlayerWrap player);
        //简易信息
        void ShowSimpleInfo(Command cmd, SimplePlayerWrap spw);
        //摇一摇详细信息
        void ShowShakeInfo(Command cmd, SimplePlayerWrap spw);
        //雷达详细信息
        void ShowRadarInfo(Command cmd, SimplePlayerWrap spw);
        //星座
        void ShowConstellation(Command cmd, SimplePlayerListWrap wraps);

        //特权功能
        void UpdateInstruments(Command cmd, int resultCode, StringKVWrap kv);
        /// <summary>
        /// Set and Cancel share one shape: result code, instrument id and game type.
        /// </summary>
        void SetInstruments(Command cmd, int resultCode, int instrument_id, int gameType);
        void CancelInstruments(Command cmd, int resultCode, int instrument_id, int gameType);
        /// <summary>
        /// The taken instruments arrive as a string key-value array for the given game type.
        /// </summary>
        void GetTakeInstruments(Command cmd, StringKVArrWrap takeInstrumentsWarp, int gameType);
        /// <summary>
        /// Unlike Set and Cancel, this carries no result code or game type.
        /// </summary>
        void UseInstrument(Command cmd, int instrument_id);
        
        //组队杀人列表
        void MatchGroupKillList(Command cmd, GroupKillWrap wrap);
 
}
}
