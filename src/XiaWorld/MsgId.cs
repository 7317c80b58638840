namespace XiaWorld
{
    /// <summary>
    /// MessageMgr message ids named by the modifiers.
    /// </summary>
    public static class MsgId
    {
        /// <summary>A spirit's time is over and it leaves: branch 1 of the row whose branch 0 tells
        /// its coming (old message 55; row 55 is the lair's warning).</summary>
        public const int SpiritOver = 14;
    }
}
