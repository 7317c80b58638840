namespace XiaWorld
{
    /// <summary>
    /// MessageMgr message ids for whole kinds of notice (mood swings, a thing's own notice), plain
    /// ints like g_emMessage, each a row of Settings/Ui/NpcUIEvent of its own.
    /// </summary>
    public static class g_emMessageType
    {
        public const int Npc_Moods = 80;
        public const int Thing = 81;
    }
}
