namespace XiaWorld
{
    /// <summary>
    /// Ids of MsgMgr alerts (Settings/Ui/NpcUIEvent.txt rows) that the code names; clear of the
    /// ids it passes as literals (1 to 57).
    /// </summary>
    public static class MESSAGE
    {
        public const int MSG_FIGHTBODY_ATTACKED = 60;
    }
}
