/*
 * Radar screen that spins a sweep image and, from Update, sends a radar search at most once every
 * ten seconds while its object exists. It shows at most one found player, with a follow button.
 * RefreshInfo stores that player, moves the found marker to a random spot on the left or right,
 * and redraws only if the panel is active. DeActive clears the stored player, so reopening the
 * panel starts with no marker shown.
 */
using Common.Res;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class UISocialRadar : BaseUI 
    {
        Button _btnClose;
        
        Image _imgIcon;
        Transform _transRadarLight;

        Transform _transFound;
        SimplePlayer _info;
        Image _imgIconFound;
        Text _txtNameFound;
        GradeTempRef _gradeFound;
        Button _btnFollowFound;
        /// <summary>
        /// This starts at zero, so the first Update that runs more than ten seconds after startup
        /// sends a search immediately.
        /// </summary>
        float _lastSearchTime;

        public UISocialRadar()
            : base("SocialRadar")
        {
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

            _transRadarLight = _obj.transform.FindChild("Radar/RadarLight");
            _imgIcon = _obj.transform.FindChild("Radar/Icon/Image").GetComponent<Image>();
            _imgIcon.transform.localScale = new Vector3(0.65f, 0.65f, 1f);

            _transFound = _obj.transform.FindChild("Radar/Found");
            _imgIconFound = _transFound.FindChild("Icon").GetComponent<Image>();
            _imgIconFound.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
            _txtNameFound = _transFound.FindChild("Name").GetComponent<Text>();
            _gradeFound = _transFound.FindChild("Grade").GetComponent<GradeTempRef>();
            _btnFollowFound = _transFound.FindChild("BtnFollow").GetComponent<Button>();

            _btnClose.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });

            _btnFollowFound.onClick.AddListener(() =>
            {
                // The follow button sends nothing while no player is stored.
                if (_info != null)
                {
                    App.RPC.Send(ServerGSCmdsCodes.ADDUSERRELATIONSHIP, (int)SocialAddEnum.Follow, _info.UID);
                }
            });
        }

        public override void Refresh()
        {
            base.Refresh();

            // The radar centre always shows the local player's own icon.
            UITools.SetIcon(App.Game.Player.IconID, _imgIcon, true);


            // The found marker is visible only while a player is stored.
            _transFound.gameObject.SetActive(_info != null);
            if (_info != null)
            {
                UITools.SetIcon(_info.IconID, _imgIconFound, true);                
                _txtNameFound.text = _info.UName;
                _gradeFound.RefreshGradeAndTitle(_info.Grade);                
            }
        }

        public void RefreshInfo(SimplePlayer sp)
        {
            _info = sp;

            // _transFound exists only after the object has been built, so the marker is moved only
            // when Obj is present.
            if (_info != null && Obj)
            {
                // Unity's integer Random.Range excludes its upper bound, so this returns 0 or 1
                // with equal chance. A result of 1 puts the marker at x = -350, and 0 puts it at x
                // = 200, with y anywhere from -100 to 100.
                bool isLeft = Random.Range(0, 2) > 0;
                Vector3 pos = new Vector3(isLeft ? -350 : 200, Random.Range(-100f, 100f), 0);
                _transFound.transform.localPosition = pos;                
            }
            
            if (IsActived)
            {
                Refresh();
            }
        }

        public override void Update()
        {
            base.Update();

            if (Obj)
            {
                // Multiplying onto localRotation adds to the turn each frame, giving a steady
                // clockwise sweep of about 90 degrees per second.
                _transRadarLight.localRotation *= Quaternion.Euler(0, 0, -90 * Time.smoothDeltaTime);

                // Real time since startup is used, so changes to Time.timeScale do not delay the
                // searches.
                if (Time.realtimeSinceStartup - _lastSearchTime > 10)
                {
                    App.RPC.Send(ServerGSCmdsCodes.SEARCH_BY_RADAR);
                    _lastSearchTime = Time.realtimeSinceStartup;
                }
            }
        }

        public override void Active()
        {
            base.Active();

            if (Obj)
            {
                GameTools.TweenScale(Obj, true);
            }
        }

        public override void DeActive()
        {
            if (Obj)
            {
                GameTools.TweenScale(Obj, false, go =>
                {
                    base.DeActive();
                    // The player is cleared only after base deactivation runs at the end of the
                    // tween, so the marker stays drawn while the panel shrinks.
                    _info = null;
                });
            }
            else
            {
                base.DeActive();
                _info = null;
            }
        }
    }
}
