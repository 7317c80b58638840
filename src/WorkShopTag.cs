/// <summary>
/// Tags of workshop items, kept on an item by name (ToString). Values 1 to 11 are the tags a
/// player picks for a mod (Wnd_WorkShopEdit, Wnd_OnlineContentUI); 1 to 6 are also the content
/// types of the online content view, where only Reincarnation is offered so far. Language is
/// offered on Steam only; OtherWorld marks online content and ExcludeRealmsHeaven a mod that is
/// not online content, both set by the game itself.
/// </summary>
public enum WorkShopTag
{
    None = 0,
    Reincarnation = 1,
    Gong = 2,
    Esoterica = 3,
    Elixir = 4,
    Item = 5,
    Equipment = 6,
    Building = 7,
    Beautify = 8,
    Function = 9,
    Usability = 10,
    Integrated = 11,
    Language = 12,
    OtherWorld = 13,
    ExcludeRealmsHeaven = 14,
}
