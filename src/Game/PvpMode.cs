/*
 * Three PVP variants stored as short, with values 0 to 2.
 */
namespace Game{

    //PVP模式

    public enum PvpMode : short
    {
        PVP = 0,
        GVG = 1,
        RVB = 2,
    }
}
