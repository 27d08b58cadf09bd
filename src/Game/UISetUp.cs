/*
 * Drives a four-tab settings window (account, control, game options, instructions) whose tab index
 * `_selectIdx` selects one of four panels built in the same order. `InitCompoments` builds a
 * static platform-description table once, then looks up every widget under `Obj` and attaches
 * listeners. `Refresh` shows only the selected panel and refills it from `PlayerSetting`,
 * `App.Game.Player` and `App.Game.AccountInfo`. Account actions reconnect or bind through the
 * QuickSDK login callback or the Login window and then call the server through `App.RPC`. Renaming
 * and password changes run in two overlay panels that every `Refresh` hides.
 */
namespace Game
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using DranoZa.Quick;
    using Common.OSS;
    using Common.Utils;
    using Common.Res;
    using Common;

    /// <summary>
    /// The window name "SetUp" goes to `BaseUI`, and `Name` is later used to deactivate this same
    /// window from its close button.
    /// </summary>
    public class UISetUp : BaseUI
    {
        /// <summary>
        /// The tab index runs from 0 to 3 and matches `_togTitles`, `_togChecks` and `_subPanels`,
        /// which `InitToggles` builds in the same order; the switch in `Refresh` dispatches on it.
        /// </summary>
        private int _selectIdx = 0;
        private Toggle[] _togTitles;
        private GameObject[] _togChecks;
        private Transform[] _subPanels;
        private Button _btnClose;
        //-------------------------------------------
        private Image _imgIcon;
        private Button _btnIcon;
        private Dropdown _dropAcc;
        private Button _btnNewAcc;
        private Transform _transBind;
        private Text _textBind;
        private Button _btnBind;
        private Transform _transAccInfo;
        private Text _textAccName;
        private Text _textAccPwd;
        private Text _textPlatform;
        private Dropdown _dropConstellation;
        /// <summary>
        /// The toggles are ordered Other, Male, Female so that an index is both the value sent with
        /// SETGENDER and the value `RefreshAccount` reads back as `(int)Player.Gender`.
        /// </summary>
        private Toggle[] _togGenders;
        private Button _btnChangeName;
        private Button _btnChangePwd;
        private Image _imgChangeNamePoint;
        //-------------------------------------------
        private Button[] _btnCtrls;
        private Button _btnSwitch;
        /// <summary>
        /// `RefreshControl` slides this thumb to x = -23 or x = 23 and keeps its y.
        /// </summary>
        private Image _imgSwitchThumb;
        private Text _textCtrlSpd;
        //-------------------------------------------
        private Toggle[] _togMusicSwitch;
        private Toggle[] _togSoundSwitch;
        private Toggle[] _togNameSwitch;
        private Toggle[] _togAchieveSwitch;
        private Toggle[] _togAttentionSwitch;
        private Toggle[] _togAttentionChatSwitch;
        private Toggle[] _togVoiceSwitch;
        private Toggle[] _togAttentionInfoSwitch;
        //-------------------------------------------
        private Toggle[] _togInstructions;
        private Text _textInstruction;
        private Button _btnInstruction;
        /// <summary>
        /// The selected instruction tab; its text is read from `ClientTextConfig` key 101 + index,
        /// so the seven tabs use keys 101 to 107.
        /// </summary>
        private int _instructionIdx = 0;
        //-------------------------------------------
        private Transform _transChangeName;
        private Button _btnChangeNameClose;
        private Button _btnChangeNameYes;
        private Button _btnChangeNameNo;
        private InputField _inputChangeName;
        //-------------------------------------------
        private Transform _transChangePwd;
        private Button _btnChangePwdClose;
        private Button _btnChangePwdYes;
        private Button _btnChangePwdNo;
        private InputField _inputChangePwdOld;
        private InputField _inputChangePwdNew;
        private InputField _inputChangePwdRepeat;
        /// <summary>
        /// Set when a password change request goes out and cleared only in its success or failure
        /// callback, so repeat clicks on Yes are ignored while a request is pending.
        /// </summary>
        bool _waitForChange;

        public UISetUp() : base("SetUp") { }

        /// <summary>
        /// Static, so the table is built once and shared by every instance. It maps each
        /// `LoginPlatformConfig` Name to its Desc, and `RefreshAccount` reads it by account PID.
        /// </summary>
        static Dictionary<string, string> s_platformDesc = null;

        /// <summary>
        /// The call order matters: `InitToggles` must run first because every later Init indexes
        /// `_subPanels`, and `Refresh` needs the overlay panels that `InitChangeName` and
        /// `InitChangePwd` look up.
        /// </summary>
        protected override void InitCompoments()
        {
            if (null == s_platformDesc)
            {
                s_platformDesc = new Dictionary<string, string>();
                for (int i = 0; i < LoginPlatformConfig.Arr.Count; i++)
                {
                    // `Dictionary.Add` throws if two config entries share a Name.
                    s_platformDesc.Add(LoginPlatformConfig.Arr[i].Name, LoginPlatformConfig.Arr[i].Desc);
                }
            }

            InitToggles();
            InitAccount();
            InitControl();
            InitSetting();
            InitInstruction();
            InitChangeName();
            InitChangePwd();
        }

        private void InitToggles()
        {
            // The four tab toggles and their check-mark objects hang under the Titles child of the
            // window root.
            Transform tran = Obj.transform.FindChild("Titles/");
            _togTitles = new Toggle[]
            {
                tran.FindChild("TogAccount").GetComponent<Toggle>(),
                tran.FindChild("TogControl").GetComponent<Toggle>(),
                tran.FindChild("TogGame").GetComponent<Toggle>(),
                tran.FindChild("TogDesc").GetComponent<Toggle>()
            };

            _togChecks = new GameObject[]
            {
                tran.FindChild("TogAccount/Background/Check").gameObject,
                tran.FindChild("TogControl/Background/Check").gameObject,
                tran.FindChild("TogGame/Background/Check").gameObject,
                tran.FindChild("TogDesc/Background/Check").gameObject
            };

            _subPanels = new Transform[]
            {
                Obj.transform.FindChild("Account"),
                Obj.transform.FindChild("Control"),
                Obj.transform.FindChild("Setting"),
                Obj.transform.FindChild("Instruction")
            };

            // Each listener is attached through a helper that takes the index as a parameter. A
            // lambda written inside this loop would capture the shared loop variable and see its
            // final value.
            for (int i = 0; i < _togTitles.Length; i++)
            {
                InitToggleEvent(i);
            }

            _btnClose = Obj.transform.FindChild("BtnClose").GetComponent<Button>();
            // Close asks the UI manager to deactivate this window by its own name.
            _btnClose.onClick.AddListener(() =>
            {
                App.UI.DeActive(Name);
            });
        }

        private void InitToggleEvent(int idx)
        {
            // Only the turn-on event acts, so a toggle that switches off does not cause a second
            // refresh.
            _togTitles[idx].onValueChanged.AddListener((b) =>
            {
                if (b)
                {
                    _selectIdx = idx;
                    Refresh();
                }
            });
        }

        /// <summary>
        /// The setting sprites load with TEMP_CACHE and the game sprites with ALWAYS_CACHE.
        /// `base.Load` runs only in the innermost callback, so the window is built after both
        /// bundles have arrived.
        /// </summary>
        public override void Load()
        {
            ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/setting.bundle"), (AssetBundle ab) =>
            {
                ResLoader.LoadAssetBundle(ResPath.GetResUrl("sprites/ui/game.bundle"), (AssetBundle a) =>
                {
                    base.Load();
                }, ABCacheType.ALWAYS_CACHE);
            }, ABCacheType.TEMP_CACHE);
        }

        /// <summary>
        /// The window scales in only when `Obj` exists, and the MoneyBar window is activated
        /// alongside it.
        /// </summary>
        public override void Active()
        {
            base.Active();

            if (Obj)
                GameTools.TweenScale(Obj, true);

            App.UI.Active("MoneyBar");
        }

        /// <summary>
        /// With a live `Obj`, `base.DeActive` is deferred to the completion callback of the
        /// scale-out tween, so the window stays up while it shrinks; without one it deactivates at
        /// once.
        /// </summary>
        public override void DeActive()
        {
            if (Obj)
                GameTools.TweenScale(Obj, false, (GameObject go) =>
                {
                    base.DeActive();
                });
            else
                base.DeActive();
        }

        /// <summary>
        /// Hiding both overlay panels here means any tab switch or refresh throws away a
        /// half-filled rename or password dialog.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            _transChangeName.gameObject.SetActive(false);
            _transChangePwd.gameObject.SetActive(false);

            // The loop runs over `_subPanels.Length` but also indexes `_togTitles` and
            // `_togChecks`, so all three arrays must keep the same length. The selected label
            // turns white and the others take the warm tone.
            for (int i = 0; i < _subPanels.Length; i++)
            {
                Text title = _togTitles[i].transform.FindChild("Label").GetComponent<Text>();
                title.color = i == _selectIdx ? new Color32(255, 255, 255, 255) : new Color32(254, 231, 190, 255);

                _subPanels[i].gameObject.SetActive(i == _selectIdx);
                _togChecks[i].SetActive(i == _selectIdx);
            }

            // An index outside 0 to 3 refreshes no panel contents.
            switch (_selectIdx)
            {
                case 0: RefreshAccount(); break;
                case 1: RefreshControl(); break;
                case 2: RefreshSetting(); break;
                case 3: RefreshInstruction(); break;
            }
        }

        private void InitAccount()
        {
            _imgIcon = _subPanels[0].FindChild("Icon/Icon").GetComponent<Image>();
            // The icon stays hidden until `RefreshAccount` fills it through `UITools.SetIcon`.
            _imgIcon.enabled = false;
            _btnIcon = _subPanels[0].FindChild("Icon").GetComponent<Button>();
            _btnIcon.onClick.AddListener(() =>
            {
                App.UI.Active("ChooseIcon");
            });
            _dropAcc = _subPanels[0].FindChild("Dropdown").GetComponent<Dropdown>();

            _btnNewAcc = _subPanels[0].FindChild("BtnNewAcc").GetComponent<Button>();

            _transBind = _subPanels[0].FindChild("Bind");
            _btnBind = _transBind.FindChild("Button").GetComponent<Button>();
            _textBind = _transBind.FindChild("Text").GetComponent<Text>();

            _transAccInfo = _subPanels[0].FindChild("Info");
            _textAccName = _transAccInfo.FindChild("Name/TName").GetComponent<Text>();
            _textAccPwd = _transAccInfo.FindChild("Pwd/TName").GetComponent<Text>();
            _textPlatform = _transAccInfo.FindChild("Platform/TName").GetComponent<Text>();
            _dropConstellation = _transAccInfo.FindChild("Constellation/Dropdown").GetComponent<Dropdown>();
            _togGenders = new Toggle[] {
                _transAccInfo.FindChild("Gender/Other").GetComponent<Toggle>(),
                _transAccInfo.FindChild("Gender/Male").GetComponent<Toggle>(),
                _transAccInfo.FindChild("Gender/Female").GetComponent<Toggle>()
            };


            for (int i = 0; i < _togGenders.Length; i++)
            {
                InitGenderToggles(i);
            }

            _btnChangeName = _transAccInfo.FindChild("Name/BtnChange").GetComponent<Button>();
            _btnChangePwd = _transAccInfo.FindChild("Pwd/BtnChange").GetComponent<Button>();
            _imgChangeNamePoint = _transAccInfo.FindChild("Name/BtnChange/Redpoint").GetComponent<Image>();

            _textBind.text = ClientTextConfig.Dic[100].Value;

            // On QUICK partner builds, the Bind button assigns the SDK's `OnLoginSuccess` before
            // calling `Login`. Plain assignment replaces whatever handler was set before,
            // including the one the new-account button installs. Other builds open the Login
            // window in binding mode with only its login panel visible.
            _btnBind.onClick.AddListener(() =>
            {
                if (ExportSetting.ParternerID == PlatformIDs.QUICK)
                {
                    QuickSDK.Instance.OnLoginSuccess = (DranoZa.LoginResult loginResult) =>
                    {
                        Common.Log.Logger.Log("QuickSDK OnLoginSuccess:" + loginResult.sid);
                        string userID = loginResult.sid;
                        string platform = LoginPIDs.QUICK;
                        // A platform id with no case here keeps the default `LoginPIDs.QUICK`, and
                        // the SDK sid is sent as the user id.
                        switch (App.Instance.PlatformID)
                        {
                            case QuickPlatIDs.OPPO:
                                platform = LoginPIDs.OPPO;
                                break;
                            case QuickPlatIDs.VIVO:
                                platform = LoginPIDs.VIVO;
                                break;
                            case QuickPlatIDs.UC:
                                platform = LoginPIDs.UC;
                                break;
                            case QuickPlatIDs.HUAWEI:
                                platform = LoginPIDs.HUAWEI;
                                break;
                            case QuickPlatIDs.XIAOMI:
                                platform = LoginPIDs.XIAOMI;
                                break;
                            case QuickPlatIDs.MEIZU:
                                platform = LoginPIDs.MEIZU;
                                break;
                            case QuickPlatIDs.YINGYONGBAO:
                                platform = LoginPIDs.YINGYONGBAO;
                                break;
                        }
                        // Binding attaches the SDK login to the current player's UID instead of
                        // starting a new session.
                        App.RPC.Call(ServerGWCmdsCodes.BIND_ACCOUNT, App.Game.Player.UID, platform, userID);
                    };
                    QuickSDK.Instance.Login();
                }
                else
                {
                    UILogin ui = App.UI.Active("Login") as UILogin;
                    // `Binding` = true tells the Login window that this is a bind; the new-account
                    // button opens the same panels with `Binding` = false.
                    ui.Binding = true;
                    ui.SetMainPanelActive(false);
                    ui.SetLoginPanelActive(true);
                    ui.SetRegPanelActive(false);
                }
            });

            // The last server is captured when the button is clicked, and the login callback later
            // connects to that same domain and port.
            _btnNewAcc.onClick.AddListener(() =>
            {
                if (ExportSetting.ParternerID == PlatformIDs.QUICK)
                {
                    var si = PlayerSetting.LastServerInfo;

                    // A server under maintenance stops the flow with an OK dialog before the SDK
                    // login starts.
                    if (si.State == ServerState.MAINTAIN)
                    {
                        App.Instance.Dialog.ShowOK(ClientTextConfig.Dic[31].Value);
                        return;
                    }

                    QuickSDK.Instance.OnLoginSuccess = (DranoZa.LoginResult loginResult) =>
                    {
                        Common.Log.Logger.Log("QuickSDK OnLoginSuccess:" + loginResult.sid);
                        string userID = loginResult.sid;
                        string platform = LoginPIDs.QUICK;
                        switch (App.Instance.PlatformID)
                        {
                            case QuickPlatIDs.OPPO: platform = LoginPIDs.OPPO; break;
                            case QuickPlatIDs.VIVO: platform = LoginPIDs.VIVO; break;
                            case QuickPlatIDs.UC: platform = LoginPIDs.UC; break;
                            case QuickPlatIDs.HUAWEI: platform = LoginPIDs.HUAWEI; break;
                            case QuickPlatIDs.XIAOMI: platform = LoginPIDs.XIAOMI; break;
                            case QuickPlatIDs.MEIZU: platform = LoginPIDs.MEIZU; break;
                            case QuickPlatIDs.YINGYONGBAO: platform = LoginPIDs.YINGYONGBAO; break;
                        }
                        // The old connection is dropped first. LOGIN_PLATFORM is passed as the
                        // callback to `TryConnectCall`, so it goes out only once the new
                        // connection is up.
                        App.RPC.Disconnect(true);
                        App.RPC.TryConnectCall(si.Domain, si.Port,
                            () =>
                                App.RPC.Call(ServerGWCmdsCodes.LOGIN_PLATFORM, platform, userID, Constant.DEVICE_ID, App.Instance.PlatformID));
                    };
                    QuickSDK.Instance.Login();
                }
                else
                {
                    UILogin ui = App.UI.Active("Login") as UILogin;
                    ui.Binding = false;
                    ui.SetMainPanelActive(false);
                    ui.SetLoginPanelActive(true);
                    ui.SetRegPanelActive(false);
                }
            });

            _btnChangeName.onClick.AddListener(() =>
            {
                // Seconds since the last rename are divided by 86400 and truncated to whole days.
                // For example, 10 days and 5 hours gives t = 882000 and d = 10, so the tip reports
                // 20 days left; the overlay opens only from d = 30 onward.
                long t = TimeUtil.GetTimestamp(System.DateTime.Now) - App.Game.Player.ChangeNameTime;
                int d = (int)(t / 86400);
                if (d < 30)
                {
                    App.Instance.ErrorTip.Show(string.Format(ClientTextConfig.Dic[28].Value, 30 - d));
                    return;
                }

                _transChangeName.gameObject.SetActive(true);
            });

            _btnChangePwd.onClick.AddListener(() =>
            {
                _transChangePwd.gameObject.SetActive(true);
            });

            _dropAcc.onValueChanged.AddListener((idx) =>
            {
                // The index works here because `RefreshAccount` adds one option per
                // `PlayerSetting.AccountInfos` entry in list order.
                var acc = PlayerSetting.AccountInfos[idx];
                // Picking the current account does nothing. Otherwise the client reconnects, but
                // only if a last server is known and not under maintenance.
                if (acc != PlayerSetting.LastAccountInfo)
                {
                    var si = PlayerSetting.LastServerInfo;
                    if (si != null && si.State != ServerState.MAINTAIN)
                    {
                        App.RPC.Disconnect(true);
                        App.RPC.TryConnectCall(si.Domain, si.Port, () =>
                        App.RPC.Call(ServerGWCmdsCodes.LOGIN_PLATFORM, acc.PID, acc.GUID, Constant.DEVICE_ID, App.Instance.PlatformID));
                    }
                }
            });

            //初始化星座枚举
            _dropConstellation.options.Clear();
            // Thirteen options come from `ClientTextConfig` keys 120 to 132. The dropdown index is
            // the value sent with SETCONSTELLATION, and `RefreshAccount` uses the same 120 + value
            // offset for the caption.
            for (int i = 0; i < 13; i++)
            {
                _dropConstellation.options.Add(new Dropdown.OptionData(ClientTextConfig.Dic[120 + i].Value));
            }

            _dropConstellation.onValueChanged.AddListener((idx) =>
            {
                App.RPC.Send(ServerGSCmdsCodes.SETCONSTELLATION, idx);
            });
        }

        public void RefreshAccount()
        {
            //刷新头像
            UITools.SetIcon(App.Game.Player.IconID, _imgIcon, true);

            //刷新账号下拉
            _dropAcc.options.Clear();
            int textIndex = 0;
            // `textIndex` stays 0 when no stored account's UName matches the player's name, and
            // with duplicate names the last match wins. For example, names a, b, c with player b
            // give value 1.
            for (int i = 0; i < PlayerSetting.AccountInfos.Count; i++)
            {
                var acc = PlayerSetting.AccountInfos[i];
                _dropAcc.options.Add(new Dropdown.OptionData(acc.UName));
                if (acc.UName == App.Game.Player.UserName)
                {
                    textIndex = i;
                }
            }
            _dropAcc.value = textIndex;
            // The caption is set directly so it shows the player's name even when no option
            // matched.
            _dropAcc.captionText.text = App.Game.Player.UserName;
            _dropAcc.Hide();

            //刷新账号信息
            _transBind.gameObject.SetActive(App.Game.AccountInfo.PID == LoginPIDs.DEVICE);
            _transAccInfo.gameObject.SetActive(App.Game.AccountInfo.PID != LoginPIDs.DEVICE);

            if (App.Game.AccountInfo.PID != LoginPIDs.DEVICE)
            {
                // The password row shows only for Alrelix accounts and the platform row only for
                // the others, so only one of the two texts is ever filled.
                _btnChangePwd.transform.parent.gameObject.SetActive(App.Game.AccountInfo.PID == LoginPIDs.ALRELIX);
                _textPlatform.transform.parent.gameObject.SetActive(App.Game.AccountInfo.PID != LoginPIDs.ALRELIX);
                _textAccName.text = App.Game.Player.UserName;
                // The red point on the rename button shows when the name is still "#" plus the
                // UID. For example, UID 1234 with the name "#1234" lights it.
                _imgChangeNamePoint.enabled = ("#" + App.Game.Player.UID == App.Game.Player.UserName);
                if (App.Game.AccountInfo.PID == LoginPIDs.ALRELIX)
                    _textAccPwd.text = "******";
                else
                    _textPlatform.text = s_platformDesc[App.Game.AccountInfo.PID];

                _dropConstellation.value = App.Game.Player.Constellation;
                _dropConstellation.captionText.text = ClientTextConfig.Dic[120 + App.Game.Player.Constellation].Value;

                int gender = (int)App.Game.Player.Gender;
                // Unity's `Toggle.isOn` setter raises `onValueChanged` when the state actually
                // changes, so a refresh can send SETGENDER with the gender it just read.
                _togGenders[gender].isOn = true;
            }
        }

        private void InitGenderToggles(int idx)
        {
            // Each toggle is wired through a helper so that every lambda keeps its own index. Only
            // the turn-on event sends, so the toggle that switches off stays silent.
            _togGenders[idx].onValueChanged.AddListener((b) =>
            {
                if (b)
                {
                    //发送
                    App.RPC.Send(ServerGSCmdsCodes.SETGENDER, idx);
                }

            });
        }

        private void InitControl()
        {
            _btnCtrls = new Button[]
            {
                _subPanels[1].FindChild("Direct/Button1").GetComponent<Button>(),
                _subPanels[1].FindChild("Direct/Button2").GetComponent<Button>(),
                _subPanels[1].FindChild("Direct/Button3").GetComponent<Button>()
            };
            _btnSwitch = _subPanels[1].FindChild("SpdUp/Switch").GetComponent<Button>();
            _imgSwitchThumb = _btnSwitch.transform.FindChild("Image").GetComponent<Image>();
            _textCtrlSpd = _subPanels[1].FindChild("SpdUp/Desc").GetComponent<Text>();

            // The switch flips a persisted flag and redraws at once. The first redraw happens at
            // the end of `InitControl`, so the panel is correct before any tab `Refresh`.
            _btnSwitch.onClick.AddListener(() =>
            {
                PlayerSetting.UseLeftSpdUp = !PlayerSetting.UseLeftSpdUp;
                RefreshControl();
            });

            for (int i = 0; i < _btnCtrls.Length; i++)
            {
                InitCtrlBtnEvent(i);
            }

            RefreshControl();
        }

        private void InitCtrlBtnEvent(int idx)
        {
            _btnCtrls[idx].onClick.AddListener(() =>
            {
                // The button index becomes the mode directly. For example, the third button stores
                // `(ControlMode)2`.
                PlayerSetting.ControlMode = (ControlMode)idx;
                RefreshControl();
            });
        }

        public void RefreshControl()
        {
            int currMode = (int)(PlayerSetting.ControlMode);
            // Each button shows ImgUsed when it is the current mode and ImgUse otherwise. For
            // example, mode 1 lights the second button only.
            for (int i = 0; i < _btnCtrls.Length; i++)
            {
                Transform imgUse = _btnCtrls[i].transform.FindChild("ImgUse");
                Transform imgUsed = _btnCtrls[i].transform.FindChild("ImgUsed");
                imgUse.gameObject.SetActive(!(currMode == i));
                imgUsed.gameObject.SetActive(currMode == i);
            }
            Vector2 pos = _imgSwitchThumb.rectTransform.anchoredPosition;
            _imgSwitchThumb.rectTransform.anchoredPosition = (
                PlayerSetting.UseLeftSpdUp ? new Vector2(-23, pos.y) : new Vector2(23, pos.y));
            // The speed-up description reads `ClientTextConfig` key 110 for the left-side setting
            // and key 111 otherwise.
            _textCtrlSpd.text = ClientTextConfig.Dic[PlayerSetting.UseLeftSpdUp ? 110 : 111].Value;
        }

        private void InitSetting()
        {
            _togMusicSwitch = new Toggle[]
            {
                _subPanels[2].FindChild("Game/Music/Open").GetComponent<Toggle>(),
                _subPanels[2].FindChild("Game/Music/Close").GetComponent<Toggle>()
            };
            _togSoundSwitch = new Toggle[]
            {
                _subPanels[2].FindChild("Game/Sound/Open").GetComponent<Toggle>(),
                _subPanels[2].FindChild("Game/Sound/Close").GetComponent<Toggle>()
            };
            _togNameSwitch = new Toggle[]
            {
                _subPanels[2].FindChild("Game/ShowName/Open").GetComponent<Toggle>(),
                _subPanels[2].FindChild("Game/ShowName/Close").GetComponent<Toggle>()
            };
            _togAchieveSwitch = new Toggle[]
            {
                    _subPanels[2].FindChild("Game/ShowAchieve/Open").GetComponent<Toggle>(),
                    _subPanels[2].FindChild("Game/ShowAchieve/Close").GetComponent<Toggle>()
            };
            _togAttentionSwitch = new Toggle[]
            {
                    _subPanels[2].FindChild("Social/Attention/Open").GetComponent<Toggle>(),
                    _subPanels[2].FindChild("Social/Attention/Close").GetComponent<Toggle>()
            };
            _togAttentionChatSwitch = new Toggle[]
            {
                    _subPanels[2].FindChild("Social/AttentionChat/Open").GetComponent<Toggle>(),
                    _subPanels[2].FindChild("Social/AttentionChat/Close").GetComponent<Toggle>() 
            };
            _togVoiceSwitch = new Toggle[]
            {
                    _subPanels[2].FindChild("Social/Voice/Open").GetComponent<Toggle>(),
                    _subPanels[2].FindChild("Social/Voice/Close").GetComponent<Toggle>() 
            };
            _togAttentionInfoSwitch = new Toggle[]
            {
                    _subPanels[2].FindChild("Social/AttentionInfo/Open").GetComponent<Toggle>(),
                    _subPanels[2].FindChild("Social/AttentionInfo/Close").GetComponent<Toggle>() 
            };

            // Every stored flag is the negation of the Open toggle. Music and sound also apply
            // their volume immediately, 0 when closed and 1 when open.
            _togMusicSwitch[0].onValueChanged.AddListener((b) =>
            {
                PlayerSetting.MusicClosed = !b;
                App.Audio.SetBgmVolume(PlayerSetting.MusicClosed ? 0 : 1);
            });
            _togSoundSwitch[0].onValueChanged.AddListener((b) =>
            {
                PlayerSetting.SoundClosed = !b;
                App.Audio.SetSeVolume(PlayerSetting.SoundClosed ? 0 : 1);
            });
            _togNameSwitch[0].onValueChanged.AddListener((b) =>
            {
                PlayerSetting.ShowNameClosed = !b;
            });
            _togAchieveSwitch[0].onValueChanged.AddListener((b) =>
            {
                PlayerSetting.ShowAchieveClosed = !b;
            });
            _togAttentionSwitch[0].onValueChanged.AddListener((b) =>
            {
                PlayerSetting.AttentionClosed = !b;
            });
            _togAttentionChatSwitch[0].onValueChanged.AddListener((b) =>
            {
                PlayerSetting.AttentionChatClosed = !b;
            });
            _togVoiceSwitch[0].onValueChanged.AddListener((b) =>
            {
                PlayerSetting.VoiceClosed = !b;
            });
            _togAttentionInfoSwitch[0].onValueChanged.AddListener((b) =>
            {
                PlayerSetting.AttentionInfoClosed = !b;
            });
        }

        public void RefreshSetting()
        {
            // Turning on index 1 for a closed option and index 0 otherwise mirrors the stored
            // flags. Only [0] carries a listener, so any change that reaches it writes back the
            // same flag value.
            _togMusicSwitch[PlayerSetting.MusicClosed ? 1 : 0].isOn = true;
            _togSoundSwitch[PlayerSetting.SoundClosed ? 1 : 0].isOn = true;
            _togNameSwitch[PlayerSetting.ShowNameClosed ? 1 : 0].isOn = true;
            _togAchieveSwitch[PlayerSetting.ShowAchieveClosed ? 1 : 0].isOn = true;
            _togAttentionSwitch[PlayerSetting.AttentionClosed ? 1 : 0].isOn = true;
            _togAttentionInfoSwitch[PlayerSetting.AttentionInfoClosed ? 1 : 0].isOn = true;
            _togAttentionChatSwitch[PlayerSetting.AttentionChatClosed ? 1 : 0].isOn = true;
            _togVoiceSwitch[PlayerSetting.VoiceClosed ? 1 : 0].isOn = true;
        }

        private void InitInstruction()
        {
            _togInstructions = new Toggle[]
            {
                _subPanels[3].FindChild("Tabs/Control").GetComponent<Toggle>(),
                _subPanels[3].FindChild("Tabs/Mode").GetComponent<Toggle>(),
                _subPanels[3].FindChild("Tabs/Skin").GetComponent<Toggle>(),
                _subPanels[3].FindChild("Tabs/Award").GetComponent<Toggle>(),
                _subPanels[3].FindChild("Tabs/Item").GetComponent<Toggle>(),
                _subPanels[3].FindChild("Tabs/Score").GetComponent<Toggle>(),
                _subPanels[3].FindChild("Tabs/Rank").GetComponent<Toggle>()
            };
            _textInstruction = _subPanels[3].FindChild("ScrollView/Viewport/Content").GetComponent<Text>();
            _btnInstruction = _subPanels[3].FindChild("BtnWeb").GetComponent<Button>();

            // Tab listeners are attached through an index-taking helper for the same closure
            // reason as the title tabs.
            for (int i = 0; i < _togInstructions.Length; i++)
            {
                InitInstructionToggleEvent(i);
            }

            _btnInstruction.onClick.AddListener(() =>
            {
                // The web button opens the address stored at `ClientTextConfig` key 140.
                Application.OpenURL(ClientTextConfig.Dic[140].Value);
            });
        }

        private void InitInstructionToggleEvent(int idx)
        {
            _togInstructions[idx].onValueChanged.AddListener((b) =>
            {
                if (b)
                {
                    _instructionIdx = idx;
                    RefreshInstruction();
                }
            });
        }

        public void RefreshInstruction()
        {
            for (int i = 0; i < _togInstructions.Length; i++)
            {
                // The selected tab's label turns white and the rest take a brown tone.
                _togInstructions[i].GetComponentInChildren<Text>().color =
                    i == _instructionIdx ? new Color32(255, 255, 255, 255) : new Color32(139, 81, 31, 255);
            }

            // Config text stores line breaks as a literal backslash followed by n. Replace turns
            // each into a real newline, so "a\\nb" becomes two lines.
            _textInstruction.text = ClientTextConfig.Dic[101 + _instructionIdx].Value.Replace("\\n", "\n");
            // `RefreshInstruction` hides the web button on every call.
            _btnInstruction.gameObject.SetActive(false);
        }

        private void InitChangeName()
        {
            _transChangeName = Obj.transform.FindChild("PanelChangeName");
            _btnChangeNameClose = _transChangeName.FindChild("BtnClose").GetComponent<Button>();
            _btnChangeNameYes = _transChangeName.FindChild("BtnYes").GetComponent<Button>();
            _btnChangeNameNo = _transChangeName.FindChild("BtnNo").GetComponent<Button>();
            _inputChangeName = _transChangeName.FindChild("InputNewName").GetComponent<InputField>();

            _inputChangeName.onValueChange.AddListener((str) =>
            {
                // Every edit passes through `GetGBKLenLimitStr` with a limit of 16, and the result
                // is written back into the field.
                _inputChangeName.text = GameTools.GetGBKLenLimitStr(str, 16);
            });

            _btnChangeNameClose.onClick.AddListener(() =>
            {
                _transChangeName.gameObject.SetActive(false);
            });
            _btnChangeNameNo.onClick.AddListener(() =>
            {
                _transChangeName.gameObject.SetActive(false);
            });
            _btnChangeNameYes.onClick.AddListener(() =>
            {
                string replaceStr = string.Empty;
                // Word filtering runs only for the China location. A hit shows error text 13 and
                // keeps the panel open.
                if (ExportSetting.Location == LocationEnum.China)
                {
                    if (ShieldWords.FilterWords(_inputChangeName.text, out replaceStr))
                    {
                        App.Instance.ErrorTip.Show(ClientTextConfig.Dic[13].Value);
                        return;
                    }
                }
                // The typed text itself is sent, and the panel closes without waiting for a server
                // reply.
                App.RPC.Send(ServerGWCmdsCodes.SETNAME, _inputChangeName.text);
                _transChangeName.gameObject.SetActive(false);
            });
        }

        private void InitChangePwd()
        {
            _transChangePwd = Obj.transform.FindChild("PanelChangePwd");
            _btnChangePwdClose = _transChangePwd.FindChild("BtnClose").GetComponent<Button>();
            _btnChangePwdYes = _transChangePwd.FindChild("BtnYes").GetComponent<Button>();
            _btnChangePwdNo = _transChangePwd.FindChild("BtnNo").GetComponent<Button>();
            _inputChangePwdOld = _transChangePwd.FindChild("InputOldPwd").GetComponent<InputField>();
            _inputChangePwdNew = _transChangePwd.FindChild("InputNewPwd").GetComponent<InputField>();
            _inputChangePwdRepeat = _transChangePwd.FindChild("InputRepeatPwd").GetComponent<InputField>();

            _btnChangePwdClose.onClick.AddListener(() => { _transChangePwd.gameObject.SetActive(false); });
            _btnChangePwdNo.onClick.AddListener(() => { _transChangePwd.gameObject.SetActive(false); });

            // Checks run in this order: pending-request guard, new and repeat fields equal, then
            // length between 6 and 18 inclusive. For example, 5 characters fail with text 29,
            // while 6 and 18 pass. The old password is not checked locally.
            _btnChangePwdYes.onClick.AddListener(() =>
            {
                if (_waitForChange) return;
                if (_inputChangePwdNew.text != _inputChangePwdRepeat.text)
                {
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[11].Value);
                    return;
                }

                if (_inputChangePwdNew.text.Length > 18 || _inputChangePwdNew.text.Length < 6)
                {
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[29].Value);
                    return;
                }

                _waitForChange = true;
                // The request goes to `LoginUrl` plus the modify path with the account GUID.
                // Success shows text 26, closes the panel and clears the flag; failure clears the
                // flag but keeps the panel open for another attempt.
                LoginMgr.Instance.ChangePwd(ExportSetting.LoginUrl + "/openid_modify_pwd",
                    App.Game.AccountInfo.GUID, _inputChangePwdOld.text, _inputChangePwdNew.text,
                    () => { App.Instance.ErrorTip.Show(ClientTextConfig.Dic[26].Value); _transChangePwd.gameObject.SetActive(false); _waitForChange = false; }, (resCode) =>
                    {
                        switch (resCode)
                        {
                            // One specific result code gets its own message, text 16, and every
                            // other code shows text 27.
                            case -6501202:
                                App.Instance.ErrorTip.Show(ClientTextConfig.Dic[16].Value); break;
                            default:
                                App.Instance.ErrorTip.Show(ClientTextConfig.Dic[27].Value); break;
                        }
                        _waitForChange = false;
                    });
            });
        }
    }
};
