/// <summary>
/// The tags of a workshop mod, saved as their names. 1 to 11 are the tags a player picks and
/// filters by (1, Reincarnation, is also the one open type of the OtherWorld view); OtherWorld
/// marks OtherWorld content, Language is offered on Steam only, and ExcludeRealmsHeaven is added
/// to every upload from the edit window and never shown.
/// </summary>
public enum WorkShopTag
{
    None,
    Reincarnation,
    Beautify,
    Function,
    Usability,
    Integrated,
    Gong,
    Esoterica,
    Elixir,
    Item,
    Equipment,
    Building,
    OtherWorld,
    Language,
    ExcludeRealmsHeaven,
}
