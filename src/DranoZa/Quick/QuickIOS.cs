/*
 * Implements four QuickSDK operations for iOS. Each passes PLATFORM and, where given, the custom
 * string to a static IOSCaller method. This class does not override any other QuickSDK member.
 */
namespace DranoZa.Quick
{
    internal     class QuickIOS : QuickSDK
    {
        public QuickIOS()
        {
        }
       
        public override void LoginCustom(string customData)
        {
            IOSCaller.LoginCustom(PLATFORM, customData);
        }

        public override void Logout()
        {
            IOSCaller.Logout(PLATFORM);
        }

        public override void RegisterCustom(string customData)
        {
            IOSCaller.RegisterCustom(PLATFORM,customData);
        }

        /// <summary>
        /// Maps to IOSCaller.QuickRegister, not to a method named after this one.
        /// </summary>
        public override void QuickRegisterCustom(string customData)
        {
            IOSCaller.QuickRegister(PLATFORM, customData);
        }
    }
}
