namespace Game
{
    /// <summary>
    /// MapConf.SubType of a PvP match, as PvpMode sends it: 1 is the team fight (GVG, group
    /// standings) and 2 the two-side kill race (RVB, rival board).
    /// </summary>
    public enum EMatchSubType
    {
        GROUP_KILL = 1,
        KILL = 2,
    }
}
