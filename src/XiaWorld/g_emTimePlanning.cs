namespace XiaWorld
{
    public enum g_emTimePlanning
    {
        None,
        Sleep,
        Eat,
        Practice,
        Rest,
        Free,
        Event,
        /// <summary>
        /// Count serves as a size or loop bound; add new entries before it.
        /// </summary>
        Count
    }
}
