namespace XiaWorld
{
    /// <summary>
    /// Ids of the npc notices of MsgMgr (rows of Settings/Ui/NpcUIEvent.txt) that the code names.
    /// Plain ints as MsgMgr.AddMsg takes them; clear of the literal ids the code passes (1 to 57).
    /// </summary>
    public static class g_emMsgType
    {
        public const int Npc_Moods = 60;
        public const int NpcDeepen = 61;
        public const int NpcMoodLow = 62;
        public const int NpcMoodCritical = 63;
        public const int NpcMoodCriticalClear = 64;
        public const int EScriptPopUpItem = 65;
    }
}
