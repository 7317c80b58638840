namespace XiaWorld
{
    /// <summary>
    /// MessageMgr message ids that MessageMgr itself treats specially. MsgClearCount to
    /// MsgGetHelpCount is a range of ids: every id between them is a counting notice.
    /// </summary>
    public enum g_MsgTables
    {
        MsgInFight = 80,
        MsgBagMoveError = 81,
        MsgClearCount = 82,
        MsgGetHelpCount = 83,
    }
}
