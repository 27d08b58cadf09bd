/*
 * Shows the panel for a player's death or abort in a match: final length against best length,
 * survival time, killer text, coin and score awards, and a row of kill-tip icons. Load fetches the
 * matchresult sprite bundle before the base load runs. InitCompoments binds widgets and button
 * handlers. SetInfo stores values in fields and calls Refresh only once the panel object exists,
 * so values set earlier are kept for a later Refresh. The buttons return to the hall, share a
 * composited image, or continue by restarting a local game or asking the server for a reborn.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;
using System.Collections.Generic;
using Common.Res;
using cn.sharesdk.unity3d;

namespace Game
{
    public class UIMatchAbort : BaseUI
    {
        private Button _btnHall;
        private Button _btnGoOn;
        private Button _btnShare;

        private Text _textDesc;
        private Text _textLength;
        private Text _textMaxLength;
        private Text _textCoinAward;
        private Text _textScoreAward;
        private Text _textTime;

        private Image _imgBest;

        private int _length;
        private int _maxLength;
        private string _killerName;
        private int _killCnt;
        private int _liveSec;
        private int _rank;
        private int _awardMoney;
        private int _awardScore;

        private Transform _transKillTipTemp;
        /// <summary>
        /// Pairs of kill-tip config id and count, rebuilt by the wrapper overload of SetInfo; the
        /// transform list holds cloned rows that are reused across refreshes.
        /// </summary>
        private List<KeyValuePair<int, int>> _killTips = new List<KeyValuePair<int, int>>();
        private List<Transform> _transKillTipList = new List<Transform>();

        public UIMatchAbort()
            : base("MatchAbort")
        {

        }

        public override void Load()
        {
            // base.Load runs only inside the bundle callback, so the panel loads after the sprites
            // it shows are available.
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/matchresult.bundle"), (ab)=>
            {
                base.Load();
            }, ABCacheType.TEMP_CACHE);
        }

        public override void Active()
        {
            base.Active();
            if (Obj)
            {
                GameTools.TweenScale(Obj, true);
            }
        }

        /// <summary>
        /// When the object exists, base deactivation is deferred until the shrink tween completes;
        /// otherwise it happens at once.
        /// </summary>
        public override void DeActive()
        {
            if (Obj)
            {
                GameTools.TweenScale(Obj, false, (go)=>
                {
                    base.DeActive();
                });
            }
            else
            {
                base.DeActive();
            }
        }

        protected override void InitCompoments()
        {
            _btnHall = Obj.transform.FindChild("Btns/BtnHall").GetComponent<Button>();
            _btnGoOn = Obj.transform.FindChild("Btns/BtnGoOn").GetComponent<Button>();
            _btnShare = Obj.transform.FindChild("Btns/BtnShare").GetComponent<Button>();

            _textDesc = Obj.transform.FindChild("Desc").GetComponent<Text>();
            _textLength = Obj.transform.FindChild("Length/Text").GetComponent<Text>();
            _textMaxLength = Obj.transform.FindChild("MaxLength/Text").GetComponent<Text>();
            _textCoinAward = Obj.transform.FindChild("AwardPerson/Money").GetComponent<Text>();
            _textScoreAward = Obj.transform.FindChild("AwardPerson/Score").GetComponent<Text>();
            _textTime = Obj.transform.FindChild("Time/Text").GetComponent<Text>();

            _imgBest = Obj.transform.FindChild("Length/Image").GetComponent<Image>();

            _transKillTipTemp = Obj.transform.FindChild("BattleShowView/Viewport/Content/Temp");

            _btnHall.onClick.AddListener(() =>
            {
                // The server is told first; the hall state is entered only after the shrink tween,
                // and base.DeActive is called directly so this class's tweening DeActive is not
                // run again.
                App.RPC.Send(ServerGSCmdsCodes.BACKHALL);
                GameTools.TweenScale(Obj, false, (go) =>
                {
                    base.DeActive();
                    App.State.Enter(EState.HALL);
                });
            });
            
            // The share button is hidden when the export partner id is BANSHU.
            _btnShare.gameObject.SetActive(ExportSetting.ParternerID != PlatformIDs.BANSHU);
            _btnShare.onClick.AddListener(()=>
            {
                Sprite spSQR = PlayerSetting.LastAccountInfo.SqrCode;
                // The account QR code is scaled by 0.65625 and merged onto the share background at
                // offsets 20 and 25 before the background is saved as an image.
                GameTools.MergeTexture(App.ShareBG.texture, GameTools.ScaleTextureBilinear(spSQR.texture, 0.65625f), 20, 25);
                string bgPath = GameTools.SaveSpriteToImage(App.ShareBG, Constant.SHARE_BG_NAME);

                // The int overload of Random.Range excludes its maximum, so the index falls in
                // 0..Count-1; the share text config is picked the same way.
                int iconIdx = UnityEngine.Random.Range(0, App.ShareIcons.Count);
                string iconPath = GameTools.SaveSpriteToImage(App.ShareIcons[iconIdx], Constant.SHARE_ICON_NAME);

                int cntIdx = UnityEngine.Random.Range(0, ShareConfig.Arr.Count);
                ShareConfig cfg = ShareConfig.Arr[cntIdx];

                ShareContent content = GameTools.GetContent(cfg, iconPath, bgPath);
                GameTools.Share(content);
            });
            _btnGoOn.onClick.AddListener(()=>
            {
                // With a local scene, the panel closes and the local game restarts; otherwise
                // REBORN goes over the game connection if it is connected, else over the main RPC.
                if (App.Game.LocalScene != null)
                {
                    App.UI.DeActive(Name, false);
                    App.Game.StartLocal(false);
                }
                else
                {
                    if (App.GameRPC.IsConnected)
                    {
                        App.GameRPC.Send(ServerGSCmdsCodes.REBORN);
                    }
                    else
                    {
                        App.RPC.Send(ServerGSCmdsCodes.REBORN);
                    }
                }
            });
        }

        /// <summary>
        /// This overload sets the score award to 0 and does not touch the kill-tip list, so tips
        /// from an earlier wrapper call are still shown.
        /// </summary>
        public void SetInfo(int length, int maxLength, string killerName, int liveSec, int awardMoney, int killCount, int rank)
        {
            _length = length;
            _maxLength = maxLength;
            _killerName = killerName;
            _liveSec = liveSec;
            _awardMoney = awardMoney;
            _killCnt = killCount;
            _rank = rank;
            _awardScore = 0;

            if (Obj)
            {
                Refresh();
            }
        }

        public void SetInfo(MatchAbortWrap mw)
        {
            _length = mw.Length;
            _maxLength = mw.HistoryLength;
            _killerName = mw.KillerName;
            _liveSec = mw.LiveTime;
            _awardMoney = mw.AwardCoin;
            _awardScore = mw.AwardScore;
            _killTips.Clear();
            // IDs and counts are paired by index, and the loop length comes from KillTipIDs.
            for (int i = 0; i < mw.KillTipIDs.Length; ++i)
            {
                _killTips.Add(
                    new KeyValuePair<int, int>(mw.KillTipIDs[i], mw.KillTipCounts[i])
                    );
            }

            if (Obj)
            {
                Refresh();
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            _textLength.text = _length.ToString();
            _textMaxLength.text = _maxLength.ToString();
            // The best badge also shows on a tie: a length of 120 against a best of 120 enables
            // it.
            _imgBest.enabled = _length >= _maxLength;
            _textTime.text = GetLiveTime();
            _textDesc.text = GetKillerDesc();
            _textCoinAward.text = _awardMoney.ToString();
            _textScoreAward.text = _awardScore.ToString();

            // New rows are cloned from the template only when the index exceeds the existing rows;
            // surplus rows are hidden. For example, 3 tips followed by 1 refreshes row 0 and hides
            // rows 1 and 2.
            for (int i = 0; i < _killTips.Count; ++i)
            {
                if (i >= _transKillTipList.Count)
                {
                    Transform t = ResPool.Instantiate(_transKillTipTemp.gameObject).transform;
                    t.SetParent(_transKillTipTemp.parent);
                    t.localScale = Vector3.one;
                    _transKillTipList.Add(t);
                }
                RefreshKillTip(i);
            }
            for (int i = _killTips.Count; i < _transKillTipList.Count; ++i)
            {
                _transKillTipList[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The killer name is wrapped in red, size-40 rich text and inserted into client text entry
        /// 6; an empty or null name uses entry 5.
        /// </summary>
        private string GetKillerDesc()
        {
            if (!string.IsNullOrEmpty(_killerName))
            {
                string name = string.Format("<color=#EA5656FF><size=40> {0} </size></color>", _killerName);
                return string.Format(ClientTextConfig.Dic[6].Value, name);
            }
            return ClientTextConfig.Dic[5].Value;
        }
		
		 private string GetLiveTime()
        {
            // 125 seconds gives "02:05"; D2 is a minimum width, so 6000 seconds prints "100:00".
            int min = _liveSec / 60;
            int sec = _liveSec % 60;
            return string.Format("{0:D2}:{1:D2}", min, sec);
        }

        private void RefreshKillTip(int idx)
        {
            var kp = _killTips[idx];
            KillTipConfig cfg = KillTipConfig.Dic[kp.Key];
            Transform trans = _transKillTipList[idx];

            Text textValue = trans.FindChild("Text").GetComponent<Text>();
            // The count label shows "x3" for 3 and stays empty for a count of 1 or less.
            textValue.text = kp.Value > 1 ? "x" + kp.Value : string.Empty;

            string url = cfg.Icon;
            // The sprite name is the config icon plus "_" plus the language tag; the row is
            // activated only when the sprite callback runs.
            ResLoader.LoadRes<Sprite>(url + "_" + App.LangTag, ResPath.GetResUrl("sprites/ui/matchresult.bundle"), (sp)=>
            {
                Image img = trans.FindChild("Image").GetComponent<Image>();
                img.sprite = sp;
                trans.gameObject.SetActive(true);
            });
        }
    }
}
