/*
 * Abstract channel bridge that declares account, payment, stats and share calls for a subclass to
 * implement. Instance creates a QuickAndroid object on first access and registers it with
 * AlrelixSDKCallback under PLATFORM, so results tagged "Quick" are dispatched to it. Callbacks are
 * wired only once Instance has been read for the first time.
 */
using DranoZa;
namespace DranoZa.Quick
{
	/// <summary>
	/// Base for the channel SDK bridge: callbacks arrive through AlrelixSDKCallback keyed by
	/// PLATFORM, so subclasses must report results under this same key.
	/// </summary>
	public abstract class QuickSDK : CallbackHandler, IAccount ,IPay,IStat
	{
		public const string PLATFORM = "Quick";
		
		#region Instance method
		public abstract void SubmitStatData(StatData data);
		public abstract void Login();
		public abstract void LoginCustom(string customData);
		public abstract void Logout();
		public abstract void Exit();
		public abstract bool Share(ShareData shareData);
		public abstract bool ShowAccountCenter();
		public abstract bool IsSupportExit();
		public abstract bool IsSupportAccountCenter();
		public abstract bool IsSupportShare();
		public abstract void RegisterCustom(string customData);
		public abstract void QuickRegisterCustom (string customData);
		public abstract void Pay(PayParams data);
		public abstract void SwitchAccount();
		public abstract int ChannelType();
		#endregion
		
		
		#region Singleton
		private static QuickSDK _instance = null;
		public static QuickSDK Instance
		{
			get 
			{  
				if(_instance == null)
				{
					// The concrete type is always QuickAndroid, whatever the runtime platform, and
					// registration runs only on this first creation.
					_instance =new QuickAndroid();
					AlrelixSDKCallback.Instance.RegCallbackHandler(PLATFORM, _instance );
				}  
				return _instance; 
			} 
		}
		
		#endregion
	}
}
