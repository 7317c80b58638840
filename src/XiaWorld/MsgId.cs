namespace XiaWorld
{
    /// <summary>
    /// MessageMgr message ids named by the modifiers. A notice keeps the id it has in the old
    /// message system (MsgMgr), as MessageShowKind does.
    /// </summary>
    public static class MsgId
    {
        /// <summary>A spirit's time is over and it leaves (old message 55).</summary>
        public const int SpiritOver = 55;
    }
}
