namespace XiaWorld
{
    /// <summary>
    /// Help tip ids (UILogicMgr.ShowMiniHelp) as plain ints, for the calls that pass them uncast.
    /// </summary>
    public static class g_emMiniHelpType
    {
        /// <summary>The first attack on the school.</summary>
        public const int Enter = 52;
    }
}
