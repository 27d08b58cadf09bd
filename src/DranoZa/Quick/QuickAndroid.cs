/*
 * Implements QuickSDK on Android by forwarding each operation to a same-named method on the
 * current Unity activity through AndroidCaller.SDKCall. Every call passes PLATFORM first. Where
 * needed it adds a custom string or an object serialized with ToJsonStr. Because SDKCall logs
 * exceptions and returns default, methods that return a value report false or 0 when the Java call
 * fails.
 */
namespace DranoZa.Quick
{
    internal   class QuickAndroid : QuickSDK
    {
        public QuickAndroid()
        {
        }

        /// <summary>
        /// The stats object is sent as one JSON string, not as separate arguments.
        /// </summary>
        public override void SubmitStatData(StatData data)
        {
            AndroidCaller.SDKCall("submitGameData", PLATFORM, data.ToJsonStr());
        }

        public override void Login()
        {
            AndroidCaller.SDKCall("login", PLATFORM);
        }

        public override void LoginCustom(string customData)
        {
            AndroidCaller.SDKCall("loginCustom", PLATFORM, customData);
        }

        public override void Logout()
        {
            AndroidCaller.SDKCall("logout", PLATFORM);
        }

        public override void Exit()
        {
            AndroidCaller.SDKCall("exit", PLATFORM);
        }

        public override void RegisterCustom(string customData)
        {
            AndroidCaller.SDKCall("registerCustom", PLATFORM, customData);
        }

        public override void QuickRegisterCustom(string customData)
        {
            AndroidCaller.SDKCall("quickRegisterCustom", PLATFORM, customData);
        }

        /// <summary>
        /// Sends the whole PayParams as JSON and returns at once. The outcome comes back separately
        /// as a result code that CallbackHandler dispatches.
        /// </summary>
        public override void Pay(PayParams data)
        {
            AndroidCaller.SDKCall("pay", PLATFORM, data.ToJsonStr());
        }

        /// <summary>
        /// Returns false both when the native side declines and when the Java call throws.
        /// </summary>
        public override bool Share(ShareData shareData)
        {
            return AndroidCaller.SDKCall<bool>("share", PLATFORM, shareData.ToJsonStr());
        }

        public override bool ShowAccountCenter()
        {
            return AndroidCaller.SDKCall<bool>("showAccountCenter", PLATFORM);
        }

        /// <summary>
        /// A false result can also mean the query itself failed, not only that exit is unsupported.
        /// </summary>
        public override bool IsSupportExit()
        {
            return AndroidCaller.SDKCall<bool>("isSupportExit", PLATFORM);
        }

        public override bool IsSupportAccountCenter()
        {
            return AndroidCaller.SDKCall<bool>("isSupportAccountCenter", PLATFORM);
        }

        public override bool IsSupportShare()
        {
            return AndroidCaller.SDKCall<bool>("isSupportShare", PLATFORM);
        }

        public override void SwitchAccount()
        {
            AndroidCaller.SDKCall("switchAccount", PLATFORM);
        }

		/// <summary>
		/// Returns 0 when the Java call throws, which can't be told apart from a real channel type
		/// of 0.
		/// </summary>
		public override int ChannelType ()
		{
			return AndroidCaller.SDKCall<int>("channelType", PLATFORM);
		}
    }
}
