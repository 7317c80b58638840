namespace XiaWorld
{
    /// <summary>
    /// The error GameWatch.Error holds while a world is created or loaded; None means all went well.
    /// </summary>
    public enum g_emGameError
    {
        None = 0,
        LoadFail,
    }
}
