/*
 * Three speeds stored as short: SLOW 0, NORMAL 1, FAST 2.
 */
namespace Game{

    //加速模式

    public enum SpeedMode : short
    {
        SLOW = 0,
        NORMAL = 1,
        FAST = 2,
    }
}
