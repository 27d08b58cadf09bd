/*
 * Shows up to seven players from a constellation search, and lets the user follow a player, join
 * their game or open their profile. Load fetches the social sprite bundle first and runs the base
 * load only in its callback. Active sends the constellation search request. RefreshInfo stores a
 * player array and redraws only while the panel is active. Refresh builds rows lazily from a
 * template and reuses them later, and InitElem rebinds each row's texts and buttons to the current
 * player.
 */
using Common.Res;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Game
{
    public class UISocialConstellation : BaseUI
    {
        Button _btnClose;        
        Transform _transTemp;

        /// <summary>
        /// Caches the components of one list row, so a later Refresh can rebind data without
        /// searching the hierarchy again.
        /// </summary>
        class SocialElem
        {
            public GameObject obj;
            public Button btn;
            public Button btnFollow;
            public Button btnGame;
            public Image icon;
            public Image gender;
            public Text name;
            public GradeTempRef grade;
            public Text constellation;
            public Text state;
        }
        /// <summary>
        /// Grows to seven rows on the first Refresh and never shrinks; rows with no matching data
        /// are hidden rather than destroyed.
        /// </summary>
        List<SocialElem> _elems = new List<SocialElem>();
        /// <summary>
        /// Stays null until RefreshInfo is called, and while it is null every row is hidden.
        /// </summary>
        SimplePlayer[] _datas;

        public UISocialConstellation()
            : base("SocialConstellation")
        {
        }

        public override void Load()
        {
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/social.bundle"), delegate(AssetBundle ab)
            {
                // base.Load runs inside the bundle callback, so the panel is built only after the
                // social sprites have loaded.
                base.Load();
            }, ABCacheType.TEMP_CACHE);
        }

        protected override void InitCompoments()
        {
            _btnClose = _obj.transform.FindChild("BtnClose").GetComponent<Button>();
            _transTemp = _obj.transform.FindChild("List/Temp");

            _btnClose.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });
        }

        public override void Refresh()
        {
            base.Refresh();
            // The row count is fixed at seven. With ten players only indices 0 to 6 are shown;
            // with three players rows 3 to 6 stay hidden.
            for (int i = 0; i < 7; ++i)
            {
                // A row is created only the first time its index is reached, and later calls reuse
                // the same object.
                if (i >= _elems.Count)
                {                    
                    var elem = new SocialElem();
                    elem.obj = ResPool.Instantiate(_transTemp.gameObject);
                    // Parenting the clone to the template's parent puts it in the same list
                    // container. Scale is reset to one after reparenting so the clone keeps its
                    // normal size.
                    elem.obj.transform.SetParent(_transTemp.parent);
                    elem.obj.transform.localScale = Vector3.one;
                    elem.btn = elem.obj.GetComponent<Button>();
                    elem.icon = elem.obj.transform.FindChild("Icon/Image").GetComponent<Image>();
                    elem.gender = elem.obj.transform.FindChild("Gender").GetComponent<Image>();

                    elem.name = elem.obj.transform.FindChild("Name").GetComponent<Text>();
                    elem.constellation = elem.obj.transform.FindChild("Constellation").GetComponent<Text>();
                    elem.grade = elem.obj.transform.FindChild("Grade").GetComponent<GradeTempRef>();

                    elem.state = elem.obj.transform.FindChild("State").GetComponent<Text>();              
                    elem.btnFollow = elem.obj.transform.FindChild("BtnFollow").GetComponent<Button>();
                    elem.btnGame = elem.obj.transform.FindChild("BtnGame").GetComponent<Button>();
                    
                    // Rows alternate by index parity: rows 0, 2, 4 and 6 get the first color and
                    // rows 1, 3 and 5 get the second.
                    elem.btn.GetComponent<Image>().color = (i % 2) == 0 ? new Color32(255, 216, 171, 255) : new Color32(254, 208, 154, 255);
                    
                    _elems.Add(elem);
                }

                _elems[i].obj.SetActive(_datas != null && i < _datas.Length);

                if (_datas != null && i < _datas.Length)
                {
                    InitElem(_elems[i], _datas[i]);
                }
            }
        }

        void InitElem(SocialElem elem, SimplePlayer data)
        {
            UITools.SetIcon(data.IconID, elem.icon, true);
            // The icon scale is reapplied on each bind, after SetIcon has assigned the image.
            elem.icon.transform.localScale = new Vector3(0.28f, 0.28f, 1f);
            elem.gender.sprite = UITools.GetGenderSprite(data.Gender);            
            elem.name.text = data.UName;
            elem.constellation.text = UITools.GetConstellationTxt(data.Constellation);

            // Online players get their state string wrapped in a green rich-text color tag;
            // offline players get a different plain string.
            elem.state.text = data.IsOnline ? "<color=#00ff00ff>" + ClientTextConfig.Dic[156].Value + "</color>" : ClientTextConfig.Dic[157].Value;
            
            elem.grade.RefreshGrade(data.Grade);
            elem.btnFollow.gameObject.SetActive(!data.IsFollowed);
            // Rows are reused, so old listeners are removed first. Without this, each Refresh
            // would stack another handler, and one click would send the request several times.
            elem.btnFollow.onClick.RemoveAllListeners();
            // After sending the follow request, the handler sets IsFollowed on the shared
            // SimplePlayer right away and flips the buttons without waiting for a reply.
            elem.btnFollow.onClick.AddListener(() =>
            {
                App.RPC.Send(ServerGSCmdsCodes.ADDUSERRELATIONSHIP, (int)SocialAddEnum.Follow, data.UID);

                data.IsFollowed = true;
                elem.btnFollow.gameObject.SetActive(!data.IsFollowed);
                elem.btnGame.gameObject.SetActive(data.IsFollowed && data.IsOnline);
            });

            // The game button appears only for players who are both followed and online.
            elem.btnGame.gameObject.SetActive(data.IsFollowed && data.IsOnline);
            elem.btnGame.onClick.RemoveAllListeners();
            elem.btnGame.onClick.AddListener(() =>
            {
                App.RPC.Send(ServerGSCmdsCodes.JOINGAME_BY_USER, data.UID, App.Game.Player.NickName);
            });

            elem.btn.onClick.RemoveAllListeners();
            // A click on the row itself fills the SimpleInfo panel with this player before
            // activating it.
            elem.btn.onClick.AddListener(() =>
            {
                var ui = App.UI.GetUI("SimpleInfo") as UISimpleInfo;
                ui.RefreshInfo(data);
                App.UI.Active("SimpleInfo");
            });
        }

        public void RefreshInfo(SimplePlayer[] sps)
        {
            _datas = sps;
            // When the panel is inactive, the data is only stored, and it is drawn on the next
            // Refresh.
            if (IsActived)
            {
                Refresh();
            }
        } 

        public override void Active()
        {
            base.Active();

            // When Obj does not exist yet, no search request is sent and no tween plays.
            if (Obj)
            {
                App.RPC.Send(ServerGSCmdsCodes.SEARCH_BY_CONSTELLATION);
                GameTools.TweenScale(Obj, true);
            }
        }

        public override void DeActive()
        {
            if (Obj)
            {
                // Base deactivation waits until the shrink tween finishes, so the panel stays
                // visible while it animates. Without an object, it deactivates at once.
                GameTools.TweenScale(Obj, false, go =>
                {
                    base.DeActive();                    
                });
            }
            else
            {
                base.DeActive();                
            }
        }
    }
}
