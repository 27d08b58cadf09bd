/*
 * Enums shared across a plugin boundary: ResultCode tags the kind of callback result, and the two
 * banner enums give a banner's screen anchor and a direction to move it.
 */
namespace AidTools
{
    /// <summary>
    /// Every member has an explicit integer from 1 to 11, so each meaning depends on the number
    /// itself, not on the member's position.
    /// </summary>
    public enum ResultCode : int //注意保持和C#工程和iOS工程中代码一致
    {

        /**
         * 初始化成功
         */
        CODE_INIT_SUCCESS = 1,

        /**
         * 尝试初始化失败，请增加尝试的次数
         */
        CODE_INIT_FAIL = 2,

        /**
         * 保存到相册回调（0成功，1失败，2用户拒绝）
         */
        CODE_SAVE_PHOTO = 3,

        /**
         * 复制到剪贴板回调
         */
        CODE_COPY_TEXT_TO_CLIPBOARD = 4,

        /**
        * 从剪贴板获取文本回调
        */
        CODE_GET_TEXT_FROM_CLIPBOARD = 5,

        /**
        * 扫描器扫描回调message
        */
        CODE_ON_SCANNERMESSAGE = 6,

        /**
        * 扫描器扫描回调error
        */
        CODE_ON_SCANNEREVENT = 7,

        /**
        * 静态解码
        */
        CODE_ON_DECODERMESSAGE = 8,

        /// <summary>
        /// 展示banner广告
        /// </summary>
        CODE_AD_BANNER_MESSAGE = 9,

        /// <summary>
        /// 展示插屏广告
        /// </summary>
        CODE_AD_INTERSTITIAL_MESSAGE = 10,

        /// <summary>
        /// 展示视频广告
        /// </summary>
        CODE_AD_VIDEO_MESSAGE = 11
    }

    /// <summary>
    /// Members count up from 0 in the order listed: the three top anchors from left to right, then
    /// the three bottom anchors in the same order.
    /// </summary>
    public enum BannerPosition
    {
        BannerPosition_LeftTop = 0,
        BannerPosition_TopCenter,
        BannerPosition_RightTop,
        BannerPosition_LeftBottom,
        BannerPosition_BottomCenter,
        BannerPosition_RightBottom
    }

    public enum BannerMoveDirection
    {
        /// <summary>
        /// Null is 0, the value a field of this type holds when it is never assigned.
        /// </summary>
        BannerMoveDirection_Null = 0,
        BannerMoveDirection_Up,
        BannerMoveDirection_Down,
        BannerMoveDirection_Left,
        BannerMoveDirection_Right
    }
}
