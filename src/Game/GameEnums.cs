/*
 * Small enums for gender, game mode, control mode, and social relations and actions. Explicit
 * values, not declaration order, fix their numbers.
 */
using Common.Res;
using Common.Net;

namespace Game
{
    public enum Gender : int
    {
        OTHER = 0,
        MALE = 1,
        FEMALE = 2,
    }

    public enum GameMode : short
    {
        ENDLESS = 0,
        PVP = 1,
        FRIENDLY = 2,
        CRAZY = 3,
        /// <summary>
        /// No member has value 4, so LOCAL is 5.
        /// </summary>
        LOCAL = 5,
    }
  
    public enum ControlMode
    {
        ARROW_MODE = 0, //方向键 3D
        CLASSIC_MODE = 1,
        JOYSTICK_MODE = 2,//杆子
    }

    public enum SocialTypeEnum{
        UNKNOWN = 0,
        Follow = 1,
        Fans = 2,//粉丝
        Against = 3,//仇人
        Black = 4,//黑名单
        Friend = 5,//好友
    }
    public enum SocialAddEnum{
        Follow = 1, //关注
        UnFllow = 2,//取消关注
        /// <summary>
        /// Black is 3 here but 4 in SocialTypeEnum, so the two enums' numbers can't be swapped.
        /// </summary>
        Black = 3,//加入黑名单
        UnBlack = 4, //移除黑名单
        Like = 5,//赞
    }
    
}
