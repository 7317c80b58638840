namespace XiaWorld
{
    /// <summary>
    /// Ids of game events (GameEventMgr.TriggerEvent) that the code names; the others are passed as
    /// literals (10005 to 10032).
    /// </summary>
    public enum g_emGameEventType
    {
        /// <summary>A sensed gong has been fully grasped.</summary>
        SenseGongFinish = 10040,
    }
}
