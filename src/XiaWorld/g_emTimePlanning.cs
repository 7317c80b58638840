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
        Count,
        /// <summary>
        /// A time kept for an event; the hour plan offers no such entry, so no hour has it.
        /// </summary>
        Event = 100,
    }
}
