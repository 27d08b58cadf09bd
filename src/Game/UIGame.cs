/*
 * Drives the in-match HUD: latency readout, remaining-time clock, minimap dots, kill tips, a
 * two-team kill board, a switchable ranking board, the speed-up button and up to three instrument
 * slots. Load fetches the sprite bundle before the base loading runs, and InitCompoments then
 * finds and places every widget relative to the screen centre. Active caches the game type, asks
 * the server for carried instruments and picks the first ranking panel. Update refreshes latency
 * and the minimap each frame, while Refresh rebuilds mode-dependent visibility, instrument slots
 * and rankings. Pointer events on the speed button and instrument use actions send commands to a
 * local scene or over RPC.
 */
using UnityEngine;
using Common.Res;
using System.Collections.Generic;
using System;
using Common.Utils;
using UnityEngine.UI;
using Common.Audio;
using UnityEngine.EventSystems;

namespace Game
{
    public class UIGame : BaseUI
    {
        #region Property
        private Image _imgMask;
        private Text _delayText;
        private Image _imgClock;
        private Text _remainTimeText;
        private Text _txtBattleMode;
        private Button _btnLvUp;
        private Button _btnLvDown;

        private GameObject instrumentList;
        private Button[] instrumentBtns;
        private Transform _transMap;
        private Transform _transSelfPoint;
        private Text _killTipTemp;
        private Transform _transRival;
        private Text _txtRedKill;
        private Text _txtBlueKill;
        #region Rank
        /// <summary>
        /// Counter that only ever increases; Refresh takes it modulo the panel count to choose top
        /// ten, self or group.
        /// </summary>
        private int _showRankIdx = 0;
        private Transform _transRank;
        private Transform _transShowTop10;
        private Transform _transShowGroup;
        private Text _textWatchCount;
        /// <summary>
        /// Refresh indexes these rows from 0 to 9 for the top ten, and the entry after them is the
        /// RankSelf row filled with the player's own standing.
        /// </summary>
        private List<Text> _rankNameList = new List<Text>(10);
        private List<Text> _rankLengthList = new List<Text>(10);
        /// <summary>
        /// Rows 0 to 7 hold groups; the entry after them is the RankSelf row of the group panel.
        /// </summary>
        private List<Text> _groupNameList = new List<Text>(8);
        private List<Text> _groupKillList = new List<Text>(8);
        private InstrumentsPostion _instrumentPosCon;
        private Transform _transShowSelf;
        private Text _rankSelf;
        private Text _rankSelfLength;
        /// <summary>
        /// Copied from MapConf.GameType in Active and passed to the player's instrument lookups so
        /// counts are read and reduced per mode.
        /// </summary>
        private int gameType;
        #endregion

        private bool _speedUp;
        private Transform _transSpdUp;
        private Button _speedController;

        /// <summary>
        /// Set to the real time each time a kill tip is shown.
        /// </summary>
        private float _killTipTime = -1f;
        /// <summary>
        /// Pool of minimap dots for other visible snakes, grown and shrunk in Update to match how
        /// many are in view.
        /// </summary>
        private List<Transform> _transEnemyPoints = new List<Transform>();
        #endregion

        #region Constructor
        public UIGame() : base("Game") { }
        #endregion 

        #region Method
        #region Load
        /// <summary>
        /// Maps instrument config Id to the slot showing it, so StartSkillCoolTime can find the
        /// slot from the id alone; entries are overwritten per id by SetMyInstruments.
        /// </summary>
        private Dictionary<int, GameSetInstrument> _SkillDic = new Dictionary<int, GameSetInstrument>();
        /// <summary>
        /// base.Load runs only in the bundle callback, so the UI prefab's sprites are available
        /// before the base class builds the object; the bundle is kept in the temporary cache.
        /// </summary>
        public override void Load() {
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/game.bundle"), (AssetBundle ab) => {
                base.Load();
            }, ABCacheType.TEMP_CACHE);
        }
        /// <summary>
        /// Positions use a centred origin, so a value like ScreenHeight / 2 - 40 puts the clock 40
        /// units below the top edge, and -ScreenWidth / 2 + 64 is 64 units in from the left.
        /// </summary>
        protected override void InitCompoments()
        {
            _instrumentPosCon = _obj.transform.FindChild("InstrumentList/Instruments").GetComponent<InstrumentsPostion>();
            _imgMask = _obj.transform.FindChild("Mask").GetComponent<Image>();
            _remainTimeText = _obj.transform.FindChild("Time/RemainTime").GetComponent<Text>();
            _txtBattleMode = _obj.transform.FindChild("Time/Mode").GetComponent<Text>();
            _imgClock = _obj.transform.FindChild("Time/Image").GetComponent<Image>();
            _remainTimeText.transform.parent.localPosition = new Vector3(0, ScreenHeight / 2 - 40, 0);
            _delayText = _obj.transform.FindChild("Delay").GetComponent<Text>();
            _delayText.transform.localPosition = new Vector3(-ScreenWidth / 2 + 64, ScreenHeight / 2 - 128, 0);
            #region Rival Board
            _transRival = _obj.transform.FindChild("RivalBoard");
            _txtBlueKill = _transRival.FindChild("Blue").GetComponent<Text>();
            _txtRedKill = _transRival.FindChild("Red").GetComponent<Text>();
            _transRival.localPosition = new Vector3(0, ScreenHeight / 2 - 100, 0);
            #endregion
            #region Rank
            _transRank = _obj.transform.FindChild("RankBoard");
            _transShowTop10 = _transRank.FindChild("ShowAll");
            // All three rank panels share this handler: each click advances the counter and
            // Refresh shows the next panel in the cycle.
            _transShowTop10.GetComponent<Button>().onClick.AddListener(() => {
                ++_showRankIdx;
                Refresh();
            });
            _transRank.localPosition = new Vector3(ScreenWidth / 2 - 160, ScreenHeight / 2 - 170, 0);
            // Eleven rows: i from 0 to 9 finds Rank0..Rank9 and i == 10 finds RankSelf, so the
            // list's last element is always the self row.
            for (int i = 0; i < 11; ++i)
            {
                Transform rank_trans = _transShowTop10.FindChild("Rank" + (i < 10 ? i.ToString() : "Self"));
                Text name_text = rank_trans.FindChild("RankName").GetComponent<Text>();
                name_text.text = string.Empty;
                _rankNameList.Add(name_text);
                Text length_text = rank_trans.FindChild("Length").GetComponent<Text>();
                length_text.text = string.Empty;
                _rankLengthList.Add(length_text);
            }

            _transShowGroup = _transRank.FindChild("ShowGroup");
            _transShowGroup.GetComponent<Button>().onClick.AddListener(() => {
                ++_showRankIdx;
                Refresh();
            });
            // Nine rows: Rank0..Rank7 for groups plus RankSelf at index 8.
            for (int i = 0; i < 9; ++i)
            {
                Transform rank_group_trans = _transShowGroup.FindChild("Rank" + (i < 8 ? i.ToString() : "Self"));
                Text tag_name_text = rank_group_trans.FindChild("RankName").GetComponent<Text>();
                tag_name_text.text = string.Empty;
                _groupNameList.Add(tag_name_text);
                Text group_length_text = rank_group_trans.FindChild("Length").GetComponent<Text>();
                group_length_text.text = string.Empty;
                _groupKillList.Add(group_length_text);
            }

            _transShowSelf = _transRank.FindChild("ShowSelf");
            _rankSelf = _transShowSelf.FindChild("RankSelf/RankName").GetComponent<Text>();
            _rankSelfLength = _transShowSelf.FindChild("RankSelf/Length").GetComponent<Text>();
            _transShowSelf.GetComponent<Button>().onClick.AddListener(() => {
                ++_showRankIdx;
                Refresh();
            });
            #endregion
            #region 加速按钮
            _transSpdUp = _obj.transform.FindChild("InstrumentList");
            _speedController = _transSpdUp.FindChild("SpeedUp/SpeedController").GetComponent<Button>();
            // Speed-up works on press and release rather than click, so holding the button keeps
            // boosting until the pointer is lifted.
            GUI_EventTriggrListener.GetEventTriggerListener(_speedController.gameObject).OnPointDownDelegate = OnPointerDownDelegate;
            GUI_EventTriggrListener.GetEventTriggerListener(_speedController.gameObject).OnPointUpDelegate = OnPointerUpDelegate;
            #endregion
            #region Map
            _transMap = _obj.transform.FindChild("Map");
            _transMap.localPosition = new Vector3(-ScreenWidth / 2 + 64, ScreenHeight / 2 - 64, 0);
            _transSelfPoint = _transMap.FindChild("SelfPoint");
            #endregion
            #region KillTip
            _killTipTemp = _obj.transform.FindChild("KillTips/Text").GetComponent<Text>();
            #endregion
            #region instruments
            _btnLvUp = _obj.transform.FindChild("LvUp").GetComponent<Button>();
            _btnLvDown = _obj.transform.FindChild("LvDown").GetComponent<Button>();
            // Both level buttons send a GM command with the level word and an empty argument;
            // Refresh hides them.
            _btnLvUp.onClick.AddListener(() => {
                App.Audio.PlaySe("button", Constant.AUDIO_BUNDLE_NORMAL);
                //请求提高等级
                App.RPC.Send(ServerGSCmdsCodes.GMCMD, new object[] { "LvUp", "" });
            });

            _btnLvDown.onClick.AddListener(() => {
                App.Audio.PlaySe("button", Constant.AUDIO_BUNDLE_NORMAL);
                //请求降低等级
                App.RPC.Send(ServerGSCmdsCodes.GMCMD, new object[] { "LvDown", "" });
            });


            instrumentList = _obj.transform.FindChild("InstrumentList/Instruments").gameObject;

            // Exactly three slots; SetMyInstruments and ResetUnlockItem reach each slot's parent
            // through these buttons to find the lock, the icon and the GameSetInstrument
            // component.
            instrumentBtns = new Button[]
            {
                _obj.transform.FindChild("InstrumentList/Instruments/Instrument1/InstrumentBtn").GetComponent<Button>(),
                _obj.transform.FindChild("InstrumentList/Instruments/Instrument2/InstrumentBtn").GetComponent<Button>(),
                _obj.transform.FindChild("InstrumentList/Instruments/Instrument3/InstrumentBtn").GetComponent<Button>()
            };
            #endregion
        }

        /// <summary>
        /// Only sends the request; the slots are filled later by SetMyInstruments through Refresh
        /// or ResetInstrumentCount.
        /// </summary>
        private void GetInstrumentCount()
        {
            App.RPC.Send(ServerGSCmdsCodes.GET_TAKE_INSTRUMENTS, new object[0]);
        }

        public void ResetInstrumentCount()
        {
            Debug.Log("ResetInstrumentCount === "+ gameType);

            SetMyInstruments();
        }

        /// <summary>
        /// Builds the list shown in the slots from the player's carried instruments for the cached
        /// gameType. Ids with no InstrumentConfig are dropped, and so are ids whose Ins_gamescene
        /// lists the current game type; the rest keep their carried count. An empty carried list
        /// gives an empty map, which leaves every slot without an icon.
        /// </summary>
        public Dictionary<int, int> GetCanUseInTakeInstrument()
        {
            Dictionary<int, int> map = new Dictionary<int, int>();
            Dictionary<int, int> instrumentsList = App.Game.Player.GetTakeInstrumentsByGameType(gameType);

            foreach (KeyValuePair<int, int> pair in instrumentsList)
            {
                if (InstrumentConfig.Dic.ContainsKey(pair.Key))
                {
                    InstrumentConfig config = InstrumentConfig.Dic[pair.Key];
                    if (GameTools.ArrayContains(config.Ins_gamescene, gameType))
                    {
                        continue;
                    }
                    map.Add(pair.Key, pair.Value);
                }
            }
            return map;
        }

        /// <summary>
        /// Walks the take-limit table in order and keeps the Ins_take_max of the last row whose
        /// Ins_lv the player's Grade reaches, stopping at the first row above it, so the table must
        /// be ordered by rising Ins_lv. Example: rows (1,1), (5,2), (10,3) with Grade 7 give 2; a
        /// Grade below the first row gives 0.
        /// </summary>
        private int GetCurMaxCount()
        {
            int count = 0;
            for (int i = 0; i < InstrumentMaxTakeCountConfig.Arr.Count; i++)
            {
                InstrumentMaxTakeCountConfig config = InstrumentMaxTakeCountConfig.Arr[i];
                if (App.Game.Player.Grade >= config.Ins_lv)
                {
                    count = config.Ins_take_max;
                }
                else
                {
                    break;
                }
            }
            return count;
        }

        /// <summary>
        /// Hides the lock on the first count slots only; the others keep the lock SetMyInstruments
        /// has just turned on, and a count of 3 or more unlocks every slot.
        /// </summary>
        private void ResetUnlockItem()
        {
            int count = GetCurMaxCount();
            for (int i = 0; i < instrumentBtns.Length; ++i)
            {
                if (i < count)
                {
                    GameObject parent = instrumentBtns[i].gameObject.transform.parent.gameObject;
                    parent.transform.FindChild("lock").gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Rebuilds all three slots from scratch: every slot is first reset to no icon, no use
        /// action and locked, then unlocked by player level, then filled in dictionary order with
        /// at most three usable instruments. Lookups into InstrumentConfig.Dic cannot miss here
        /// because GetCanUseInTakeInstrument keeps only ids present in it.
        /// </summary>
        private void SetMyInstruments()
        {
            Dictionary<int, int> instrumentsList = GetCanUseInTakeInstrument();

            // Local games hide the whole instrument bar, but the slots are still rebuilt below.
            if (App.Game.MapConf.GameType == (int)GameMode.LOCAL)
            {
                instrumentList.SetActive(false);
            }
            else
            {
                instrumentList.SetActive(true);
            }

            for (int i = 0; i < instrumentBtns.Length; ++i)
            {
                GameObject parent = instrumentBtns[i].gameObject.transform.parent.gameObject;
                parent.transform.FindChild("Instrument").gameObject.SetActive(false);
                GameSetInstrument setInstrument = parent.GetComponent<GameSetInstrument>();
                setInstrument.ClearUseAction();
                parent.transform.FindChild("lock").gameObject.SetActive(true);
            }
            ResetUnlockItem();
            int curCount = 0;
            foreach (KeyValuePair<int, int> pair in instrumentsList)
            {
                // Stops at three because there are only three slot buttons; further instruments
                // are not shown.
                if (curCount >= 3)
                {
                    break;
                }

                int insId = pair.Key;
                int ins_count = pair.Value;

                GameObject parent = instrumentBtns[curCount].gameObject.transform.parent.gameObject;
                parent.transform.FindChild("Instrument").gameObject.SetActive(true);
                InstrumentConfig config = InstrumentConfig.Dic[insId];
                GameSetInstrument setInstrument = parent.GetComponent<GameSetInstrument>();
                setInstrument.SetUI();
                setInstrument.SetCount(ins_count);
                setInstrument.SetIns_config(config);

                if (_SkillDic.ContainsKey(config.Id))
                {
                    _SkillDic[config.Id] = setInstrument;
                }
                else
                {
                    _SkillDic.Add(config.Id, setInstrument);
                }

                // Pressing a slot only asks the server to use the instrument; the count drop and
                // cooldown come through StartSkillCoolTime.
                setInstrument.SetUseAction((int ins_id)=>{
                    App.Audio.PlaySe("button", Constant.AUDIO_BUNDLE_NORMAL);
                    App.RPC.Send(ServerGSCmdsCodes.USE_INSTRUMENTS, new object[] { ins_id });
                });

                curCount++;
            }
        }

        /// <summary>
        /// Ignores ids never placed in a slot; otherwise it decrements the player's carried count
        /// for the current game type and starts the slot's cooldown.
        /// </summary>
        public void StartSkillCoolTime(int ins_id)
        {
            if (_SkillDic.ContainsKey(ins_id))
            {
                GameSetInstrument setInstrument = _SkillDic[ins_id];
                App.Game.Player.lessTakeInstruments(ins_id, gameType);
                setInstrument.DoSkillCooling();
            }
        }

        /// <summary>
        /// Runs after base activation; the Obj check skips the setup when no UI object exists yet.
        /// </summary>
        public override void Active()
        {
            base.Active();
            if (Obj)
            {
                gameType = App.Game.MapConf.GameType;
                _killTipTemp.gameObject.SetActive(false);
                GetInstrumentCount();

                _txtRedKill.text = "-";
                _txtBlueKill.text = "-";
                // Group-kill PVP opens on the group panel (index 2); every other mode opens on the
                // top-ten list (index 0).
                if (App.Game.MapConf.GameType == (int)GameMode.PVP && App.Game.MapConf.SubType == (int)EMatchSubType.GROUP_KILL)
                    _showRankIdx = 2;
                else
                    _showRankIdx = 0;
            }
        }

        public void UpdateWatchCount(int count)
        {
            // Writes nothing unless _textWatchCount refers to a live object.
            if (_textWatchCount)
                _textWatchCount.text = string.Format(ClientTextConfig.Dic[9].Value, count);
        }

        public void UpdateSelfLength(int length)
        {
            // Writes into the RankSelf row of the top-ten panel, e.g. length 340 with 3 kills and
            // 1 death shows "340(3/1)".
            if (_rankLengthList.Count > 0)
                _rankLengthList[_rankLengthList.Count - 1].text = string.Format("{0}({1}/{2})", length, App.Game.SelfRank.Kill, App.Game.SelfRank.Dead);
        }

        public override void Update()
        {
            base.Update();

            #region Delay
            if (Obj)
            {
                if (App.Game.MapConf.GameType != (int)GameMode.LOCAL)
                {
                    // Uses the game connection's delay when it is connected, else the main RPC
                    // delay, converting seconds to whole milliseconds. Example: 0.15 s becomes 150
                    // and shows green, 0.3 s becomes 300 and shows yellow, 0.6 s becomes 600 and
                    // shows red.
                    int rpcDelay = (int)((App.GameRPC.IsConnected ? App.GameRPC.DelayTime : App.RPC.DelayTime) * 1000);
                    if (rpcDelay > 0)
                    {
                        _delayText.text = string.Format(ClientTextConfig.Dic[1].Value, rpcDelay);
                        if (rpcDelay < 200)
                            _delayText.color = Color.green;
                        else if (rpcDelay < 500)
                            _delayText.color = Color.yellow;
                        else
                            _delayText.color = Color.red;
                    }
                    else
                    {
                        // A zero or negative delay, including a sub-millisecond one truncated to
                        // 0, hides the readout.
                        _delayText.text = string.Empty;
                    }
                }
                else
                {
                    _delayText.text = string.Empty;
                }
            }
            #endregion

            // The timer and the minimap are updated only while the player's snake exists.
            if (App.Game.SelfSnake != null)
            {
                if (_remainTimeText && _remainTimeText.gameObject.activeSelf)
                {
                    UpdateTime();
                }

                int groupID = App.Game.SelfSnake.GroupID;
                Vector3 pos = App.Game.SelfSnake.HeadPos;
                if (_transSelfPoint)
                {
                    // Maps the world position onto the minimap by scaling with 9600 over the map
                    // size; e.g. x = 1200 on a map 4800 wide gives 1200 * 9600 / 4800 = 2400.
                    _transSelfPoint.localPosition = new Vector3(pos.x * 9600f / App.Game.MapConf.Width, pos.y * 9600f / App.Game.MapConf.Height, 0);
                    var snakes = App.Game.Snakes;
                    int curIdx = 0;
                    foreach (Snake s in snakes)
                    {
                        if (s == App.Game.SelfSnake)
                            continue;
                        if (!s.InView)
                            continue;
                        // Clones the self dot whenever more snakes are in view than dots exist,
                        // copying its parent and scale so the clone sits on the same minimap.
                        if (curIdx >= _transEnemyPoints.Count)
                        {
                            Transform trans = ResPool.Instantiate(_transSelfPoint.gameObject).transform;
                            trans.transform.SetParent(_transSelfPoint.parent);
                            trans.transform.localScale = _transSelfPoint.localScale;
                            _transEnemyPoints.Add(trans);
                        }
                        Transform t = _transEnemyPoints[curIdx];
                        SpriteRenderer spriteRenderer = t.gameObject.GetComponent<SpriteRenderer>();
                        if (spriteRenderer)
                        {
                            // Snakes of the player's own group show yellow only when the group id
                            // is positive; with no group, every other snake shows red.
                            spriteRenderer.color = groupID > 0 && s.GroupID == groupID ? Color.yellow : Color.red;
                            // Each enemy dot gets its own sorting order starting at 100, so later
                            // dots draw above earlier ones.
                            spriteRenderer.sortingOrder = curIdx + 100;
                        }
                        pos = s.HeadPos;
                        t.localPosition = new Vector3(pos.x * 9600f / App.Game.MapConf.Width, pos.y * 9600f / App.Game.MapConf.Height, 0);
                        ++curIdx;
                    }
                    // Dots left over from a frame with more snakes in view go back through ResPool
                    // and are removed from the list, keeping the list length equal to the dots in
                    // use.
                    if (curIdx < _transEnemyPoints.Count)
                    {
                        for (int i = curIdx; i < _transEnemyPoints.Count; ++i)
                            ResPool.Destroy(_transEnemyPoints[i].gameObject);
                        _transEnemyPoints.RemoveRange(curIdx, _transEnemyPoints.Count - curIdx);
                    }
                    SpriteRenderer sf = _transSelfPoint.gameObject.GetComponent<SpriteRenderer>();
                    // Gives the self dot the order one above the last enemy dot, so it draws on
                    // top of all of them.
                    if (sf)
                        sf.sortingOrder = curIdx + 100;
                }
            }
        }

        /// <summary>
        /// Recomputes everything that depends on the screen size, the player setting or the current
        /// map mode, then fills whichever ranking panel the counter selects.
        /// </summary>
        public override void Refresh()
        {
            if (_obj)
            {
                this._btnLvDown.gameObject.SetActive(false);
                this._btnLvUp.gameObject.SetActive(false);

                _imgMask.rectTransform.sizeDelta = new Vector2(ScreenWidth, ScreenHeight);
                // The speed-up cluster goes to the bottom-left or bottom-right corner, 110 units
                // in from both edges, depending on the player setting.
                _transSpdUp.localPosition = new Vector3(PlayerSetting.UseLeftSpdUp ? -ScreenWidth / 2 + 110 : ScreenWidth / 2 - 110, -ScreenHeight / 2 + 110, 0);

                _instrumentPosCon.ResetPostion();

                _txtBattleMode.text = "[" + App.Game.MapConf.Description + "]";
                // Endless and local games hide the countdown and clock icon; every other mode
                // shows them.
                _remainTimeText.gameObject.SetActive(App.Game.MapConf.GameType != (int)GameMode.ENDLESS && !(App.Game.MapConf.GameType == (int)GameMode.LOCAL));
                _imgClock.gameObject.SetActive(App.Game.MapConf.GameType != (int)GameMode.ENDLESS && !(App.Game.MapConf.GameType == (int)GameMode.LOCAL));
                // The blue/red kill board appears only in PVP matches of the KILL sub-type.
                _transRival.gameObject.SetActive(App.Game.MapConf.GameType == (int)GameMode.PVP && App.Game.MapConf.SubType == (int)EMatchSubType.KILL);

                SetMyInstruments();

                UpdateTime();
                // Group-kill PVP cycles through three panels and every other mode through two, so
                // the group panel is unreachable there. Example with two panels: counter 0 shows
                // top ten, 1 shows self, 2 wraps back to top ten.
                int showRankMax = App.Game.MapConf.GameType == (int)GameMode.PVP && App.Game.MapConf.SubType == (int)EMatchSubType.GROUP_KILL ? 3 : 2;
                // The whole board stays hidden until at least one top-ten entry exists.
                _transRank.gameObject.SetActive(App.Game.TopTen.Count > 0);
                _transShowTop10.gameObject.SetActive(_showRankIdx % showRankMax == 0);
                _transShowSelf.gameObject.SetActive(_showRankIdx % showRankMax == 1);
                _transShowGroup.gameObject.SetActive(_showRankIdx % showRankMax == 2);
                if (_showRankIdx % showRankMax == 1)
                {
                    //show self
                    if (App.Game.SelfSnake != null)
                    {
                        int groupId = App.Game.SelfSnake.GroupID;
                        int skint_id = App.Game.SelfSnake.SkinID;
                        string group_text = string.Empty;
                        if (GameGroupConfig.Dic.ContainsKey(groupId))
                        {
                            // Group members show the group tag before the name and take the colour
                            // of the group's skin instead of their own.
                            group_text = "[" + GameGroupConfig.Dic[groupId].Tag + "]";
                            skint_id = GameGroupConfig.Dic[groupId].SkinID;
                        }
                        _rankSelf.text = string.Format("#{0}  {1}{2}", App.Game.SelfRank.Rank, group_text, App.Game.Player.NickName);
                        _rankSelfLength.text = string.Format("{0}({1}/{2})", App.Game.SelfSnake.Length, App.Game.SelfRank.Kill, App.Game.SelfRank.Dead);
                        SkinConfig config = SkinConfig.Dic.ContainsKey(skint_id) ? SkinConfig.Dic[skint_id] : null;
                        if (config != null)
                        {
                            // The skin's text colour components are cast to bytes and used at full
                            // opacity.
                            Color32 color = new Color32((byte)config.TextColor[0], (byte)config.TextColor[1], (byte)config.TextColor[2], 255);
                            this._rankSelf.color = color;
                            this._rankSelfLength.color = color;
                        }
                    }
                }
                else if (_showRankIdx % showRankMax == 2)
                {
                    //show group
                    for (int i = 0; i < _groupNameList.Count; ++i)
                    {
                        if (i < 8)
                        {
                            if (i < App.Game.TopGroups.Count)
                            {
                                int groupId = App.Game.TopGroups[i].ID;
                                // Reads GameGroupConfig.Dic without a key check, so every group id
                                // in TopGroups needs a config entry.
                                int skint_id = GameGroupConfig.Dic[groupId].SkinID;
                                string group_text = "[" + GameGroupConfig.Dic[groupId].Tag + "]";
                                _groupNameList[i].text = string.Format("#{0}  {1}", i + 1, group_text);
                                // Group rows show kills and deaths only, e.g. "12/4".
                                _groupKillList[i].text = string.Format("{0}/{1}", App.Game.TopGroups[i].Kill, App.Game.TopGroups[i].Dead);
                                SkinConfig config = SkinConfig.Dic.ContainsKey(skint_id) ? SkinConfig.Dic[skint_id] : null;
                                if (config != null)
                                {
                                    Color32 color = new Color32((byte)config.TextColor[0], (byte)config.TextColor[1], (byte)config.TextColor[2], 255);
                                    this._groupNameList[i].color = color;
                                    this._groupKillList[i].color = color;
                                }
                            }
                            else
                            {
                                // Ranks with no group clear their row so text from an earlier
                                // refresh is not left on screen.
                                _groupNameList[i].text = string.Empty;
                                _groupKillList[i].text = string.Empty;
                            }
                        }
                        else if (App.Game.SelfSnake != null)
                        {
                            int groupId = App.Game.SelfSnake.GroupID;
                            int skint_id = App.Game.SelfSnake.SkinID;
                            string group_text = string.Empty;
                            if (GameGroupConfig.Dic.ContainsKey(groupId))
                            {
                                group_text = "[" + GameGroupConfig.Dic[groupId].Tag + "]";
                                skint_id = GameGroupConfig.Dic[groupId].SkinID;
                            }
                            _groupNameList[i].text = string.Format("#{0}  {1}{2}", App.Game.SelfRank.Rank, group_text, App.Game.Player.NickName);
                            _groupKillList[i].text = string.Format("{0}({1}/{2})", App.Game.SelfSnake.Length, App.Game.SelfRank.Kill, App.Game.SelfRank.Dead);
                            SkinConfig config = SkinConfig.Dic.ContainsKey(skint_id) ? SkinConfig.Dic[skint_id] : null;
                            if (config != null)
                            {
                                Color32 color = new Color32((byte)config.TextColor[0], (byte)config.TextColor[1], (byte)config.TextColor[2], 255);
                                this._groupNameList[i].color = color;
                                this._groupKillList[i].color = color;
                            }
                        }
                    }
                }
                else
                {
                    //show all
                    for (int i = 0; i < _rankNameList.Count; ++i)
                    {
                        if (i < 10)
                        {
                            if (i < App.Game.TopTen.Count)
                            {
                                int groupId = App.Game.TopTen[i].GroupID;
                                int skint_id = App.Game.TopTen[i].SkinID;
                                string group_text = string.Empty;
                                if (GameGroupConfig.Dic.ContainsKey(groupId))
                                {
                                    group_text = "[" + GameGroupConfig.Dic[groupId].Tag + "]";
                                    skint_id = GameGroupConfig.Dic[groupId].SkinID;
                                }
                                // Row numbers come from the list position, while the self row uses
                                // the server rank, e.g. "#3  [tag]name".
                                _rankNameList[i].text = string.Format("#{0}  {1}{2}", i + 1, group_text, App.Game.TopTen[i].Name);
                                _rankLengthList[i].text = string.Format("{0}({1}/{2})", App.Game.TopTen[i].Length, App.Game.TopTen[i].Kill, App.Game.TopTen[i].Dead);
                                SkinConfig config = SkinConfig.Dic.ContainsKey(skint_id) ? SkinConfig.Dic[skint_id] : null;
                                if (config != null)
                                {
                                    Color32 color = new Color32((byte)config.TextColor[0], (byte)config.TextColor[1], (byte)config.TextColor[2], 255);
                                    this._rankNameList[i].color = color;
                                    this._rankLengthList[i].color = color;
                                }
                            }
                            else
                            {
                                // Positions past the end of TopTen are blanked so shorter lists do
                                // not leave text from an earlier refresh.
                                _rankNameList[i].text = string.Empty;
                                _rankLengthList[i].text = string.Empty;
                            }
                        }
                        else if (App.Game.SelfSnake != null)
                        {
                            int groupId = App.Game.SelfSnake.GroupID;
                            int skint_id = App.Game.SelfSnake.SkinID;
                            string group_text = string.Empty;
                            if (GameGroupConfig.Dic.ContainsKey(groupId))
                            {
                                group_text = "[" + GameGroupConfig.Dic[groupId].Tag + "]";
                                skint_id = GameGroupConfig.Dic[groupId].SkinID;
                            }
                            _rankNameList[i].text = string.Format("#{0}  {1}{2}", App.Game.SelfRank.Rank, group_text, App.Game.Player.NickName);
                            _rankLengthList[i].text = string.Format("{0}({1}/{2})", App.Game.SelfSnake.Length, App.Game.SelfRank.Kill, App.Game.SelfRank.Dead);
                            SkinConfig config = SkinConfig.Dic.ContainsKey(skint_id) ? SkinConfig.Dic[skint_id] : null;
                            if (config != null)
                            {
                                Color32 color = new Color32((byte)config.TextColor[0], (byte)config.TextColor[1], (byte)config.TextColor[2], 255);
                                this._rankNameList[i].color = color;
                                this._rankLengthList[i].color = color;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows nothing for unknown tip ids or before the UI is loaded. Group membership swaps in
        /// the group skin and adds its tag, and the name is coloured with the skin's text colour as
        /// hex, e.g. components (255, 128, 0) give "ff8000"; without a skin entry the colour stays
        /// "ffffff".
        /// </summary>
        public void ShowKillTip(int id, string name, int groupID, int skinID)
        {
            if (this.Loaded && KillTipConfig.Dic.ContainsKey(id))
            {
                var config =  KillTipConfig.Dic[id];
                string groupText = string.Empty;
                if (GameGroupConfig.Dic.ContainsKey(groupID))
                {
                    skinID = GameGroupConfig.Dic[groupID].SkinID;
                    groupText = "[" + GameGroupConfig.Dic[groupID].Tag + "]";
                }
                string color = "ffffff";
                if (SkinConfig.Dic.ContainsKey(skinID))
                {
                    SkinConfig skin = SkinConfig.Dic[skinID];
                    color = string.Format("{0:x2}{1:x2}{2:x2}", skin.TextColor[0], skin.TextColor[1], skin.TextColor[2]);
                }
                _killTipTime = Time.realtimeSinceStartup;
                _killTipTemp.gameObject.SetActive(true);
                // Resets scale to zero and alpha to fully opaque at once, so a new tip restarts
                // cleanly even if the previous one is still fading.
                _killTipTemp.transform.localScale = Vector3.zero;
                _killTipTemp.CrossFadeAlpha(1, 0f, false);
                // The tip description is a format string whose {0} takes the coloured group tag
                // and name.
                _killTipTemp.text = string.Format(config.Desc, "<color=#" + color + ">" + groupText + name + "</color>");
                // After the scale tween completes, the text fades out over four seconds.
                _killTipTemp.gameObject.TweenScale(true,(go)=>{
                    _killTipTemp.CrossFadeAlpha(0f, 4f, false);
                });

                App.Audio.PlaySe(config.Sound, Constant.AUDIO_BUNDLE_KILL);
            }
        }

        public void UpdateRivalBoard(int blueKill, int redKill)
        {
            // Writes nothing unless the rival board object exists.
            if (_transRival)
            {
                _txtBlueKill.text = blueKill.ToString();
                _txtRedKill.text = redKill.ToString();
            }
        }


        /// <summary>
        /// Formats the remaining seconds as mm:ss after dropping the fraction, e.g. 125.7 gives
        /// "02:05". Under one minute the text turns red, e.g. 59 shows a red "00:59".
        /// </summary>
        void UpdateTime()
        {
            if (_remainTimeText && App.Game.MapConf.GameType != (int)GameMode.ENDLESS)
            {
                int sec = (int)App.Game.RemainSeconds;
                int min = sec / 60;
                string result = string.Format("{0:D2}:{1:D2}", min, sec % 60);
                if (min < 1)
                {
                    _remainTimeText.text = "<color=#ff0000ff>" + result + "</color>";
                }
                else
                {
                    _remainTimeText.text = result;
                }
            }
        }
        #endregion
        #region Event

        /// <summary>
        /// Boosting starts only when the snake's length reaches the threshold in GlobalConfig entry
        /// 30. A local scene is driven directly; otherwise the command goes over the game
        /// connection if it is connected, else over the main RPC.
        /// </summary>
        private void OnPointerDownDelegate(GameObject go, Vector2 pos)
        {
            if (App.Game.SelfSnake != null)
            {
                if (App.Game.SelfSnake.Length < GlobalConfig.Dic[30].Value)
                    return;
                if (App.Game.LocalScene != null)
                {
                    App.Game.LocalScene.SpdUpSnake(App.Game.SelfSnake.SnakeID, true);
                }
                else
                    if (App.GameRPC.IsConnected)
                    {
                        App.GameRPC.Send(ServerGSCmdsCodes.SPEEDUP, new object[] { true });
                    }
                    else
                    {
                        App.RPC.Send(ServerGSCmdsCodes.SPEEDUP, new object[] { true });
                    }
            }
        }

        /// <summary>
        /// Release follows the same routing as press but has no length check, so a stop is sent
        /// whenever the player's snake exists.
        /// </summary>
        private void OnPointerUpDelegate(GameObject go)
        {
            if (App.Game.SelfSnake != null)
            {
                if (App.Game.LocalScene != null)
                {
                    App.Game.LocalScene.SpdUpSnake(App.Game.SelfSnake.SnakeID, false);
                }
                else
                    if (App.GameRPC.IsConnected)
                    {
                        App.GameRPC.Send(ServerGSCmdsCodes.SPEEDUP, new object[] { false });
                    }
                    else
                    {
                        App.RPC.Send(ServerGSCmdsCodes.SPEEDUP, new object[] { false });
                    }
            }
        }

        #endregion
        #endregion
    }
}
