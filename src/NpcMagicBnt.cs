using System.Collections.Generic;
using XiaWorld;

/// <summary>
/// The thing panel's button for a magic an npc has learned: shown for npcs that know it, pressable
/// when the npc can act and has the ling, the gong and the warehouse items it costs; pressing it
/// starts picking the magic's target. One button per magic, made the first time it is asked for.
/// </summary>
public static class NpcMagicBnt
{
    static readonly Dictionary<string, ThingUIActionBntBase> Bnts = new Dictionary<string, ThingUIActionBntBase>();

    /// <summary>The button of magic, or null for a magic with no def.</summary>
    public static ThingUIActionBntBase GetBntData(string magic)
    {
        ThingUIActionBntBase bnt;
        if (Bnts.TryGetValue(magic, out bnt))
            return bnt;
        MagicDef md = PracticeMgr.Instance.GetMagicDef(magic);
        if (md == null)
            return null;
        bnt = new ThingUIActionBntBase()
        {
            Name = md.DisplayName,
            Desc = md.Desc,
            Icon = md.Icon,
            IsVaild = delegate (Thing t, AreaBase a)
            {
                var npc = t as Npc;
                return npc != null && npc.PropertyMgr.Practice.Magics.Contains(magic);
            },
            IsEnable = delegate (Thing t, AreaBase a)
            {
                var npc = t as Npc;
                MagicDef def = PracticeMgr.Instance.GetMagicDef(magic);
                if (npc == null || def == null || !npc.CanDoAction)
                    return false;
                if (def.CostLing > npc.LingV || def.CostGong > npc.PropertyMgr.Practice.StageValue)
                    return false;
                if (def.ItemCost != null)
                {
                    foreach (var item in def.ItemCost)
                    {
                        if (item.count > World.Instance.Warehouse.GetItemCount(item.name))
                            return false;
                    }
                }
                return true;
            },
            IsActed = delegate (Thing t, AreaBase a)
            {
                // Acted while the npc has this magic queued.
                var cmds = t.CheckCommand("MagicNormal", false);
                if (cmds == null)
                    return false;
                foreach (var cmd in cmds)
                {
                    if ((string)cmd.WorkParam3 == magic)
                        return true;
                }
                return false;
            },
            Act = delegate (Thing t, AreaBase a)
            {
                MagicDef def = PracticeMgr.Instance.GetMagicDef(magic);
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.MagicCommand, new UIMainMenuListDef_Data { Icon = def.Icon }, false, magic, t);
            },
        };
        Bnts[magic] = bnt;
        return bnt;
    }
}
