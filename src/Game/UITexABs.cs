namespace Game
{
	// AssetBundle 名指向的内容为UI专用图集
	public class UITexABs
	{
		// 多个界面公共资源
		public const string AB_COMMON = "sprites/ui/common.bundle";

		// 成就界面
		public const string AB_ACHIEVEMent = "sprites/ui/achievement.bundle";

		// 大厅界面
		public const string AB_HALL = "sprites/ui/hall.bundle";

		// 游戏内界面
		public const string AB_GAME = "sprites/ui/game.bundle";

		// 商城
		public const string AB_STORE = "sprites/ui/store.bundle";

		//设置
		public const string AB_SETTING = "sprites/ui/setting.bundle";

		//分享
		public const string AB_SHARE = "sprites/ui/share.bundle";

		// 模式
		public const string AB_BATTLEMODE = "sprites/ui/battlemode.bundle";

		// 对局结束
		public const string AB_MATCH_RESULT = "sprites/ui/matchresult.bundle";

		// 社交
		public const string AB_SOCIAL = "sprites/ui/social.bundle";

		// 升级图
		public const string AB_LEVEL_UP = "sprites/ui/Levelup.bundle";
	}
}
