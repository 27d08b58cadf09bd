/*
 * Drives a four-tab player profile window: a home page with social actions, a stats report, a list
 * of past match records, and an album tab. Load fetches three sprite bundles one after another
 * before the base UI is built. InitCompoments then looks up every widget by child path and wires
 * the tab and button listeners. RefreshInfo stores the viewed Player in _player, and Refresh uses
 * _selectIdx to show one panel and fill it from that player. Tab toggles set _selectIdx and call
 * Refresh, so a panel's contents are read from _player again each time it becomes visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common.Res;
using cn.sharesdk.unity3d;
namespace Game
{
    /// <summary>
    ///   <para>信息界面UI控制.</para>
    /// </summary>
    public class UIInfo : BaseUI
    {
        /// <summary>
        /// Active, DeActive and RefreshInfo never reset this index, so reopening the window shows
        /// the last chosen tab.
        /// </summary>
        int _selectIdx = 0; //0：主页，1：战报，2：回放，3：相册

        Button _btnClose;
        /// <summary>
        /// Order matches _selectIdx: home, report, history, photo. Refresh colors and marks each
        /// entry by its position in this array.
        /// </summary>
        Toggle[] _togTitles;

        #region 主页

        Transform _transHome;
        Button _btnHomeIcon;
        Image _imgHomeIcon;
        Text _textHomeUName;
        Text _textHomeNickName;
        Text _textHomeIP;

        Text _textFollow;   //关注数量
        Text _textReportFans;
        Text _textFans; //粉丝数量
        Text _textPraise;   //点赞数量

        Transform _transBtns;
        Button _btnHomeFollow;
        Button _btnHomeChat;
        Button _btnHomeLike;
        Button _btnHomeGame;
        Button _btnHomeWatch;
        Button _btnHomeBlack;

        #endregion

        #region 战报

        Transform _transReport;
        Image _imgReportIcon;
        Button _btnReportIcon;
        Text _textReportUName;
        Text _textReportNickName;
        AccountGradeTempRef _gradeReport;
        Transform _transReportTemp;
        /// <summary>
        /// Indexed by (int)ReportEnum and sized 9 in InitReport, so every enum value used with it
        /// must lie from 0 to 8.
        /// </summary>
        Transform[] _transReports;
        Button _btnReportShare;

        #endregion

        #region 回放

        Transform _transHistory;
        Transform _transHistoryTemp;
        /// <summary>
        /// Pool of rows cloned from the history template. Later refreshes reuse these rows, and
        /// surplus ones are hidden rather than destroyed.
        /// </summary>
        List<Transform> _tranHistorys = new List<Transform>();

        #endregion

        #region 相册

        Transform _transPhoto;

        #endregion

        public UIInfo()
            : base("Info")
        {

        }

        /// <summary>
        /// The home, report and history refresh methods read this player's fields, so it must be
        /// set through RefreshInfo before a refresh reaches them.
        /// </summary>
        Player _player;
        /// <summary>
        ///   <para>查看玩家信息.</para>
        /// </summary>
        public Player Player { get { return _player; } }

        /// <summary>
        ///   <para>加载UI.</para>
        /// </summary>
        public override void Load()
        {
            // Each bundle request starts in the completion callback of the previous one, so
            // base.Load runs only after the share, setting and hall bundles are all loaded. The
            // first bundle uses TEMP_CACHE and the other two use ALWAYS_CACHE.
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/share.bundle"), ab =>
            {
                ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/setting.bundle"), aa =>
                {
                    ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/hall.bundle"), a =>
                    {
                        base.Load();
                    }, ABCacheType.ALWAYS_CACHE);
                }, ABCacheType.ALWAYS_CACHE);
            }, ABCacheType.TEMP_CACHE);
        }

        /// <summary>
        ///   <para>初始化组件.</para>
        /// </summary>
        protected override void InitCompoments()
        {
            _btnClose = _obj.transform.FindChild("BtnClose").GetComponent<Button>();
            _togTitles = new Toggle[] { _obj.transform.FindChild("Titles/TogHome").GetComponent<Toggle>(),
            _obj.transform.FindChild("Titles/TogReport").GetComponent<Toggle>(),
            _obj.transform.FindChild("Titles/TogHistory").GetComponent<Toggle>(),
            _obj.transform.FindChild("Titles/TogPhoto").GetComponent<Toggle>()};
            // Only the tab toggle is hidden for the BANSHU partner ID; InitPhoto still looks up
            // the Picture panel.
            _togTitles[3].gameObject.SetActive(ExportSetting.ParternerID != PlatformIDs.BANSHU);	//影印版屏蔽相册功能
            for (int i = 0; i < _togTitles.Length; i++)
            {
                // A separate call per index gives each listener its own copy of idx. A lambda that
                // captured the for-loop variable i directly would see the shared variable, which
                // is 4 once the loop ends.
                InitToggleEvent(i);
            }

            _btnClose.onClick.AddListener(delegate()
            {
                App.UI.DeActive(Name);
            });

            // Each of these caches its panel root, and Refresh later toggles all four roots, so
            // all four lookups must succeed before any Refresh.
            InitHome();
            InitReport();
            InitHistory();
            InitPhoto();
        }

        /// <summary>
        ///   <para>显示.</para>
        /// </summary>
        public override void Active()
        {
            base.Active();
            if (Obj)
            {
                // The show tween plays only when the UI object already exists.
                GameTools.TweenScale(Obj, true);
            }

            // Showing this window also activates MoneyBar; DeActive does not hide it again.
            App.UI.Active("MoneyBar");
        }

        /// <summary>
        ///   <para>隐藏.</para>
        /// </summary>
        public override void DeActive()
        {
            if (Obj)
            {
                // The base hide is deferred to the tween's completion callback, so the window
                // stays active while it shrinks. Without an object, it hides at once.
                GameTools.TweenScale(Obj, false, delegate(GameObject go) { base.DeActive(); });
            }
            else
            {
                base.DeActive();
            }
        }

        /// <summary>
        ///   <para>刷新玩家信息.</para>
        /// </summary>
        public void RefreshInfo(Player player)
        {
            _player = player;
            // While the window is inactive, the player is only stored and is drawn on a later
            // Refresh.
            if (IsActived)
            {
                Refresh();
            }
        }

        /// <summary>
        ///   <para>刷新.</para>
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            // The selected tab's label is white (255,255,255) and the others use (254,231,190).
            // Only the selected tab's Image child is shown.
            for (int i = 0; i < _togTitles.Length; i++)
            {
                var txt = _togTitles[i].transform.FindChild("Label").GetComponent<Text>();
                var img = _togTitles[i].transform.FindChild("Image").GetComponent<Image>();
                txt.color = i == _selectIdx ? new Color32(255, 255, 255, 255) : new Color32(254, 231, 190, 255);
                img.gameObject.SetActive(_selectIdx == i);
            }

            // For example, _selectIdx 2 shows only History and then calls RefreshHistory. An index
            // outside 0..3 would hide all four panels and fill none.
            _transHome.gameObject.SetActive(_selectIdx == 0);
            _transReport.gameObject.SetActive(_selectIdx == 1);
            _transHistory.gameObject.SetActive(_selectIdx == 2);
            _transPhoto.gameObject.SetActive(_selectIdx == 3);

            switch (_selectIdx)
            {
                case 0:
                    RefreshHome();
                    break;
                case 1:
                    RefreshReport();
                    break;
                case 2:
                    RefreshHistory();
                    break;
                case 3:
                    RefreshPhoto();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        ///   <para>初始化页签选择事件.</para>
        /// </summary>
        private void InitToggleEvent(int idx)
        {
            _togTitles[idx].onValueChanged.AddListener(delegate(bool b)
            {
                // Events with b false are ignored, so only the tab being turned on changes
                // _selectIdx and triggers a refresh.
                if (b)
                {
                    _selectIdx = idx;
                    Refresh();
                }
            });
        }

        #region 主页

        /// <summary>
        ///   <para>初始化主页.</para>
        /// </summary>
        private void InitHome()
        {
            _transHome = _obj.transform.FindChild("Home");
            _imgHomeIcon = _transHome.FindChild("Icon/Image").GetComponent<Image>();
            _btnHomeIcon = _transHome.FindChild("Icon").GetComponent<Button>();
            _textHomeUName = _transHome.FindChild("UName").GetComponent<Text>();
            _textHomeNickName = _transHome.FindChild("NikeName/Text").GetComponent<Text>();
            _textHomeIP = _transHome.FindChild("IP").GetComponent<Text>();

            _textFollow = _transHome.FindChild("SocialGroup/Attention/Count").GetComponent<Text>();
            _textFans = _transHome.FindChild("SocialGroup/Fans/Count").GetComponent<Text>();
            _textPraise = _transHome.FindChild("SocialGroup/Praise/Count").GetComponent<Text>();

            _transBtns = _transHome.FindChild("BtnGroup");
            _btnHomeFollow = _transHome.FindChild("BtnGroup/BtnFollow").GetComponent<Button>();
            _btnHomeChat = _transHome.FindChild("BtnGroup/BtnChat").GetComponent<Button>();
            _btnHomeLike = _transHome.FindChild("BtnGroup/BtnLike").GetComponent<Button>();
            _btnHomeGame = _transHome.FindChild("BtnGroup/BtnGame").GetComponent<Button>();
            _btnHomeWatch = _transHome.FindChild("BtnGroup/BtnWatch").GetComponent<Button>();
            _btnHomeBlack = _transHome.FindChild("BtnGroup/BtnBlack").GetComponent<Button>();

            // The icon image starts hidden; RefreshHome later passes the player's icon to
            // UITools.SetIcon.
            _imgHomeIcon.enabled = false;
            _btnHomeIcon.onClick.AddListener(delegate()
            {
                // The avatar opens ChooseIcon only when the viewed player is the local player,
                // matched by UID.
                if (App.Game.Player.UID == _player.UID)
                {
                    App.UI.Active("ChooseIcon");
                }
            });
            _btnHomeFollow.onClick.AddListener(delegate()
            {
                // Social requests are sent only for another player. Follow sends UnFllow when
                // IsFollowed is set and Follow otherwise, so the one button toggles the
                // relationship.
                if (_player != null && _player.UID != App.Game.Player.UID)
                {
                    App.RPC.Send(ServerGSCmdsCodes.ADDUSERRELATIONSHIP, (int)(_player.IsFollowed ? SocialAddEnum.UnFllow : SocialAddEnum.Follow), _player.UID);
                }
            });
            _btnHomeLike.onClick.AddListener(delegate()
            {
                if (_player != null && _player.UID != App.Game.Player.UID)
                {
                    App.RPC.Send(ServerGSCmdsCodes.ADDUSERRELATIONSHIP, (int)SocialAddEnum.Like, _player.UID);
                }
            });
            _btnHomeBlack.onClick.AddListener(delegate()
            {
                if (_player != null && _player.UID != App.Game.Player.UID)
                {
                    // Same toggle pattern as follow: UnBlack when IsBlacked is set, otherwise
                    // Black.
                    App.RPC.Send(ServerGSCmdsCodes.ADDUSERRELATIONSHIP, (int)(_player.IsBlacked ? SocialAddEnum.UnBlack : SocialAddEnum.Black), _player.UID);
                }
            });
            _btnHomeChat.onClick.AddListener(delegate()
            {
                // Chat only shows the tip text in ClientTextConfig entry 10 and sends nothing.
                App.Instance.ErrorTip.Show(ClientTextConfig.Dic[10].Value);
            });
            _btnHomeGame.onClick.AddListener(delegate()
            {
                if (_player != null && _player.UID != App.Game.Player.UID)
                {
                    // Sends the target's UID together with the local player's nickname in a
                    // JOINGAME_BY_USER request.
                    App.RPC.Send(ServerGSCmdsCodes.JOINGAME_BY_USER, _player.UID, App.Game.Player.NickName);
                }
            });
            _btnHomeWatch.onClick.AddListener(delegate()
            {
            });
        }

        /// <summary>
        ///   <para>刷新主页.</para>
        /// </summary>
        private void RefreshHome()
        {
            // No null checks here, so _player must already be set.
            UITools.SetIcon(_player.IconID, _imgHomeIcon);
            _textHomeUName.text = _player.UserName;
            _textHomeNickName.text = _player.NickName;
            // The IP is shown only on one's own profile, and other players get an empty string.
            // The button group is the reverse: it is shown only for other players.
            _textHomeIP.text = _player.UID == App.Game.Player.UID ? "IP:" + _player.IP : string.Empty;
            _transBtns.gameObject.SetActive(_player.UID != App.Game.Player.UID);

            _textFollow.text = _player.FollowCount.ToString();
            _textFans.text = _player.FansCount.ToString();
            _textPraise.text = _player.LikeCount.ToString();

            if (_player.UID != App.Game.Player.UID)
            {
                // Label entries are 162 when already followed and 161 otherwise, and 164 when
                // blacked and 163 otherwise. In the block text, literal backslash-n sequences are
                // turned into real line breaks.
                _btnHomeFollow.gameObject.GetComponentInChildren<Text>().text = ClientTextConfig.Dic[_player.IsFollowed ? 162 : 161].Value;

                _btnHomeBlack.gameObject.GetComponentInChildren<Text>().text = ClientTextConfig.Dic[_player.IsBlacked ? 164 : 163].Value.Replace("\\n", "\n");
            }
        }

        #endregion

        #region 战报

        /// <summary>
        ///   <para>初始化战报.</para>
        /// </summary>
        private void InitReport()
        {
            _transReport = _obj.transform.FindChild("Report");
            _imgReportIcon = _transReport.FindChild("Icon/Image").GetComponent<Image>();
            _btnReportIcon = _transReport.FindChild("Icon").GetComponent<Button>();
            _textReportUName = _transReport.FindChild("UName").GetComponent<Text>();
            _textReportNickName = _transReport.FindChild("NikeName/Text").GetComponent<Text>();
            _gradeReport = _transReport.FindChild("Grade").GetComponent<AccountGradeTempRef>();
            _transReportTemp = _transReport.FindChild("ScrollView/Viewport/Content/Temp");
            _btnReportShare = _transReport.FindChild("Share").GetComponent<Button>();
            _textReportFans = _transReport.FindChild("Fans/Text").GetComponent<Text>();
            // Rows are cloned in call order, and each clone is appended under the template's
            // parent, so this order is the on-screen order. The bg flag alternates true and false
            // to stripe the rows.
            _transReports = new Transform[9];
            AppendReportTrans(ReportEnum.ONLINE, ClientTextConfig.Dic[60].Value);
            AppendReportTrans(ReportEnum.TOTAL_SCORE, ClientTextConfig.Dic[61].Value, false);
            AppendReportTrans(ReportEnum.MAX_LIVE_TIME, ClientTextConfig.Dic[62].Value);
            AppendReportTrans(ReportEnum.MAX_LENGTH, ClientTextConfig.Dic[63].Value, false);
            AppendReportTrans(ReportEnum.CON_KILL, ClientTextConfig.Dic[64].Value);
            AppendReportTrans(ReportEnum.MATCH_KILL, ClientTextConfig.Dic[65].Value, false);
            AppendReportTrans(ReportEnum.ACHIEVE, ClientTextConfig.Dic[66].Value);
            AppendReportTrans(ReportEnum.TOTAL_AWARDS, ClientTextConfig.Dic[67].Value, false);
            AppendReportTrans(ReportEnum.TOTAL_ITEMS, ClientTextConfig.Dic[68].Value);

            _btnReportShare.onClick.AddListener(delegate()
            {
                // Builds the share image: the last account's SqrCode sprite is scaled with factor
                // 0.65625, merged into App.ShareBG's texture at offsets 20 and 25, and then saved
                // under SHARE_BG_NAME.
                Sprite sp = PlayerSetting.LastAccountInfo.SqrCode;
                GameTools.MergeTexture(App.ShareBG.texture, GameTools.ScaleTextureBilinear(sp.texture, 0.65625f), 20, 25);

                var path = GameTools.SaveSpriteToImage(App.ShareBG, Constant.SHARE_BG_NAME);
                // Integer Random.Range excludes its upper bound, so the index runs from 0 to Count
                // minus 1. An empty ShareIcons list or ShareConfig.Arr gives 0, and indexing then
                // throws.
                var index = UnityEngine.Random.Range(0, App.ShareIcons.Count);
                var icon = GameTools.SaveSpriteToImage(App.ShareIcons[index], Constant.SHARE_ICON_NAME);
                int idx = UnityEngine.Random.Range(0, ShareConfig.Arr.Count);
                ShareConfig info = ShareConfig.Arr[idx];
                var content = GameTools.GetContent(info, icon, path);
                GameTools.Share(content);
            });
            _btnReportIcon.onClick.AddListener(delegate()
            {
                if (App.Game.Player.UID == _player.UID)
                {
                    App.UI.Active("ChooseIcon");
                }
            });
        }

        /// <summary>
        ///   <para>添加战报内容.</para>
        /// </summary>
        private void AppendReportTrans(ReportEnum re, string name, bool bg = true)
        {
            // The template is cloned and the clone placed under the template's parent. localScale
            // is then set to one because SetParent keeps world scale by default, which can alter
            // the local scale.
            _transReports[(int)re] = GameObject.Instantiate(_transReportTemp.gameObject).transform;
            _transReports[(int)re].SetParent(_transReportTemp.parent);
            _transReports[(int)re].localScale = Vector3.one;
            _transReports[(int)re].FindChild("Name").GetComponent<Text>().text = name;
            _transReports[(int)re].gameObject.SetActive(true);
            // The Image child is the row background; bg false leaves it off.
            _transReports[(int)re].FindChild("Image").gameObject.SetActive(bg);
        }

        /// <summary>
        ///   <para>刷新战报.</para>
        /// </summary>
        private void RefreshReport()
        {
            // Like RefreshHome, this reads _player with no null checks.
            UITools.SetIcon(_player.IconID, _imgReportIcon);
            _textReportUName.text = _player.UserName;
            _textReportNickName.text = _player.NickName;
            _gradeReport.RefreshGrade(_player.Grade, _player.TotalScore);
            _textReportFans.text = _player.FansCount.ToString();
            // Share is shown only on the local player's own report and never for the BANSHU
            // partner ID.
            _btnReportShare.gameObject.SetActive(_player.UID == App.Game.Player.UID && ExportSetting.ParternerID != PlatformIDs.BANSHU);	//影印版屏蔽战报

            // Online time and longest live time go through GetShortTimeStr, and the other values
            // are shown as plain numbers. ACHIEVE shows the number of entries in AchievementInfos.
            _transReports[(int)ReportEnum.ONLINE].FindChild("Value").GetComponent<Text>().text = GameTools.GetShortTimeStr(_player.OnlineTime);
            _transReports[(int)ReportEnum.TOTAL_SCORE].FindChild("Value").GetComponent<Text>().text = _player.TotalScore.ToString();
            _transReports[(int)ReportEnum.MAX_LIVE_TIME].FindChild("Value").GetComponent<Text>().text = GameTools.GetShortTimeStr(_player.LongestLiveTime);
            _transReports[(int)ReportEnum.MAX_LENGTH].FindChild("Value").GetComponent<Text>().text = _player.MaxLength.ToString();
            _transReports[(int)ReportEnum.CON_KILL].FindChild("Value").GetComponent<Text>().text = _player.MaxConKillCont.ToString();
            _transReports[(int)ReportEnum.MATCH_KILL].FindChild("Value").GetComponent<Text>().text = _player.MaxMatchKillCount.ToString();
            _transReports[(int)ReportEnum.ACHIEVE].FindChild("Value").GetComponent<Text>().text = _player.AchievementInfos.Count.ToString();
            _transReports[(int)ReportEnum.TOTAL_AWARDS].FindChild("Value").GetComponent<Text>().text = _player.TotalAwardGet.ToString();
            _transReports[(int)ReportEnum.TOTAL_ITEMS].FindChild("Value").GetComponent<Text>().text = _player.TotalBuffItem.ToString();
        }

        #endregion

        #region 回放

        /// <summary>
        ///   <para>初始化回放.</para>
        /// </summary>
        private void InitHistory()
        {
            _transHistory = _obj.transform.FindChild("History");
            _transHistoryTemp = _transHistory.FindChild("ScrollView/Viewport/Content/Temp");
        }

        /// <summary>
        ///   <para>刷新回放.</para>
        /// </summary>
        private void RefreshHistory()
        {
            // Example: with 5 records on the first refresh, 5 rows are cloned. A later refresh
            // with 3 records refills rows 0 to 2, and the next loop hides rows 3 and 4.
            for (int i = 0; i < _player.RecordsInfos.Count; i++)
            {
                if (i >= _tranHistorys.Count)
                {
                    Transform tran = GameObject.Instantiate(_transHistoryTemp.gameObject).transform;
                    tran.SetParent(_transHistoryTemp.parent);
                    tran.localScale = Vector3.one;
                    _tranHistorys.Add(tran);
                }

                RecordInfo ri = _player.RecordsInfos[i];
                _tranHistorys[i].FindChild("NickName").GetComponent<Text>().text = ri.NickName;
                // A MapID missing from GameMapConfig gives an empty mode text instead of a lookup
                // failure.
                _tranHistorys[i].FindChild("Mode").GetComponent<Text>().text = GameMapConfig.Dic.ContainsKey(ri.MapID) ? GameMapConfig.Dic[ri.MapID].Description : string.Empty;
                _tranHistorys[i].FindChild("Rank").GetComponent<Text>().text = ri.Rank.ToString();
                _tranHistorys[i].FindChild("Kill").GetComponent<Text>().text = ri.Kill.ToString();
                _tranHistorys[i].FindChild("Dead").GetComponent<Text>().text = ri.Die.ToString();
                _tranHistorys[i].FindChild("Live").GetComponent<Text>().text = GameTools.GetShortTimeStr(ri.LiveTime, false);
                _tranHistorys[i].FindChild("Score").GetComponent<Text>().text = ri.Score.ToString();
                // The background shows on odd rows (1, 3, 5 and so on), which stripes the list.
                _tranHistorys[i].FindChild("Image").gameObject.SetActive((i % 2) > 0);

                _tranHistorys[i].gameObject.SetActive(true);
            }

            // The loop starts at the record count, so every pooled row past the current list is
            // hidden. With no records, all pooled rows are hidden.
            for (int i = _player.RecordsInfos.Count; i < _tranHistorys.Count; i++)
            {
                _tranHistorys[i].gameObject.SetActive(false);
            }
        }

        #endregion

        #region 相册

        private void InitPhoto()
        {
            // Caches the Picture panel so Refresh can toggle it for index 3. No further widgets
            // are looked up for this tab.
            _transPhoto = _obj.transform.FindChild("Picture");
        }

        private void RefreshPhoto()
        {

        }
        #endregion
    }
}
