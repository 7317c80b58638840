/*
 * Displays one NPC's health: body-function bars and an overall health bar refreshed every frame,
 * plus a list of damaged and lost body parts with one row per injury and hover tooltips.
 * UpdateData must run first, because it stores the NPC that OnUpdate, UpdateFunctions and GetTip
 * all read. While the panel is shown, it listens for health-change events and rebuilds the part
 * list only when the event is for that same NPC; OnHide removes the listener. UpdateDamageLabel
 * sets each injury row's label controllers, and GetTip builds the hover text from the damage
 * objects attached to each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Panel_NpcHealth : Panel_Base
{
    UI_NpcHealthPanel Panel;
    Npc npc;
    /// <summary>
    /// Tooltip templates keyed by body function, each with one {0:P0} slot, so callers pass a
    /// fraction such as 0.85 to show 85%. UpdateFunctions indexes this for every type it walks, so
    /// each of those types needs an entry here.
    /// </summary>
    Dictionary<g_emNpcBasePropertyType, string> FunctionDesc = new Dictionary<g_emNpcBasePropertyType, string>()
    {
        { g_emNpcBasePropertyType.Pain,TFMgr.Get( "痛感({0:P0})\n受伤会导致疼痛，当疼痛超过一定值会影响意识。")},
        { g_emNpcBasePropertyType.Consciousness,TFMgr.Get( "意识({0:P0})\n大脑受伤会影响该值，意识影响工作效率，当意识过低会导致昏迷。")},
        { g_emNpcBasePropertyType.Meridian,TFMgr.Get( "经脉({0:P0})\n经脉受伤会影响该值，经脉影灵气最大值及修炼效率，经脉过低会导致无法修炼。")},
        { g_emNpcBasePropertyType.Movement,TFMgr.Get( "移动({0:P0})\n下肢受伤会影响该值，移动影响走路速度和一些体力工作的效率。")},
        { g_emNpcBasePropertyType.Operation,TFMgr.Get( "身手({0:P0})\n上肢受伤会影响该值，身手影响大部分工作的效率。")},
        { g_emNpcBasePropertyType.Feeling,TFMgr.Get( "感知({0:P0})\n眼睛与耳朵受伤会影响该值，感知影响视野范围和精细工作的效率。")},
    };

    public Panel_NpcHealth(UI_NpcHealthPanel p)
    {
        Panel = p;
    }

    public override void OnShow(object[] objs = null)
    {
        // Pairs with the RemoveEvent in OnHide; both use the same handler so the subscription is
        // dropped when the panel is hidden.
        EventMgr.Instance.RegisterEvent(g_emEvent.NpcHealthChanged, OnNpcHealthChanged);
    }

    void OnNpcHealthChanged(Thing t, object[] objs)
    {
        // Events fire for any thing, and only the NPC currently shown triggers a full rebuild of
        // the part list.
        if (t != npc) return;
        UpdateData(npc);
    }

    public override void OnHide()
    {
        EventMgr.Instance.RemoveEvent(g_emEvent.NpcHealthChanged, OnNpcHealthChanged);
    }

    public override void OnUpdate(float dt)
    {
        base.OnUpdate(dt);
        // The function bars are refreshed every frame rather than on events, so they track values
        // that change without a health-change event.
        UpdateFunctions();
        // HealthValue is scaled by 100, so a value of 0.62 fills the bar to 62.
        Panel.m_n122.value = npc.HealthValue * 100;
    }

    void UpdateFunctions()
    {
        int i = 0;
        // Walks the enum from Pain up to integer value 11 while i advances in step, so child i of
        // m_n120 belongs to the i-th type in that range; the list needs at least that many
        // children.
        for (g_emNpcBasePropertyType j = g_emNpcBasePropertyType.Pain; (int)j < 12; j++)
        {
            var item = Panel.m_n120.GetChildAt(i++) as UI_JinengProgressBar;
            item.m_text.text = GameDefine.GetBasePropertyName(j);
            // A dead NPC shows every function at zero, whatever the stored values are.
            if (npc.IsDeath)
            {
                item.value = 0;
                item.m_level.text = string.Format("{0:N0}%", 0);
                item.tooltips = string.Format(FunctionDesc[j], 0);
            }
            else
            {
                float v = npc.PropertyMgr.GetBodyFunction(j);
                if (j == g_emNpcBasePropertyType.Pain)
                {
                    // Pain is shown relative to the NPC's tolerance: a raw 30 with PainTolerance
                    // 60 gives 50, shown as 50.00%. The tooltip instead divides the raw value by
                    // 100, so 30 appears as 30%.
                    item.value = v / npc.GetProperty("PainTolerance") * 100;
                    item.m_level.text = string.Format("{0:F2}%", item.value);
                    item.tooltips = string.Format(FunctionDesc[j], v / 100);
                }
                else
                {
                    // Puppets and zombies keep only Movement and Operation; every other function
                    // reads as zero.
                    if (npc.IsPuppet || npc.IsZombie)
                    {
                        if (j != g_emNpcBasePropertyType.Movement && j != g_emNpcBasePropertyType.Operation)
                            v = 0;
                    }
                    // Other functions are fractions: v = 0.85 gives a tooltip of 85%, a bar value
                    // of 85 and the label 85%.
                    item.tooltips = string.Format(FunctionDesc[j], v);
                    item.value = v * 100;
                    item.m_level.text = string.Format("{0:N0}%", v * 100);
                }
            }
        }
    }

    /// <summary>
    /// Maps a damage label to the row's controllers. Labels above 1 and below 1000 set both Five
    /// and Mode to 1; within that range, labels 2 to 6 choose Fouls index label minus one (label 3
    /// gives index 2), and Ling chooses 7. Soul, reached only when it lies outside that range,
    /// selects index 8. Anything else resets both controllers to 0.
    /// </summary>
    private void UpdateDamageLabel(UI_DamageInfoListItem damageitem, g_emDamageLable damageLabel)
    {
        if ((int)damageLabel > 1 && (int)damageLabel < 1000)
        {
            damageitem.m_Five.selectedIndex = 1;
            if ((int)damageLabel < 7)
            {
                damageitem.m_n19.m_Fouls.selectedIndex = (int)damageLabel - 1;
            }
            else if (damageLabel == g_emDamageLable.Ling)
            {
                damageitem.m_n19.m_Fouls.selectedIndex = 7;
            }
            damageitem.m_Mode.selectedIndex = 1;
        }
        else if (damageLabel == g_emDamageLable.Soul)
        {
            damageitem.m_Mode.selectedIndex = 1;
            damageitem.m_Five.selectedIndex = 1;
            damageitem.m_n19.m_Fouls.selectedIndex = 8;
        }
        else
        {
            damageitem.m_Five.selectedIndex = 0;
            damageitem.m_Mode.selectedIndex = 0;
        }
    }
    public void UpdateData(Npc me)
    {
        npc = me;
        // Returns every part entry to the pool first, so repeated calls from health events rebuild
        // the list rather than append to it.
        Panel.m_n121.RemoveChildrenToPool();

        // This element is shown only when there are neither damaged nor removed parts.
        Panel.m_n126.visible = npc.PropertyMgr.BodyData.DamageParts.Count == 0 && npc.PropertyMgr.BodyData.RemovedParts.Count == 0;
        // The cause-of-death line appears only for a dead NPC with a nonempty cause; otherwise the
        // text is cleared.
        if (npc.IsDeath && !string.IsNullOrEmpty(npc.DieCause))
        {
            Panel.m_n127.text = string.Format(TFMgr.Get("死因：{0}"), npc.DieCause);
        }
        else
        {
            Panel.m_n127.text = null;
        }
        for (int i = 0; i < npc.PropertyMgr.BodyData.DamageParts.Count; i++)
        {
            var sortList = new ListFix(true);
            var part = npc.PropertyMgr.BodyData.DamageParts[i];
            var panel = Panel.m_n121.AddItemFromPool() as UI_Item_Damages;
            panel.m_Mode.selectedIndex = 0;
            panel.m_n109.text = part.def.DisplayName;
            // Integrity is a fraction shown with one decimal, so 0.756 reads 75.6%.
            panel.m_partP.text = string.Format("{0:P1}", part.Integrity);
            panel.m_n111.RemoveChildrenToPool();
            string kind = part.def.Kind == g_emBodyPartKind.Any ? TFMgr.Get("无") : GameDefine.BodyPartTxt[part.def.Kind];
            string functions = string.Empty;
            if (part.def.Function != null)
            {
                foreach (var tdf in part.def.Function)
                {
                    // Part function kinds are offset by 5 to get the body-function property type,
                    // so function kind 0 maps to enum value 5.
                    g_emNpcBasePropertyType basekind = (g_emNpcBasePropertyType)(5 + (int)tdf.Kind);
                    functions += "\n   " + GameDefine.GetBasePropertyName(basekind);
                }
            }
            panel.tooltips = string.Format(TFMgr.Get("{0}\n类型：{1}\n致命部位：{2}\n\n影响：{3}"), part.def.DisplayName, kind, part.def.Deadly > 0 ? TFMgr.Get("是") : TFMgr.Get("否"), functions);
            for (int j = 0; j < part.Damages.Count; j++)
            {
                var d = part.Damages[j];
                // Each damage is added under its display name with value 0 and the damage object
                // attached; the callback below reads that attachment as a list.
                sortList.AddItem(d.def.DisplayName, 0, null, part.Damages[j]);
            }

            // ItemDid calls back per entry. The first element of d sets the row's label, and the
            // whole of d goes to GetTip as tooltip data.
            sortList.ItemDid((name, value, des, d) =>
            {
                var damageitem = panel.m_n111.AddItemFromPool() as UI_DamageInfoListItem;
                damageitem.title = name;
                damageitem.SetTooltip(GetTip, d);

                var ddd = d[0] as NpcBodyData.NpcDamage;
                UpdateDamageLabel(damageitem, ddd.def.Lable);
            }, null);
        }
        for (int i = 0; i < npc.PropertyMgr.BodyData.RemovedParts.Count; i++)
        {
            var part = npc.PropertyMgr.BodyData.RemovedParts[i];
            // When a part's parent is also removed, only the topmost removed part gets an entry,
            // so a lost part is not repeated for each of its children.
            if (part.Parent != null && npc.PropertyMgr.BodyData.RemovedParts.Contains(part.Parent)) continue;

            var panel = Panel.m_n121.AddItemFromPool() as UI_Item_Damages;
            panel.m_n109.text = part.def.DisplayName;
            // Mode 1 marks the entry as removed. Integrity is fixed at 0%, and the first row is a
            // plain lost marker with its tooltip cleared.
            panel.m_Mode.selectedIndex = 1;
            panel.m_n111.RemoveChildrenToPool();
            panel.m_partP.text = string.Format("{0:P0}", 0);
            var damageitem = panel.m_n111.AddItemFromPool() as UI_DamageInfoListItem;
            damageitem.m_Five.selectedIndex = 0;
            damageitem.text = TFMgr.Get("已失去");
            damageitem.tooltips = null;
            damageitem.SetTooltip(null, null);
            string kind = part.def.Kind == g_emBodyPartKind.Any ? TFMgr.Get("无") : GameDefine.BodyPartTxt[part.def.Kind];
            string functions = string.Empty;
            if (part.def.Function != null)
            {
                foreach (var tdf in part.def.Function)
                {
                    g_emNpcBasePropertyType basekind = (g_emNpcBasePropertyType)(5 + (int)tdf.Kind);
                    functions += "\n   " + GameDefine.GetBasePropertyName(basekind);
                }
            }
            panel.tooltips = string.Format(TFMgr.Get("{0}\n类型：{1}\n致命部位：{2}\n\n影响：{3}"), part.def.DisplayName, kind, part.def.Deadly > 0 ? TFMgr.Get("是") : TFMgr.Get("否"), functions);

            var sortList = new ListFix(true);
            for (int j = 0; j < part.Damages.Count; j++)
            {
                var d = part.Damages[j];
                sortList.AddItem(d.def.DisplayName, 0, null, part.Damages[j]);
            }

            sortList.ItemDid((name, value, des, d) =>
            {
                // Reuses the damageitem variable captured from the enclosing loop; the lost-marker
                // row is already added, so the damage rows follow it.
                damageitem = panel.m_n111.AddItemFromPool() as UI_DamageInfoListItem;
                damageitem.title = name;
                damageitem.SetTooltip(GetTip, d);

                var ddd = d[0] as NpcBodyData.NpcDamage;
                UpdateDamageLabel(damageitem, ddd.def.Lable);
            }, null);
            // Only removed-part entries resize their inner list, fitting the lost marker plus any
            // damage rows.
            panel.m_n111.ResizeToFit(panel.m_n111.numChildren);
        }
    }

    /// <summary>
    /// Builds hover text for one injury row from the list of damage objects attached to it, ending
    /// each block with a dash separator line.
    /// </summary>
    string GetTip(GObject gobj, object obj)
    {
        List<object> objList = obj as List<object>;
        string tips = string.Empty;
        foreach (NpcBodyData.NpcDamage info in objList)
        {
            string tip = null;
            // For a part with no integrity left, only the source of the damage is shown, or an
            // empty string when there is none.
            if (info.Part.Integrity <= 0)
            {
                tip = string.Format("{0}",info.From!=null?string.Format(TFMgr.Get("来自:{0}"),info.From):string.Empty);
            }
            else
            {
                float treat = info.TreatValue;
                string deatTime = TFMgr.Get("[color=#909090]不变[/color]");
                // A positive treat means worsening: with progress 0.4 and treat 0.01, (1 - 0.4) /
                // 0.01 = 60 is passed to Time2String as the time until the damage is fully
                // worsened.
                if (treat > 0 && info.Progress < 1)
                {
                    deatTime = string.Format(TFMgr.Get("[color=#FF0000]{0}后完全恶化[/color]"), GameDefine.Time2String((1 - info.Progress) / treat, false));
                }

                // A negative treat means healing: with progress 0.4 and treat -0.02, 0.4 / 0.02 =
                // 20 gives the time until healed. When neither test holds, the unchanged text
                // stays.
                if (treat < 0 && info.Progress > 0)
                {
                    deatTime = string.Format(TFMgr.Get("[color=#006B12]{0}后痊愈[/color]"), GameDefine.Time2String((info.Progress) / -treat, false));
                }

                if (info.TreatDuration > 0)
                {
                    deatTime = deatTime + string.Format(TFMgr.Get("\n已治疗(剩余:{0:N0}s)"), info.TreatDuration);
                    // Outside real mode, a warning is added when treatment is active but the
                    // damage is not improving.
                    if (treat >= 0 && info.Progress <= 1 && !World.Instance.IsRealMode)
                        deatTime = deatTime + string.Format(TFMgr.Get("\n[color=#D06508]治疗效果不好或自身恢复力太差，请提高治疗效果或自身恢复力。[/color]"));
                }

                // A nonzero treat value for this damage label means a pill effect is active, and
                // the same not-improving warning follows.
                if (npc.PropertyMgr.BodyData.GetDamageLableTreat(info.def.Lable) != 0)
                {
                    deatTime = deatTime + string.Format(TFMgr.Get("\n丹药生效中"));
                    if (treat >= 0 && info.Progress <= 1 && !World.Instance.IsRealMode)
                        deatTime = deatTime + string.Format(TFMgr.Get("\n[color=#D06508]药效不足或自身恢复力太差，请使用更好的药物或提高自身恢复力。[/color]"));
                }

                // The format slots are the influence percent, then the progress percent with the
                // raw treat rate in slot 4 at four decimals, then pain, the trend text and the
                // source line.
                tip = string.Format(TFMgr.Get("影响:{0:N2}%\n程度:{1:N2}%({4:N4})\n疼痛:{2}\n趋势:{3}\n{5}"),
                 info.GetValue() * 100, info.Progress * 100, info.def.Pain, deatTime, treat,info.From!=null?string.Format(TFMgr.Get("来自:{0}"),info.From):null);

                // Outside real mode, labels in the same range that UpdateDamageLabel treats
                // specially get an extra note that only the matching pill heals them.
                if ((int)info.def.Lable > 1 && (int)info.def.Lable < 1000 && !World.Instance.IsRealMode)
                {
                    tip = tip + TFMgr.Get("\n[color=#9e6404]内门伤害只能靠服用对应的丹药才能治疗[/color]");
                }
            }

            tips = tips + tip + "\n-\n";
        }

        return tips;
    }

    string GetTooptip(GObject obj)
    {
        var item = obj as UI_DamageInfoListItem;
        var info = item.data as NpcBodyData.NpcDamage;
        return string.Format(TFMgr.Get("{0:N2}%({1:N2}%)\n疼痛:{2}"), info.GetValue() * 100, info.Progress * 100, info.def.Pain);
    }


}
