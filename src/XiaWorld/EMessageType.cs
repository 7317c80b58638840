namespace XiaWorld
{
    /// <summary>
    /// MessageMgr message ids for notices about things, plain ints like g_emMessageType.
    /// </summary>
    public static class EMessageType
    {
        /// <summary>A player's thing (not a person) is under attack; the same id as MESSAGE.MSG_FIGHTBODY_ATTACKED.</summary>
        public const int ThingAttacked = 72;
    }
}
