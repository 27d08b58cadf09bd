/*
 * Nine report kinds; COUNT is 9, the number of members before it.
 */
namespace Game
{
    internal enum ReportEnum
    {
        ONLINE,
        TOTAL_SCORE,
        MAX_LIVE_TIME,
        MAX_LENGTH,
        CON_KILL,
        MATCH_KILL,
        ACHIEVE,
        TOTAL_AWARDS,
        TOTAL_ITEMS,
        COUNT
    }
}
