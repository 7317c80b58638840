namespace XiaWorld
{
    /// <summary>
    /// Ids of the little help tips (UILogicMgr.ShowMiniHelp) that the code names; the others are
    /// passed as literals (2 to 37).
    /// </summary>
    public enum g_emMiniHelp
    {
        NpcMoodLow = 50,
        NpcMoodCors = 51,
    }
}
