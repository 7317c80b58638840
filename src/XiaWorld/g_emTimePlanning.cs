namespace XiaWorld
{
    public enum g_emTimePlanning
    {
        None,
        Sleep,
        Eat,
        Practice,
        /// <summary>
        /// Count serves as a size or loop bound; add new entries before it.
        /// </summary>
        Count
    }
}
