/*
 * Keeps one instance of each screen, keyed by name, and tracks which ones are active. Init fills
 * the registry and must run before the other calls. Active loads a screen on demand, activates it
 * and records its name; DeActive and DeActiveAll remove names, and Update forwards to every
 * recorded screen. DeInit unloads each screen and empties the registry.
 */
using System;
using System.Collections.Generic;

namespace Game
{
	//活动UI 容器
	public class UIMgr
	{
		// 界面名字映射表
		public const string UI_LOGIN = "Login";
		public const string UI_HALL = "Hall";
		public const string UI_JOYSTACK = "Joystack";
		public const string UI_GAME = "Game";
		public const string UI_SET_UP = "SetUp";
		public const string UI_SHARE = "Share";
		public const string UI_PVP_MODE = "PvpMode";
		public const string UI_ENDLESS_MODE = "EndlessMode";
		public const string UI_FRIENDLY_MODE = "FriendlyMode";
		public const string UI_CRAZY_MODE = "CrazyMode";
		public const string UI_NOTICE = "Notice";
		public const string UI_MATCH_RESULT = "MatchResult";
		public const string UI_MATCH_ABORT = "MatchAbort";
		public const string UI_MATCH_RANK = "MatchRank";
		public const string UI_INFO = "Info";
		public const string UI_RANK = "Rank";
		public const string UI_STORE = "Store";
		public const string UI_CHOOSE_ICON = "ChooseIcon";
		public const string UI_ACHIEVE_MENT = "AchieveMent";
		public const string UI_MONEY_BAR = "MoneyBar";
		public const string UI_SOCIAL = "Social";
		public const string UI_SOCIAL_SEARCH = "SocialSearch";
		public const string UI_SOCIAL_SHAKE = "SocialShake";
		public const string UI_SOCIAL_RADAR = "SocialRadar";
		public const string UI_SOCIAL_CONSTELLATION = "SocialConstellation";
		public const string UI_SIMPLE_INFO = "SimpleInfo";
		public const string UI_BUY_INSTRUMENTS = "BuyInstruments";
		public const string UI_LEVEL_UP = "Levelup";

		// 界面集合
		private Dictionary<string, BaseUI> _uiDic = new Dictionary<string, BaseUI>();
		// 活动的UI
		private HashSet<string> _activeSet = new HashSet<string>();
		//临时 Hash
		private HashSet<string> _tempSet = new HashSet<string>();

		//初始化 每个UI的实例
		public  void Init()
		{
			//登陆
			_uiDic.Add(UI_LOGIN, new UILogin());
			//大厅
			_uiDic.Add(UI_HALL, new UIHall());
			//摇杆
			_uiDic.Add(UI_JOYSTACK, new UIJoystack());
			//游戏 
			_uiDic.Add(UI_GAME, new UIGame());
			//菜单
			_uiDic.Add(UI_SET_UP, new UISetUp());
			//成就
			_uiDic.Add(UI_ACHIEVE_MENT, new UIAchieveMent());
			//分享
			_uiDic.Add(UI_SHARE, new UIShare());
			//对战模式
			_uiDic.Add(UI_PVP_MODE, new UIPvpMode());
			//无尽模式
			_uiDic.Add(UI_ENDLESS_MODE, new UIEndlessMode());
			//友谊模式
			_uiDic.Add(UI_FRIENDLY_MODE, new UIFriendlyMode());
			//疯狂模式
			_uiDic.Add(UI_CRAZY_MODE, new UICrazyMode());
			//公告
			_uiDic.Add(UI_NOTICE, new UINotice());
			//游戏结束
			_uiDic.Add(UI_MATCH_RESULT, new UIMatchResult());
			//中段对局
			_uiDic.Add(UI_MATCH_ABORT, new UIMatchAbort());
			//游戏排行榜
			_uiDic.Add(UI_MATCH_RANK, new UIMatchRank());
			//玩家信息
			_uiDic.Add(UI_INFO, new UIInfo());
			//枪神榜
			_uiDic.Add(UI_RANK, new UIRank());
			//商店界面
			_uiDic.Add(UI_STORE, new UIStore());
			//选择头像界面
			_uiDic.Add(UI_CHOOSE_ICON, new UIChooseIcon());
			//金钱栏界面
			_uiDic.Add(UI_MONEY_BAR, new UIMoneyBar());
            // Dictionary.Add throws on a duplicate key, so Init can run again only after DeInit
            // has cleared the registry.
            _uiDic.Add(UI_SOCIAL, new UISocial());
			_uiDic.Add(UI_SOCIAL_SEARCH, new UISocialSearch());
			_uiDic.Add(UI_SOCIAL_SHAKE, new UISocialShake());
			_uiDic.Add(UI_SOCIAL_RADAR, new UISocialRadar());
			_uiDic.Add(UI_SOCIAL_CONSTELLATION, new UISocialConstellation());
			_uiDic.Add(UI_SIMPLE_INFO, new UISimpleInfo());
			//添加购买道具界面
			_uiDic.Add(UI_BUY_INSTRUMENTS, new UIBuyInstruments());
			//添加升级界面
			_uiDic.Add(UI_LEVEL_UP, new UILevelup());

		}

		//活动
		public  BaseUI Active(string uiName)
		{
			// An unknown name is logged and yields null, so callers must handle a null result.
			if (!_uiDic.ContainsKey(uiName))
			{
				Common.Log.Logger.Error("invalid ui name on acitve, name=" + uiName);
				return null;
			}
			// Load can finish in a callback, as UIMatchResult's bundle load does, so Obj may still
			// be null when Active runs; the overrides shown check Obj before tweening.
			if (!_uiDic[uiName].Obj)
			{
				_uiDic[uiName].Load();
			}
			_uiDic[uiName].Active();

			// The set ignores repeats, so activating a screen twice does not make Update call it
			// twice.
			_activeSet.Add(uiName);

			return _uiDic[uiName];
		}

		public BaseUI GetUI(string uiName)
		{
			if (!_uiDic.ContainsKey(uiName))
			{
				Common.Log.Logger.Error("invalid ui name on acitve, name=" + uiName);
				return null;
			}
			return _uiDic[uiName];
		}

		public  void DeActive(string uiName, bool unload = false)
		{
			if (!_uiDic.ContainsKey(uiName))
			{
				Common.Log.Logger.Error("invalid ui name on acitve, name=" + uiName);
				return;
			}
			BaseUI ui = _uiDic[uiName];
			// Only an active screen is deactivated, but its name is removed and the optional
			// unload happens either way.
			if (ui.IsActived)
			{
				ui.DeActive();
			}
			_activeSet.Remove(uiName);
			if (unload)
			{
				ui.Unload();
			}
		}

		public  void DeActiveAll(params string[] excludes)
		{
			// The reused set holds the excluded names. For example, DeActiveAll(UI_MONEY_BAR)
			// closes every other screen and leaves the money bar as it was.
			_tempSet.Clear();

			for (int i = 0; i < excludes.Length; i++)
			{
				_tempSet.Add(excludes[i]);
			}

			foreach (var kvp in _uiDic)
			{
				if (!_tempSet.Contains(kvp.Key))
				{
					if (kvp.Value.IsActived)
					{
						kvp.Value.DeActive();
					}
					_activeSet.Remove(kvp.Key);
				}
			}
		}

		public  void DeInit()
		{
			// 卸载所有的UI
			foreach (var kvp in _uiDic)
			{
				kvp.Value.Unload();
			}
			// 清空所有的UI
			_uiDic.Clear();
		}

		public  void Update()
		{
			// Only names recorded by Active are visited, so a screen gets Update calls from its
			// activation until DeActive or DeActiveAll removes it.
			foreach (string uiName in _activeSet)
			{
				_uiDic[uiName].Update();
			}
		}
	}
}
