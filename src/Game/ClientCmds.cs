/*
 * Turns commands pushed from the server into changes to shared client state and UI panels. Each
 * handler receives the command object first, which none of them read, followed by the decoded
 * payload. Handlers write into App.Game (player, account and match data), switch App.State, and
 * look up panels by name through App.UI.GetUI to refresh or activate them. In-match handlers act
 * only while the state machine is in EState.GAME, while account and social handlers mostly touch
 * only panels that are currently active. LoginSuccess ends by entering the hall state, and
 * EnterGame moves into a match or restarts one.
 */
using System.Collections.Generic;

using Common;
using Common.Net.Simple;
using Common.Res;
using ZXing.QrCode;
using UnityEngine;
using Common.Log;
using Logger = Common.Log.Logger;

namespace Game
{
    /// <summary>
    /// Implements IClientCmds with one public method per server command. No handler returns a
    /// value, so every result reaches the player through App.Game fields, tips and panel refreshes.
    /// </summary>
    class ClientCmds : IClientCmds
    {
        /// <summary>
        /// RPC object passed to the constructor; in this class only HeartBeat reads it.
        /// </summary>
        SimpleRPC _rpc;
        public ClientCmds(SimpleRPC rpc)
        {
            _rpc = rpc;
        }
        /// <summary>
        /// Hands a server heartbeat straight to the RPC object's callback without changing any
        /// local state.
        /// </summary>
        public void HeartBeat(Command cmd)
        {
            _rpc.HeartBeatCallBack();
        }

        /// <summary>
        /// Only logs the designation id. The current designation is applied through the "DesId" key
        /// in UpdateData instead.
        /// </summary>
        public void UpdateDesignation(Common.Net.Simple.Command cmd, int desid)
        {
            Logger.Log("UpdateDesignation: desid=>" + desid);
        }

        #region 账号和平台相关指令
        /// <summary>
        /// Copies the wrap into App.Game.Player, then reuses the account info loaded for the UID or
        /// builds a new one. It may report role data to the partner SDK, saves the account as the
        /// last one used, and finally loads the head sprite. The switch to the hall happens only
        /// inside the sprite-load callback, so this path enters HALL only after the head sprite is
        /// assigned and the QR code is built.
        /// </summary>
        public void LoginSuccess(Command cmd, PlayerWrap playerWrap)
        {
            Logger.Log("LoginSuccess: username=" + playerWrap.UserName + ", pid=" + playerWrap.PID
                       + ", guid=" + playerWrap.GUID);
            App.Game.Player.ParseWrap(playerWrap);
            
            // A null result means nothing was loaded for this UID, so a fresh AccountInfo is built
            // from the wrap's UID, user name, GUID and PID.
            AccountInfo accountInfo = AccountInfo.LoadAccountInfo(playerWrap.UID);
            if (accountInfo == null)
            {
                accountInfo = new AccountInfo(playerWrap.UID, playerWrap.UserName, playerWrap.GUID, playerWrap.PID);
            }
            // The account must be set on App.Game before the load callback below, because that
            // callback and later handlers such as BindResult and UpdateUName read
            // App.Game.AccountInfo.
            App.Game.AccountInfo = accountInfo;

            //provide role info
            if (ExportSetting.ParternerID == PlatformIDs.QUICK)
            {
                // The role report is built only for the partner ID checked above. The last
                // server's ID text must parse as an int, or int.Parse throws and the rest of this
                // handler, including the hall switch, does not run.
                var ServerInfo = PlayerSetting.LastServerInfo;
                var SubmitData = new DranoZa.StatData();
                SubmitData.serverID = int.Parse(ServerInfo.ID);
                SubmitData.serverName = ServerInfo.Name;
                SubmitData.roleID = playerWrap.GUID;
                SubmitData.roleName = playerWrap.NickName;
                SubmitData.level = 1;
                // An OnlineTime of 0 is reported as "create_role" and any other value as
                // "enter_game". Level is always sent as 1, whatever the player's grade.
                SubmitData.dataType = playerWrap.OnlineTime == 0 ? "create_role" : "enter_game";
                SubmitData.expansion = string.Empty;
                DranoZa.Quick.QuickSDK.Instance.SubmitStatData(SubmitData);
            }
            //save login username
            PlayerSetting.SetLastAccountInfo(accountInfo);

            // The player's IconID selects the skin config. Its Head names the sprite, and its
            // Bundle completes the path under sprites/snake/.
            SkinConfig skinConfig = SkinConfig.Dic[playerWrap.IconID];

            // The callback assigns the head sprite first and only then builds the QR code from
            // LongUrl and enters HALL. UpdateIcon uses the same order.
            ResLoader.LoadRes<Sprite>(skinConfig.Head, ResPath.GetResUrl("sprites/snake/" + skinConfig.Bundle), (sp) =>
            {
                accountInfo.SprHead = sp;
                accountInfo.CreateQrCode(accountInfo.LongUrl);
                App.State.Enter(EState.HALL);
            });
        }
        /// <summary>
        /// Maps login error codes to localized tip text: 1 means the account does not exist, 2 a
        /// wrong password, 3 a banned account. Any other code, 0 included, shows the general error
        /// text.
        /// </summary>
        public void LoginFailed(Command cmd, short errorCode, string errMsg)
        {
            Logger.Log("LoginFailed: code=" + errorCode + ", msg=" + errMsg);

            switch (errorCode)
            {
                case 1:
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[(int)EClientTextID.LOGIN_ACCOUNT_NOT_EXIST].Value);
                    break;
                case 2:
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[(int)EClientTextID.LOGIN_PASS_ERROR].Value);
                    break;
                case 3:
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[(int)EClientTextID.LOGIN_ACCOUNT_BAN].Value);
                    break;
                default:
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[(int)EClientTextID.GENERAL_ERROR].Value);
                    break;
            }
        }

        /// <summary>
        /// Hides the registration panel, fills the login form with the new account name and an
        /// empty password, then clears the registration fields so a reopened form starts empty.
        /// </summary>
        public void RegisterSuccess(Command cmd, string acc)
        {
            UILogin uiLogin = (UILogin)App.UI.GetUI("Login");
            uiLogin.SetRegPanelActive(false);
            uiLogin.SetLoginInfo(acc, string.Empty);
            uiLogin.ClearRegInfo();
        }
        /// <summary>
        /// Uses the same scheme as LoginFailed: 1, 2 and 3 select the too-short account, player
        /// name and password texts, and every other code shows the general error.
        /// </summary>
        public void RegisterFailed(Command cmd, short errorCode, string errMsg)
        {
            Logger.Log("RegisterFailed: code=" + errorCode + ", msg=" + errMsg);
            switch (errorCode)
            {
                case 1:
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[(int)EClientTextID.REGISTER_ACCCOUNT_SHORT].Value);
                    break;
                case 2:
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[(int)EClientTextID.REGISTER_PNAME_SHORT].Value);
                    break;
                case 3:
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[(int)EClientTextID.REGISTER_PASS_SHORT].Value);
                    break;
                default:
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[(int)EClientTextID.GENERAL_ERROR].Value);
                    break;
            }
        }
        /// <summary>
        /// Code 0 binds the current account to the returned pID and GUID, closes the login panel,
        /// and refreshes the hall and setup panels. Code 2 shows the already-bound text. Other
        /// codes show the general text with the code appended, so code 7 shows "&lt;general
        /// text&gt;:7".
        /// </summary>
        public void BindResult(Command cmd, short errCode, string GUID, string pID)
        {
            switch (errCode)
            {
                case 0:
                    App.Game.AccountInfo.Bind(pID, GUID);
                    App.UI.DeActive("Login");
                    ((UIHall)App.UI.GetUI("Hall")).Refresh();
                    ((UISetUp)App.UI.GetUI("SetUp")).Refresh();
                    break;
                case 2:
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[(int)EClientTextID.BIND_ACCOUNT_BINDED].Value);
                    break;
                default:
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[(int)EClientTextID.GENERAL_ERROR].Value + ":" + errCode);
                    break;
            }
        }
        #endregion

        #region 玩家个人信息

        /// <summary>
        /// Shows the configured text for any code found in ErrorConfig. A code without an entry
        /// shows no tip but still reaches the switch below.
        /// </summary>
        public void PlayerError(Command cmd, int errorCode)
        {
            if (ErrorConfig.Dic.ContainsKey(errorCode))
            {
                App.Instance.ErrorTip.Show(ErrorConfig.Dic[errorCode].Value);
            }
            
            // These codes are the "done" replies to social actions (ErrorConfig); the "failed"
            // replies, one above each, only show their tip above.
            switch (errorCode)
            {
                case 201://追踪成功
                    OnFollowedSuccess(false);
                    break;
                case 203://屏蔽成功
                    OnBlackSuccess(false);
                    break;
                // A like adds one to the shown like count on the info panel.
                case 205://点赞成功
                    OnLikeSuccess();
                    break;
                case 207://取消追踪成功
                    OnFollowedSuccess(true);
                    break;
                case 209://取消屏蔽成功
                    OnBlackSuccess(true);
                    break;
            }
        }
        /// <summary>
        /// Applies a follow (isCancel false) or an unfollow (isCancel true) to each social panel
        /// that is open. Every panel is checked on its own, so one reply can update several panels
        /// at once.
        /// </summary>
        private void OnFollowedSuccess(bool isCancel)
        {
            UISocial uiSocial = (UISocial)App.UI.GetUI("Social");
            if (uiSocial.IsActived)
            {
                // Asks the server for the current page of the open social list again, 6 entries
                // per page, instead of editing the list on the client.
                App.RPC.Send(ServerGSCmdsCodes.GETUSERRELATIONSHIP,
                             new object[] { (int)uiSocial.SocialType, (short)uiSocial.SortIdx, uiSocial.CurrentPage, 6 });
            }

            UIInfo uiInfo = (UIInfo)App.UI.GetUI("Info");
            if (uiInfo.IsActived)
            {
                // Skips the player's own profile. For another player, a follow adds 1 to FansCount
                // and an unfollow subtracts 1, so 10 fans become 11 after following.
                if (uiInfo.Player != null && uiInfo.Player.UID != App.Game.Player.UID)
                {
                    uiInfo.Player.FansCount += (isCancel ? -1 : 1);
                    uiInfo.Player.IsFollowed = !isCancel;
                    uiInfo.Refresh();
                }
            }

            UISocialSearch uiSearch = (UISocialSearch)App.UI.GetUI("SocialSearch");
            if (uiSearch.IsActived)
            {
                // The search panel is updated only when it holds a search result.
                if (uiSearch.SearchedInfo != null)
                {
                    uiSearch.SearchedInfo.IsFollowed = !isCancel;
                    uiSearch.Refresh();
                }
            }

            // While the simple info popup is active, its Info is updated directly and the popup
            // redrawn.
            UISimpleInfo uiSimpleInfo = (UISimpleInfo)App.UI.GetUI("SimpleInfo");
            if (uiSimpleInfo.IsActived)
            {
                uiSimpleInfo.Info.IsFollowed = !isCancel;
                uiSimpleInfo.Refresh();
            }

            UISocialShake uiShake = (UISocialShake)App.UI.GetUI("SocialShake");
            if (uiShake.IsActived)
            {
                // The shake panel is updated only when it currently shows a player.
                if (uiShake.Info != null)
                {
                    uiShake.Info.IsFollowed = !isCancel;
                    uiShake.Refresh();
                }
            }
        }
        /// <summary>
        /// Handles a block (isCancel false) or an unblock (isCancel true). It re-requests the open
        /// social page and flags another player's open profile. The search, simple info and shake
        /// panels are not touched here.
        /// </summary>
        private void OnBlackSuccess(bool isCancel)
        {
            UISocial uiSocial = (UISocial)App.UI.GetUI("Social");
            if (uiSocial.IsActived)
            {

                App.RPC.Send(ServerGSCmdsCodes.GETUSERRELATIONSHIP,
                           new object[] { (int)uiSocial.SocialType, (short)uiSocial.SortIdx, uiSocial.CurrentPage, 6 });
            }

            UIInfo uiInfo = (UIInfo)App.UI.GetUI("Info");
            if (uiInfo.IsActived)
            {
                if (uiInfo.Player != null && uiInfo.Player.UID != App.Game.Player.UID)
                {
                    uiInfo.Player.IsBlacked = !isCancel;
                    uiInfo.Refresh();
                }
            }
        }
        /// <summary>
        /// Handles a like. It re-requests the open social page the same way and adds one to
        /// LikeCount on another player's open profile. There is no cancel branch.
        /// </summary>
        private void OnLikeSuccess()
        {
            UISocial uiSocial = (UISocial)App.UI.GetUI("Social");
            if (uiSocial.IsActived)
            {

                App.RPC.Send(ServerGSCmdsCodes.GETUSERRELATIONSHIP,
                           new object[] { (int)uiSocial.SocialType, (short)uiSocial.SortIdx, uiSocial.CurrentPage, 6 });
            }

            UIInfo uiInfo = (UIInfo)App.UI.GetUI("Info");
            if (uiInfo.IsActived)
            {
                if (uiInfo.Player != null && uiInfo.Player.UID != App.Game.Player.UID)
                {
                    uiInfo.Player.LikeCount++;
                    uiInfo.Refresh();
                }
            }
        }

        /// <summary>
        /// Result of buying an instrument. On code 0, the InstrumentInfo parsed from the key/value
        /// wrap is added to the player before the panels are told, so a panel reading player data
        /// inside BuyInstrumentResult or BuyResult already sees it. On any other code the player is
        /// unchanged and the panels just receive the error code.
        /// </summary>
        public void UpdateInstruments(Command cmd, int resultCode, StringKVWrap kv)
        {
            UIStore store = (UIStore)App.UI.GetUI("Store");
            UIBuyInstruments upgrade = (UIBuyInstruments)App.UI.GetUI("BuyInstruments");
            
            // Both branches pass the same resultCode to the store and buy panels, which decide for
            // themselves how to show success or failure.
            if (resultCode == 0)
            {
                InstrumentInfo ins = new InstrumentInfo();
                ins.SetInfo(kv);
                App.Game.Player.AddInstrumentInfo(ins);
                
                if (store != null)
                {
                    if (store.IsActived)
                    {
                        store.BuyInstrumentResult(resultCode);
                    }
                }

                if (upgrade != null)
                {
                    if (upgrade.IsActived)
                    {
                        upgrade.BuyResult(resultCode);
                    }
                }
            }
            else
            {
                //server return error id
                if (store != null)
                {
                    if (store.IsActived)
                    {
                        store.BuyInstrumentResult(resultCode);
                    }
                }
                if (upgrade != null)
                {
                    if (upgrade.IsActived)
                    {
                        upgrade.BuyResult(resultCode);
                    }
                }
            }
        }
        /// <summary>
        /// Confirms an instrument set as carried for a game mode. On 0, the player's carried
        /// instruments gain it and only the panel matching gameType (PVP, CRAZY or ENDLESS) resets
        /// its slots; any other gameType updates data only. A nonzero code shows a tip only if
        /// ErrorConfig has that code.
        /// </summary>
        public void SetInstruments(Command cmd, int resultCode, int instrument_id,int gameType)
        {
            if (resultCode == 0)
            {
                App.Game.Player.AddTakeInstrument(instrument_id, gameType);

                //server change successful
                if (gameType == (int)GameMode.PVP)
                {
                    UIPvpMode modeUI = (UIPvpMode)App.UI.GetUI("PvpMode");
                    if (modeUI != null)
                    {
                        modeUI.ResetTakeInstrument();
                    }
                }
                else if (gameType == (int)GameMode.CRAZY)
                {
                    UICrazyMode modeUI = (UICrazyMode)App.UI.GetUI("CrazyMode");
                    if (modeUI != null)
                    {
                        modeUI.ResetTakeInstrument();
                    }
                }
                else if (gameType == (int)GameMode.ENDLESS)
                {
                    UIEndlessMode modeUI = (UIEndlessMode)App.UI.GetUI("EndlessMode");
                    if (modeUI != null)
                    {
                        modeUI.ResetTakeInstrument();
                    }
                }
            }
            else
            {
                if (ErrorConfig.Dic.ContainsKey(resultCode))
                {
                    App.Instance.ErrorTip.Show(ErrorConfig.Dic[resultCode].Value);
                }
            }
        }
        /// <summary>
        /// Mirror of SetInstruments. It removes the carried instrument for that mode through
        /// DelTakeInstrument and resets the same mode panel.
        /// </summary>
        public void CancelInstruments(Command cmd, int resultCode, int instrument_id, int gameType)
        {
            if (resultCode == 0)
            {
                App.Game.Player.DelTakeInstrument(instrument_id, gameType);
                if (gameType == (int)GameMode.PVP)
                {
                    UIPvpMode modeUI = (UIPvpMode)App.UI.GetUI("PvpMode");
                    if (modeUI != null)
                    {
                        modeUI.ResetTakeInstrument();
                    }
                }
                else if (gameType == (int)GameMode.CRAZY)
                {
                    UICrazyMode modeUI = (UICrazyMode)App.UI.GetUI("CrazyMode");
                    if (modeUI != null)
                    {
                        modeUI.ResetTakeInstrument();
                    }
                }
                else if (gameType == (int)GameMode.ENDLESS)
                {
                    UIEndlessMode modeUI = (UIEndlessMode)App.UI.GetUI("EndlessMode");
                    if (modeUI != null)
                    {
                        modeUI.ResetTakeInstrument();
                    }
                }
            }
            else
            {
                if (ErrorConfig.Dic.ContainsKey(resultCode))
                {
                    App.Instance.ErrorTip.Show(ErrorConfig.Dic[resultCode].Value);
                }
            }
        }

        /// <summary>
        /// Restores the carried instruments for gameType from string pairs. The key is the
        /// instrument id and the value the count, both read with int.Parse, so a non-numeric string
        /// throws and stops the loop partway. For example, {"3":"2"} becomes AddTakeInstrument(3,
        /// gameType, 2). An empty map changes nothing and leaves the game panel alone.
        /// </summary>
        public void GetTakeInstruments(Command cmd, StringKVArrWrap takeInstrumentsWarp, int gameType)
        {
            //maybe 0(server have no cache this player's take instruments)
            if (takeInstrumentsWarp.StringMap.Length > 0)
            {
                foreach (StringKVWrap kv in takeInstrumentsWarp.StringMap)
                {
                    int instrument_id = int.Parse(kv.Key);
                    int count = int.Parse(kv.Value);
                    App.Game.Player.AddTakeInstrument(instrument_id, gameType, count);
                }
                UIGame uiGame = (UIGame)App.UI.GetUI("Game");
                if (uiGame != null)
                {
                    //may be repeat
                    uiGame.ResetInstrumentCount();
                }
            }
        }

        /// <summary>
        /// Starts the cooldown display for the used instrument. Nothing happens when the game panel
        /// is missing or closed.
        /// </summary>
        public void UseInstrument(Command cmd, int instrument_id)
        {
            UIGame ui = (UIGame)App.UI.GetUI("Game");
            if (ui != null && ui.IsActived)
            {
                ui.StartSkillCoolTime(instrument_id);
            }
        }

        /// <summary>
        /// Outside the game state, entering EState.GAME sets up the match with the map, the
        /// remaining seconds and the player's own snake id. When already in game, the mode and
        /// match-end panels are closed and the game is reset and started in place instead of
        /// re-entering the state. In both cases the snake from the message is added last, after its
        /// match is set up.
        /// </summary>
        public void EnterGame(Command cmd, int mapID, float leftSeconds, SnakeWrap snake)
        {
            Logger.Log("EnterGame");
            if (App.State.Current != EState.GAME)
            {
                App.State.Enter(EState.GAME, mapID, leftSeconds, snake.SnakeID);
            }
            else
            {
                App.UI.DeActive("EndlessMode");
                App.UI.DeActive("PvpMode");
                App.UI.DeActive("CrazyMode");
                App.UI.DeActive("MatchAbort");
                App.UI.DeActive("MatchResult");
                App.UI.DeActive("MatchRank");
                App.Game.Reset();
                App.Game.Start(mapID, leftSeconds, snake.SnakeID);
            }
            App.Game.AddSnake(snake);
        }
        /// <summary>
        /// Records on the hall state the type and subtype of a match that has not ended. The as
        /// cast yields null if the registered hall state is of another type.
        /// </summary>
        public void MatchNotEnd(Command cmd, short gametype, short subtype)
        {
            Logger.Log("MatchNotEnd");
            HallState state = App.State.GetState(EState.HALL) as HallState;
            state.SetLastGame(gametype, subtype);
        }
        /// <summary>
        /// The in-match handlers from here on share one guard: they act only while
        /// App.State.Current is EState.GAME and drop the message otherwise.
        /// </summary>
        public void SnakeAdd(Command cmd, SnakeWrap snake)
        {
            if (App.State.Current == EState.GAME)
            {
                App.Game.AddSnake(snake);
            }
        }
        public void SnakeRemove(Command cmd, short uid, bool isDead)
        {
            if (App.State.Current == EState.GAME)
            {
                App.Game.SnakeRemove(uid, isDead);
            }
        }
        /// <summary>
        /// Adds the foods one at a time in array order. An empty array does nothing.
        /// </summary>
        public void FoodAdd(Command cmd, FoodArrWrap foods)
        {
            if (App.State.Current == EState.GAME)
            {
                for (int i = 0; i < foods.Foods.Length; i++)
                {
                    App.Game.AddFood(foods.Foods[i]);
                }
            }
        }
        public void FoodRemove(Command cmd, int foodUID, short snakeUID)
        {
            if (App.State.Current == EState.GAME)
            {
                App.Game.FoodRemove(foodUID, snakeUID);
            }
        }
        /// <summary>
        /// Passes the whole food array for the single grid cell at (x, y) in one call.
        /// </summary>
        public void GridFoodAdd(Command cmd, short x, short y, FoodArrWrap foods)
        {
            if (App.State.Current == EState.GAME)
            {
                App.Game.GridFoodAdd(x, y, foods.Foods);
            }
        }

        public void BuffAdd(Command cmd, short snakeId, int buffID, float time)
        {
            if (App.State.Current == EState.GAME)
            {
                App.Game.BuffAdd(snakeId, buffID, time);
            }
        }

        public void BuffRemove(Command cmd, short snakeId, int buffID)
        {
            if (App.State.Current == EState.GAME)
            {
                App.Game.BuffRemove(snakeId, buffID);
            }
        }

        public void SnakeProtect(Command cmd, short uid, bool p)
        {
            if (App.State.Current == EState.GAME)
            {
                App.Game.SnakeProtect(uid, p);
            }
        }
        /// <summary>
        /// The head position is multiplied by Constant.PIXELS2UNIT. Both directions are normalized,
        /// so only their direction reaches the game, and Unity returns a zero vector for a
        /// near-zero input.
        /// </summary>
        public void SnakeUpdateDir(Command cmd, short uid, Vector2Wrap headPos, Vector2Wrap headDir, Vector2Wrap wantedDir)
        {
            if (App.State.Current == EState.GAME)
            {
                App.Game.SnakeUpdateDir(uid, CmdUtils.ParseVector2Wrap(headPos) * Constant.PIXELS2UNIT,
                                             CmdUtils.ParseVector2Wrap(headDir).normalized,
                                             CmdUtils.ParseVector2Wrap(wantedDir).normalized);
            }
        }
        /// <summary>
        /// Scales the position the same way as SnakeUpdateDir and passes it along with the speed-up
        /// flag.
        /// </summary>
        public void SnakeSpdUp(Command cmd, short uid, bool spdUp, Vector2Wrap headPos)
        {
            if (App.State.Current == EState.GAME)
            {
                App.Game.SnakeSpeedUp(uid, CmdUtils.ParseVector2Wrap(headPos) * Constant.PIXELS2UNIT, spdUp);
            }
        }
        public void SnakeLen(Command cmd, short uid, short len)
        {
            if (App.State.Current == EState.GAME)
            {
                App.Game.SnakeLength(uid, len);
            }
        }
        /// <summary>
        /// Same as SnakeLen but with an int length. Both go to App.Game.SnakeLength.
        /// </summary>
        public void SnakeLenEx(Command cmd, short snakeId, int len)
        {
            if (App.State.Current == EState.GAME)
            {
                App.Game.SnakeLength(snakeId, len);
            }
        }
        /// <summary>
        /// The player's own rank is parsed into SelfRank in place. The top list is rebuilt from
        /// fresh RankInfo objects on every update, sized to the wrap's count, and handed to
        /// UpdateTopTen before the game panel refreshes once.
        /// </summary>
        public void RankUpdate(Command cmd, RankBoardWrap rb)
        {
            if (App.State.Current == EState.GAME)
            {
                App.Game.SelfRank.ParseWrap(rb.SelfRank);
                UIGame uiGame = (UIGame)App.UI.GetUI("Game");
                List<RankInfo> topTen = new List<RankInfo>(rb.TopTen.Length);
                for (int i = 0; i < rb.TopTen.Length; i++)
                {
                    RankInfo rk = new RankInfo();
                    rk.ParseWrap(rb.TopTen[i]);
                    topTen.Add(rk);
                }
                App.Game.UpdateTopTen(topTen);
                uiGame.Refresh();
            }
        }
        /// <summary>
        /// Has no state guard and forwards the viewer count to the game panel whenever the message
        /// arrives.
        /// </summary>
        public void WatchCountUpdate(Command cmd, int count)
        {
            UIGame ui = (UIGame)App.UI.GetUI("Game");
            ui.UpdateWatchCount(count);
        }
        /// <summary>
        /// Has no state guard and passes the tip id, nickname, group and skin unchanged to the game
        /// panel.
        /// </summary>
        public void KillTip(Command cmd, int tipID, string nickname, short groupID, short skinID)
        {
            UIGame ui = (UIGame)App.UI.GetUI("Game");
            ui.ShowKillTip(tipID, nickname, groupID, skinID);
        }
        /// <summary>
        /// Overwrites the remaining match time with the server's value. No panel is refreshed here.
        /// </summary>
        public void EndTimeUpdate(Command cmd, float leftSeconds)
        {
            App.Game.RemainSeconds = leftSeconds;
        }

        /// <summary>
        /// Runs the end-of-match steps in order: close the abort panel, fill and then show the
        /// result panel, and fill the rank panel without showing it. It then stops the game and
        /// resets the joystick.
        /// </summary>
        public void MatchResult(Command cmd, MatchResultWrap mr)
        {
            App.UI.DeActive("MatchAbort");
            UIMatchResult uiResult = (UIMatchResult)App.UI.GetUI("MatchResult");
            uiResult.SetInfo(mr);
            App.UI.Active("MatchResult");

            UIMatchRank ui = (UIMatchRank)App.UI.GetUI("MatchRank");
            ui.SetInfo(mr);

            App.Game.Stop();

            UIJoystack ctrl = (UIJoystack)App.UI.GetUI("Joystack");
            ctrl.Reset();
        }

        /// <summary>
        /// The checks and panel work run later through App.LateExcute, with 1 as its first
        /// argument, so they see the state at that later moment rather than when the message
        /// arrived.
        /// </summary>
        public void MatchAbort(Command cmd, MatchAbortWrap mr)
        {
            App.LateExcute(1, () =>
            {
                if (App.UI.GetUI("MatchAbort").IsActived)
                {
                    return;
                }
                if (App.State.Current != EState.GAME)
                {
                    return;
                }
                // Shows the abort panel only when it is not already open and the client is still
                // in game. It also requires the own snake to be missing, destroyed, or to have a
                // DieTime above 0; otherwise nothing is shown.
                if (App.Game.SelfSnake != null && !App.Game.SelfSnake.IsDestroyed && App.Game.SelfSnake.DieTime <= 0)
                {
                    return;
                }
                UIMatchAbort ui = (UIMatchAbort)App.UI.Active("MatchAbort");

                ui.SetInfo(mr);

                UIJoystack ctrl = (UIJoystack)App.UI.GetUI("Joystack");
                ctrl.Reset();
            });            
        }

        /// <summary>
        /// Stores the address, port and key on GSInfo. Only the ip and port are logged.
        /// </summary>
        public void GameServerInfo(Command cmd, string ip, int port, string key)
        {
            Logger.Log("GameServerInfo, ip=" + ip + ", port=" + port);
            App.Game.GSInfo.addr = ip;
            App.Game.GSInfo.port = port;
            App.Game.GSInfo.key = key;
        }
        /// <summary>
        /// Success (0) needs no action here. Any other code is only written to the error log.
        /// </summary>
        public void LoginGSResult(Command cmd, int errorCode)
        {
            if (errorCode != 0)
            {
                Logger.Error("LoginGSResult, code=" + errorCode);
            }
        }
        /// <summary>
        /// Passes the assigned room id to GSInfo.EnterRoom.
        /// </summary>
        public void GameRoomInfo(Command cmd, int roomID)
        {
            Logger.Log("GameRoomInfo, id=" + roomID);
            App.Game.GSInfo.EnterRoom(roomID); 
            
        }
        /// <summary>
        /// Updates the kill board for PVP matches; other modes ignore the message. Kill and Death
        /// are read at the same index as GroupID, so the three arrays must line up.
        /// </summary>
        public void MatchGroupKillList(Command cmd, GroupKillWrap wrap)
        {
            if (App.Game.MapConf.GameType == (int)GameMode.PVP && App.Game.MapConf.SubType == (int)EMatchSubType.KILL)
            {
                // In the KILL subtype, group 101 feeds redKill and 102 feeds blueKill, and any
                // other group is skipped. A group missing from the arrays stays at 0, and a
                // repeated group keeps its last value. UpdateRivalBoard takes blue first, then
                // red.
                int blueKill = 0;
                int redKill = 0;
                
                for (int i = 0; i < wrap.GroupID.Length; i++)
                {
                    if (wrap.GroupID[i] == 101)
                    {
                        redKill = wrap.Kill[i];
                    }
                    if (wrap.GroupID[i] == 102)
                    {
                        blueKill = wrap.Kill[i];
                    }
                }
               
                UIGame ui = (UIGame)App.UI.GetUI("Game");
                ui.UpdateRivalBoard(blueKill, redKill);

            }
            else if (App.Game.MapConf.GameType == (int)GameMode.PVP && App.Game.MapConf.SubType == (int)EMatchSubType.GROUP_KILL)
            {
                // In the GROUP_KILL subtype, every entry becomes a GroupInfo with its kills and
                // deaths, in the order received.
                List<GroupInfo> list = new List<GroupInfo>();
                for (int i = 0; i < wrap.GroupID.Length; i++)
                {
                    GroupInfo gInfo = new GroupInfo(wrap.GroupID[i]);
                    gInfo.Kill = wrap.Kill[i];
                    gInfo.Dead = wrap.Death[i];

                    list.Add(gInfo);
                }
                App.Game.UpdateTopGroups(list);
                UIGame ui = (UIGame)App.UI.GetUI("Game");
                ui.Refresh();
            }
        }

        /// <summary>
        /// Rename result. On 0, the name goes into the player with its timestamp and into the
        /// account. The short URL and then the QR code are rebuilt, the hall and setup panels
        /// refresh if present, and SETNICKNAME sends the name to the server. Code 1 reuses the
        /// short-name text, 2 formats RENAME_ERROR with the argument 1, and any other code shows
        /// the general error.
        /// </summary>
        public void UpdateUName(Command cmd, short errCode, string name, long timestamp)
        {
            switch (errCode)
            {
                case 0:
                    App.Game.Player.SetUName(name, timestamp);
                    App.Game.AccountInfo.SetUName(name);
                    App.Game.AccountInfo.CreateShortUrl();
                    App.Game.AccountInfo.CreateQrCode(App.Game.AccountInfo.LongUrl);

                    var baseUi = App.UI.GetUI("Hall");
                    if (baseUi != null)
                        baseUi.Refresh();

                    baseUi = App.UI.GetUI("SetUp");
                    if (baseUi != null)
                        baseUi.Refresh();
                    
                    //服务器更新二维码
                    App.RPC.Send(ServerGSCmdsCodes.SETNICKNAME, new object[] { name });
                    break;
                case 1:
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[(int)EClientTextID.REGISTER_PNAME_SHORT].Value);
                    break;
                case 2:
                    App.Instance.ErrorTip.Show(string.Format(ClientTextConfig.Dic[(int)EClientTextID.RENAME_ERROR].Value, 1));
                    break;
                default:
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[(int)EClientTextID.GENERAL_ERROR].Value);
                    break;
            }
        }
        /// <summary>
        /// Commits the icon id only inside the load callback and only when the sprite loaded
        /// (Unity's object truth test), so a failed load keeps the previous icon and head. After
        /// that the QR code is rebuilt and each of the four panels refreshes only if it is active.
        /// </summary>
        public void UpdateIcon(Command cmd, int iconID)
        {
            SkinConfig skinConfig = SkinConfig.Dic[iconID];

            ResLoader.LoadRes<Sprite>(skinConfig.Head, ResPath.GetResUrl("sprites/snake/" + skinConfig.Bundle), (sp) =>
            {
                if (sp)
                {
                    App.Game.Player.IconID = iconID;
                    App.Game.AccountInfo.SprHead = sp;
                    App.Game.AccountInfo.CreateQrCode(App.Game.AccountInfo.LongUrl);

                    var baseUi = App.UI.GetUI("Hall");
                    if (baseUi.IsActived)
                        baseUi.Refresh();

                    baseUi = App.UI.GetUI("SetUp");
                    if (baseUi.IsActived)
                        baseUi.Refresh();

                    baseUi = App.UI.GetUI("Info");
                    if (baseUi.IsActived)
                        baseUi.Refresh();

                    baseUi = App.UI.GetUI("ChooseIcon");
                    if (baseUi.IsActived)
                        baseUi.Refresh();
                }
            });
        }
        /// <summary>
        /// Stores the new skin id at once. Only the store re-reads it, and only when open.
        /// </summary>
        public void UpdateSkin(Command cmd, int skinID)
        {
            App.Game.Player.SkinId = skinID;

            //商店刷新
            UIStore uiStore = (UIStore)App.UI.GetUI("Store");
            if (uiStore.IsActived)
            {
                uiStore.RefreshData();
            }
        }
        /// <summary>
        /// Stores the constellation value and redraws the setup panel if it is open.
        /// </summary>
        public void UpdateConstellation(Command cmd, int constellation)
        {
            App.Game.Player.Constellation = constellation;
            BaseUI baseUi = App.UI.GetUI("SetUp");
            if (baseUi.IsActived)
                baseUi.Refresh();
        }
        /// <summary>
        /// Casts the int straight to the Gender enum and redraws the setup panel if it is open.
        /// </summary>
        public void UpdateGender(Command cmd, int gender)
        {
            App.Game.Player.Gender = (Gender)gender;
            BaseUI baseUi = App.UI.GetUI("SetUp");
            if (baseUi.IsActived)
                baseUi.Refresh();
        }

        /// <summary>
        /// Stores the nickname. Only the hall panel is redrawn here.
        /// </summary>
        public void UpdateNickname(Command cmd, string nickname)
        {
            App.Game.Player.NickName = nickname;
            var baseUi = App.UI.GetUI("Hall");
            if (baseUi.IsActived)
                baseUi.Refresh();
        }

        /// <summary>
        /// The tip shows only a positive difference: going from 100 to 150 shows "50", while 150 to
        /// 120 shows nothing. The new value is stored either way, the money bar refreshes if open,
        /// and the hall re-checks its hints.
        /// </summary>
        public void UpdateMoney(Command cmd, int money)
        {
            int difference = money - App.Game.Player.Money;
            if (difference > 0)
            {
                App.Instance.GameTip.Show(difference.ToString(), GameTip.GameTipType.DIAMOND);
            }
            App.Game.Player.Money = money;
            var baseUi = App.UI.GetUI("MoneyBar");
            if (baseUi.IsActived)
                baseUi.Refresh();

            UIHall hall = (UIHall)App.UI.GetUI("Hall");
            hall.ResetCheckHint();

        }

        /// <summary>
        /// Same as UpdateMoney, but for coins and with the coin tip type.
        /// </summary>
        public void UpdateCoin(Command cmd, int coin)
        {
            int difference = coin - App.Game.Player.Coin;
            if (difference > 0)
            {
                App.Instance.GameTip.Show(difference.ToString(), GameTip.GameTipType.COIN);
            }
            App.Game.Player.Coin = coin;
            var baseUi = App.UI.GetUI("MoneyBar");
            if (baseUi.IsActived)
                baseUi.Refresh();

            UIHall hall = (UIHall)App.UI.GetUI("Hall");
            hall.ResetCheckHint();
        }

        /// <summary>
        /// On success, stores the skin's expiry time, overwriting an existing entry or adding a new
        /// one. It then refreshes an open store and hides the shared dialog. Nonzero codes are only
        /// logged.
        /// </summary>
        public void BuySkinResult(Command cmd, short errCode, int skinID, long expiredTime)
        {
            Logger.Log("BuySkinResult, errorCode=" + errCode + ", skinID=" + skinID + ", expiredTime=" + expiredTime);
            
            if (errCode == 0)
            {
                if (App.Game.Player.BuyedSkins.ContainsKey(skinID))
                {
                    App.Game.Player.BuyedSkins[skinID] = expiredTime;
                }
                else
                {
                    App.Game.Player.BuyedSkins.Add(skinID, expiredTime);
                }
                
                UIStore uiStore = (UIStore)App.UI.GetUI("Store");
                if (uiStore.IsActived)
                {
                    uiStore.RefreshData();
                }
                App.Instance.Dialog.gameObject.SetActive(false);    //hard code
            }
        }

        /// <summary>
        /// Stores both reward totals first, then refreshes whichever of the share and hall panels
        /// are open.
        /// </summary>
        public void UpdateShareRewardInfo(Command cmd, int totalreward, int validreward)
        {
            App.Game.Player.ValidShareReward = validreward;
            App.Game.Player.TotalShareReward = totalreward;
            var baseUi = App.UI.GetUI("Share");
            if (baseUi.IsActived)
            {
                baseUi.Refresh();
            }
            baseUi = App.UI.GetUI("Hall");
            if (baseUi.IsActived)
            {
                baseUi.Refresh();
            }
        }

        /// <summary>
        /// The newest record goes to index 0. When the list holds exactly 20, the last (oldest)
        /// entry is removed first, so the count stays at 20 and the old 20th record is dropped.
        /// </summary>
        public void AddFightRecord(Command cmd, FightRecordWrap records)
        {
            RecordInfo recordInfo = new RecordInfo();
            recordInfo.ParseWrap(records);
            if (App.Game.Player.RecordsInfos.Count == 20)
            {
                App.Game.Player.RecordsInfos.RemoveAt(App.Game.Player.RecordsInfos.Count - 1);
                App.Game.Player.RecordsInfos.Insert(0, recordInfo);
            }
            else
            {
                App.Game.Player.RecordsInfos.Insert(0, recordInfo);
            }

            UIInfo ui = (UIInfo)App.UI.GetUI("Info");
            if (ui.IsActived)
                ui.Refresh();
        }

        #region 成就、每日任务
        /// <summary>
        /// Saves the parsed achievement to the player before any panel reads it. A GOTTEN state
        /// calls the claim-success handler for an achievement or a daily task; any other state
        /// refreshes the matching list. The hall refreshes if it is active.
        /// </summary>
        public void UpdateAchievement(Command cmd, AchievementWrap records)
        {
            AchievementInfo result = new AchievementInfo();
            result.ParseWrap(records);
            
            App.Game.Player.AddAchievement(result);

            UIAchieveMent ui = (UIAchieveMent)App.UI.GetUI("AchieveMent");
            if (ui != null)
            {
                if (result.AchievementState == AchievementStatuEnum.GOTTEN)
                {
                    if (result.TaskType == AchievementTaskTypeEnum.ACHIEVEMENT)
                    {
                        ui.GetAchievementSuccess(result.AchievementId);
                    }
                    else
                    {
                        ui.GetDailySuccess(result.AchievementId);
                    }
                }
                else
                {
                    if (result.TaskType == AchievementTaskTypeEnum.ACHIEVEMENT)
                    {
                        ui.UpdateAchievement();
                    }
                    else
                    {
                        ui.UpdateDaily();
                    }
                }
            }

            UIHall uiHall = (UIHall)App.UI.GetUI("Hall");
            if (uiHall.IsActived)
            {
                uiHall.Refresh();
            }
        }
        #endregion

        #region 排行榜
        /// <summary>
        /// Hands the leaderboard and the player's own rank straight to the rank panel without
        /// activating it.
        /// </summary>
        public void TopRankList(Command cmd, TopListWrap toplist, short selfRank)
        {
            Logger.Log("TopRankList, count=" + toplist.List.Length);
            UIRank uiRank = (UIRank)App.UI.GetUI("Rank");
            uiRank.RefreshData(toplist, selfRank);
        }
        #endregion
        /// <summary>
        /// Adds the designation id to the player and tells the achievement panel when it exists.
        /// </summary>
        public void AddDesination(Command cmd, int desid)
        {
            Logger.Log("New Desination, desid=>" + desid);
            App.Game.Player.Designations.Add(desid);
            UIAchieveMent myDesination = (UIAchieveMent)App.UI.GetUI("AchieveMent");
            if (myDesination != null)
            {
              myDesination.GetNewDesignation(desid);
            }
        }
        /// <summary>
        /// Matches each key by exact string and ignores unknown keys. Values are longs, cast to int
        /// for the int fields. Besides storing its value, Grade resets the level-up count, Score
        /// shows a gain tip, AdRemainTime records when it arrived, and DesId refreshes the
        /// achievement designation. The hall and info panels refresh once after the loop, not once
        /// per key.
        /// </summary>
        public void UpdateData(Command cmd, PlayerDataWrap data)
        {
            for (int i = 0; i < data.DataKey.Length; i++)
            {
                if (data.DataKey[i] == "Grade")
                {
                    App.Game.Player.Grade = (int)data.DataValue[i];
                    UILevelup ui = (UILevelup)App.UI.GetUI("Levelup");
                    ui.ResetLevelUpCount((int)data.DataValue[i]);
                }
                else if (data.DataKey[i] == "Score")
                {
                    // For example, a TotalScore of 1000 and a new value of 1200 shows "200"; a
                    // lower value shows no tip.
                    int difference = (int)(data.DataValue[i] - App.Game.Player.TotalScore);
                    if (difference > 0)
                    {
                        App.Instance.GameTip.Show(difference.ToString(), GameTip.GameTipType.SCORE);
                    }
                    App.Game.Player.TotalScore = data.DataValue[i];
                }
                else if (data.DataKey[i] == "MaxSnakeLength")
                {
                    App.Game.Player.MaxLength = (int)data.DataValue[i];
                }
                else if (data.DataKey[i] == "MaxMatchKill")
                {
                    App.Game.Player.MaxMatchKillCount = (int)data.DataValue[i];
                }
                else if (data.DataKey[i] == "MaxConKill")
                {
                    App.Game.Player.MaxConKillCont = (int)data.DataValue[i];
                }

                else if (data.DataKey[i] == "TotalAwardGet")
                {
                    App.Game.Player.TotalAwardGet = data.DataValue[i];
                }
                else if (data.DataKey[i] == "MaxLiveTime")
                {
                    App.Game.Player.LongestLiveTime = data.DataValue[i];
                }
                else if (data.DataKey[i] == "OnlineTime")
                {
                    App.Game.Player.OnlineTime = data.DataValue[i];
                }
                else if (data.DataKey[i] == "AdRemainTime")
                {
                    App.Game.Player.AdsRemainTime = (int)data.DataValue[i];
                    // Pairs the remaining ad time with the time it arrived, in seconds since app
                    // start, taken from Time.realtimeSinceStartup.
                    App.Game.Player.LastAdsUpdateTime = Time.realtimeSinceStartup;
                }
                else if (data.DataKey[i] == "TotalShareReward")
                {
                    App.Game.Player.TotalShareReward = (int)data.DataValue[i];
                }
                else if (data.DataKey[i] == "TotalBuffItem")
                {
                    App.Game.Player.TotalBuffItem = data.DataValue[i];
                }else if(data.DataKey[i] == "DesId")
                {
                    App.Game.Player.CurDesignation = (int)data.DataValue[i];
                    UIAchieveMent myDesination = (UIAchieveMent)App.UI.GetUI("AchieveMent");
                    myDesination.UpdateDesignation();
                }
            }
            BaseUI baseUi = App.UI.GetUI("Hall");
            if (baseUi.IsActived)
                baseUi.Refresh();

            baseUi = App.UI.GetUI("Info");
            //个人信息界面刷新
            if (baseUi.IsActived)
                baseUi.Refresh();
        }
        /// <summary>
        /// Recognizes three daily keys and ignores the rest. LastDailyUpdateTime is stamped after
        /// the loop even when no key matched, and the hall refreshes if open.
        /// </summary>
        public void UpdateDailyData(Command cmd, PlayerDataWrap data)
        {
            Logger.Log("UpdateDailyData");
            for (int i = 0; i < data.DataKey.Length; i++)
            {
                string key = data.DataKey[i];
                long value = data.DataValue[i];
                switch (key)
                {
                    case "OnlineTime":
                        App.Game.Player.DailyOnlineTime = value;
                        break;
                    case "WatchAdCnt1":
                        App.Game.Player.DailyAdsCount1 = (int)value;
                        break;
                    case "WatchAdCnt2":
                        App.Game.Player.DailyAdsCount2 = (int)value;
                        break;
                }
            }
            App.Game.Player.LastDailyUpdateTime = Time.realtimeSinceStartup;
            UIHall ui = (UIHall)App.UI.GetUI("Hall");
            if (ui.IsActived)
            {
                ui.Refresh();
            }
        }

        #region 社交界面
        /// <summary>
        /// Stores totalCount in the counter for the relation type; any other type stores nothing.
        /// The page's entries become SimplePlayer objects, and the social panel is filled before it
        /// is activated, so it opens with this page.
        /// </summary>
        public void ShowSocials(Command cmd, short relationType, int page, int totalCount, SimplePlayerListWrap wraps)
        {
            Logger.Log("ShowSocials, page=" + page + ", total=" + totalCount);
            switch ((SocialTypeEnum)relationType)
            {
                case SocialTypeEnum.Follow://关注
                    App.Game.Player.FollowCount = totalCount;
                    break;
                case SocialTypeEnum.Fans://粉丝
                    App.Game.Player.FansCount = totalCount;
                    break;
                case SocialTypeEnum.Against://对抗
                    App.Game.Player.AgainstCount = totalCount;
                    break;
                case SocialTypeEnum.Black://屏蔽
                    App.Game.Player.BlackCount = totalCount;
                    break;
            }
            UISocial uiSocial = (UISocial)App.UI.GetUI("Social");
            SimplePlayer[] friends = new SimplePlayer[wraps.List.Length];
            for (int i = 0; i < friends.Length; i++)
            {
                friends[i] = new SimplePlayer();
                friends[i].Parse(wraps.List[i]);
            }
            uiSocial.RefreshInfo(page, totalCount, friends);
            if (!uiSocial.IsActived)
            {
                App.UI.Active("Social");
            }
        }
        /// <summary>
        /// Builds a separate Player from the wrap rather than touching App.Game.Player, so viewing
        /// a profile leaves the player's own data alone. The info panel is filled first and then
        /// activated if closed.
        /// </summary>
        public void ShowDetailInfo(Command cmd, PlayerWrap pw)
        {
            Player player = new Player();
            player.ParseWrap(pw);

            UIInfo uiInfo = (UIInfo)App.UI.GetUI("Info");
            uiInfo.RefreshInfo(player);

            if (!uiInfo.IsActived)
            {
                App.UI.Active("Info");
            }
        }
        /// <summary>
        /// Sends one player summary to the first open panel, in priority order: the shake panel,
        /// then the search panel. Only when neither is open does the simple info popup get filled
        /// and activated.
        /// </summary>
        public void ShowSimpleInfo(Command cmd, SimplePlayerWrap spw)
        {
            SimplePlayer player = new SimplePlayer();
            player.Parse(spw);

            UISocialShake uiShake = (UISocialShake)App.UI.GetUI("SocialShake");
            if (uiShake.IsActived)
            {
                uiShake.RefreshInfo(player);
                return;
            }

            UISocialSearch uiSearch = (UISocialSearch)App.UI.GetUI("SocialSearch");
            if (uiSearch.IsActived)
            {
                uiSearch.RefreshInfo(player);
                return;
            }

            UISimpleInfo uiSimpleInfo = (UISimpleInfo)App.UI.GetUI("SimpleInfo");
            uiSimpleInfo.RefreshInfo(player);
            App.UI.Active("SimpleInfo");
            
        }
        /// <summary>
        /// Fills the shake panel with the parsed player without checking whether it is open.
        /// </summary>
        public void ShowShakeInfo(Command cmd, SimplePlayerWrap spw)
        {
            SimplePlayer player = new SimplePlayer();
            player.Parse(spw);
            UISocialShake uiShake = (UISocialShake)App.UI.GetUI("SocialShake");
            uiShake.RefreshInfo(player);
        }
        /// <summary>
        /// Fills the radar panel with the parsed player without activating it.
        /// </summary>
        public void ShowRadarInfo(Command cmd, SimplePlayerWrap spw)
        {
            SimplePlayer player = new SimplePlayer();
            player.Parse(spw);
            UISocialRadar uiRadar = (UISocialRadar)App.UI.GetUI("SocialRadar");
            uiRadar.RefreshInfo(player);
        }
        /// <summary>
        /// Builds the list the same way as ShowSocials, fills the constellation panel, and
        /// activates it if closed.
        /// </summary>
        public void ShowConstellation(Command cmd, SimplePlayerListWrap wraps)
        {
            SimplePlayer[] friends = new SimplePlayer[wraps.List.Length];
            for (int i = 0; i < friends.Length; i++)
            {
                friends[i] = new SimplePlayer();
                friends[i].Parse(wraps.List[i]);
            }

            UISocialConstellation uiSocialConstellation = (UISocialConstellation)App.UI.GetUI("SocialConstellation");
            uiSocialConstellation.RefreshInfo(friends);
            if (!uiSocialConstellation.IsActived)
            {
                App.UI.Active("SocialConstellation");
            }
        }
        #endregion
        #endregion
    }
}
