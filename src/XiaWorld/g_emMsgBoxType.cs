namespace XiaWorld
{
    /// <summary>
    /// MsgMgr notice ids for boxes on the map (rows of Settings/Ui/NpcUIEvent.txt), plain ints.
    /// </summary>
    public static class g_emMsgBoxType
    {
        public const int StoneBox = 70;
    }
}
