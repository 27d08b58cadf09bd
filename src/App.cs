/*
 * Runs as a Unity singleton component that builds the client's managers, starts them and drives
 * them each frame. It holds two SimpleRPC channels plus game, UI, state and audio managers, and
 * exposes them through static properties that return null until Awake stores the instance. Awake
 * runs Init, which sets language and app settings, starts the managers, enters the BOOT state,
 * applies the saved volumes and attaches a command invoker to each channel. Focus and pause
 * callbacks go through IsPaused, and quitting disconnects both channels before the managers shut
 * down.
 */
using System.Collections.Generic;
using Common.Log;
using Common.Net;
using Common.Net.Simple;
using UnityEngine;
using Common.Utils;
using Game;
using cn.sharesdk.unity3d;
using Common.Audio;
using System;
using Common.OSS;
using Logger = Common.Log.Logger;

//程序入口逻辑
public class App : MonoBehaviour {

    //是否打开游戏作弊器开关
    public const bool GAME_CHEAT = false;

    /// <summary>
    /// The managers are created in the constructor, before Awake runs, so Init can call Init on
    /// each of them.
    /// </summary>
    private App() {
        _rpc = new SimpleRPC("RPC");
        _gameRPC = new SimpleRPC("GameRPC");
        _game = new GameMgr();
        _ui = new UIMgr();
        _stateMgr = new StateMgr();
        _audioMgr = new AudioMgr();
    }

    //主渲染画布
    public Canvas UIRoot;
    //主渲染相机
    public Camera MainCam;
    public Camera UICam;
    //游戏数据根节点
    public GameObject GameRoot;

    public LoadingFrame LoadingFrame;
    public Dialog Dialog;
    public ErrorTip ErrorTip;
    public GameTip GameTip;
    public ConnectingFrame Connecting;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; every static accessor below checks it before reading
    /// instance fields.
    /// </summary>
    private static App _instance = null;
    public static App Instance {
        get { return _instance; }
    }

    public static StateMgr State {
        get {
            if (_instance != null)
                return _instance._stateMgr;
            return null;
        }
    }

    public static SimpleRPC RPC {
        get {
            if (_instance != null)
                return _instance._rpc;
            return null;
        }
    }

    public static SimpleRPC GameRPC {
        get {
            if (_instance != null)
                return _instance._gameRPC;
            return null;
        }
    }

    public static GameMgr Game {
        get {
            if (_instance != null)
                return _instance._game;
            return null;
        }
    }

    public static UIMgr UI {
        get {
            if (_instance != null)
                return _instance._ui;
            return null;
        }
    }

    public static ShareSDK ShareSdk {
        get {
            if (_instance != null)
                return _instance._shareSdk;
            return null;
        }
    }

    public static AudioMgr Audio {
        get {
            if (_instance != null)
                return _instance._audioMgr;
            return null;
        }
    }

    /// <summary>
    /// Falls back to Chinese when no App instance exists.
    /// </summary>
    public static SystemLanguage Language {
        get {
            if (_instance != null)
                return _instance._language;
            return SystemLanguage.Chinese;
        }
    }

    /// <summary>
    /// Maps Language to a short tag, for example ChineseTraditional gives "tw", ChineseSimplified
    /// gives "zh", and English or Japanese fall to "en".
    /// </summary>
    public static string LangTag {
        get {
            switch (Language) {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    return "zh";
                case SystemLanguage.ChineseTraditional:
                    return "tw";
                default:
                    return "en";
            }
        }
    }

    /// <summary>
    /// With no instance the setter drops the value and the getter returns null.
    /// </summary>
    public static Sprite ShareBG {
        set {
            if (_instance != null) {
                _instance._shareBG = value;
            }
        }
        get {
            if (_instance != null)
                return _instance._shareBG;
            return null;
        }
    }

    public static Sprite ShareNumber {
        set {
            if (_instance != null) {
                _instance._shareNumber = value;
            }
        }
        get {
            if (_instance != null)
                return _instance._shareNumber;
            return null;
        }
    }

    public static List<Sprite> ShareIcons {
        get {
            if (_instance != null)
                return _instance._shareIcons;
            return null;
        }
    }

    ShareSDK _shareSdk;
    SimpleRPC _rpc;
    SimpleRPC _gameRPC;
    GameMgr _game;
    UIMgr _ui;
    StateMgr _stateMgr;
    AudioMgr _audioMgr;

    bool _isPaused = false;
    /// <summary>
    /// OnPaused fires only when the value actually changes, so losing focus and then pausing (both
    /// give true) triggers it once.
    /// </summary>
    bool IsPaused {
        get { return _isPaused; }
        set {
            if (_isPaused != value) {
                _isPaused = value;
                OnPaused(_isPaused);
            }
        }
    }

    string _unityAdsID;
    Sprite _shareBG;
    Sprite _shareNumber;
    List<Sprite> _shareIcons = new List<Sprite>();
    SystemLanguage _language;

    /// <summary>
    /// Computed and logged on every read. For the QUICK partner the channel type is added
    /// numerically, so an id of "5" with channel type 2 becomes "7"; the id must parse as an
    /// integer.
    /// </summary>
    public string PlatformID {
        get {
            var id = ExportSetting.ParternerID;
            if (id == PlatformIDs.QUICK) {
                id = (int.Parse(id) + DranoZa.Quick.QuickSDK.Instance.ChannelType()).ToString();
            }
            Logger.Log("PlatformID:" + id);
            return id;
        }
    }

    /// <summary>
    /// The instance is stored before Init because Init calls the static Audio property, which
    /// returns null without it; DontDestroyOnLoad keeps the app alive across scene loads.
    /// </summary>
    void Awake() {
        _instance = this;
        DontDestroyOnLoad(gameObject);
        Init();
        Logger.Log("start up app");
    }

    void OnDestroy() {
        _instance = null;
    }

    void OnApplicationQuit() {
        DeInit();
    }

    void Update() {
        _stateMgr.Update();
        _ui.Update();
        _audioMgr.Update();

        _rpc.Update();
        // The Android back button arrives as Escape; it opens a yes/no dialog and quits only on
        // yes.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
            Dialog.ShowYesNo(ClientTextConfig.Dic[0].Value, () => {
                Application.Quit();
            });
        }
    }

    /// <summary>
    /// The game channel is pumped on the fixed timestep, while the main channel is pumped once per
    /// rendered frame in Update.
    /// </summary>
    void FixedUpdate() {
        _stateMgr.FixedUpdate();
        _gameRPC.Update();
    }

    void LateUpdate() {
        _stateMgr.LateUpdate();
    }

    private void Init() {
        // The China location forces Chinese regardless of the device language.
        if (ExportSetting.Location == LocationEnum.China) {
            _language = SystemLanguage.Chinese;
        } else {
            _language = LanguageHelper.GetSystemLanguage();
        }
        Logger.Log("language=" + _language);
        Application.runInBackground = true;
        Application.targetFrameRate = 30;
        Common.Res.ResPath.Init();
        Common.Res.ResPath.InitUpgradeResDic();

        // Taken from GameRoot, so ShareSdk is null if that object has no ShareSDK component.
        _shareSdk = GameRoot.GetComponent<ShareSDK>();

        _game.Init();
        _ui.Init();
        _audioMgr.Init();
        _stateMgr.Init();

        // BOOT is entered only after the managers have been initialized.
        _stateMgr.Enter(EState.BOOT);

        LoadingFrame.Init();
        Dialog.Init();
        ErrorTip.Init();

        // Settings must load first, since the volumes below depend on them.
        PlayerSetting.LoadSetting();

        // A closed setting gives volume 0, otherwise full volume 1.
        Audio.SetBgmVolume(PlayerSetting.MusicClosed ? 0 : 1);
        Audio.SetSeVolume(PlayerSetting.SoundClosed ? 0 : 1);
        OssMgr.Instance.Init("OSS_PASS_KEY_PLACEHOLDER", PlatformID, 10);
        LoginMgr.Instance.Init("LOGIN_PASS_KEY_PLACEHOLDER");

        // Each channel gets its own ClientCmds built around that same channel.
        _rpc.Init(new ClientCmdsInvoker(new ClientCmds(_rpc)));
        _gameRPC.Init(new ClientCmdsInvoker(new ClientCmds(_gameRPC)));
    }

    void OnApplicationFocus(bool focusStatus) {
        // Losing focus counts as paused and regaining it as resumed.
        IsPaused = !focusStatus;
    }

    void OnApplicationPause(bool pauseStatus) {
        IsPaused = pauseStatus;
    }

    void OnPaused(bool pause) {
        _stateMgr.OnPause(pause);
        _rpc.HeartBeatReset();
        // The main heartbeat is always reset; the game channel's only while connected.
        if (_gameRPC.IsConnected) {
            _gameRPC.HeartBeatReset();
        }
    }

    /// <summary>
    /// Both channels disconnect first, then the state machine moves to UNKNOWN before the managers
    /// shut down in their Init order.
    /// </summary>
    private void DeInit() {
        _rpc.Disconnect(true);
        _gameRPC.Disconnect(true);
        _stateMgr.Enter(EState.UNKNOWN);
        _game.DeInit();
        _ui.DeInit();
        _audioMgr.DeInit();
    }

    /// <summary>
    /// Needs a live App instance, since it starts the coroutine on _instance.
    /// </summary>
    public static void LateExcute(float delay, Action onTimeout) {
        _instance.StartCoroutine(_instance.WaitExecute(delay, onTimeout));
    }

    /// <summary>
    /// WaitForSeconds counts scaled time; a null callback is simply skipped.
    /// </summary>
    System.Collections.IEnumerator WaitExecute(float t, Action onTimeout) {
        yield return new WaitForSeconds(t);
        if (null != onTimeout) {
            onTimeout();
        }
    }

}
