namespace XiaWorld
{
    /// <summary>
    /// Ids of MessageMgr messages (the message table rows) that the code names. They are plain ints,
    /// as MessageMgr.AddMessage and RemoveMessage take them, so they can be passed with or without a
    /// cast; the numbers stay clear of the ids the code passes as literals (6 to 58).
    /// </summary>
    public static class g_emMessage
    {
        public const int Yining_Grab = 60;
        public const int ToolYining_Chop = 61;
        public const int ToolYining_Mining = 62;
        public const int ToolYining_receive = 63;
        public const int NpcDeepen = 64;
        public const int NpcMoodLow = 65;
        public const int NpcMoodCritical = 66;
        public const int NpcMoodCriticalClear = 67;
        public const int Nick_p = 68;
    }
}
