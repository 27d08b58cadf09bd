/*
 * Shows the end-of-match ranking panel: a scrolling list of ranked players with follow buttons,
 * plus the local player's own summary of rank, group rank, kills, max kills and max length. Load
 * waits for the matchresult bundle before the base load. InitCompoments starts loading three
 * shared TOP sprites into a static array the first time any instance initialises, then binds
 * widgets. SetInfo converts server rank wrappers into MatchRankInfo entries and refreshes only
 * when the panel is loaded and active. Opening hides the list during the grow tween and shows it
 * scrolled to the top afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;
using System.Collections.Generic;
using Common.Res;

namespace Game
{
    public class UIMatchRank : BaseUI
    {
        private int _rank;
        private int _groupRank;
        private int _kill;
        private int _maxKill;
        private int _maxLength;
        private Button _btnClose;
        private Transform _transTemp;
        private ScrollRect _scrollRect;
        private Image _HeadImg;
        private Text _txtName;
        private Text _txtLevel;
        private Text _txtRank;
        private Text _txtGroup;
        private Text _txtKill;
        private Text _txtMaxKill;
        private Text _txtMaxLength;
        private List<Transform> _transList = new List<Transform>();
        private List<MatchRankInfo> _ranks = new List<MatchRankInfo>();
        public UIMatchRank()
            : base("MatchRank")
        {

        }

        public override void Load()
        {
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/matchresult.bundle"), (ab) =>
            {
                base.Load();
            }, ABCacheType.TEMP_CACHE);
        }

        public override void Active()
        {
            base.Active();
            if (Obj)
            {
                // The scroll view is hidden while the panel scales up, then reset to the top
                // (normalized position 1) and shown.
                _scrollRect.gameObject.SetActive(false);
                GameTools.TweenScale(Obj, true, (go) => 
                {
                    _scrollRect.verticalNormalizedPosition = 1f;
                    _scrollRect.gameObject.SetActive(true);
                });
            }
        }

        public override void DeActive()
        {
            if (Obj)
            {
                // Base deactivation waits for the shrink tween when the object exists; otherwise
                // it runs immediately.
                GameTools.TweenScale(Obj, false, (go) => 
                {
                    base.DeActive();
                });
            }
            else
            {
                base.DeActive();
            }
        }
        /// <summary>
        /// Shared by all instances; index 0 loads "TOP1" from the common bundle. Each slot stays
        /// null until its asynchronous load callback fires.
        /// </summary>
        private static Sprite[] s_spTop;
        private void InitTopSp(int idx)
        {
            ResLoader.LoadRes<Sprite>("TOP" + (idx+1), ResPath.GetResUrl("sprites/ui/common.bundle"), (sp) =>
            {
                s_spTop[idx] = sp;
            });
      }
        protected override void InitCompoments()
        {
            // The null check makes the array and its three loads happen once, not once per panel
            // initialisation.
            if (s_spTop == null)
            {
                s_spTop = new Sprite[3];
                for (int i = 0; i < s_spTop.Length; ++i)
                {
                    this.InitTopSp(i);
                }
            }
            _scrollRect = Obj.transform.FindChild("ScrollView").GetComponent<ScrollRect>();
            _btnClose = Obj.transform.FindChild("BtnClose").GetComponent<Button>();
            _transTemp = Obj.transform.FindChild("ScrollView/Viewport/Content/Temp");

            _btnClose.onClick.AddListener(()=>
            {
                App.UI.DeActive("MatchRank", false);
            });

            _HeadImg = Obj.transform.FindChild("Icon/Image").GetComponent<Image>();
            _txtName = Obj.transform.FindChild("MyInfo/Name").GetComponent<Text>();
            _txtLevel = Obj.transform.FindChild("MyInfo/Level/Text").GetComponent<Text>();
            _txtRank = Obj.transform.FindChild("MyInfo/Rank/Text").GetComponent<Text>();
            _txtGroup = Obj.transform.FindChild("MyInfo/Group/Text").GetComponent<Text>();
            _txtKill = Obj.transform.FindChild("MyInfo/Kill/Text").GetComponent<Text>();
            _txtMaxKill = Obj.transform.FindChild("MyInfo/MaxKill/Text").GetComponent<Text>();
            _txtMaxLength = Obj.transform.FindChild("MyInfo/MaxLength/Text").GetComponent<Text>();
        }

        public void SetInfo(MatchResultWrap mrw)
        {
            _rank = mrw.Rank;
            _groupRank = mrw.GroupKillRank;
            _kill = mrw.Kill;
            _maxKill = mrw.MaxKill;
            _maxLength = mrw.MaxLength;
            MatchRankWrap[] ranks = mrw.MatchRank;
            _ranks.Clear();
            for (int i = 0; i < ranks.Length; ++i)
            {
                MatchRankInfo mri = new MatchRankInfo();
                mri.ParseWrap(ranks[i]);
                _ranks.Add(mri);
            }
            
            // Unlike the abort panel, this one also requires the panel to be active before
            // refreshing; otherwise the data waits in fields.
            if (Obj && _active)
            {
                Refresh();
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            // Rows are pooled like the kill tips, and clones are named after the template plus the
            // index, for example "Temp0".
            for (int i = 0; i < _ranks.Count; ++i)
            {
                if (i >= _transList.Count)
                {
                    Transform t = ResPool.Instantiate(_transTemp.gameObject).transform;
                    t.SetParent(_transTemp.parent);
                    t.localScale = Vector3.one;
                    t.name = _transTemp.gameObject.name + i;
                    _transList.Add(t);
                }
                RefreshRank(i);
            }
            for (int i = _ranks.Count; i < _transList.Count; ++i )
            {
                _transList[i].gameObject.SetActive(false);
            }
            // The summary block reads the local player from App.Game.Player rather than from the
            // stored result data.
            UITools.SetIcon(App.Game.Player.IconID, _HeadImg, true);

            _txtName.text = App.Game.Player.NickName;
            _txtLevel.text = App.Game.Player.Grade.ToString();
            _txtRank.text = _rank.ToString();

            // The whole group row is hidden when the group kill rank is 0 or negative.
            _txtGroup.transform.parent.gameObject.SetActive(_groupRank > 0);
            if (_groupRank > 0)
            {
                _txtGroup.text = _groupRank.ToString();
            }
            _txtKill.text = _kill.ToString();
            _txtMaxKill.text = _maxKill.ToString();
            _txtMaxLength.text = _maxLength.ToString();
        }

        private void RefreshRank(int idx)
        {
            Transform t = _transList[idx].FindChild("Rank");
            // The displayed rank is the list position plus one, so it relies on the order the
            // server sent.
            t.GetComponent<Text>().text = (idx + 1).ToString();
            _transList[idx].FindChild("Name").GetComponent<Text>().text = _ranks[idx].Name;
            _transList[idx].FindChild("Kill").GetComponent<Text>().text = _ranks[idx].Kill.ToString();
            _transList[idx].FindChild("MaxLength").GetComponent<Text>().text = _ranks[idx].MaxLength.ToString();
            _transList[idx].FindChild("MaxKill").GetComponent<Text>().text = _ranks[idx].MaxKill.ToString();
            // A positive group id is shown as its GameGroupConfig tag; any other id shows "-".
            _transList[idx].FindChild("Group").GetComponent<Text>().text = _ranks[idx].GroupID > 0 ? GameGroupConfig.Dic[_ranks[idx].GroupID].Tag : "-";
            Button btnFollow = _transList[idx].FindChild("BtnFollow").GetComponent<Button>();
            btnFollow.gameObject.SetActive(_ranks[idx].CanFollow);
            // Listeners are cleared each refresh so reused rows don't pile up follow handlers.
            btnFollow.onClick.RemoveAllListeners();
            if (_ranks[idx].CanFollow)
            {
                // Visibility ends up requiring both CanFollow and a UID different from the local
                // player's.
                btnFollow.gameObject.SetActive(_ranks[idx].UID != App.Game.Player.UID);

                btnFollow.onClick.AddListener(()=>
                {
                    // The handler reads _ranks[idx] when it is clicked, so it uses whichever entry
                    // occupies that index at that moment.
                    App.RPC.Send(ServerGSCmdsCodes.ADDUSERRELATIONSHIP, (int)SocialAddEnum.Follow, _ranks[idx].UID);
                });
            }

            Image img = _transList[idx].FindChild("Icon/Image").GetComponent<Image>();
            SkinConfig cfg = SkinConfig.Dic[_ranks[idx].Icon];
            // The head stays hidden and scaled to 0.3 until the skin sprite loads; SetNativeSize
            // then sizes it to the sprite, and a null sprite leaves it hidden.
            img.enabled = false;
            img.transform.localScale = new Vector3(0.3f,0.3f,1);
            ResLoader.LoadRes<Sprite>(cfg.Head, ResPath.GetResUrl("sprites/snake/" + cfg.Bundle), (sp) =>
            {
                if (sp)
                {
                    img.sprite = sp;
                    img.SetNativeSize();
                    img.enabled = true;
                }
            });
            // Rows are activated immediately, while the icon may still be loading.
            _transList[idx].gameObject.SetActive(true);
        }
    }
}
