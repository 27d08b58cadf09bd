namespace Game
{
    /// <summary>
    /// Rank kind sent in request 11114 and echoed as TopListWrap.Kind. UIRank maps its sub-toggles
    /// by position onto the first seven (TogLen, TogScore, TogItem, TogShare, TogFans, TogKillCon,
    /// TogKillMatch), so each takes the RankTypeDef value of its toggle; KillCon is never
    /// requested and takes the one value left.
    /// </summary>
    public enum RankKind : short
    {
        Total = RankTypeDef.TopKindLength,
        SingleScore = RankTypeDef.TopKindScore,
        KillTotal = RankTypeDef.TopKindItem,
        ChampionRich = RankTypeDef.TopKindShare,
        ChampionWeekend = RankTypeDef.TopKindLike,
        RichMan = RankTypeDef.TopKindConKill,
        BigRichMan = RankTypeDef.TopKindmatchKill,
        KillCon = RankTypeDef.TopKindMoney,
    }
}
