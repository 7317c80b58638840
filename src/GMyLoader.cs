using FairyGUI;

/// <summary>
/// The game's loader, registered for every GLoader: it takes, besides package urls, files named
/// by "file://" urls (mod previews and pictures).
/// </summary>
public class GMyLoader : GLoader
{
}
