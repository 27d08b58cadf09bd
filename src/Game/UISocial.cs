/*
 * Lists the player's social relations in four tabs (follow, fans, against and black), six per
 * page, with a sort order and paging. Turning on a tab, changing the sort, an allowed page step
 * and the end of the opening animation each send GETUSERRELATIONSHIP with the tab's type, the sort
 * index, a page number and a page size of 6. RefreshInfo takes a page of results, works out the
 * page count and redraws if the panel is active. Refresh fills the tab counts, the page label and
 * the six reusable SocialElem slots. Each slot loads its icon asynchronously and rebinds its
 * buttons to the shown player's UID.
 */
using System;
using System.Collections.Generic;
using Common.Res;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class UISocial : BaseUI
    {
        private Button _btnClose;
        private Button _btnFind;
        private Button _btnSearch;
        private InputField _inputSearchID;
        private Dropdown _dpSort;
        private Toggle[] _togSocials;
        private Text[] _txtNumbers;
        private Text _txtPage;
        private Button _btnPre;
        private Button _btnNext;
        private SocialElem[] _socialElems;
        private List<SimplePlayer> _datas = new List<SimplePlayer>();
        /// <summary>
        /// Index of the selected tab, in the same order as _togSocials and _txtNumbers.
        /// </summary>
        private int _selectIdx = 0;
        private int _sortIdx = 0;
        private int _totalPages = 0;
        private int _currentPage = 0;

        public UISocial() : base("Social") { }
        
        public int SortIdx{ get { return _sortIdx; } }
        public int CurrentPage { get { return _currentPage; } }
        /// <summary>
        /// Maps the tab index to the relation type sent to the server; an index outside 0 to 3
        /// gives UNKNOWN.
        /// </summary>
        public SocialTypeEnum SocialType { 
            get{
                switch (_selectIdx)
                {
                    case 0:
                        return SocialTypeEnum.Follow;
                    case 1:
                        return SocialTypeEnum.Fans;
                    case 2:
                        return SocialTypeEnum.Against;
                    case 3:
                        return SocialTypeEnum.Black;
                }
                return SocialTypeEnum.UNKNOWN;
            }
        }

        public override void Load()
        {
            // base.Load runs only once the social sprite bundle has loaded.
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/social.bundle"), (ab) =>
            {
                base.Load();
            },ABCacheType.TEMP_CACHE);
        }

        protected override void InitCompoments()
        {
            _btnClose = _obj.transform.FindChild("BtnClose").GetComponent<Button>();
            _btnClose.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });
            _btnFind = _obj.transform.FindChild("SearchBar/BtnFind").GetComponent<Button>();
            _btnFind.onClick.AddListener(() =>
            {
                App.UI.Active("SocialSearch");
            });
            _btnSearch = _obj.transform.FindChild("SearchBar/BtnSearch").GetComponent<Button>();
            _btnSearch.onClick.AddListener(() =>
            {
                string uid = _inputSearchID.text;
                // The typed text is sent unchanged as the uid to look up.
                App.RPC.Send(ServerGSCmdsCodes.GETSIMPLEINFO, uid);
            });
            _inputSearchID = _obj.transform.FindChild("SearchBar/ITSearch").GetComponent<InputField>();
            _inputSearchID.onValueChange.AddListener((str) =>
            {
                // The search text passes through GameTools.GetGBKLenLimitStr with a limit of 16
                // and is written back into the field.
                _inputSearchID.text = GameTools.GetGBKLenLimitStr(str, 16);
            });
            _dpSort = _obj.transform.FindChild("SearchBar/DPSort").GetComponent<Dropdown>();
            _dpSort.options.Clear();
            _dpSort.options.Add(new Dropdown.OptionData(ClientTextConfig.Dic[150].Value));
            _dpSort.options.Add(new Dropdown.OptionData(ClientTextConfig.Dic[151].Value));
            _dpSort.options.Add(new Dropdown.OptionData(ClientTextConfig.Dic[152].Value));
            _dpSort.options.Add(new Dropdown.OptionData(ClientTextConfig.Dic[153].Value));
            // The dropdown starts at the first sort option, and its caption is set by hand from
            // _sortIdx, which is still 0 here.
            _dpSort.value = 0;
            _dpSort.captionText.text = _dpSort.options[_sortIdx].text;
            _dpSort.onValueChanged.AddListener((idx) =>
            {
                // A sort change keeps the current tab and page and asks for that page again.
                _sortIdx = idx;
                App.RPC.Send(ServerGSCmdsCodes.GETUSERRELATIONSHIP, (int)SocialType, (short)_sortIdx, _currentPage, 6);
            });
            // The order of this array fixes the tab index 0 to 3, which must match the cases of
            // SocialType and the count texts filled in Refresh.
            _togSocials = new Toggle[]{
                _obj.transform.FindChild("SocialNum/Attantion").GetComponent<Toggle>(),
                _obj.transform.FindChild("SocialNum/Fans").GetComponent<Toggle>(),
                _obj.transform.FindChild("SocialNum/Enemy").GetComponent<Toggle>(),
                _obj.transform.FindChild("SocialNum/Black").GetComponent<Toggle>()
            };
            for (int i = 0; i < _togSocials.Length; i++)
            {
                // InitToggle takes the index as a parameter, so each listener keeps its own value;
                // a lambda written directly in this for loop would capture the shared variable i
                // and see its final value.
                InitToggle(i);
            }
            _txtNumbers = new Text[_togSocials.Length];
            for (int i = 0; i < _txtNumbers.Length; i++)
            {
                // Each tab's count text is a child named Count of its toggle, so _txtNumbers
                // shares the toggles' indices.
                _txtNumbers[i] = _togSocials[i].transform.FindChild("Count").GetComponent<Text>();
            }
            _txtPage = _obj.transform.FindChild("Page").GetComponent<Text>();
            _btnPre = _obj.transform.FindChild("BtnPre").GetComponent<Button>();
            _btnNext = _obj.transform.FindChild("BtnNext").GetComponent<Button>();
            _btnPre.onClick.AddListener(() =>
            {
                // Pages start at 1, so on the first page a tip is shown instead of sending a
                // request.
                if (_currentPage <= 1)
                {
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[154].Value);
                    return;
                }
                App.RPC.Send(ServerGSCmdsCodes.GETUSERRELATIONSHIP, (int)SocialType, (short)_sortIdx, _currentPage - 1, 6);
            });
            _btnNext.onClick.AddListener(() =>
            {
                // With 13 results there are 3 pages, so page 3 shows a tip; with no results the
                // total is 0, so any page stops here.
                if (_currentPage >= _totalPages)
                {
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[155].Value);
                    return;
                }
                App.RPC.Send(ServerGSCmdsCodes.GETUSERRELATIONSHIP, (int)SocialType, (short)_sortIdx, _currentPage + 1, 6);
            });
            // Six slots, matching the page size of 6 sent with every request; slot i is the child
            // named "Elem" followed by i.
            _socialElems = new SocialElem[6];
            for (int i = 0; i < _socialElems.Length; i++)
            {
                _socialElems[i] = new SocialElem();
                Transform elem = _obj.transform.FindChild("Elems/Elem" + i);
                _socialElems[i].btn = elem.GetComponent<Button>();
                _socialElems[i].icon = elem.FindChild("Icon/Image").GetComponent<Image>();
                _socialElems[i].name = elem.FindChild("Name").GetComponent<Text>();
                _socialElems[i].grade = elem.FindChild("Grade").GetComponent<GradeTempRef>();
                _socialElems[i].count = elem.FindChild("Count").GetComponent<Text>();
                _socialElems[i].count2 = elem.FindChild("Count2").GetComponent<Text>();
                _socialElems[i].state = elem.FindChild("State").GetComponent<Text>();
                _socialElems[i].distance = elem.FindChild("Distance").GetComponent<Text>();
                _socialElems[i].btnGame = elem.FindChild("BtnGame").GetComponent<Button>();
                // Slots start hidden until a page of results arrives.
                _socialElems[i].SetActive(false);
            }
        }

        void InitToggle(int idx)
        {
            Toggle tog = _togSocials[idx];
            tog.onValueChanged.AddListener((b) =>
            {
                if (b)
                {
                    _selectIdx = idx;
                    // Switching tabs always asks for page 1.
                    App.RPC.Send(ServerGSCmdsCodes.GETUSERRELATIONSHIP, (int)SocialType, (short)_sortIdx, 1, 6);
                }
            });
        }

        public override void Refresh()
        {
            base.Refresh();

            // These counts follow the tab order.
            _txtNumbers[0].text = App.Game.Player.FollowCount.ToString();
            _txtNumbers[1].text = App.Game.Player.FansCount.ToString();
            _txtNumbers[2].text = App.Game.Player.AgainstCount.ToString();
            _txtNumbers[3].text = App.Game.Player.BlackCount.ToString();

            // Shows the current page over the total, for example "2/3".
            _txtPage.text = _currentPage + "/" + _totalPages;
            _dpSort.captionText.text = _dpSort.options[_sortIdx].text;

            for (int i = 0; i < _socialElems.Length; i++)
            {
                // Listeners are removed from every slot first, so a slot left empty by a shorter
                // page no longer requests the previous player's details; filled slots get new
                // listeners in RefreshSocialElem.
                _socialElems[i].btn.onClick.RemoveAllListeners();
                _socialElems[i].SetActive(i < _datas.Count);
                if (i < _datas.Count)
                {
                    RefreshSocialElem(_socialElems[i], _datas[i]);
                }
            }
        }

        void RefreshSocialElem(SocialElem elem, SimplePlayer data)
        {
            elem.name.text = data.UName;
            elem.grade.RefreshGrade(data.Grade);
            // Online players get a green rich-text label; offline players get the plain text.
            elem.state.text = data.IsOnline ? "<color=#00ff00ff>"+ClientTextConfig.Dic[156].Value+"</color>" : ClientTextConfig.Dic[157].Value;
            elem.count.text = data.FollowCount + "/" + data.FansCount;
            elem.count2.text = data.AgainstCount.ToString();
            // An IconID without a SkinConfig entry leaves the icon disabled.
            SkinConfig sc = SkinConfig.Dic.ContainsKey(data.IconID) ? SkinConfig.Dic[data.IconID] : null;
            // The icon is hidden until the async load finishes, so a reused slot does not show the
            // previous player's head; a late callback from an earlier load is ignored.
            elem.icon.enabled = false;
            elem.iconID = data.IconID;
            // The icon gets a fixed scale before SetNativeSize sizes it to the sprite's pixels, so
            // the drawn size is the sprite size times this scale.
            elem.icon.transform.localScale = new Vector3(0.28f, 0.28f, 1);
            if (sc != null)
            {
                ResLoader.LoadRes<Sprite>(sc.Head, ResPath.GetResUrl("sprites/snake/" + sc.Bundle), (sp) =>
                {
                    if (sp && elem.iconID == data.IconID)
                    {
                        elem.icon.sprite = sp;
                        elem.icon.enabled = true;
                        elem.icon.SetNativeSize();
                    }
                });
            }
            // Listeners are cleared before one is added, so repeated refreshes do not stack
            // several requests on one click.
            elem.btn.onClick.RemoveAllListeners();
            elem.btn.onClick.AddListener(() =>
            {
                App.RPC.Send(ServerGSCmdsCodes.GETDETAILINFO, data.UID);
            });

            // This runs after Refresh has shown the join button through SetActive(true), so
            // offline players have it hidden again here.
            elem.btnGame.gameObject.SetActive(data.IsOnline);
            elem.btnGame.onClick.RemoveAllListeners();
            elem.btnGame.onClick.AddListener(() =>
            {
                App.RPC.Send(ServerGSCmdsCodes.JOINGAME_BY_USER, data.UID, App.Game.Player.NickName);
            });
        }

        public void RefreshInfo(int page, int totalCount, SimplePlayer[] datas)
        {
            // Total pages is the count divided by 6, rounded up: 13 gives 2 with remainder 1, so 3
            // pages; 12 gives 2; 0 gives 0.
            _totalPages = totalCount / 6;
            if (totalCount % 6 > 0)
            {
                _totalPages++;
            }
            // The pager buttons step from the page number given here, not from the one last
            // requested.
            _currentPage = page;
            // The list is replaced, not appended to.
            _datas.Clear();
            _datas.AddRange(datas);

            if (IsActived)
            {
                Refresh();
            }
        }

        public override void Active()
        {
            base.Active();
            if (Obj)
            {
                // Slots are cleared and hidden before the grow tween, and page 1 is requested only
                // after the tween has finished.
                for (int i = 0; i < _socialElems.Length; i++)
                {
                    _socialElems[i].btn.onClick.RemoveAllListeners();
                    _socialElems[i].SetActive(false);
                }
                GameTools.TweenScale(Obj, true, (go) =>
                {
                    App.RPC.Send(ServerGSCmdsCodes.GETUSERRELATIONSHIP, (int)SocialType, (short)_sortIdx, 1, 6);
                });
            }
            App.UI.Active("MoneyBar");
        }

        public override void DeActive()
        {
            if (Obj)
            {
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
        /// Holds the widgets of one list slot, plus the IconID of the player last drawn in it,
        /// which the icon load callback compares against.
        /// </summary>
        class SocialElem
        {
            public Button btn;
            public Image icon;
            public Text name;
            public GradeTempRef grade;
            public Text count;
            public Text count2;
            public Text state;
            public Text distance;
            public Button btnGame;
            public int iconID;
            private bool _isActive = false;
            public bool IsActive { get { return _isActive; } }
            /// <summary>
            /// Hides or shows the slot's parts one by one; the slot's own button object is not
            /// touched, so it stays active either way.
            /// </summary>
            public void SetActive(bool b)
            {
                _isActive = b;
                icon.transform.parent.gameObject.SetActive(b);
                name.gameObject.SetActive(b);
                grade.gameObject.SetActive(b);
                count.gameObject.SetActive(b);
                count2.gameObject.SetActive(b);
                state.gameObject.SetActive(b);
                distance.gameObject.SetActive(b);
                btnGame.gameObject.SetActive(b);
            }
        }
    }
}
