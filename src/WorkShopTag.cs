/// <summary>
/// The tags of a mod in the workshop (stored by name in a mod's Tags). Values 1 to 11 are the
/// filters the online content offers; OtherWorld marks a mod shared to the other-world hall (it is
/// listed apart and not activated like the others), ExcludeRealmsHeaven its opposite filter, and
/// Language a language pack (offered on Steam only).
/// </summary>
public enum WorkShopTag
{
    None = 0,
    Beautify = 1,
    Function = 2,
    Usability = 3,
    Integrated = 4,
    Reincarnation = 5,
    Gong = 6,
    Esoterica = 7,
    Elixir = 8,
    Item = 9,
    Equipment = 10,
    Building = 11,
    OtherWorld = 12,
    Language = 13,
    ExcludeRealmsHeaven = 14,
}
