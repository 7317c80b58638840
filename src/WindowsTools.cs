using UnityEngine;

/// <summary>The game's calls into the Windows window manager.</summary>
public static class WindowsTools
{
    /// <summary>Makes the game window borderless at RECT on Windows; there is no native window here, so it does nothing.</summary>
    public static void SetNoFrameWindow(Rect rect)
    {
    }
}
