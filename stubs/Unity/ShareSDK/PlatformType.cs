// Stands in for ShareSDK's platform and response enums (cn.sharesdk.unity3d): the platforms the game
// signs in with or shares to, and the states a ShareSDK answer can report.
namespace cn.sharesdk.unity3d
{
    public enum PlatformType
    {
        SinaWeibo,
        QZone,
        Facebook,
        Twitter,
        GooglePlus,
        WeChat,
        WeChatMoments,
        WeChatFavorites,
        QQ,
    }

    public enum ResponseState
    {
        Success,
        Fail,
        Cancel,
    }

    /// <summary>The shape of the handlers the game registers on <see cref="ShareSDK"/>.</summary>
    public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, System.Collections.Hashtable result);
}
