namespace XiaWorld
{
    /// <summary>
    /// Message ids of the old message system (MsgMgr.AddMsg), used while MessageMgr.UseOldMessage
    /// is set.
    /// </summary>
    public static class MESSAGE
    {
        /// <summary>A player's thing is under attack; the same notice as EMessageType.ThingAttacked.</summary>
        public const int MSG_FIGHTBODY_ATTACKED = 72;
    }
}
