/// <summary>
/// How well off a visiting or attacking npc is, which sets the quality of the gear it is made with
/// (GameDefine.mapNpcMakeRichData holds the ranges per label; code draws labels as 0 to 4).
/// </summary>
public enum g_emNpcRichLable
{
    Poorest = 0,
    Poor = 1,
    Normal = 2,
    Rich = 3,
    Richest = 4,

    /// <summary>The upper bound of the poor labels: Poorest and Poor get weapons only half of the time.</summary>
    SmallPoor = Poor,
}
