/*
 * Shake screen that sends a shake search when its button is pressed, or when the shared Shake
 * detector reports a shake. It shows the single returned player with a follow or a join-game
 * button. Active installs this panel's onShake callback, and DeActive removes it before anything
 * else; Update advances the detector each frame this panel updates. RefreshInfo stores the player,
 * which Info exposes, and redraws while the panel is active.
 */
using Common.Res;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class UISocialShake : BaseUI
    {
        Button _btnClose;
        Button _btnShake;
        Transform _transFound;
        GradeTempRef _gradeFound;
        Text _txtShake;
        Text _txtNameFound;
        Image _imgIconFound;
        Image _imgGenderFound;        
        Text _txtConstellationFound;
        Button _btnFollowFound;
        Button _btnGameFound;
        SimplePlayer _info;

        public UISocialShake()
            : base("SocialShake")
        {
        }

        public SimplePlayer Info
        {
            get { return _info; }
        }

        public override void Load()
        {
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/social.bundle"), delegate(AssetBundle ab)
            {
                base.Load();
            }, ABCacheType.TEMP_CACHE);
        }

        protected override void InitCompoments()
        {
            _btnClose = _obj.transform.FindChild("BtnClose").GetComponent<Button>();
            _btnShake = _obj.transform.FindChild("Shake").GetComponent<Button>();
            _txtShake = _obj.transform.FindChild("Text").GetComponent<Text>();
            _transFound = _obj.transform.FindChild("UserFound");
            _gradeFound = _transFound.FindChild("Grade").GetComponent<GradeTempRef>();
            _imgIconFound = _transFound.FindChild("Icon/Image").GetComponent<Image>();
            _imgGenderFound = _transFound.FindChild("Gender").GetComponent<Image>();            
            _txtNameFound = _transFound.FindChild("Name").GetComponent<Text>();            
            _txtConstellationFound = _transFound.FindChild("Constellation").GetComponent<Text>();
            _btnFollowFound = _transFound.FindChild("BtnFollow").GetComponent<Button>();
            _btnGameFound = _transFound.FindChild("BtnGame").GetComponent<Button>();
            // The found icon's scale is set once here, and Refresh does not change it later.
            _imgIconFound.transform.localScale = new Vector3(0.5f, 0.5f, 1f);            

            _btnClose.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });

            _btnShake.onClick.AddListener(() =>
            {
                App.RPC.Send(ServerGSCmdsCodes.SEARCH_BY_SHAKE);
            });

            _btnFollowFound.onClick.AddListener(() =>
            {
                // The follow button sends nothing while no player is stored.
                if (_info != null)
                {
                    App.RPC.Send(ServerGSCmdsCodes.ADDUSERRELATIONSHIP, (int)SocialAddEnum.Follow, _info.UID);
                }
            });

            _btnGameFound.onClick.AddListener(() =>
            {
                App.RPC.Send(ServerGSCmdsCodes.JOINGAME_BY_USER, _info.UID, App.Game.Player.NickName);
            });
        }        

        public override void Refresh()
        {
            base.Refresh();

            if (Obj)
            {
                // The found card and the hint text are mutually exclusive: the hint shows only
                // while no player is stored.
                _transFound.gameObject.SetActive(_info != null);
                _txtShake.enabled = _info == null;
                if (_info != null)
                {
                    _gradeFound.RefreshGradeAndTitle(_info.Grade);
                    UITools.SetIcon(_info.IconID, _imgIconFound, true);
                    _imgGenderFound.sprite = UITools.GetGenderSprite(_info.Gender);
                    _txtNameFound.text = _info.UName;                    
                    _txtConstellationFound.text = UITools.GetConstellationTxt(_info.Constellation);
                    _btnFollowFound.gameObject.SetActive(!_info.IsFollowed);
                    // The follow and game buttons are never shown together. A followed player
                    // offers a game, and an unfollowed one offers a follow.
                    _btnGameFound.gameObject.SetActive(_info.IsFollowed);
                }
            }
        }

        public override void Update()
        {
            base.Update();

            // The detector is advanced from this panel's Update, so shake detection here depends
            // on that method being called each frame.
            Shake.Instance.Update();
        }

        public void RefreshInfo(SimplePlayer sp)
        {
            _info = sp;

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
                GameTools.TweenScale(Obj, true);
            }

            // The callback is assigned, not added, so it replaces any handler previously set on
            // the shared detector.
            Shake.Instance.onShake = () =>
                {
                    App.RPC.Send(ServerGSCmdsCodes.SEARCH_BY_SHAKE);
                };
        }

        public override void DeActive()
        {
            // The callback is cleared before the close tween starts, so shaking during the closing
            // animation sends no search.
            Shake.Instance.onShake = null;
            
            if (Obj)
            {
                GameTools.TweenScale(Obj, false, go =>
                {
                    base.DeActive();
                    // The player is cleared after base deactivation, so reopening the panel shows
                    // the hint text again.
                    _info = null;
                });
            }
            else
            {
                base.DeActive();
            }
        }
    }
}
