/*
 * Shows a ranking panel with three period tabs, each holding seven category sub-toggles. Turning a
 * sub-toggle on stores the tab and sub indices in _menuIdx and _menuSubIdx and sends GETTOPLIST
 * with the period and kind derived from them. RefreshData takes a TopListWrap and the player's own
 * rank, rebuilds _rankData, sets the column titles and sizes the looping scroll view. The view's
 * OnRefreshObj callback then fills each visible pooled row from _rankData by index. Active scales
 * the panel in and forces the first tab and category on; DeActive scales it out before the base
 * deactivation runs.
 */
using System.Collections.Generic;
using Common.Res;

using System.Linq;
using System;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Game
{
    public class UIRank : BaseUI
    {
        /// <summary>
        /// One row of a list, filled in RefreshData: UID is what a row click sends to ask for
        /// details, Name and Icon fill the row, and Data holds the numbers shown in the two value
        /// columns.
        /// </summary>
        public class RankData
        {
            string _uid;
            string _name;
            int _iconID;

            /// <summary>
            /// The row binder reads Data[0] and Data[1] without a length check, so each entry needs
            /// at least two values. Data[0] is shown either as a grade or as a time string,
            /// depending on the rank kind.
            /// </summary>
            int[] _data;

            public RankData(string uid, string name, int icon, int[] data)
            {
                _uid = uid;
                _name = name;
                _iconID = icon;
                _data = data;
            }

            public string UID
            {
                get { return _uid; }
            }

            public string Name {
                get { return _name; }
            }

            public int Icon {
                get { return _iconID; }
            }

            public int[] Data {
                get { return _data; }
            }
        }

        public UIRank() : base("Rank")
        {
        }

        /// <summary>
        /// Replaced wholesale by each RefreshData call; a row's index is its rank minus one. The
        /// 100 is only the starting capacity, and the list grows past it.
        /// </summary>
        List<RankData> _rankData=new List<RankData>(100);

        Button _btnClose, _btnShare;
        /// <summary>
        /// Three period tabs, their MenuView containers, and _togSubMenus[tab][category]. The
        /// category order in each row matches the RankType switch.
        /// </summary>
        Toggle[] _togMenus;
        Transform[] _transSubMenus;
        Toggle[][] _togSubMenus;

        Text[] _titles;

        ScrollLoopFitter _contentView;

        Text _rankSelf;

        /// <summary>
        /// The current selection, written only by the toggle handlers and read by RankPeriod and
        /// RankType; both start at 0.
        /// </summary>
        int _menuIdx;
        int _menuSubIdx;


        /// <summary>
        /// Maps the sub index to a RankKind, for example 3 becomes ChampionRich and 5 becomes
        /// RichMan. Any index outside 0..6 gives -1.
        /// </summary>
        private short RankType
        {
            get
            {
                switch (_menuSubIdx)
                {
                    case 0:
                        return (short)RankKind.Total;
                    case 1:
                        return (short)RankKind.SingleScore;
                    case 2:
                        return (short)RankKind.KillTotal;
                    case 3:
                        return (short)RankKind.ChampionRich;
                    case 4:
                        return (short)RankKind.ChampionWeekend;
                    case 5:
                        return (short)RankKind.RichMan;
                    case 6:
                        return (short)RankKind.BigRichMan;
                    default:
                        return -1;
                }
            }
        }

        /// <summary>
        /// Maps the tab index to a RankSession: 0, 1 and 2 become ShiJian, Weekday and Today, and
        /// anything else gives -1.
        /// </summary>
        private short RankPeriod
        {
            get
            {
                switch (_menuIdx)
                {
                    case 0: return (short) RankSession.ShiJian;;
                    case 1: return (short) RankSession.Weekday;;
                    case 2: return (short) RankSession.Today;;
                    default: return -1;
                }
            }
        }

        /// <summary>
        /// Static, so the three sprites are loaded once and shared by every instance. Each slot
        /// stays null until its load callback runs.
        /// </summary>
        static Sprite[] s_spTop;

        /// <summary>
        /// Loads "TOP" + (idx + 1) into slot idx, so idx 0 becomes "TOP1". Passing the index as a
        /// parameter gives each callback its own copy. A lambda written in the caller's for loop
        /// would share i, and every callback would see 3.
        /// </summary>
        void InitTopSp(int idx)
        {
            Common.Res.ResLoader.LoadRes<Sprite>("TOP" + (idx + 1), ResPath.GetResUrl("sprites/ui/common.bundle"),
                    sp =>
                    {
                        s_spTop[idx] = sp;
                    });
        }

        protected override void InitCompoments()
        {
            // Runs only on the first initialisation, because the array is static.
            if (s_spTop == null)
            {
                s_spTop = new Sprite[3];
                for (int i = 0; i < s_spTop.Length; i++)
                {
                    InitTopSp(i);
                }
            }

            _btnClose = _obj.transform.FindChild("BtnClose").GetComponent<Button>();
            _btnShare = _obj.transform.FindChild("BtnShare").GetComponent<Button>();

            _togMenus = new[]
            {
                _obj.transform.FindChild("Menus/TogHistory").GetComponent<Toggle>(),
                _obj.transform.FindChild("Menus/TogWeek").GetComponent<Toggle>(),
                _obj.transform.FindChild("Menus/TogDaily").GetComponent<Toggle>(),

            };

            _transSubMenus = new[]
            {
                _obj.transform.FindChild("Menus/TogHistory/MenuView"),
                _obj.transform.FindChild("Menus/TogWeek/MenuView"),
                _obj.transform.FindChild("Menus/TogDaily/MenuView"),
            };

            // One category row per period tab, in the same order as _togMenus.
            _togSubMenus = new Toggle[3][];

            for (int i = 0; i < _togSubMenus.Length; i++)
            {
                _togSubMenus[i] = new[]
                {
                    _transSubMenus[i].FindChild("Viewport/Content/TogLen").GetComponent<Toggle>(),
                    _transSubMenus[i].FindChild("Viewport/Content/TogScore").GetComponent<Toggle>(),
                    _transSubMenus[i].FindChild("Viewport/Content/TogItem").GetComponent<Toggle>(),
                    _transSubMenus[i].FindChild("Viewport/Content/TogShare").GetComponent<Toggle>(),
                    _transSubMenus[i].FindChild("Viewport/Content/TogFans").GetComponent<Toggle>(),
                    _transSubMenus[i].FindChild("Viewport/Content/TogKillCon").GetComponent<Toggle>(),
                    _transSubMenus[i].FindChild("Viewport/Content/TogKillMatch").GetComponent<Toggle>(),
                  };
                // InitSubToggle reads _togSubMenus[i][j], so the row has to be assigned before
                // this loop.
                for (int j = 0; j < _togSubMenus[i].Length; j++)
                {
                    InitSubToggle(i, j);
                }
            }

            for (int i = 0; i < _togMenus.Length; i++)
            {
                InitMenuToggle(i);
            }

            _titles = new[]
            {
                _obj.transform.FindChild("Title/Text0").GetComponent<Text>(),
                _obj.transform.FindChild("Title/Text1").GetComponent<Text>(),
                _obj.transform.FindChild("Title/Text2").GetComponent<Text>(),
                _obj.transform.FindChild("Title/Text3").GetComponent<Text>()
            };

            _contentView = _obj.transform.FindChild("ScrollView").GetComponent<ScrollLoopFitter>();

            _rankSelf = _obj.transform.FindChild("RankSelf").GetComponent<Text>();
            // Shows "-" as the player's rank until RefreshData supplies a real value.
            _rankSelf.text = string.Format(ClientTextConfig.Dic[81].Value,"-");

            _btnClose.onClick.AddListener(()=> { App.UI.DeActive(Name); });

            // Scales the player's QR code texture by 0.65625 and merges it into the share
            // background at offset (20, 25). It then saves the background and a random icon as
            // images and shares them with a random ShareConfig. The integer Random.Range excludes
            // its maximum, so each index stays below Count.
            _btnShare.onClick.AddListener(
                () =>
                {
                    //二维码SPRITE
                    var sqrCode = PlayerSetting.LastAccountInfo.SqrCode;

                    GameTools.MergeTexture(App.ShareBG.texture, sqrCode.texture.ScaleTextureBilinear(0.65625f), 20, 25);

                    var bgPath = GameTools.SaveSpriteToImage(App.ShareBG, Constant.SHARE_BG_NAME);
                    var iconIdx = Random.Range(0, App.ShareIcons.Count);
                    var iconPath = GameTools.SaveSpriteToImage(App.ShareIcons[iconIdx], Constant.SHARE_ICON_NAME);

                    var shareConfigIdx = Random.Range(0, ShareConfig.Arr.Count);
                    var shareConfig = ShareConfig.Arr[shareConfigIdx];

                    ShareContent content = GameTools.GetContent(shareConfig, iconPath, bgPath);
                    GameTools.Share(content);
                });

            // Called with a row index and a pooled GameObject. Indexes outside _rankData are
            // ignored, so cells left over from a longer list stay untouched.
            _contentView.OnRefreshObj =
                (idx, go) =>
                {
                    if (idx < 0 || idx >= _rankData.Count)return;

                    var cell = go.GetComponent<RankTempRef>();
                    // Alternates the background colour by parity, so idx 0 gets the second colour
                    // and idx 1 gets the first.
                    cell.BG.color = idx % 2 > 0 ? new Color32(254, 209, 152, 255) : new Color32(254, 217, 172, 255);
                    // Ranks are shown starting at 1, so idx 0 displays "1".
                    cell.RankTxt.text = (idx + 1).ToString();
                    cell.Name.text = _rankData[idx].Name;
                    UITools.SetIcon(_rankData[idx].Icon, cell.IconImg);
                    cell.IconImg.transform.localScale = new Vector3(0.28f, 0.28f, 1);
                    bool isGradeUse = false;

                    // The kind is read from the current selection, not from the kind of the
                    // received list. Total, RichMan, BigRichMan and KillTotal show Data[0] as a
                    // grade; every other kind shows it as a short time string.
                    switch (RankType)
                    {
                        case (int) RankKind.Total:
                        case (int) RankKind.RichMan:
                        case (int) RankKind.BigRichMan:
                        case (int) RankKind.KillTotal:
                            isGradeUse = true;
                            break;
                    }
                    cell.Grade.gameObject.SetActive(isGradeUse);

                    if (isGradeUse)
                    {
                        cell.Grade.RefreshGrade(_rankData[idx].Data[0]);
                        cell.Text1.text = string.Empty;
                    }
                    else
                    {
                        cell.Text1.text = GameTools.GetShortTimeStr(_rankData[idx].Data[0]);
                    }
                    cell.Text2.text = _rankData[idx].Data[1].ToString();
                    Button btn = cell.BG.gameObject.GetComponent<Button>();
                    // Pooled cells are reused for different rows, and this clears listeners bound
                    // for earlier rows. Without it, one click would send several detail requests.
                    btn.onClick.RemoveAllListeners();
                    btn.onClick.AddListener(() =>
                    {
                        // Uses the idx of this binding, but reads _rankData when the click
                        // happens. After a later RefreshData, the click sends the UID now at that
                        // position.
                        App.RPC.Send(ServerGSCmdsCodes.GETDETAILINFO, _rankData[idx].UID);
                    });
                    
                };
        }


        /// <summary>
        /// Turning a tab on shows only its MenuView and records the tab index. It sends no request;
        /// requests come from the sub-toggles.
        /// </summary>
        void InitMenuToggle(int idx)
        {
            _togMenus[idx].onValueChanged.AddListener(b =>
            {
                if (b)
                {
                    for (int i = 0; i < _transSubMenus.Length; i++)
                    {
                        _transSubMenus[i].gameObject.SetActive(i == idx);
                    }

                    _menuIdx = idx;
                    // Moves tabs 1 and 2 so the open menu has room below the selected tab. For tab
                    // 0 they drop to y -385 and -423; for tab 2 they stack at -38 and -76.
                    switch (idx)
                    {
                        case 0:
                            _togMenus[1].transform.localPosition = new Vector3(-39f, -385f);
                            _togMenus[2].transform.localPosition = new Vector3(-39f, -423f);
                            break;
                        case 1:
                            _togMenus[1].transform.localPosition = new Vector3(-39f, -38f);
                            _togMenus[2].transform.localPosition = new Vector3(-39f, -423f);
                            break;
                        case 2:
                            _togMenus[1].transform.localPosition = new Vector3(-39f, -38f);
                            _togMenus[2].transform.localPosition = new Vector3(-39f, -76f);
                            break;
                    }
                }
            });

        }

        /// <summary>
        /// The label is white while its toggle is on and brown while it is off, set once now and
        /// again on each change.
        /// </summary>
        void InitSubToggle(int idxMain, int idxSub)
        {
            Toggle tog = _togSubMenus[idxMain][idxSub];
            Text textCmp= tog.transform.FindChild("Label").GetComponent<Text>();

            textCmp.color = tog.isOn ? new Color32(255, 255, 255, 255) : new Color32(137, 80, 30, 255);

            tog.onValueChanged.AddListener(b =>
            {
                textCmp.color = b ? new Color32(255, 255, 255, 255) : new Color32(137, 80, 30, 255);
                if (b)
                {
                    // Both indices are stored before the send, so RankPeriod and RankType describe
                    // this toggle even if its tab was not the last one recorded.
                    _menuIdx = idxMain;
                    _menuSubIdx = idxSub;
                    App.RPC.Send(ServerGSCmdsCodes.GETTOPLIST, RankPeriod, RankType);
                }
            });
        }

        
        /// <summary>
        /// Hides the list while the scale-in tween runs, then selects the first tab and category
        /// once the tween finishes.
        /// </summary>
        public override void Active()
        {
            base.Active();

            if (Obj != null)
            {
                _contentView.gameObject.SetActive(false);
                GameTools.TweenScale(Obj, true, go =>
                {
                    // Setting isOn on a toggle that is already on does not raise onValueChanged.
                    // When the selection is already 0/0, the request therefore has to be sent
                    // here; otherwise the sub-toggle handler sends it.
                    if (_menuIdx == 0 && _menuSubIdx == 0)
                    {
                        App.RPC.Send(ServerGSCmdsCodes.GETTOPLIST, RankPeriod, RankType);
                    }
                    _togMenus[0].isOn = true;
                    _togSubMenus[0][0].isOn = true;

                    _contentView.gameObject.SetActive(true);
                });
            }
            // Runs whether or not Obj exists.
            App.UI.Active("MoneyBar");
        }

        /// <summary>
        /// A positive rankSelf is shown with text 81. Zero or a negative value uses text 80, which
        /// still receives the number.
        /// </summary>
        public void RefreshData(TopListWrap tl, int rankSelf)
        {
            if (rankSelf > 0)
            {
                _rankSelf.text = string.Format(ClientTextConfig.Dic[81].Value, rankSelf);
            }
            else
            {
                _rankSelf.text = string.Format(ClientTextConfig.Dic[80].Value, rankSelf);
            }

            // Sets only title columns 2 and 3, chosen by the list's own kind. A kind not listed
            // here keeps the previous titles.
            switch (tl.Kind)
            {
                case (int) RankKind.Total:
                    _titles[2].text = ClientTextConfig.Dic[82].Value;
                    _titles[3].text = ClientTextConfig.Dic[84].Value;
                    break;
                case (int) RankKind.SingleScore:
                    _titles[2].text = ClientTextConfig.Dic[83].Value;
                    _titles[3].text = ClientTextConfig.Dic[85].Value;
                    break;
                case (int) RankKind.RichMan:
                    _titles[2].text = ClientTextConfig.Dic[82].Value;
                    _titles[3].text = ClientTextConfig.Dic[86].Value;
                    break;
                case (int) RankKind.BigRichMan:
                    _titles[2].text = ClientTextConfig.Dic[82].Value;
                    _titles[3].text = ClientTextConfig.Dic[86].Value;
                    break;
                case (int) RankKind.KillCon:
                    _titles[2].text = ClientTextConfig.Dic[83].Value;
                    _titles[3].text = ClientTextConfig.Dic[87].Value;
                    break;
                case (int) RankKind.KillTotal:
                    _titles[2].text = ClientTextConfig.Dic[82].Value;
                    _titles[3].text = ClientTextConfig.Dic[87].Value;
                    break;
                case (int) RankKind.ChampionRich:
                    _titles[2].text = ClientTextConfig.Dic[83].Value;
                    _titles[3].text = ClientTextConfig.Dic[86].Value;
                    break;
                case (int) RankKind.ChampionWeekend:
                    _titles[2].text = ClientTextConfig.Dic[83].Value;
                    _titles[3].text = ClientTextConfig.Dic[88].Value;
                    break;
            }

            // Clears before copying, so an empty tl.List leaves zero rows. TotalCount has to be
            // set before Refresh so the view binds the new count.
            _rankData.Clear();
            for (int i = 0; i < tl.List.Length; i++)
            {
                var data = tl.List[i];
                _rankData.Add(new RankData(data.UID,data.Name, data.IconID, data.Data));
            }
            _contentView.TotalCount = _rankData.Count;
            _contentView.Refresh();
        }

        /// <summary>
        /// Waits for the scale-out tween to finish before base.DeActive. With no Obj, it
        /// deactivates at once.
        /// </summary>
        public override void DeActive()
        {
            if (Obj != null)
            {
                GameTools.TweenScale(Obj, false, go => base.DeActive());
            }
            else
            {
                base.DeActive();
            }
        }
    }
}
