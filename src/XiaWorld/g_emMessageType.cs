namespace XiaWorld
{
    /// <summary>
    /// MessageMgr message ids for whole kinds of notice (mood swings, a thing's own notice), plain
    /// ints like g_emMessage.
    /// </summary>
    public static class g_emMessageType
    {
        public const int Npc_Moods = 70;
        public const int Thing = 71;
    }
}
