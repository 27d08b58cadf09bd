/*
 * Seven steps with implicit values, from BOOT at 0 to ERROR at 6.
 */
namespace Game
{
    internal enum OssStep
    {
        BOOT,
        VERSION,
        PATCH,
        SERVER_LIST,
        ADS,
        NOTICE,
        ERROR
    }
}
