namespace XiaWorld
{
    /// <summary>
    /// Tutorial task ids of TeachMgr (tier * 10 + step) that the code names.
    /// </summary>
    public enum g_emActivityState
    {
        /// <summary>符箓绘制: a light-body charm painted and equipped on a disciple.</summary>
        LightFuOn = 15,
    }
}
