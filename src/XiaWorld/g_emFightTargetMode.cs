namespace XiaWorld
{
    /// <summary>
    /// Npc.TargetMode as Npc.CheckEnemyVaild reads it: 0 skips disciples, 1 skips non-disciples,
    /// First (2) takes whatever enemy comes first.
    /// </summary>
    public enum g_emFightTargetMode
    {
        SkipDisciple = 0,
        OnlyDisciple = 1,
        First = 2,
    }
}
