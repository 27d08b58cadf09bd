/*
 * Store window with two tabs, skins and instruments, each listed through a ScrollLoopFitter that
 * calls back per row with a data index. Load fetches the diamond and coin sprites and waits for
 * the store bundle before base loading. InitCompoments then wires the close button and tab toggles
 * and builds both lists. Refresh shows the selected panel, recolours the tab labels and rebuilds
 * _dataList and _insDataInstrumentArr, which the row callbacks index into. Row buttons send
 * BUYSKIN and SETSKIN requests or open the BuyInstruments window. BuyInstrumentResult and
 * RefreshData are public points that rebuild the lists afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Common.Res;
using Common.Utils;

namespace Game
{
    public class UIStore : BaseUI
    {
        private Button _btnClose;
        private ScrollLoopFitter _skincontentView;
        private Sprite _spDiamond;
        private Sprite _spCoin;
        private ScrollLoopFitter _instrumentScrollFitter;

        /// <summary>
        /// Indexes both _togTitles and _subPanels, so their element orders must match. It starts at
        /// 0, the skin tab.
        /// </summary>
        private int _selectIdx;
        private Toggle[] _togTitles;
        private Transform[] _subPanels;
        private Transform _transBuyItem;
        /// <summary>
        /// Backs the skin rows by index and is rebuilt by ResetData.
        /// </summary>
        private List<SkinData> _dataList = new List<SkinData>();
        private Dictionary<int, Toggle> lockDic = new Dictionary<int, Toggle>();
        /// <summary>
        /// Holds the instruments the player has unlocked, rebuilt by initInstrumentData, and backs
        /// the instrument rows by index.
        /// </summary>
        private List<InstrumentConfig> _insDataInstrumentArr = new List<InstrumentConfig>();
        public UIStore()
            : base("Store")
        { }

        #region Init

        /// <summary>
        /// The two currency sprites are only stored in fields for later skin rows. base.Load runs
        /// only once the store bundle has loaded, with TEMP_CACHE caching.
        /// </summary>
        public override void Load()
        {
            ResLoader.LoadRes<Sprite>("Diamond", ResPath.GetResUrl("sprites/ui/common.bundle"), (Sprite sp) =>
            {
                _spDiamond = sp;
            });
            ResLoader.LoadRes<Sprite>("Coin", ResPath.GetResUrl("sprites/ui/common.bundle"), (Sprite sp) =>
            {
                _spCoin = sp;
            });
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/store.bundle"), (AssetBundle a) =>
            {
                base.Load();
            }, ABCacheType.TEMP_CACHE);
        }

        #region "各个toggle的选择事件回调增加监听者"
        /// <summary>
        /// Each call captures its own idx, so every toggle's listener remembers its own tab. Only
        /// the toggle switching on triggers Refresh, so the one switching off causes no second
        /// refresh.
        /// </summary>
        private void InitToggleEvent(int idx)
        {
            _togTitles[idx].onValueChanged.AddListener((bool b) =>
            {
                if (b)
                { 
                     _selectIdx = idx;
                    Refresh();
                }
            });
        }
        #endregion

        protected override void InitCompoments()
        {
            _btnClose = _obj.transform.FindChild("BtnClose").GetComponent<Button>();
            _btnClose.onClick.AddListener(() =>
            {
                App.UI.DeActive(base.Name);
            });

            // The toggle order fixes the tab indexes: 0 is skins, 1 is instruments, matching
            // _subPanels below.
            Transform ttTabs = Obj.transform.FindChild("Tabs/");
            _togTitles = new Toggle[]
            {
                ttTabs.FindChild("TogSkin").GetComponent<Toggle>(),
                ttTabs.FindChild("TogInstrument").GetComponent<Toggle>(),
            };
            // The keys are added once per instance. Dictionary.Add throws if the same key is added
            // again.
            lockDic.Add(5, _togTitles[0]);
            lockDic.Add(8, _togTitles[1]);
            _subPanels = new Transform[]{Obj.transform.FindChild("Skin"),Obj.transform.FindChild("Instrument"),
             };
            // The bound 2 matches the number of toggles created above.
            for (int i = 0; i < 2; ++i)
            {
                InitToggleEvent(i);
            }

            // InitInstrument fills its data and refreshes its list immediately. The skin list only
            // gets its data count on the next Refresh.
            InitInstrument();
            InitSkin();
        }

        private void InitSkin()
        {
           _skincontentView = _obj.transform.FindChild("Skin/ScrollView").GetComponent<ScrollLoopFitter>();

            _skincontentView.OnRefreshObj = (int idx, GameObject go) =>
            {
                // Indexes outside _dataList are ignored, so a callback beyond the current data
                // leaves the row as it was.
                if (idx < 0 || idx >= _dataList.Count)
                    return;
                var tempRef = go.GetComponent<SkinTempRef>();

                var data = _dataList[idx];
                SkinConfig conf = SkinConfig.Dic[data.SkinID];
                string resBundle = ResPath.GetResUrl("sprites/snake/" + conf.Bundle);
                tempRef.NameTxt.text = conf.Desc;
                // Enables the last Quality stars. With 5 stars and Quality 3, indexes 2, 3 and 4
                // are lit and 0 and 1 are off.
                for (int i = tempRef.Stars.Length - 1; i >= 0; --i)
                {
                    tempRef.Stars[i].enabled = i >= tempRef.Stars.Length - conf.Quality;
                }

                // A ValidTime of 0 or less marks a permanent skin. An unbought timed skin shows
                // its full duration, converted from hours to seconds first: ValidTime 24 gives
                // 86400 seconds, shown as 24 hours.
                if (conf.ValidTime <= 0)
                {
                    tempRef.TimeTxt.text = ClientTextConfig.Dic[212].Value;
                }
                else if (data.Buyed)
                {
                    long curStamp = TimeUtil.GetTimestamp(DateTime.Now);
                    // BuyedTime holds the server's expiry stamp: the seconds left until it.
                    long invtervalSec = data.BuyedTime - curStamp;
                    tempRef.TimeTxt.text = string.Format(ClientTextConfig.Dic[211].Value, GetHourTime(invtervalSec));
                }
                else
                {
                    tempRef.TimeTxt.text = string.Format(ClientTextConfig.Dic[213].Value, GetHourTime(conf.ValidTime * 3600));
                }

                // Buy shows for skins neither owned nor chosen. Choose shows for owned skins not
                // in use. The chosen marker shows only on the current skin.
                tempRef.BtnBuy.gameObject.SetActive(!data.Buyed && !data.Choosed);
                tempRef.PriceTxt.text = conf.Price.ToString();
                // MoneyType 1 is priced in diamonds and checked against Player.Money, and 2 in
                // coins, checked against Player.Coin. Other values keep whatever icon the row
                // already had.
                if (conf.MoneyType == 1)
                {
                    tempRef.MoneyIcon.sprite = _spDiamond;
                }
                else if (conf.MoneyType == 2)
                {
                    tempRef.MoneyIcon.sprite = _spCoin;
                }
                tempRef.MoneyIcon.SetNativeSize();
                tempRef.BtnChoose.gameObject.SetActive(data.Buyed && !data.Choosed);
                tempRef.TransChosen.gameObject.SetActive(data.Choosed);
                // Clearing first stops a row refreshed several times from stacking listeners that
                // would send for earlier data.
                tempRef.BtnChoose.onClick.RemoveAllListeners();
                tempRef.BtnChoose.onClick.AddListener(() =>
                {
                    App.RPC.Send(ServerGSCmdsCodes.SETSKIN, data.SkinID);
                });
                tempRef.BtnBuy.onClick.RemoveAllListeners();
                tempRef.BtnBuy.onClick.AddListener(() =>
                {
                    // With too little of the right currency, a tip is shown and no confirmation
                    // dialog opens.
                    if ((conf.MoneyType == 1 && App.Game.Player.Money < conf.Price)
                        || (conf.MoneyType == 2 && App.Game.Player.Coin < conf.Price))
                    {
                        App.Instance.ErrorTip.Show(ClientTextConfig.Dic[214].Value);
                        return;
                    }

                    // The config text holds literal backslash-n sequences, which become real line
                    // breaks. Placeholder 0 receives the price and placeholder 1 the coloured skin
                    // name.
                    string strFormat = ClientTextConfig.Dic[215].Value.Replace(@"\n", "\n");
                    // Builds a rich-text color tag from the first three TextColor entries, written
                    // as two hex digits each, followed by ff for full alpha.
                    string skinNameTxt = string.Format("<color=#{0:x2}{1:x2}{2:x2}ff>[{3}]</color>", conf.TextColor[0], conf.TextColor[1], conf.TextColor[2], conf.Desc);
                    // BUYSKIN is sent only if the player confirms the dialog.
                    App.Instance.Dialog.ShowYesNo(string.Format(strFormat, conf.Price, skinNameTxt), () =>
                    {
                        App.RPC.Send(ServerGSCmdsCodes.BUYSKIN, conf.Id);
                    });
                });
                ResLoader.LoadRes<Sprite>(conf.Head, resBundle, (Sprite sp) =>
                {
                    if (sp)
                    {
                        tempRef.SnakeImgs[0].sprite = sp;
                        // Scales the head from a 128-pixel source to 48 units, so a 256x128 sprite
                        // becomes 96x48.
                        tempRef.SnakeImgs[0].rectTransform.sizeDelta = new Vector2(sp.rect.width / 128 * 48, sp.rect.height / 128 * 48);
                    }
                });

                //尾巴
                for (int k = 1; k < tempRef.SnakeImgs.Length; ++k)
                {
                    string spName = string.Empty;
                    // The first LoopIdx body slots use Body in order, and later slots cycle over
                    // Body from LoopIdx onward. With Body length 5 and LoopIdx 2, slots k=1..7 use
                    // indexes 0, 1, 2, 3, 4, 2, 3.
                    if (k - 1 < conf.LoopIdx)
                    {
                        spName = conf.Body[k - 1];
                    }
                    else
                    {
                        spName = conf.Body[(k - 1 - conf.LoopIdx) % (conf.Body.Length - conf.LoopIdx) + conf.LoopIdx];
                    }
                    FillSnakeBody(tempRef, k, spName, resBundle);
                }
            };
        }

        #region "增加道具购买的Tab"
        private void InitInstrument()
        {
            _transBuyItem = _obj.transform.FindChild("BuyItemPanel");

            // Fetched once here and captured by every instrument buy button.
            UIBuyInstruments ui = App.UI.GetUI("BuyInstruments") as UIBuyInstruments;

            _instrumentScrollFitter = _obj.transform.FindChild("Instrument/ScrollView").GetComponent<ScrollLoopFitter>();
            // The row template is assigned before the data count is set and the list is refreshed.
            _instrumentScrollFitter.TempObj = Obj.transform.FindChild("Instrument/ScrollView/Viewport/Content/instrumentTmp").gameObject;

            initInstrumentData();
            _instrumentScrollFitter.OnRefreshObj = (int idx, GameObject go) =>
             {
                 if (idx < 0 || idx >= _insDataInstrumentArr.Count)
                     return;
                 var tempRef = go.GetComponent<InstrumentTempRef>();

                 var config = _insDataInstrumentArr[idx];


                 // The owned count falls back to 0 when the player has no InstrumentInfo for this
                 // id.
                 InstrumentInfo info = GetMyInStruments(config.Id);
                 if (info == null)
                 {
                     tempRef.setInstrument(config.Id, config.Ins_title, config.Ins_desc, config.Ins_buy_type, config.Ins_gold, config.Ins_cool_time, 0);
                 }
                 else
                 {
                     tempRef.setInstrument(config.Id, config.Ins_title, config.Ins_desc, config.Ins_buy_type, config.Ins_gold, config.Ins_cool_time, info.InstrumentCount);
                 }

                 Button buyBtn = tempRef.InstrumentBuyBtn;
                 buyBtn.onClick.RemoveAllListeners();
                 // Passes this row's config to the buy window before activating it.
                 buyBtn.onClick.AddListener(
                     () => { ui.Open(config); App.UI.Active("BuyInstruments"); }
                 );
             };
            _instrumentScrollFitter.Refresh();
        }

        /// <summary>
        /// Linear search over the player's instruments. It returns the first match, or null when
        /// none matches.
        /// </summary>
        private InstrumentInfo GetMyInStruments(int id)
        {
            foreach (var ii in App.Game.Player.InstrumentInfos)
            {
                if (ii.InstrumentId == id)
                    return ii;
            }
            return null;
        }

        //初始数据
        private void initInstrumentData()
        {
            _insDataInstrumentArr.Clear();

            for (int i = 0; i < InstrumentConfig.Arr.Count; i++)
            {
                InstrumentConfig config = InstrumentConfig.Arr[i];
                //处理道具 购买解锁
                if (config.Ins_score <= App.Game.Player.TotalScore)
                {
                    if (config.Ins_type == 0)
                    {
                        _insDataInstrumentArr.Add(config);
                    }
                }
            }
            // Keeps the list's row count equal to the data, so row callbacks receive valid
            // indexes.
            _instrumentScrollFitter.TotalCount = _insDataInstrumentArr.Count;

        }

        #endregion
        #endregion

        #region Help

        private string GetHourTime(long invervalSec)
        {
            // Integer division truncates, so 5399 seconds shows as 1 hour.
            int hour = (int)(invervalSec / 3600);
            return string.Format(ClientTextConfig.Dic[51].Value, hour);
        }

        #endregion

        /// <summary>
        /// 为蛇身体填充精灵
        /// </summary>
        private void FillSnakeBody(SkinTempRef tempRef, int idx, string spName, string bundleUrl)
        {
            ResLoader.LoadRes<Sprite>(spName, bundleUrl, (Sprite sp) =>
            {
                if (sp)
                {
                    tempRef.SnakeImgs[idx].sprite = sp;
                    // Rebuilding the layout applies the new body sprite without waiting for the
                    // next canvas update.
                    tempRef.SnakeImgs[idx].Rebuild(CanvasUpdate.Layout);
                }
            });
        }

        public override void Refresh()
        {
            base.Refresh();
            // Only the panel matching _selectIdx stays active.
            for (int i = 0; i < _subPanels.Length; ++i)
            {
                _subPanels[i].gameObject.SetActive(i == _selectIdx);
            }
            for (int i = 0; i < _togTitles.Length; ++i)
            {
                var label = _togTitles[i].transform.FindChild("Label").GetComponent<Text>();
                if (i == _selectIdx)
                {
                    // The selected tab's label is white and the others brown.
                    label.color = new Color32(255, 255, 255, 255);
                }
                else
                {
                    label.color = new Color32(136, 85, 30, 255);
                }
            }
            #region "增加 道具购买Tab"
            // Data rebuilding is skipped until the UI object exists.
            if (Obj)
            {
                ResetData();
                // The skin list gets a new count and a full Refresh. The instrument count is
                // already set by initInstrumentData, so RefreshData follows.
                _skincontentView.TotalCount = _dataList.Count;
                _skincontentView.Refresh();

                initInstrumentData();
                _instrumentScrollFitter.RefreshData();
            }
            #endregion
        }

        /// <summary>
        /// Rebuilds skin data without changing the list's TotalCount and leaves the instrument list
        /// untouched.
        /// </summary>
        public void RefreshData()
        {
            if (Obj)
            {
                ResetData();
                _skincontentView.RefreshData();
            }
        }

        private void ResetData()
        {
            // Only visible skins are listed. A skin counts as owned when it is free (Price 0 or
            // less), or bought and either permanent or not yet past its expiry stamp.
            _dataList.Clear();

            for (int i = 0; i < SkinConfig.Arr.Count; ++i)
            {
                var conf = SkinConfig.Arr[i];
                if (!conf.Visible)
                    continue;
                var skin = new SkinData(conf.Id, conf.Sort);
                _dataList.Add(skin);
                if (App.Game.Player.SkinId == skin.SkinID)
                {
                    skin.Choosed = true;
                }
                bool isBuyed = conf.Price <= 0;
                if (App.Game.Player.BuyedSkins.ContainsKey(skin.SkinID))
                {
                    skin.BuyedTime = App.Game.Player.BuyedSkins[skin.SkinID];
                    isBuyed = conf.ValidTime <= 0;
                    if (!isBuyed)
                    {
                        long curStamp = TimeUtil.GetTimestamp(DateTime.Now);
                        if (curStamp < skin.BuyedTime)
                        {
                            isBuyed = true;
                        }
                    }
                }
                skin.Buyed = isBuyed;
            }

            // Uses SkinData.CompareTo, which orders ascending by the config Sort value.
            _dataList.Sort();
        }

        public override void Active()
        {
            base.Active();
            if (Obj)
            {
                // The scroll lists jump back to the top only after the open tween finishes.
                GameTools.TweenScale(Obj, true, (GameObject go) => {
                    _skincontentView.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
                    _skincontentView.gameObject.SetActive(true);
                    _instrumentScrollFitter.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
                });
            }
            // Opening the store also activates the MoneyBar UI.
            App.UI.Active("MoneyBar");
        }

        public override void DeActive()
        {
            if (Obj)
            {
                // base.DeActive is delayed until the closing tween finishes. Without Obj it runs
                // at once.
                GameTools.TweenScale(Obj, false, (GameObject go) =>
                {
                    base.DeActive();
                });
            }
            else
            {
                base.DeActive();
            }
        }

        #region"协议返回结果额外处理"
        public void BuyInstrumentResult(int code)
        {
            // Code 0 shows a success tip and rebuilds the instrument list. Other codes show their
            // ErrorConfig text, and codes missing from ErrorConfig show nothing.
            if(code == 0)
            { //添加成功

                App.Instance.ErrorTip.Show(ClientTextConfig.Dic[231].Value);
                initInstrumentData();
                _instrumentScrollFitter.RefreshData();
            }
            else
            {
                if (ErrorConfig.Dic.ContainsKey(code))
                {
                    App.Instance.ErrorTip.Show(ErrorConfig.Dic[code].Value);
                }
            }
        }
        #endregion

        /// <summary>
        /// Per-row skin state built by ResetData. It is sortable by the config Sort value passed in
        /// at construction.
        /// </summary>
        public class SkinData : IComparable
        {
            private int _skinID;
            private int _sort;
            private bool _buyed;
            private bool _choosed;
            private long _buyedTime;

            public SkinData(int skinID, int sort)
            {
                this._skinID = skinID;
                this._sort = sort;
            }

            public int SkinID
            {
                get { return _skinID; }
            }

            public bool Buyed
            {
                get { return _buyed; }
                set { _buyed = value; }
            }

            public bool Choosed
            {
                get { return _choosed; }
                set { _choosed = value; }
            }

            public long BuyedTime
            {
                get { return _buyedTime; }
                set { _buyedTime = value; }
            }

            public int CompareTo(object obj)
            {
                var skin = (SkinData)obj;
                // A negative, zero or positive difference orders skins ascending by Sort. Sort 2
                // against 5 gives -3, placing the first one earlier.
                return this._sort - skin._sort;
            }
        }
    }
}
