using UnityEngine;

namespace Game{
    //解锁方式

    public enum UnlockMode : short
    {
        /// <summary>
        /// Values run from 1 to 14 with no gaps. 0 is unnamed, so default(UnlockMode) matches no
        /// mode.
        /// </summary>
        GAMEFAST = 1,////急速模式
        SHARE = 2,
        SETUP = 3,
        GAMEPVP_EXIST  = 4,////存活PVP模式
        STORE_PROP  = 5,//蛋壳商店购买
        ACHIEVEMENT = 6,    //////成就完成度
        RANKING = 7,//排行榜
        STORE_SKIN = 8,//皮肤
        SOCIAL = 9, //社交列表
        GAMEPVP_CONFRONT = 10,////对抗PVP模式
        GAMEPVP_GROUP = 11,////团体PVP模式
        GAMECRAZY = 12,////疯狂模式
        GAMEENDLESS = 13,////无尽模式
        GAMEFRIEND = 14,////欢乐模式
    }
}
