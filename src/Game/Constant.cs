/*
 * Holds the game's shared constants as static classes of compile-time values and read-only
 * statics, plus five text getters that choose a localized string from App.Language. The getters
 * read App.Language on every access, so a caller that stores the returned string keeps the
 * language that was current when it read it. The classes after Constant hold no state and only map
 * names to numeric or string identifiers. Those values only mean something when they match the
 * data they are compared against, so changing one means changing that data too.
 */
using System;
using UnityEngine;
using System.Text;


namespace Game
{
	public class Constant
	{

		/// <summary>
		/// Each array is built once from UTF-8 and holds eight bytes, because both strings are
		/// eight ASCII characters. readonly fixes only the reference, so every user shares the same
		/// array and must not write into it.
		/// </summary>
		public static readonly byte[] RPC_KEY = Encoding.UTF8.GetBytes("RPC_KEY0");
		public static readonly byte[] CONF_KEY = Encoding.UTF8.GetBytes("CONF_KEY");

		/// <summary>
		/// Chinese and ChineseSimplified share the simplified text and ChineseTraditional gets its
		/// own. Every other language falls through to the English default, and the same three-way
		/// split repeats in each getter below.
		/// </summary>
		public static string CONNECTING_TIP{
			get{
				switch (App.Language) {
				case SystemLanguage.ChineseSimplified:
				case SystemLanguage.Chinese:
					return "读取中...";
				case SystemLanguage.ChineseTraditional:
					return "讀取中...";
				default:
					return "Loading...";
				}}
		}
		public static string LOADING_TIP{
			get{
				switch (App.Language) {
				case SystemLanguage.ChineseSimplified:
				case SystemLanguage.Chinese:
					return "正在加载中...";
				case SystemLanguage.ChineseTraditional:
					return "正在加載中...";
				default:
					return "Loading...";
				}}
		}

		public static string UPGRADE_TIP{
			get{
				switch (App.Language) {
				case SystemLanguage.ChineseSimplified:
				case SystemLanguage.Chinese:
					return  "检查到版本更新，点击前往";
				case SystemLanguage.ChineseTraditional:
					return  "檢查到版本更新，點擊前往";
				default:
					return "Found new version, click OK to update.";
				}
			}
		}

		public static string NET_ERROR_TIP{
			get{
				switch (App.Language) {
				case SystemLanguage.ChineseSimplified:
				case SystemLanguage.Chinese:
					return "网络异常，点击确认重试";
				case SystemLanguage.ChineseTraditional:
					return "網絡異常，點擊確認重試";
				default:
					return "Connect error, click OK to reconnect.";
				}
			}
		}

		/// <summary>
		/// Returns a format string, not finished text: callers fill {0} through string.Format, so
		/// the version text passed as the argument replaces the placeholder in whichever language
		/// was chosen.
		/// </summary>
		public static string VERSION_TIP{
			get{
				switch (App.Language) {
				case SystemLanguage.ChineseSimplified:
				case SystemLanguage.Chinese:
					return "版本号：{0}";
				case SystemLanguage.ChineseTraditional:
					return "版本號：{0}";
				default:
					return "Version: {0}";
				}
			}
		}

		public const float INTERVAL = 0.1f;
 
		public const string PREFABS_PATH = "Prefabs/";
		public const string SNAKE_PREFAB_NAME = "Snake.prefab";
 
		/// <summary>
		/// PIXELS2UNIT is 1/100, so multiplying a pixel count by it gives 100 pixels per unit; for
		/// example, 128 pixels times 0.01 gives 1.28.
		/// </summary>
		public const float PIXELS2SCALE = 128f;
		public const float PIXELS2UNIT = 0.01f;


		/// <summary>
		/// These are declared float although written as integers, so dividing by them gives
		/// fractional results without a cast. The pair has a 1136 / 640 = 1.775 aspect ratio.
		/// </summary>
		public const float SCREEN_WIDTH = 1136;
		public const float SCREEN_HEIGHT = 640;

		/// <summary>
		/// Both offsets share x and z, and BUFF_OFFSET sits 0.3 lower on y than NAME_OFFSET.
		/// </summary>
		public static readonly Vector3 NAME_OFFSET = new Vector3 (0, -0.5f, -1);
		public static readonly Vector3 BUFF_OFFSET = new Vector3 (0, -0.8f, -1);

		public const float SMOOTHTIME = 0.01f;
		public const float JOYSTACK_INTERVAL_SLOW = 0.5f;
		public const float JOYSTACK_INTERVAL_FAST = 0.2f;
		public const float CAME_BASE_SIZE = 3.6f;
		/// <summary>
		/// 5 and 0 equal the indices of Unity's built-in UI and Default layers.
		/// </summary>
		public const int UI_CAME = 5;
		public const int DEFAULT_CAME = 0;


		public const string BAIDU_CREATE_URL = "http://dwz.cn/create.php";
		public const string SINA_CREATE_URL = "http://api.t.sina.com.cn/short_url/shorten.json";
		public const string CHANCE_PUBLISHER_ID = "YOUR_CHANCE_PUBLISHER_ID";
		public const string CHANCE_PLACEMENT_ID = "YOUR_CHANCE_PLACEMENT_ID";
		public const int SCENE_GRIDE_SIZE = 256;
		public const string AUDIO_BUNDLE_NORMAL = "audio/normal.bundle";
		public const string AUDIO_BUNDLE_KILL = "audio/killtip.bundle";
		public const int SERVER_PAGE_ROWS = 10;
		public const string OSS_KEY = "OSS_KEY_PLACEHLD";
		public const string LOGIN_KEY = "LOGIN_KEY_PLCHLD";
		public const int IMAGENUM_SIZE = 36;


		/// <summary>
		/// Ends with a slash so a file name such as SHARE_BG_NAME can be appended directly. It is
		/// static readonly rather than const, so other assemblies read it at run time instead of
		/// copying it at compile time.
		/// </summary>
		public static readonly string IMAGEPATH = "/mnt/sdcard/DCIM/Camera/";
		public const string SHARE_BG_NAME = "ShareBG.png";
		public const string SHARE_ICON_NAME = "ShareIcon.png";
		public const string DEVICE_ID = "android";
	}
	
	/// <summary>
	/// The values are sparse (8, 9, 23, 24, 26, 28, 31 to 33), so look entries up by value and do
	/// not treat these numbers as a dense array index.
	/// </summary>
	public class GlobalConfIDs
	{
		public const int SPEED = 8;
		public const int SPEED_UP = 9;//加速比例
		public const int MAP_WIDTH = 23;
		public const int MAP_HEIGHT = 24;
		public const int CAME_SIZE = 26;
		public const int MAX_ANGLE_PER_SECOND = 28;
		public const int MIN_FOOD_RADIUS = 31;//食物掉落最小半径
		public const int MAX_FOOD_RADIUS = 32;//食物掉落最大半径
		public const int MAX_FOOD_RES = 33;//食物分解最大数量
	}

	/// <summary>
	/// Default string equality is case-sensitive, so each value must match the stored text
	/// character for character, not just the member name.
	/// </summary>
	public class LoginPIDs
	{
		public const string DEVICE = "Device";
		public const string ALRELIX = "Alrelix";
		public const string WEIBO = "Weibo";
		public const string WEIXIN = "Weixin";
		public const string QQ = "QQ";
		public const string FACEBOOK = "Facebook";
		public const string TWITTER = "Twitter";
		public const string GOOGLE_PLUS = "GooglePlus";
		public const string QUICK = "Quick";
		public const string YINGYONGBAO = "YingYongBao";
		public const string HUAWEI = "Huawei";
		public const string XIAOMI = "Xiaomi";
		public const string MEIZU = "Meizu";
		public const string OPPO = "Oppo";
		public const string VIVO = "Vivio";
		public const string UC = "UC";
	}
	/// <summary>
	/// These IDs are numeric strings, so they compare as text: "100" does not equal "0100" or the
	/// integer 100.
	/// </summary>
	public class PlatformIDs
	{
		public const string TEST = "1";
		public const string TAPTAP = "2";
		public const string YINGYONGBAO = "3";
		public const string APP_STORE_CN = "100";
		public const string APP_STORE_OS = "101";
		public const string GOOGLE_PLAY_OS = "102";
		public const string BANSHU = "999";
		public const string QUICK = "1000";
	}
	/// <summary>
	/// These use a separate numbering from PlatformIDs even where member names repeat; for example,
	/// YINGYONGBAO is "3" there and "1032" here, so the two classes cannot be swapped.
	/// </summary>
	public class QuickPlatIDs
	{
		public const string YINGYONGBAO = "1032";
		public const string UC = "1009";
		public const string XIAOMI = "1015";
		public const string VIVO = "1017";
		public const string OPPO = "1023";
		public const string HUAWEI = "1024";
		public const string MEIZU = "1070";
	}
	/// <summary>
	/// Codes fall into two bands, 1 to 9 for share targets and 101 to 106 for ad and banner events,
	/// and all fit in a short.
	/// </summary>
	public class StatDef
	{
		public const short SHARE_WEICHAT = 1;
		public const short SHARE_WEICHAT_FAVORITES = 2;
		public const short SHARE_WEICHAT_MOMENTS = 3;
		public const short SHARE_QQ = 4;
		public const short SHARE_QZONE = 5;
		public const short SHARE_WEIBO = 6;
		public const short SHARE_FACEBOOK = 7;
		public const short SHARE_GOOGLE_PLUS = 8;
		public const short SHARE_TWITTER = 9;
		public const short REQ_ADS = 101;
		public const short SKIP_ADS = 102;
		public const short FINISH_ADS = 103;
		public const short ERROR_ADS = 104;
		public const short SHOW_BANNER = 105;
		public const short CLICK_BANNER = 106;
		


	}
	public class RankTimeDef
	{
		public const short TopPeriodTotal = 1;
		public const short TopPeriodDay = 2;
		public const short TopPeriodWeek = 3;
	}
	public class RankTypeDef
	{
		public const short TopKindLength = 1;
		public const short TopKindScore = 2;
		public const short TopKindConKill = 3;
		public const short TopKindmatchKill = 4;
		public const short TopKindMoney = 5;
		public const short TopKindItem = 6;
		public const short TopKindShare = 7;
		public const short TopKindLike = 8;
	}
    /// <summary>
    /// Item IDs start at 10001, above every other code in this file.
    /// </summary>
    public class ItemDef
    {
		public const int DIAMOND = 10001;
		public const int COIN = 10002;
		public const int SCORE = 10003;
    }
}
