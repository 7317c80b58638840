namespace XiaWorld
{
    /// <summary>
    /// Ids of MessageMgr messages that the code names under this name; clear of the ids passed as
    /// literals, of g_emMessage's and of EMessageType's.
    /// </summary>
    public static class MsgId
    {
        public const int SpiritOver = 70;
    }
}
