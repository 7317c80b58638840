using System.Collections.Generic;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// Equipment page of one Npc: each slot of the page (the tool slots in its list) shows the item the Npc
/// has equipped in it (name, icon, description as its tip), a talisman slot's box whether its effects
/// are on.
/// </summary>
public class Panel_NpcEquip : Panel_Base
{
    Npc npc;
    Dictionary<g_emEquipType, UI_Bnt_EquipItem> Slots;
    /// <summary>The boxes of the talisman slots Fu1 to Fu6, in that order.</summary>
    UI_Checkbox[] FuActive;

    public Panel_NpcEquip(UI_WindowEquip p)
    {
        Slots = new Dictionary<g_emEquipType, UI_Bnt_EquipItem>()
        {
            { g_emEquipType.Weapon, p.m_Weapon },
            { g_emEquipType.AtkFabao, p.m_AtkFabao },
            { g_emEquipType.Hat, p.m_hat },
            { g_emEquipType.Clothes, p.m_clothes },
            { g_emEquipType.Trousers, p.m_trousers },
            { g_emEquipType.Esoterica, p.m_miji },
            { g_emEquipType.AtkFabao2, p.m_AtkFabao2 },
            { g_emEquipType.AtkFabao3, p.m_AtkFabao3 },
            { g_emEquipType.AtkFabao4, p.m_AtkFabao4 },
            { g_emEquipType.AtkFabao5, p.m_AtkFabao5 },
            { g_emEquipType.AtkFabao6, p.m_AtkFabao6 },
            { g_emEquipType.Fu1, p.m_fu1 },
            { g_emEquipType.Fu2, p.m_fu2 },
            { g_emEquipType.Fu3, p.m_fu3 },
            { g_emEquipType.Fu4, p.m_fu4 },
            { g_emEquipType.Fu5, p.m_fu5 },
            { g_emEquipType.Fu6, p.m_fu6 },
        };
        // The list holds the tool slots, where manuals and tools are carried.
        for (g_emEquipType t = g_emEquipType.Tool1; t < g_emEquipType._ToolEnd; t++)
            Slots[t] = (UI_Bnt_EquipItem)p.m_n87.GetChildAt(t - g_emEquipType.Tool1);
        FuActive = new UI_Checkbox[] { p.m_fu1_a, p.m_fu2_a, p.m_fu3_a, p.m_fu4_a, p.m_fu5_a, p.m_fu6_a };
    }

    public override void OnShow(object[] objs = null)
    {
        EventMgr.Instance.RegisterEvent(g_emEvent.EquipUpdate, OnEquipUpdate);
    }

    public override void OnHide()
    {
        EventMgr.Instance.RemoveEvent(g_emEvent.EquipUpdate, OnEquipUpdate);
    }

    void OnEquipUpdate(Thing t, object[] objs)
    {
        if (t != npc) return;
        UpdateData(npc);
    }

    public void UpdateData(Npc n)
    {
        npc = n;
        foreach (KeyValuePair<g_emEquipType, UI_Bnt_EquipItem> slot in Slots)
        {
            ItemThing item = npc.Equip.GetEquip(slot.Key);
            slot.Value.title = item != null ? item.GetName() : string.Empty;
            slot.Value.icon = item != null ? item.def.GetTexPath() : null;
            slot.Value.tooltips = item != null ? item.GetDesc() : null;
        }
        for (int i = 0; i < FuActive.Length; i++)
            FuActive[i].selected = npc.Equip.CheackFuThingActive((int)g_emEquipType.Fu1 + i);
    }
}
