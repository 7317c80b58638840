namespace XiaWorld
{
    /// <summary>
    /// Need levels (NpcNeeds.GetNeedLevel, from 1 up) that a practice try compares against.
    /// </summary>
    public enum g_emTryStudyLimitNeedLevel
    {
        None = 0,
        Low = 1,
        Normal = 2,
        High = 3,
    }
}
