namespace Game
{
    /// <summary>
    /// Rank period sent in request 11114; UIRank maps TogHistory, TogWeek and TogDaily onto these.
    /// </summary>
    public enum RankSession : short
    {
        ShiJian = RankTimeDef.TopPeriodTotal,
        Weekday = RankTimeDef.TopPeriodWeek,
        Today = RankTimeDef.TopPeriodDay,
    }
}
