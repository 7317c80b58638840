/// <summary>
/// Events sent through GlobleEvent. The numbers matter: GameWatch registers by number.
/// </summary>
public enum g_emGlobleEventType
{
    None = 0,
    /// <summary>A fog cell opened: (int key, int y).</summary>
    Fog = 1,
    /// <summary>A window opened: (Window).</summary>
    OpenWindow = 2,
    /// <summary>The platform ends the game: ().</summary>
    ModeQuit = 4,
}
