/*
 * Runs the login screen: a server picker with guest and login buttons, an account login panel and
 * a registration panel, all looked up by child path under Obj when InitCompoments runs. The login
 * paths end alike: disconnect, reconnect to the server held in PlayerSetting.LastServerInfo, and
 * call a gateway login command once connected. When Binding is set, the QuickSDK, account and
 * ShareSDK authorization paths instead send BIND_ACCOUNT for the current player's UID over the
 * existing connection. Three flags record which panels should be visible, so Active can restore
 * them. ShareSDK result handlers are attached in InitMainPanel and reach this instance only after
 * that call.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Common;
using Common.Log;
using Common.OSS;

using DranoZa;
using DranoZa.Quick;

using Logger = Common.Log.Logger;

namespace Game
{
    public class UILogin : BaseUI
    {
        /// <summary>
        /// Starts true so the server panel and its two buttons show on first display, while the
        /// login and register flags start false.
        /// </summary>
        bool _mainActive = true;
        /// <summary>
        /// Read by the login callbacks at the moment they fire, not when the button is pressed, so
        /// changing it while a login is pending changes which command is sent.
        /// </summary>
        bool _binding;

        Button _btnGuest;
        Button _btnLogin;

        Transform _panelServers;    // 服务器面板
        Dropdown _dropServers;      // 区服列表
        /// <summary>
        /// Index into both PlayerSetting.ServerInfos and the dropdown options, which are filled in
        /// the same order; it is set only in InitMainPanel, and later dropdown picks do not update
        /// it.
        /// </summary>
        int _selectServerIdx;       // 选择服务器的序号

        /// <summary>
        /// Requested visibility of the login panel, kept apart from the GameObject state because
        /// hiding is completed only in a tween callback.
        /// </summary>
        bool _loginActive;
        Text _loginTitle;
        Transform _panelLogin;      // 登录面板
        InputField _inputLoginName; // 登录界面名字输入框
        InputField _inputLoginPwd;  // 登录界面密码输入框
        Button _btnLoginNor;        // 普通登录按钮
        Button _btnLoginReg;        // 注册帐号按钮
        Button _btnLoginBack;       // 返回按钮
        Button _btnLoginWeibo;      // 微博登录按钮
        Button _btnLoginQQ;         // QQ登录按钮
        Button _btnLoginWeixin;     // 微信登录按钮
        Button _btnLoginGPlus;      // Google+登录按钮
        Button _btnLoginFacebook;   // Facebook登录按钮
        Button _btnLoginTwitter;    // Twitter登录按钮

        bool _regActive;            // 注册面板激活状态
        Transform _panelReg;        // 注册界面
        InputField _inputRegName;   // 注册界面名字输入框
        InputField _inputRegPwd;    // 注册界面密码输入框
        InputField _inputRegPwd2;   // 注册界面重复密码输入框
        Button _btnRegReset;        // 重置按钮
        Button _btnRegOK;           // 立即注册按钮
        Button _btnRegBack;         // 注册界面返回按钮

        /// <summary>
        /// Passes "Login" to BaseUI; the child components are not looked up here but in
        /// InitCompoments.
        /// </summary>
        public UILogin() : base("Login")
        {

        }

        /// <summary>
        /// Set from outside this class; true makes successful account logins send BIND_ACCOUNT with
        /// App.Game.Player.UID instead of logging in.
        /// </summary>
        public bool Binding
        {
            set { _binding = value; }
            get { return _binding; }
        }

        /// <summary>
        /// 组件初始化
        /// </summary>
        protected override void InitCompoments()
        {
            // 初始化主面板
            InitMainPanel();

            // 初始化登录面板
            InitLoginPanel();

            // 初始化注册面板
            InitRegPanel();

            // 激活面板
            if (_btnGuest != null)
                _btnGuest.gameObject.SetActive(_mainActive);
            // The guest and login buttons were found under ServersPanel, so they also follow the
            // panel's own visibility; here they share _mainActive with it.
            if (_btnLogin != null)
                _btnLogin.gameObject.SetActive(_mainActive);

            // A Set*PanelActive call made before initialization stores its flag while the panel is
            // still null, and that flag takes effect here.
            if (_panelServers != null)
                _panelServers.gameObject.SetActive(_mainActive);
            if (_panelLogin != null)
                _panelLogin.gameObject.SetActive(_loginActive);
            if (_panelReg != null)
                _panelReg.gameObject.SetActive(_regActive);
        }

        /// <summary>
        /// 激活UI时调用，刷新UI
        /// </summary>
        public override void Active()
        {
            // Reapplies the stored flags directly, with no tween, so the panels show the last
            // requested state each time the UI is activated.
            base.Active();

            // 激活面板
            if (_btnGuest != null)
                _btnGuest.gameObject.SetActive(_mainActive);
            if (_btnLogin != null)
                _btnLogin.gameObject.SetActive(_mainActive);

            if (_panelServers != null)
                _panelServers.gameObject.SetActive(_mainActive);
            if (_panelLogin != null)
                _panelLogin.gameObject.SetActive(_loginActive);
            if (_panelReg != null)
                _panelReg.gameObject.SetActive(_regActive);
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            // 更新Dropdown文本
            if (_panelServers != null && _mainActive)
            {
                // Uses _selectServerIdx from initialization, while dropdown changes only write
                // PlayerSetting.LastServerInfo, so the caption shows the server selected at init.
                _dropServers.captionText.text = PlayerSetting.ServerInfos[_selectServerIdx].Name;
            }

            // 其他登录按钮是否激活
            _btnLoginWeibo.gameObject.SetActive(ExportSetting.Location == LocationEnum.China);
            // QQ needs both the China location and an iOS player, while Weibo and WeChat need only
            // the China location.
            _btnLoginQQ.gameObject.SetActive(ExportSetting.Location == LocationEnum.China &&
                            Application.platform == RuntimePlatform.IPhonePlayer);
            _btnLoginWeixin.gameObject.SetActive(ExportSetting.Location == LocationEnum.China);
            // Facebook and Google+ are the reverse and show only outside China. On Android in
            // China, Weibo and WeChat show and QQ, Facebook and Google+ are hidden.
            _btnLoginFacebook.gameObject.SetActive(ExportSetting.Location != LocationEnum.China);
            _btnLoginGPlus.gameObject.SetActive(ExportSetting.Location != LocationEnum.China);
            // Twitter stays hidden in every case, although its click listener is still attached in
            // InitLoginPanel.
            _btnLoginTwitter.gameObject.SetActive(false);
        }

        #region 组件初始化
        /// <summary>
        /// 初始化主面板
        /// </summary>
        private void InitMainPanel()
        {
            // Child paths are fixed names under the Login object, and a missing child leaves a
            // null that makes the following GetComponent call throw.
            _panelServers = Obj.transform.FindChild("ServersPanel");
            _btnGuest = _panelServers.transform.FindChild("BtnGuest").GetComponent<Button>();
            _btnLogin = _panelServers.transform.FindChild("BtnLogin").GetComponent<Button>();
            _dropServers = _panelServers.FindChild("DropServers").GetComponent<Dropdown>();
            // Clears any options already in the dropdown so the list holds exactly
            // PlayerSetting.ServerInfos and option index equals server index.
            _dropServers.options.Clear();

            // ShareSdk回调接口赋值以报红必须放这儿
            App.ShareSdk.authHandler = OnAuthResultHandler;
            // Assignment replaces any earlier handler, so from here on ShareSDK authorization,
            // share and user info results go to this instance.
            App.ShareSdk.shareHandler = OnShareResultHandler;
            App.ShareSdk.showUserHandler = OnGetUserInfoResultHandler;

            // 填充区服列表
            for (int i = 0; i < PlayerSetting.ServerInfos.Count; i++)
            {
                ServerInfo info = PlayerSetting.ServerInfos[i];
                // Compares with the == operator. If no entry matches, _selectServerIdx keeps its
                // previous value, which is 0 on first init.
                if (info == PlayerSetting.LastServerInfo)
                    _selectServerIdx = i;
                Dropdown.OptionData data = new Dropdown.OptionData(info.Name);
                _dropServers.options.Add(data);
            }

            // The value is set before the listener is added, so this initial selection does not
            // write LastServerInfo.
            _dropServers.value = _selectServerIdx;
            // Needs at least one server entry, because an empty ServerInfos list throws when it is
            // indexed here.
            _dropServers.captionText.text = PlayerSetting.ServerInfos[_selectServerIdx].Name;

            // 列表框选择监听
            _dropServers.onValueChanged.AddListener(delegate (int idx)
            {
                // Stores the chosen entry globally, and every login path reads LastServerInfo at
                // click or callback time, so this choice decides where they connect.
                PlayerSetting.LastServerInfo = PlayerSetting.ServerInfos[idx];
            });

            // 游客按钮
            _btnGuest.onClick.AddListener(delegate ()
            {
                ServerInfo info = PlayerSetting.LastServerInfo;
                // State is read at click time; a server in MAINTAIN shows client text 31 in an OK
                // dialog and no connection is attempted.
                if (info.State == ServerState.MAINTAIN)
                {
                    App.Instance.Dialog.ShowOK(ClientTextConfig.Dic[31].Value, null);
                    return;
                }
                // Drops any current connection first, so the login command goes to the newly
                // selected server and not to one reached earlier.
                App.RPC.Disconnect();
                App.RPC.TryConnectCall(info.Domain, info.Port, delegate() 
                {
                    // Runs only once TryConnectCall has connected. It sends the device's unique
                    // identifier with Constant.DEVICE_ID and the app platform ID, and guest login
                    // ignores Binding.
                    App.RPC.Call(ServerGWCmdsCodes.LOGIN_GUEST, SystemInfo.deviceUniqueIdentifier, Constant.DEVICE_ID, App.Instance.PlatformID);
                });
            });

            // 登录按钮
            _btnLogin.onClick.AddListener(delegate ()
            {
                ServerInfo si = PlayerSetting.LastServerInfo;
                if (si.State == ServerState.MAINTAIN)
                        {
                    App.Instance.Dialog.ShowOK(ClientTextConfig.Dic[31].Value, null);
                    return;
                }
                // Builds for the QuickSDK partner use the SDK's own login flow instead of
                // LoginPanel, and all other builds open the account panel.
                if (ExportSetting.ParternerID == PlatformIDs.QUICK)
                {
                    // The callback is reassigned on each click before Login, so it captures the si
                    // read for that click.
                    QuickSDK.Instance.OnLoginSuccess = delegate (LoginResult loginResult)
                    {
                        Logger.Log("QuickSDK OnLoginSuccess:" + loginResult.sid);
                        // The SDK session id sid is passed on as the user id for both binding and
                        // login.
                        string userId = loginResult.sid;
                        string platform = LoginPIDs.QUICK;
                        // Maps the Quick sub-platform ID to a login platform ID, and any unlisted
                        // ID keeps LoginPIDs.QUICK; for example, QuickPlatIDs.UC gives
                        // LoginPIDs.UC.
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
                            case QuickPlatIDs.YINGYONGBAO:
                                platform = LoginPIDs.YINGYONGBAO;
                                break;
                            case QuickPlatIDs.MEIZU:
                                platform = LoginPIDs.MEIZU;
                                break;
                        }
                        // When binding, the command goes over the current connection with no
                        // disconnect, and the callback ends here.
                        if (Binding)
                        {
                            App.RPC.Call(ServerGWCmdsCodes.BIND_ACCOUNT, App.Game.Player.UID, platform, userId);
                            return;
                        }
                        App.RPC.Disconnect();
                        App.RPC.TryConnectCall(si.Domain, si.Port, delegate
                        {
                            App.RPC.Call(ServerGWCmdsCodes.LOGIN_PLATFORM, platform, userId, Constant.DEVICE_ID, App.Instance.PlatformID);
                        });
                    };
                    // Starts the SDK login, and the result arrives asynchronously through
                    // OnLoginSuccess set above.
                    QuickSDK.Instance.Login();
                }
                else
                {
                    // Shows LoginPanel with its scale-in tween, and the server panel remains as
                    // _mainActive left it.
                    SetLoginPanelActive(true);
                }
            });
        }

        /// <summary>
        /// 初始化登录界面
        /// </summary>
        private void InitLoginPanel()
        {
            _panelLogin = Obj.transform.FindChild("LoginPanel");
            _inputLoginName = _panelLogin.FindChild("InputName").GetComponent<InputField>();
            _inputLoginPwd = _panelLogin.FindChild("InputPwd").GetComponent<InputField>();
            _btnLoginNor = _panelLogin.FindChild("BtnLoginNor").GetComponent<Button>();
            _btnLoginReg = _panelLogin.FindChild("BtnReg").GetComponent<Button>();
            _btnLoginBack = _panelLogin.FindChild("BtnBack").GetComponent<Button>();

            // Paths under OtherLogin; which of these buttons are visible is decided later in
            // Refresh, not here.
            _btnLoginWeibo = _panelLogin.FindChild("OtherLogin/Weibo").GetComponent<Button>();
            _btnLoginQQ = _panelLogin.FindChild("OtherLogin/QQ").GetComponent<Button>();
            _btnLoginWeixin = _panelLogin.FindChild("OtherLogin/Weixin").GetComponent<Button>();
            _btnLoginGPlus = _panelLogin.FindChild("OtherLogin/GPlus").GetComponent<Button>();
            _btnLoginFacebook = _panelLogin.FindChild("OtherLogin/Facebook").GetComponent<Button>();
            _btnLoginTwitter = _panelLogin.FindChild("OtherLogin/Twitter").GetComponent<Button>();


            // 按钮事件绑定
            _btnLoginNor.onClick.AddListener(delegate ()
            {
                // The name must be 4 to 24 characters inclusive; 3 or 25 characters shows text 14
                // and nothing is sent.
                if (_inputLoginName.text.Length > 24 || _inputLoginName.text.Length < 4)
                {
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[14].Value);
                    return;
                }
                // The password must be 6 to 18 characters. It is checked after the name, so only
                // the first failing rule is reported.
                if (_inputLoginPwd.text.Length > 18 || _inputLoginPwd.text.Length < 6)
                {
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[29].Value);
                    return;
                }
                // LoginMgr receives LoginUrl plus /openid_login with the typed name and password.
                // On success it returns a user name that becomes the account id for LOGIN_PLATFORM
                // or BIND_ACCOUNT under LoginPIDs.ALRELIX.
                LoginMgr.Instance.Login(ExportSetting.LoginUrl + "/openid_login", _inputLoginName.text, _inputLoginPwd.text, delegate (string username)
                {
                    if (Binding)
                    {
                        App.RPC.Call(ServerGWCmdsCodes.BIND_ACCOUNT, App.Game.Player.UID, LoginPIDs.ALRELIX, username);
                        return;
                    }
                    ServerInfo info = PlayerSetting.LastServerInfo;
                    // On this path a null LastServerInfo is checked, and if it is null the
                    // successful account login sends nothing.
                    if (info != null)
                    {
                        App.RPC.Disconnect();
                        App.RPC.TryConnectCall(info.Domain, info.Port, delegate ()
                        {
                            App.RPC.Call(ServerGWCmdsCodes.LOGIN_PLATFORM, LoginPIDs.ALRELIX, username, Constant.DEVICE_ID, App.Instance.PlatformID);
                        });
                    }
                },delegate(int resCode)
                {
                    // Three known codes map to their own client texts. Any other code shows text
                    // 18 followed by ": " and the number, so -1 appears as text 18 plus ": -1".
                    switch (resCode)
                    {
                        case -6501202:
                            App.Instance.ErrorTip.Show(ClientTextConfig.Dic[16].Value);
                            break;
                        case -6000101:
                            App.Instance.ErrorTip.Show(ClientTextConfig.Dic[13].Value);
                            break;
                        case -6502003:
                            App.Instance.ErrorTip.Show(ClientTextConfig.Dic[15].Value);
                            break;
                        default:
                            App.Instance.ErrorTip.Show(ClientTextConfig.Dic[18].Value + ": " + resCode);
                            break;
                    }
                });
            });
            _btnLoginReg.onClick.AddListener(delegate () 
            {
                // Opens the register panel over the login panel, which is left as it is.
                SetRegPanelActive(true);
            });
            _btnLoginBack.onClick.AddListener(delegate ()
            {
                // Hides only the login panel through its tween, and the server panel is not
                // touched.
                SetLoginPanelActive(false);
            });
            // Each social button only starts ShareSDK authorization, and the outcome arrives later
            // in OnAuthResultHandler.
            _btnLoginWeibo.onClick.AddListener(delegate ()
            {
                App.ShareSdk.Authorize(cn.sharesdk.unity3d.PlatformType.SinaWeibo);
            });
            _btnLoginQQ.onClick.AddListener(delegate ()
            {
                App.ShareSdk.Authorize(cn.sharesdk.unity3d.PlatformType.QQ);
            });
            _btnLoginWeixin.onClick.AddListener(delegate ()
            {
                App.ShareSdk.Authorize(cn.sharesdk.unity3d.PlatformType.WeChat);
            });
            _btnLoginFacebook.onClick.AddListener(delegate ()
            {
                App.ShareSdk.Authorize(cn.sharesdk.unity3d.PlatformType.Facebook);
            });
            _btnLoginGPlus.onClick.AddListener(delegate ()
            {
                App.ShareSdk.Authorize(cn.sharesdk.unity3d.PlatformType.GooglePlus);
            });
            _btnLoginTwitter.onClick.AddListener(delegate ()
            {
                App.ShareSdk.Authorize(cn.sharesdk.unity3d.PlatformType.Twitter);
            });
        }

        /// <summary>
        /// 初始化注册界面
        /// </summary>
        private void InitRegPanel()
        {
            _panelReg = Obj.transform.FindChild("RegPanel");
            _inputRegName = _panelReg.FindChild("InputName").GetComponent<InputField>();
            _inputRegPwd = _panelReg.FindChild("InputPwd").GetComponent<InputField>();
            _inputRegPwd2 = _panelReg.FindChild("InputPwd2").GetComponent<InputField>();
            _btnRegReset = _panelReg.FindChild("BtnReset").GetComponent<Button>();
            _btnRegOK = _panelReg.FindChild("BtnReg").GetComponent<Button>();
            _btnRegBack = _panelReg.FindChild("BtnBack").GetComponent<Button>();

            // Empties the name and both password fields through ClearRegInfo, and the panel stays
            // open.
            _btnRegReset.onClick.AddListener(delegate ()
            {
                ClearRegInfo();
            });
            _btnRegOK.onClick.AddListener(delegate ()
            {
                // Checks run in order: matching passwords, shielded words (China only), name
                // length, then password length. The first failure shows its text and stops.
                if (!_inputRegPwd.text.Equals(_inputRegPwd2.text))
                {
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[11].Value);
                    return;
                }
                string reg = _inputRegName.text;
                // A true result from FilterWords rejects the name with text 13. The filtered
                // string written to reg is not used after this.
                if (ExportSetting.Location == LocationEnum.China && ShieldWords.FilterWords(_inputRegName.text, out reg))
                {
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[13].Value);
                    return;
                }
                // Uses the same 4 to 24 and 6 to 18 limits as the login button, so a registered
                // account always passes the login length checks.
                if (_inputRegName.text.Length > 24 || _inputRegName.text.Length < 4)
                {
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[14].Value);
                    return;
                }
                if (_inputRegPwd.text.Length > 18 || _inputRegPwd.text.Length < 6)
                {
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[29].Value);
                    return;
                }
                // The success callback receives the registered user name from LoginMgr, and the
                // failure callback receives an integer result code.
                LoginMgr.Instance.Register(ExportSetting.LoginUrl + "/openid_regist", _inputRegName.text, _inputRegPwd.text, delegate(string regUsername)
                {
                    {
                        _inputLoginName.text = regUsername;
                        // Must run before ClearRegInfo below, which empties _inputRegPwd; the
                        // login fields are filled first so the user can log in straight away.
                        _inputLoginPwd.text = _inputRegPwd.text;
                        // Hides the register panel through its tween, then shows text 20 as a tip.
                        // LoginPanel stays as it was.
                        SetRegPanelActive(false);
                        ClearRegInfo();
                        App.Instance.ErrorTip.Show(ClientTextConfig.Dic[20].Value);
                    }
                }, delegate(int resCode)
                {
                    // Follows the login error pattern: two known codes get their own text, and
                    // every other code shows text 18 with the number.
                    switch (resCode)
                    {
                        case -6502004:
                            App.Instance.ErrorTip.Show(ClientTextConfig.Dic[12].Value);
                            break;
                        case -6000101:
                            App.Instance.ErrorTip.Show(ClientTextConfig.Dic[13].Value);
                            break;
                        default:
                            App.Instance.ErrorTip.Show(ClientTextConfig.Dic[18].Value + ": " + resCode);
                            break;
                    }
                });
            });
            _btnRegBack.onClick.AddListener(delegate () 
            {
                SetRegPanelActive(false);
            });
        }
        #endregion

        /// <summary>
        /// 设置账号登录界面文本框信息
        /// </summary>
        public void SetLoginInfo(string name, string pwd)
        {
            // Overwrites both fields without validation, because the length checks run only when
            // the normal login button is clicked.
            _inputLoginName.text = name;
            _inputLoginPwd.text = pwd;
        }

        /// <summary>
        /// 设置注册界面文本框信息
        /// </summary>
        public void ClearRegInfo()
        {
            // Also used after a successful registration, so the typed password does not stay in
            // the register fields.
            _inputRegName.text = string.Empty;
            _inputRegPwd.text = string.Empty;
            _inputRegPwd2.text = string.Empty;
        }

        /// <summary>
        /// 服务器选择界面激活控制
        /// </summary>
        /// <param name="active">是否激活</param>
        public void SetMainPanelActive(bool active)
        {
            // The flag is stored even while _panelServers is null, so InitCompoments or Active can
            // apply it later.
            _mainActive = active;
            if (_panelServers != null)
            {
                _panelServers.gameObject.SetActive(active);
                // In the China location, the loading frame's gov text follows the server panel,
                // but only once the panel has been found.
                if (ExportSetting.Location == LocationEnum.China)
                    App.Instance.LoadingFrame.ShowGovText(active);
            }
        }

        /// <summary>
        /// 登录界面激活控制
        /// </summary>
        /// <param name="active"></param>
        public void SetLoginPanelActive(bool active)
        {
            // The flag changes at once, even though a hide finishes only after the tween, so
            // Active called mid-tween already uses the new value.
            _loginActive = active;
            if (_panelLogin != null)
            {
                if (active)
                {
                    // Activates the object before the scale-in tween so the animation runs on a
                    // visible object.
                    _panelLogin.gameObject.SetActive(active);
                    GameTools.TweenScale(_panelLogin.gameObject, true); 
                }
                else
                {
                    // Deactivation waits for the scale-out tween callback. The callback uses the
                    // captured active, which is false on this branch.
                    GameTools.TweenScale(_panelLogin.gameObject, false, delegate(GameObject go) 
                    {
                        _panelLogin.gameObject.SetActive(active);
                    }); 
                }
            }
        }

        /// <summary>
        /// 注册界面激活控制
        /// </summary>
        /// <param name="active"></param>
        public void SetRegPanelActive(bool active)
        {
            // Works the same way as SetLoginPanelActive, but for the register panel and
            // _regActive.
            _regActive = active;
            if (_panelReg != null)
            {
                if (active)
                {
                    _panelReg.gameObject.SetActive(active);
                    GameTools.TweenScale(_panelReg.gameObject, true);
                }
                else
                {
                    GameTools.TweenScale(_panelReg.gameObject, false, delegate(GameObject go) 
                    {
                        _panelReg.gameObject.SetActive(active);
                    });
                }
            }
        }

        #region 分享SDK回调
        /// <summary>
        /// ShareSdk授权回调
        /// </summary>
        void OnAuthResultHandler(int reqID, cn.sharesdk.unity3d.ResponseState state,
            cn.sharesdk.unity3d.PlatformType type, Hashtable result)
        {
            if (state == cn.sharesdk.unity3d.ResponseState.Success)
            {
                // Logs the platform type and the raw authorization result as JSON.
                Logger.Log("authorize success !{0}\n{1}", type, MiniJSON.jsonEncode(result));
                // Also requests user info. For Google+, OnGetUserInfoResultHandler starts a
                // LOGIN_PLATFORM of its own from that result.
                App.ShareSdk.GetUserInfo(type);
                // GetPid maps the ShareSDK platform type to a login platform id, and a null result
                // is rejected below.
                string platform = type.GetPid();
                Hashtable authInfo = App.ShareSdk.GetAuthInfo(type);
                Logger.Log("###get authInfo :\n{0}", MiniJSON.jsonEncode(authInfo));
                // The auth info keys the id as userID on Android and as uid on other players.
                string userId = Application.platform == RuntimePlatform.Android ?
                                authInfo["userID"].ToString() : authInfo["uid"].ToString();
                // A null platform and an empty user id both show text 22 and return before any RPC
                // is sent.
                if (platform == null)
                {
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[22].Value);
                    return;
                }
                if (string.IsNullOrEmpty(userId))
                {
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[22].Value);
                    return;
                }
                // Binding sends BIND_ACCOUNT over the existing connection. Otherwise the client
                // reconnects to LastServerInfo and logs in with the platform id and user id.
                if (Binding)
                {
                    App.RPC.Call(ServerGWCmdsCodes.BIND_ACCOUNT, App.Game.Player.UID, platform, userId);
                }
                else
                {
                    ServerInfo info = PlayerSetting.LastServerInfo;
                    App.RPC.Disconnect();
                    App.RPC.TryConnectCall(info.Domain, info.Port, delegate()
                    {
                        App.RPC.Call(ServerGWCmdsCodes.LOGIN_PLATFORM, platform, userId, Constant.DEVICE_ID, App.Instance.PlatformID);
                    });
                }
            }
            else if (state == cn.sharesdk.unity3d.ResponseState.Fail)
            {
                // A failure logs the raw result and shows text 18, and a cancel below shows text
                // 22, the same text as a missing id.
                Logger.Error("OnAuthResult:{0}", MiniJSON.jsonEncode(result));
                App.Instance.ErrorTip.Show(ClientTextConfig.Dic[18].Value);
            }
            else if (state == cn.sharesdk.unity3d.ResponseState.Cancel)
            {
                App.Instance.ErrorTip.Show(ClientTextConfig.Dic[22].Value);
            }
        }

        /// <summary>
        /// ShareSDK获取用户信息回调
        /// </summary>
        void OnGetUserInfoResultHandler(int reqID, cn.sharesdk.unity3d.ResponseState state,
            cn.sharesdk.unity3d.PlatformType type, Hashtable result)
        {
            if (state == cn.sharesdk.unity3d.ResponseState.Success)
            {
                Logger.Log("user Info success !{0}\n{1}", type, MiniJSON.jsonEncode(result));
                // Only Google+ acts on user info, logging in with the result's id field; other
                // platforms only log the success. Binding is not checked on this path.
                if (type == cn.sharesdk.unity3d.PlatformType.GooglePlus)
                {
                    string userId = result["id"].ToString();
                    string platform = type.GetPid();
                    ServerInfo info = PlayerSetting.LastServerInfo;
                    App.RPC.Disconnect();
                    App.RPC.TryConnectCall(info.Domain, info.Port, delegate ()
                    {
                        App.RPC.Call(ServerGWCmdsCodes.LOGIN_PLATFORM, platform, userId, Constant.DEVICE_ID, App.Instance.PlatformID);
                    });
                }
            }
            else if (state == cn.sharesdk.unity3d.ResponseState.Fail)
            {
                Logger.Error("OnGetUserInfoResult:{0}", MiniJSON.jsonEncode(result));
                App.Instance.ErrorTip.Show(ClientTextConfig.Dic[18].Value);
            }
            else if (state == cn.sharesdk.unity3d.ResponseState.Cancel)
            {
                App.Instance.ErrorTip.Show(ClientTextConfig.Dic[22].Value);
            }
        }

        /// <summary>
        /// ShareSDK分享结果回调
        /// </summary>
        void OnShareResultHandler(int reqID, cn.sharesdk.unity3d.ResponseState state,
            cn.sharesdk.unity3d.PlatformType type, Hashtable result)
        {
            if (state == cn.sharesdk.unity3d.ResponseState.Success)
            {
                Logger.Log("share successfully - share result :\n{0}", MiniJSON.jsonEncode(result));
                // Stays 0 for platforms not listed in the switch, and 0 means no statistics
                // message is sent.
                short shareType = 0;            // 11113事件参数
                switch (type)
                {
                    case cn.sharesdk.unity3d.PlatformType.WeChat:
                        shareType = StatDef.SHARE_WEICHAT;
                        break;
                    case cn.sharesdk.unity3d.PlatformType.WeChatFavorites:
                        shareType = StatDef.SHARE_WEICHAT_FAVORITES;
                        break;
                    case cn.sharesdk.unity3d.PlatformType.WeChatMoments:
                        shareType = StatDef.SHARE_WEICHAT_MOMENTS;
                        break;
                    case cn.sharesdk.unity3d.PlatformType.QQ:
                        shareType = StatDef.SHARE_QQ;
                        break;
                    case cn.sharesdk.unity3d.PlatformType.QZone:
                        shareType = StatDef.SHARE_QZONE;
                        break;
                    case cn.sharesdk.unity3d.PlatformType.SinaWeibo:
                        shareType = StatDef.SHARE_WEIBO;
                        break;
                    case cn.sharesdk.unity3d.PlatformType.Facebook:
                        shareType = StatDef.SHARE_FACEBOOK;
                        break;
                    case cn.sharesdk.unity3d.PlatformType.GooglePlus:
                        shareType = StatDef.SHARE_GOOGLE_PLUS;
                        break;
                    case cn.sharesdk.unity3d.PlatformType.Twitter:
                        shareType = StatDef.SHARE_TWITTER;
                        break;
                }
                // Sends NOTIFYLOG with the mapped share type and the value 1 through Send, not
                // through the Call used for login commands.
                if (shareType > 0)
                {
                    App.RPC.Send(ServerGSCmdsCodes.NOTIFYLOG, shareType, 1);
                }
            }
            else if (state == cn.sharesdk.unity3d.ResponseState.Fail)
            {
                // A share failure or cancel shows the same texts, 18 and 22, as the authorization
                // handler.
                Logger.Error("OnShareResult:{0}", MiniJSON.jsonEncode(result));
                App.Instance.ErrorTip.Show(ClientTextConfig.Dic[18].Value);
            }
            else if (state == cn.sharesdk.unity3d.ResponseState.Cancel)
            {
                App.Instance.ErrorTip.Show(ClientTextConfig.Dic[22].Value);
            }
        }
        #endregion
    }
}
