/// <summary>
/// State of the game's stage shared with the player loop.
/// </summary>
public static class StageEngine
{
    /// <summary>Set while the game is on its way out (a quit was asked and not yet cancelled).</summary>
    public static bool beingQuit;
}
