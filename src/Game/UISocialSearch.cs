/*
 * Social hub screen that shows the local player's ID and QR code, and opens the shake, radar and
 * constellation panels. It can look up one player, either from typed text or from a scanned QR
 * code. Typing only records the text and a timestamp; Update sends the lookup once the input has
 * been still for half a second, so keystrokes are debounced. RefreshInfo stores the found player,
 * which SearchedInfo exposes, and redraws the found-user card while active. Activating this panel
 * also activates the money bar.
 */
using Common.Res;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
namespace Game
{
    public class UISocialSearch : BaseUI
    {        
        Button _btnClose;
        InputField _inputSearch;
        Button _btnScan;
        Button _btnShake;
        Button _btnRadar;
        Button _btnConstellation;

        Text _txtID;
        Image _imgQR;

        Transform _transUserFound;
        Button _btnCloseFound;
        SimplePlayer _info;
        Image _imgIconFound;
        Image _imgGenderFound;
        Text _txtNameFound;
        Text _txtConstellationFound;
        GradeTempRef _gradeFound;
        Button _btnFollowFound;
        Button _btnGameFound;
        /// <summary>
        /// Holds the latest typed text until Update sends it, and is cleared after each send.
        /// </summary>
        string _searchName = string.Empty;
        /// <summary>
        /// Zero means no lookup is pending; any other value is the real time of the last edit.
        /// </summary>
        float _searchTime;

        public UISocialSearch()
            : base("SocialSearch")
        {
        }

        public SimplePlayer SearchedInfo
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
            _btnClose.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });

            _inputSearch = _obj.transform.FindChild("Search").GetComponent<InputField>();
            _btnScan = _obj.transform.FindChild("BtnScan").GetComponent<Button>();
            _btnShake = _obj.transform.FindChild("BtnShake").GetComponent<Button>();
            _btnRadar = _obj.transform.FindChild("BtnRadar").GetComponent<Button>();
            _btnConstellation = _obj.transform.FindChild("BtnConstellation").GetComponent<Button>();

            _txtID = _obj.transform.FindChild("UserID").GetComponent<Text>();
            _imgQR = _obj.transform.FindChild("ImgQR").GetComponent<Image>();            

            _transUserFound = _obj.transform.FindChild("UserFound");
            _btnFollowFound = _transUserFound.FindChild("BtnFollow").GetComponent<Button>();
            _btnGameFound = _transUserFound.FindChild("BtnGame").GetComponent<Button>();
            _btnCloseFound = _transUserFound.FindChild("BtnClose").GetComponent<Button>();
            _imgIconFound = _transUserFound.FindChild("Icon/Image").GetComponent<Image>();
            _imgGenderFound = _transUserFound.FindChild("Gender").GetComponent<Image>();            
            _txtNameFound = _transUserFound.FindChild("UName").GetComponent<Text>();
            _txtConstellationFound = _transUserFound.FindChild("Constellation").GetComponent<Text>();
            _gradeFound = _transUserFound.FindChild("Grade").GetComponent<GradeTempRef>();

            _btnScan.onClick.AddListener(() =>
            {
                // The scanner callback is assigned, not added, on every press, so only the latest
                // handler is kept.
                AidTools.AidTool.Instance.OnScannerMessage = msg =>
                {
                    string url;
                    Dictionary<string, string> args;
                    GameTools.ParseUrl(msg, out url, out args);
                    // A scan is accepted only when its URL equals the download URL and carries a
                    // uid argument. That uid is sent as the lookup key, and any other scan is only
                    // logged.
                    if (url == ExportSetting.DownloadUrl && args.ContainsKey("uid"))
                    {
                        App.RPC.Send(ServerGSCmdsCodes.GETSIMPLEINFO, args["uid"]);
                    }
                    else
                    {
                       Common.Log.Logger.Error("invalid url=" + msg);
                    }
                };
                AidTools.AidTool.Instance.LaunchScanner();
            });

            _btnShake.onClick.AddListener(() =>
            {
                App.UI.Active("SocialShake");
            });

            _btnRadar.onClick.AddListener(() =>
            {
                App.UI.Active("SocialRadar");
            });

            _btnConstellation.onClick.AddListener(() =>
            {
                App.UI.Active("SocialConstellation");
            });

            // Each change resets the timer. Typing "abc" quickly therefore sends one request for
            // "abc", half a second after the last key, rather than three requests.
            _inputSearch.onValueChange.AddListener(text =>
            {
                _searchName = text;
                _searchTime = Time.realtimeSinceStartup;                
            });

            _btnCloseFound.onClick.AddListener(() =>
            {
                // This hides the card but keeps _info, so the next Refresh shows the card again.
                _transUserFound.gameObject.SetActive(false);
            });

            _btnFollowFound.onClick.AddListener(() =>
            {
                if (_info != null)
                {
                    App.RPC.Send(ServerGSCmdsCodes.ADDUSERRELATIONSHIP, (int)SocialAddEnum.Follow, _info.UID);
                }
            });

            _btnGameFound.onClick.AddListener(() =>
            {
                if (_info != null)
                {
                    App.RPC.Send(ServerGSCmdsCodes.JOINGAME_BY_USER, _info.UID, App.Game.Player.NickName);
                }
            });
        }        

        public override void Refresh()
        {
            base.Refresh();

            if (Obj)
            {
                _txtID.text = App.Game.Player.UserName;
                // The QR image comes from the last stored account info, not from the current
                // player.
                _imgQR.sprite = PlayerSetting.LastAccountInfo.SqrCode;

                // The found-user card is shown only while a looked-up player is stored.
                _transUserFound.gameObject.SetActive(_info != null);

                if (_info != null)
                {
                    UITools.SetIcon(_info.IconID, _imgIconFound, false);
                    _imgGenderFound.sprite = UITools.GetGenderSprite(_info.Gender);                    
                    _txtNameFound.text = _info.UName;
                    _txtConstellationFound.text = UITools.GetConstellationTxt(_info.Constellation);
                    _gradeFound.RefreshGradeAndTitle(_info.Grade);                    
                    _btnFollowFound.gameObject.SetActive(!_info.IsFollowed);
                    // Here the game button depends only on IsFollowed, and the follow and game
                    // buttons are never shown together.
                    _btnGameFound.gameObject.SetActive(_info.IsFollowed);
                }
            }
        }

        public override void Update()
        {
            base.Update();

            // A request is sent only when a timestamp is pending, more than 0.5 s have passed, and
            // the text is not empty. Clearing the field leaves the timer set but sends nothing.
            if (_searchTime > 0 && (Time.realtimeSinceStartup - _searchTime > 0.5f) &&
                !string.IsNullOrEmpty(_searchName))
            {
                App.RPC.Send(ServerGSCmdsCodes.GETSIMPLEINFO, _searchName);                    
                // Both values are reset, so each burst of typing produces exactly one request.
                _searchTime = 0;
                _searchName = string.Empty;
            }
        }

        public void RefreshInfo(SimplePlayer sp)
        {
            _info = sp;
            // The redraw needs both the built object and an active panel; otherwise the player is
            // only stored.
            if (Obj && IsActived)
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

            // The money bar is activated even when Obj does not exist yet.
            App.UI.Active("MoneyBar");
        }

        public override void DeActive()
        {
            if (Obj)
            {
                GameTools.TweenScale(Obj, false, go =>
                {
                    base.DeActive();
                    // The found player is cleared only once the shrink tween has finished.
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
