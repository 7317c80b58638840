namespace XiaWorld
{
    /// <summary>
    /// Achievement ids that the code names (AchievementMgr.UnLockAchievement takes them as ints); the
    /// others are passed as literals (2003 to 2047).
    /// </summary>
    public enum g_emAchievementFlag
    {
        /// <summary>A fabao refined at rate 12 or more.</summary>
        Refining2401Rate = 2050,
        /// <summary>A fabao refined at full quality.</summary>
        Refining1UpFab = 2051,
    }
}
