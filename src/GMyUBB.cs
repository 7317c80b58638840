using FairyGUI.Utils;
using XiaWorld;

/// <summary>
/// The game's UBB parser: besides FairyGUI's tags it fills the story placeholders of npc stories
/// ([NAME], [IT], [ITS] for the npc, [HENAME], [HE], [HIS] for the other one, [TXT] for the extra
/// text).
/// </summary>
public class GMyUBB : UBBParser
{
    public static new GMyUBB inst = new GMyUBB();

    /// <summary>
    /// The story text with its placeholders filled; an empty or missing text gives an empty
    /// string, which callers take as "no story".
    /// </summary>
    public string ParseStory(string txt, Npc me, Npc other, string obj)
    {
        if (string.IsNullOrEmpty(txt))
        {
            return string.Empty;
        }
        string rs = GameDefine.GetFixedStory(me, txt, other, obj);
        return rs == null ? string.Empty : rs.Trim();
    }
}
