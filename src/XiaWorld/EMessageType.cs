namespace XiaWorld
{
    /// <summary>
    /// Ids of MessageMgr messages that the code names under this name (more of them are in
    /// g_emMessage); clear of the ids passed as literals and of g_emMessage's.
    /// </summary>
    public static class EMessageType
    {
        public const int ThingAttacked = 69;
    }
}
