/*
 * Drives the info panel for the current selection: one thing (NPC, building, item or plant), an
 * area, or a group of several NPCs. ShowThing and ShowThings reset the shared thing, area and
 * things fields, then fill the panel through UpdateThing or UpdateThings. OnUpdate repeats that
 * refresh on each update while the panel is visible. UpdateBnts rebuilds the command row from
 * story buttons, Lua-supplied buttons and the registered UI command definitions. For the player's
 * disciples it also builds a row of magic or fight-skill buttons. Hover handlers draw target lines
 * on the map, and clicks, F-keys and hotkey events run the actions behind those buttons.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.Fight;
using XiaWorld.Modifier;
using XiaWorld.UI.InGame;

/// <summary>
/// Wraps the generated UI_Panel_ThingInfo view. Every callback wired in the constructor closes over
/// the fields below, so a handler acts on whatever is selected when it fires, not on what was
/// selected when it was wired.
/// </summary>
public class Panel_ThingInfo : Panel_Base
{
    UI_Panel_ThingInfo Panel;

    /// <summary>
    /// Group selection. ShowThings sets it only when the list does not hold exactly one element.
    /// OnUpdate checks Count &gt; 1 to choose between UpdateThings and the single-thing refresh.
    /// </summary>
    List<Thing> things;
    /// <summary>
    /// Single selected thing, replaced by ShowThing. Most handlers cast it to Npc and return when
    /// the cast gives null, which makes them do nothing for buildings, items and plants.
    /// </summary>
    Thing thing;
    /// <summary>
    /// Selected area. ShowThing restores the previous area's map display before replacing this
    /// field, so the field must not be overwritten anywhere else.
    /// </summary>
    AreaBase area;

    /// <summary>
    /// Production list sub-panel. UpdateThing resets it to no building on every refresh, and only
    /// ShowBuilding gives it a building, when the building works and has produce entries.
    /// </summary>
    Panel_BuildingProduceList ProduceList;

    /// <summary>
    /// Read only in OnBntTouchEnd, which deactivates the object when one is set.
    /// </summary>
    GameObject SelectObj;

    /// <summary>
    /// Last player NPC shown by ShowNpc. It makes the hot-point bump run once per newly selected
    /// NPC instead of on every refresh. Non-NPC displays and OnHide reset it to null.
    /// </summary>
    Npc lastnpc;

    List<BntData> BntList = new List<BntData>();

    /// <summary>
    /// Holds a button label, an action taking the selected thing and area, an optional enable check
    /// and an optional tooltip. The constructor leaves con and tip null when they are omitted.
    /// </summary>
    public class BntData
    {
        public string name;
        public Action<Thing, AreaBase> act;
        public Func<Thing, AreaBase, bool> con;
        public string tip;

        public BntData(string n, Action<Thing, AreaBase> a, Func<Thing, AreaBase, bool> c = null, string t = null)
        {
            name   = n;
            act    = a;
            con    = c;
            tip    = t;
        }
    }

    /// <summary>
    /// Command whose action last ran through OnClickCMD. ShowLines falls back to it when called
    /// with null, as OnUpdateUIBntLine does. The story, Lua and cancel click handlers set it back
    /// to null.
    /// </summary>
    public ThingUIActionBntBase CurBnt;

    Dictionary<XiaWorld.g_emSelectThingSort, List<BntData>> m_lisThingPBntTemplate = new Dictionary<XiaWorld.g_emSelectThingSort, List<BntData>>();

    /// <summary>
    /// Boss focus windows keyed by thing ID. SetFouse adds and disposes entries. ShowNpc reads the
    /// keys to restore the m_setfocus toggle when a boss is shown again.
    /// </summary>
    public Dictionary<int,Wnd_BossFouseWindow> m_bossFouseWindows = new Dictionary<int, Wnd_BossFouseWindow>();

    /// <summary>
    /// Wires each control once. The lambdas read thing, things and the m_Mode page when clicked,
    /// not when created. Three global events are registered here. OnHide removes the HotKey and
    /// UpdateUIBntLine registrations.
    /// </summary>
    public Panel_ThingInfo(UI_Panel_ThingInfo p)
    {
        Panel = p;
        ProduceList = new Panel_BuildingProduceList (Panel.m_Producelist);
        
        // Non-opaque, so touches on empty space in the command list are not captured by the list.
        Panel.m_cmdbnts.opaque = false;

        // Centres the camera on the selection: it locks onto the thing, and for an area it looks
        // at the area's first grid. If both are set, the area call runs last.
        Panel.m_n24.onClick.Add(() =>
        {
            if (thing != null)
                MapCamera.Instance.LockAtThing(thing);
            if (area != null) MapCamera.Instance.LookKey(area.m_lisGrids[0]);
        });

        // The clicked child's index is cast straight to g_emPracticeBehaviourKind, so the child
        // order in m_n47 must match that enum. The loop below gives the first four children their
        // tooltips by the same index.
        Panel.m_n47.onClickItem.Add((EventContext context) =>
        {
            var npc = (Npc) thing;
            if (npc == null) return;
            var idx = Panel.m_n47.GetChildIndex(context.data as GObject);
            npc.PropertyMgr.Practice.ChangeMode((XiaWorld.g_emPracticeBehaviourKind)idx);
        });

        // Both controls open the rename flow. ChangeName returns at once unless m_n60 is visible,
        // and the Show methods toggle m_n60 per kind.
        Panel.m_n60.onClick.Add(ChangeName);
        Panel.m_n12.onClick.Add(ChangeName);

        // Sets a localized tooltip on each practice-mode child by position. Children past index 3
        // fall through the switch and get an empty tooltip.
        for (var i = 0; i < Panel.m_n47.numChildren; i++)
        {
            var ch = Panel.m_n47.GetChildAt(i);
            var tip = string.Empty;
            switch (i)
            {
                case 0:
                    tip = TFMgr.Get("弟子会自己安排修炼时间和行为");
                    break;
                case 1:
                    tip = TFMgr.Get("[境界]持续修行功法直到功法达到瓶颈");
                    break;
                case 2:
                    tip = TFMgr.Get("[心境]持续调整心境直到心境无暇");
                    break;
                case 3:
                    tip = TFMgr.Get("[练功]自主进行练习，获取较多参悟经验。");
                    break;
            }

            ch.tooltips = tip;
        }

        // Each named button toggles Wnd_NpcInfo on a fixed tab: Info 0, Mood 1, Health 2, Parctice
        // 3, Equpt 4. If the window already shows that tab, the click hides it. Otherwise the
        // window opens on, or switches to, that tab for the selected NPC. The Info toggle never
        // hides while TeachMode is on.
        Panel.m_NpcInfoBnts.onClickItem.Add((EventContext context) =>
        {
            var bnt = context.data as GButton;
            switch (bnt.name)
            {
                case "Info":
                    if (Wnd_NpcInfo.Instance.isShowing && Wnd_NpcInfo.Instance.UIInfo.m_NpcInfoBnts.selectedIndex == 0 && !GameMain.Instance.TeachMode)
                        Wnd_NpcInfo.Instance.Hide();
                    else
                        Wnd_NpcInfo.Instance.ShowOrUpdate((thing as Npc), 0);

                            break;
                case "Equpt":
                    if (Wnd_NpcInfo.Instance.isShowing && Wnd_NpcInfo.Instance.UIInfo.m_NpcInfoBnts.selectedIndex == 4)
                        Wnd_NpcInfo.Instance.Hide();
                    else
                        Wnd_NpcInfo.Instance.ShowOrUpdate((thing as Npc), 4);
                    break;
                case "Mood":
                    if (Wnd_NpcInfo.Instance.isShowing && Wnd_NpcInfo.Instance.UIInfo.m_NpcInfoBnts.selectedIndex == 1)
                        Wnd_NpcInfo.Instance.Hide();
                    else
                        Wnd_NpcInfo.Instance.ShowOrUpdate((thing as Npc), 1);
                    break;
                case "Health":
                    if (Wnd_NpcInfo.Instance.isShowing && Wnd_NpcInfo.Instance.UIInfo.m_NpcInfoBnts.selectedIndex == 2) 
                        Wnd_NpcInfo.Instance.Hide();
                    else
                        Wnd_NpcInfo.Instance.ShowOrUpdate((thing as Npc), 2);
                    break;
                case "Parctice":
                    if (Wnd_NpcInfo.Instance.isShowing && Wnd_NpcInfo.Instance.UIInfo.m_NpcInfoBnts.selectedIndex == 3)
                        Wnd_NpcInfo.Instance.Hide();
                    else
                        Wnd_NpcInfo.Instance.ShowOrUpdate((thing as Npc), 3);
                    break;
            }
        });

        // Invisible buttons are folded away, so the per-NPC visibility set in ShowNpc leaves no
        // gaps. Each button's tooltip repeats its title.
        Panel.m_NpcInfoBnts.foldInvisibleItems = true;
        foreach (var ch in (Panel.m_NpcInfoBnts) .GetChildren())
        {
            ch.tooltips = ch.asButton.title;
        }

        // Right-click cancels MoveTo commands. On page 10, the group page set by ShowNpcs, it
        // cancels them for every thing in the group; on other pages only for the single NPC.
        Panel.m_moveto.onRightClick.Add(() =>
        {
            if (Panel.m_Mode.selectedIndex == 10)
            {
                if (things == null || things.Count == 0) return;
                foreach (var npc in things)
                {
                    npc.RemoveCommand("MoveTo", false);
                }
                return;
            } 
            var rnpc = thing as Npc;
            if (rnpc == null) return;
            rnpc.RemoveCommand("MoveTo", false);
        });

        // Enters IndividualCommand mode so the player can pick a destination. The group page uses
        // MulMoveTo with the whole list; the single page uses MoveTo with the selected NPC packed
        // in an object array.
        Panel.m_moveto.onClick.Add(() =>
        {
            if (Panel.m_Mode.selectedIndex == 10)
            {
                if (things == null || things.Count == 0) return;
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, new UIMainMenuListDef_Data() { Icon = "res/Sprs/ui/icon_moveto" }, false, things,g_emIndividualCommandType.MulMoveTo);
                return;
            } 
            var rnpc = thing as Npc;
            if (rnpc == null) return;
            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, new UIMainMenuListDef_Data() {Icon = "res/Sprs/ui/icon_moveto"}, false, new object[] { rnpc, g_emIndividualCommandType.MoveTo });
        });

        // Starts picking an attack target: MulAttack with the group on page 10, or Attack for the
        // single NPC.
        Panel.m_atk.onClick.Add(() =>
        {
            if (Panel.m_Mode.selectedIndex == 10)
            {
                if (things == null || things.Count == 0) return;
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, new UIMainMenuListDef_Data() { Icon = "res/Sprs/ui/icon_gongji01" }, false, new object[] { things , g_emIndividualCommandType.MulAttack});
                return;
            } 
            var rnpc = thing as Npc;
            if (rnpc == null) return;
            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, new UIMainMenuListDef_Data() { Icon = "res/Sprs/ui/icon_gongji01" }, false, rnpc, g_emIndividualCommandType.Attack);
        });

        // Right-click swaps AtkMode between 0 and 1. GetAtkTip shows 0 as the defeat mode and any
        // other value as the kill mode. A grayed button ignores the click.
        Panel.m_atk.onRightClick.Add(() =>
        {
            if (Panel.m_atk.grayed)
            {
                return;
            }
            var npc = thing as Npc;
            if (npc == null) return;
            npc.AtkMode = npc.AtkMode == 0 ? 1 : 0;
        });

        // Swaps DefMode between 0 and 1. ShowNpc mirrors the value into m_DefMode on the next
        // refresh.
        Panel.m_def.onClick.Add(() =>
        {
            if (Panel.m_def.grayed)
            {
                return;
            }
            var npc = thing as Npc;
            if (npc == null) return;
            npc.DefMode = npc.DefMode == 0 ? 1 : 0;
        });

        // Cycles the automatic target mode, which GetTargetTip shows through Targettxt.
        Panel.m_target.onClick.Add(() =>
        {
            if (Panel.m_target.grayed)
            {
                return;
            }
            var npc = thing as Npc;
            if (npc == null) return;
            // When the mode reaches 3 it wraps to 1 for disciples and to 0 for others. A disciple
            // therefore cycles 1 → 2 → 1, and a non-disciple 0 → 1 → 2 → 0. ShowNpc grays the
            // button for non-disciples, and the grayed check above then stops the click.
            npc.TargetMode++;
            if (npc.TargetMode == 3)
            {
                if (npc.IsDisciple)
                    npc.TargetMode = 1;
                else
                    npc.TargetMode = 0;
            }
        });

        // Makes NPCs flee: it interrupts the fight, sets FightBody.RunAway to 180 and starts a
        // JobRunAway job at once. The group branch casts every element to Npc and does not consult
        // grayed, since ShowNpcs ungrays the button.
        Panel.m_atkleave.onClick.Add(() =>
        {
            if (Panel.m_Mode.selectedIndex == 10)
            {
                if (things == null || things.Count == 0) return;
                foreach (Npc npc in things)
                {
                    if (npc != null)
                    {
                        npc.FightBody.InterruptFight();
                        npc.FightBody.RunAway = 180f;
                        npc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobRunAway", null, true));
                    }
                }
                return;
            } 
            if (Panel.m_atkleave.grayed)
            {
                return;
            }
            var rnpc = thing as Npc;
            if (rnpc == null) return;
            rnpc.FightBody.InterruptFight();
            rnpc.FightBody.RunAway = 180f;
            rnpc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobRunAway", null, true));
        });

        // Starts hidden. UpdateThing or UpdateThings makes the panel visible once something is
        // selected.
        Panel.visible = false;

        Panel.m_buffs.opaque = false;

        // Priority buttons carry their number as their text, and that number is parsed and applied
        // to the thing. For items, FixItem runs after the new priority is set.
        Panel.m_Level.onClickItem.Add((EventContext context) =>
        {
            if (thing == null) return;
            var btn = context.data as GButton;
            var p = int.Parse(btn.text);
            thing.SetPriority(p);
            if (thing.ThingType == g_emThingType.Item) (thing as ItemThing).FixItem();
        });

        // Opens the NPC info window on tab 1, the same tab as the Mood button.
        Panel.m_n28.onClick.Add(() => { Wnd_NpcInfo.Instance.ShowOrUpdate(thing as Npc, 1); });
        

        Panel.m_npcjineng.foldInvisibleItems = true;


        // Global events: hotkeys trigger panel buttons, UpdateUIBntLine redraws target lines, and
        // IndividualLeave clears them.
        EventMgr.Instance.RegisterEvent(g_emEvent.HotKey, OnHotKey);

        EventMgr.Instance.RegisterEvent(g_emEvent.UpdateUIBntLine, OnUpdateUIBntLine);

        EventMgr.Instance.RegisterEvent(g_emEvent.IndividualLeave, OnIndividualLeave);


        Panel.m_setfocus.onClick.Add(SetFouse);

    }

    /// <summary>
    /// Creates or disposes the boss focus window for the selected NPC to match the toggle's new
    /// state. With no selection, or a selection that is not an Npc, the toggle is forced back off.
    /// </summary>
    void SetFouse()
    {

        if (thing == null)
        {
            Panel.m_setfocus.selected = false;
            return;
        }

        if (!(thing is Npc))
        {
            Panel.m_setfocus.selected = false;
            return;
        }

        if (Panel.m_setfocus.selected)
        {
            // Indexer assignment, so turning the toggle on again replaces any earlier entry for
            // the same ID.
            m_bossFouseWindows[thing.ID] = Wnd_BossFouseWindow.Get(thing);
        }
        else
        {
            if (m_bossFouseWindows.ContainsKey(thing.ID))
            {
                m_bossFouseWindows[thing.ID].Dispose();
                m_bossFouseWindows.Remove(thing.ID);
            }
        }
    }

    /// <summary>
    /// Opens a rename dialog chosen by the selection. An area takes precedence over a thing. Plain
    /// things and non-person NPCs get one text field. Intelligent NPCs get the split prefix/suffix
    /// name input.
    /// </summary>
    void ChangeName()
    {
        if (!Panel.m_n60.visible) return;

        if (area != null)
        {
            // The callback ignores empty input and the literal "0". A name that fails
            // GameUlt.WordCheck shows a warning and is not applied.
            Wnd_Message.Show(area.Name, 2, (name) =>
            {

                if (!string.IsNullOrEmpty(name) && name != "0")
                {
                    if (GameUlt.WordCheck(name))
                    {
                        Wnd_Message.Show(TFMgr.Get("文中含有敏感词汇，请斟酌后重书。"), 1);
                        return;
                    }

                    area?.ChangeName(name);
                }

            }, true, TFMgr.Get("修改名称"), 1, 0, area.Name);
            return;
        }

        if (thing != null)
        {
            // Non-NPC things, puppets, zombies and NPCs that are not smart-race are all renamed as
            // plain things with SetName.
            if ( thing.ThingType != g_emThingType.Npc ||(thing as Npc).IsPuppet ||(thing as Npc).IsZombie ||!(thing as Npc).IsSmartRace)
            {
                Wnd_Message.Show(thing.GetName(), 2, (name) =>
                {

                    if (!string.IsNullOrEmpty(name) && name != "0")
                    {
                        if (GameUlt.WordCheck(name))
                        {
                            Wnd_Message.Show(TFMgr.Get("文中含有敏感词汇，请斟酌后重书。"), 1);
                            return;
                        }

                        thing?.SetName(name);
                    }
                }, true, TFMgr.Get("修改名称"), 1, 0, thing.GetName());
                return;
            }

            var npc = thing as Npc;

            if (npc == null) return;

            // NPCs with ComeNpc set cannot be renamed; a message is shown instead.
            if (npc != null && npc.ComeNpc)
            {
                Wnd_Message.Show(TFMgr.Get("轮回者不能改变姓名。"), 1);
                return;
            }

            // The callback rejects an empty first or last part and checks both parts joined
            // together. It then writes the name and fires ThingUpdate, which reaches
            // OnThingUpdateData and redraws the panel.
            Wnd_InputNpc.Instance.InputName((f, l, n, sex) =>
            {

                if (string.IsNullOrEmpty(f) || string.IsNullOrEmpty(l) || npc == null) return;

                if (GameUlt.WordCheck(f + l))
                {
                    Wnd_Message.Show(TFMgr.Get("文中含有敏感词汇，请斟酌后重书。"), 1);
                    return;
                }

                npc.PropertyMgr.ChangeName(f, l);

                EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, npc);

            }, npc.PropertyMgr.PrefixName, npc.PropertyMgr.SuffixName);
        }
    }

    /// <summary>
    /// Clears the game-wide selection first, then hides the panel.
    /// </summary>
    public void Hide()
    {
        Wnd_GameMain.Instance.CancelSelect();
        Panel.visible = false;
    }

    /// <summary>
    /// Redraws through ShowThing only for updates about the selected thing. ShowThing registers
    /// this handler again for a non-null thing, so it stays registered only while a thing is
    /// selected.
    /// </summary>
    void OnThingUpdateData(XiaWorld.Thing t, params object[] objs)
    {
        if (thing == null) return;
        if (t != thing) return;
        ShowThing(thing);
    }

    /// <summary>
    /// Refreshes the panel for one thing and/or area. With both null it hides the panel. Otherwise
    /// it dispatches on the def type to the matching Show method, redraws the area and rebuilds the
    /// buttons. OnUpdate calls it on each update, so every Show method is written to be repeated.
    /// </summary>
    void UpdateThing(XiaWorld.Thing t = null, XiaWorld.AreaBase a = null)
    {
        // Reset first, so the produce list appears only when ShowBuilding sets it again in this
        // pass.
        ProduceList.SetBuilding(null);

        if (t == null && a == null)
        {
            lastnpc = null;
            Panel.visible = false;
            return;
        }

        Panel.visible = true;

        if (t != null)
        {
            // Def types without a case here get no Show call and keep whatever the panel showed
            // before.
            switch (t.def.Type)
            {
                case XiaWorld.g_emThingType.Building:
                    ShowBuilding();
                    lastnpc = null;
                    break;
                case XiaWorld.g_emThingType.Item:
                    ShowItem();
                    lastnpc = null;
                    break;
                case XiaWorld.g_emThingType.Npc:
                    // A hidden NPC closes the panel and clears the selection. Returning here also
                    // skips the area redraw and the button rebuild.
                    if ((t as Npc).IsHide)
                    {
                        Hide();
                        return;
                    }

                    ShowNpc();
                    break;
                case XiaWorld.g_emThingType.Plant:
                    ShowPlant();
                    lastnpc = null;
                    break;
            }
        }

        if (a != null)
        {
            // Uses the area field rather than the argument; ShowThing and OnUpdate pass the same
            // value.
            area.Show(true, false);
            ShowArea();
        }

        if (t != null || a != null)
        {
            UpdateBnts();
        }
    }

    /// <summary>
    /// Entry point for a list selection. A single element is routed to the single-thing path
    /// through Wnd_GameMain. Otherwise ShowThing() with no arguments clears the single selection
    /// and its event handlers, which also hides the panel. The list is then stored and UpdateThings
    /// shows the panel again. A null list leaves things null and returns.
    /// </summary>
    public void ShowThings(List<XiaWorld.Thing> ts)
    {
        things = null;
        if (ts == null) return;
        if (ts.Count == 1)
        {
            Wnd_GameMain.Instance.ShowThingInfo(ts[0], null);
            return;
        }

        ShowThing();

        things = ts;
        
        UpdateThings();
    }

    /// <summary>
    /// Switches to page 10, the group page. Attack, flee and move-to are shown ungrayed; the
    /// defence and target toggles are hidden. The single-NPC attack tooltip is cleared.
    /// </summary>
    void ShowNpcs()
    {
        Panel.m_Mode.selectedIndex = 10;
        Panel.m_atk.grayed = false;
        Panel.m_atk.m_AtkMode.selectedIndex = 0;
        Panel.m_atk.SetTooltip(null, null);
        
        Panel.m_atkleave.grayed = false;

        Panel.m_def.visible    = false;
        Panel.m_target.visible = false;
        Panel.m_atk.visible = true;

        Panel.m_atkleave.visible = true;
        Panel.m_atkPanel.visible = true;
        Panel.m_moveto.visible = Panel.m_atk.visible;

        // Orders disciples first, then by ascending ID. The key is (disciple ? 900000000 : 0) −
        // ID, and the comparison runs with the arguments swapped, so larger keys come first.
        // Example: disciples with IDs 5 and 7 get 899999995 and 899999993, so 5 precedes 7; a
        // non-disciple with ID 3 gets −3 and follows both.
        things.Sort((n1, n2) =>
        {
            var id1 = ((n2 as Npc).IsDisciple ? 900000000 : 0) - n2.ID;
            var id2 = ((n1 as Npc).IsDisciple ? 900000000 : 0) - n1.ID;
            return id1.CompareTo((id2));
        });

        // Head items are reused by list index; a new item comes from the pool when the list is
        // shorter. Dead, invalid and corpse NPCs are skipped.
        for (var i = 0; i < things.Count; i++)
        {
            var npc = things[i] as Npc;
            if (npc.IsDeath || !npc.IsValid || npc.IsCorpse) continue;

            UI_Bnt_NpcHead ch = null;
            if (Panel.m_n131.numItems > i)
            {
                ch = Panel.m_n131.GetChildAt(i) as UI_Bnt_NpcHead;
            }

            if (ch == null)
            {
                ch = Panel.m_n131.AddItemFromPool() as UI_Bnt_NpcHead;
            }

            Wnd_GameMain.UpdateNpcHead(ch, npc);
            ch.data3       = npc;
            
            // A click on a head goes to OnNpcsItemClick, which reads the NPC back from data3.
            ch.onClick.Add(OnNpcsItemClick);
        }

        if (Panel.m_n131.numItems > things.Count)
        {
            for (var i = things.Count; i < Panel.m_n131.numChildren; i++)
            {
                Panel.m_n131.RemoveChildToPoolAt(i);
            }
        }
    }

    /// <summary>
    /// Ctrl-click removes the clicked NPC from the group and reselects the rest. A plain click
    /// narrows the selection to that one NPC.
    /// </summary>
    void OnNpcsItemClick(EventContext context)
    {
        var bnt = context.sender as UI_Bnt_NpcHead;
        if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftControl))
        {
            var ts = new List<XiaWorld.Thing>();
            ts.AddRange(things);
            ts.Remove(bnt.data3 as XiaWorld.Thing);
            Debug.Log((bnt.data3 as XiaWorld.Thing).GetName());
            Debug.Log(Panel.m_n131.GetChildIndex(bnt));
            UILogicMode_Select.Instance.ClearSelect();
            UILogicMode_Select.Instance.SelectNpcs(ts);
        }
        else
            UILogicMode_Select.Instance.SelectThing(bnt.data3 as XiaWorld.Thing);
    }

    /// <summary>
    /// An empty or missing group hides the panel. Only the first element's type is checked, and
    /// only NPC groups get a view; other kinds leave the panel showing its earlier content.
    /// </summary>
    void UpdateThings()
    {
        if (things == null || things.Count == 0)
        {
            Panel.visible = false;
            return;
        }

        Panel.visible = true;

        if (things[0].ThingType == XiaWorld.g_emThingType.Npc)
        {
            ShowNpcs();
        }
    }
    
    /// <summary>
    /// Replaces the single selection. It restores the old area's display, drops the thing event
    /// handlers, clears thing and area, installs the new values, and refreshes through UpdateThing.
    /// Called with no arguments it only clears and hides.
    /// </summary>
    public void ShowThing(XiaWorld.Thing t = null, XiaWorld.AreaBase a = null)
    {
        // Undoes the highlight set when an area was selected: the area is shown unselected, and
        // ShowAllArea(null) returns the map to its general area display.
        if (area != null)
        {
            area.Show(false, true);
            XiaWorld.AreaMgr.Instance.ShowAllArea(null);
        }
        
        // Both handlers are removed up front, so a deselected thing is no longer tracked. Only
        // ThingUpdate is registered again, and only for a new thing.
        XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.ThingUpdate, OnThingUpdateData);
        XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.BagUpdate, OnBagUpdateData);

        thing = null;
        area  = null;

        Panel.m_fengshui.visible = false;

        Panel.m_ExInfo.selectedIndex = 0;

        if (t != null)
        {
            XiaWorld.EventMgr.Instance.RegisterEvent(XiaWorld.g_emEvent.ThingUpdate, OnThingUpdateData);
            XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.BagUpdate, OnBagUpdateData);

            thing = t;
            thing.Selected(true);

            // The title becomes "name(suffix)" when the thing has a name suffix. For example, name
            // "Stone" with suffix "3" gives "Stone(3)".
            Panel.m_n12.text = t.GetName();
            string namedef     = t.GetName();
            var    namesuffix  = t.GetNameSuffix();
            if (string.IsNullOrEmpty(namesuffix))
            {
                Panel.m_n12.text = namedef;
            }
            else
            {
                Panel.m_n12.text = string.Format("{0}({1})", namedef, namesuffix);
            }

            Panel.m_count.text     = "x" + t.Count;
            Panel.m_ExInfo.selectedIndex = 0;

            Panel.m_n16.m_Fouls.selectedIndex = (int) t.ElementKind;

            if (t.ThingType == XiaWorld.g_emThingType.Npc)
                GameWatch.Instance.PlayUIAudio("Sound/UI/clicknpc");
            else
                GameWatch.Instance.PlayUIAudio("Sound/UI/click");
        }

        // An area gets a generic title here, which ShowArea later replaces per area kind.
        // ShowAllArea receives the area's def name.
        if (a != null)
        {
            area                  = a;
            Panel.m_n12.text = TFMgr.Get("一个区域");
            AreaMgr.Instance.ShowAllArea(area.def.Name);
            GameWatch.Instance.PlayUIAudio("Sound/UI/click");
        }

        

        // UpdateThing already rebuilds the buttons for anything it shows. The second UpdateBnts
        // call runs for visible things and areas; a hidden NPC skips both calls.
        UpdateThing(t, a);
        if ((t != null && !(t.IsHide)) || a != null)
        {
            UpdateBnts();
        }
    }

    /// <summary>
    /// Hover start. The button's data holds its ThingUIActionBntBase, whose targets are drawn. Only
    /// command and magic buttons register this handler; story and Lua buttons keep an int in data
    /// and have it removed in UpdateBnts.
    /// </summary>
    void OnBntTouchBegin(EventContext context)
    {
        var ch = (GButton) context.sender;
        if (ch == null) return;
        var bnt = (ThingUIActionBntBase) ch.data;
        if (bnt != null)
        {
            ShowLines(bnt);
        }
    }

    public void ShowLines(ThingUIActionBntBase actbnt)
    {
        if (thing == null) return;
        if (actbnt == null)
        {
            actbnt = CurBnt;
        }

        if (actbnt == null)
        {
            return;
        }
        if (!actbnt.IsEnable(thing, area))
        {
            return;
        }

        for (var i = 0; i < 10; i++)
        {
            MapRender.Instance.LineView.SetLine(10000 + i);
        }

        var targetPoss = actbnt.GetTargetPos(thing, area);
        if (targetPoss == null)
        {
            for (var i = 0; i < 10; i++)
            {
                MapRender.Instance.LineView.SetLine(10000 + i);
            }

            return;
        }

        for (var i = 0; i < Mathf.Min(10, targetPoss.Count); i++)
        {
            MapRender.Instance.LineView.SetLineBegin(10000 + i, thing, null);
            MapRender.Instance.LineView.LinkTarget(targetPoss[i], 10000 + i);
        }
    }

    /// <summary>
    /// Hover end clears the ten target lines. In IndividualCommand mode with LeftShift held it
    /// returns early, so the lines stay while several targets are picked.
    /// </summary>
    void OnBntTouchEnd()
    {
        if (UILogicMgr.Instance.GetCurMode().Mode == g_emUILogicMode.IndividualCommand && UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftShift))
        {
            return;
        }

        if (thing == null) return;
        if (SelectObj != null)
        {
            SelectObj.SetActive(false);
        }

        for (var i = 0; i < 10; i++)
        {
            MapRender.Instance.LineView.SetLine(10000+i);
        }
    }

    /// <summary>
    /// 常规按钮
    /// </summary>
    void OnClickCMD(EventContext context)
    {
        // Click on a registered command. A grayed or disabled command does nothing. Otherwise the
        // command becomes CurBnt, its action runs, and its target lines are drawn.
        CurBnt = null;
        var bnt = (UI_ThingCMDButton) context.sender;
        if (bnt.grayed)
        {
            return;
        }
        
        var cmdbnt = (ThingUIActionBntBase) bnt.data;
        if (!cmdbnt.IsEnable(thing, area))
        {
            return;
        }

        // Exceptions from the action are logged, so one failing command does not break the panel.
        try
        {
            CurBnt = cmdbnt;
            cmdbnt.Act(thing, area);
            ShowLines(cmdbnt);
        }
        catch (Exception e) { KLog.Err(e.ToString()); }

        // Runs even when the action threw, so a Hide command closes the panel either way.
        if (cmdbnt.Hide)
        {
            Hide();
        }
    }

    /// <summary>
    /// Lua-defined button, indexed by the int stored in data. If the button's cmd is already queued
    /// on the thing, the click cancels it. Otherwise a Lua script runs with the thing bound as
    /// "bind". Failing that, the cmd is added.
    /// </summary>
    void OnClickThingLuaBtns(EventContext context)
    {
        CurBnt = null;
        var bnt     = context.sender as UI_ThingCMDButton;
        var luaidx  = (int) bnt.data;
        var luadata = thing.btns[luaidx];
        var hascmd  = !string.IsNullOrEmpty(luadata.cmd);
        var iscmd   = hascmd && thing.CheckCommandSingle(luadata.cmd) != null;
        // For a button with both cmd and lua, a click with no queued command runs the script
        // instead of adding the cmd; a later click removes the command once one exists.
        if (iscmd)
        {
            thing.RemoveCommand(luadata.cmd, false);
        }
        else if (!string.IsNullOrEmpty(luadata.lua))
        {
            LuaMgr.Instance.NpcDoLua(null, luadata.lua, new Dictionary<string, object>() {{"bind", thing}});
        }
        else if (hascmd)
        {
            thing.AddCommandIfNotExist(luadata.cmd);
        }
    }

    /// <summary>
    /// Story button from the def's StoryBnts, indexed by the int in data. A Script runs directly.
    /// Otherwise a simple-action command is queued, defaulting to the "gain" animation and the hand
    /// icon. The button index goes into P1 and the command ID into thing.StoryCMD; UpdateBnts reads
    /// both to show that button alone as a cancel button.
    /// </summary>
    void OnClickStoryBnt(EventContext context)
    {
        CurBnt = null;
        var bnt     = context.sender as UI_ThingCMDButton;
        var bntidx  = (int) bnt.data;
        var bntdata = thing.def.StoryBnts[bntidx];
        if (!string.IsNullOrEmpty(bntdata.Script))
        {
            LuaMgr.Instance.NpcDoLua(null, bntdata.Script, new Dictionary<string, object>() {{"bind", thing}});
            return;
        }

        // Appoint 0 queues the command for anyone. Appoint 1 asks for one worker, 2 for one
        // disciple, and any other value uses Normal rank. The command is bound to the first NPC
        // picked. If the picker returns nothing, nothing is queued.
        if (bntdata.Appoint == 0)
        {
            var cmd = thing.AddSimpleActionCommand(bntdata.Cost,
                string.IsNullOrEmpty(bntdata.Ani) ? "gain" : bntdata.Ani,
                bntdata.Name,
                "ThingStory",
                0,
                null,
                1,
                string.IsNullOrEmpty(bntdata.Icon) ? "res/Sprs/ui/icon_hand" : bntdata.Icon,
                "SimpleAction");
            cmd.SetIcon();
            cmd.P1       = ExParam.Create(bntidx);
            thing.StoryCMD = cmd.ID;
        }
        else
        {
            var rk = g_emNpcRank.Normal;
            if (bntdata.Appoint == 1) rk = g_emNpcRank.Worker;

            if (bntdata.Appoint == 2) rk = g_emNpcRank.Disciple;

            Wnd_SelectNpc.Instance.Select((rs) =>
            {
                if (rs != null && rs.Count > 0)
                {
                    var cmd = thing.AddSimpleActionCommand(bntdata.Cost,
                        string.IsNullOrEmpty(bntdata.Ani) ? "gain" : bntdata.Ani,
                        bntdata.Name,
                        "ThingStory",
                        0,
                        null,
                        1,
                        string.IsNullOrEmpty(bntdata.Icon) ? "res/Sprs/ui/icon_hand" : bntdata.Icon,
                        "SimpleAction");
                    cmd.BindNpc  = rs[0];
                    cmd.SetIcon();
                    cmd.P1       = ExParam.Create(bntidx);
                    thing.StoryCMD = cmd.ID;
                }
            }, rk, 1, 1, null, null, TFMgr.Get("指定交互角色"), null, null, false, null, false, g_emNpcRaceType.Wisdom, null);
        }
    }

    

    /// <summary>
    /// Finishes the pending story command found by StoryCMD and clears the ID, so the next
    /// UpdateBnts shows every story button again.
    /// </summary>
    void OnClickStoryBntCancel(EventContext context)
    {
        CurBnt = null;
        var bnt = context.sender as UI_ThingCMDButton;
        var cmd = CommandMgr.Instance.FindCommandByID(thing.StoryCMD) as CommandSimpleAction;
        cmd.FinishCommand(true, false);
        thing.StoryCMD = 0;
    }

    /// <summary>
    /// 更新常规按钮
    /// </summary>
    public void UpdateBnts()
    {
        // Rebuilds the command row in this order: story buttons, Lua buttons, then the registered
        // commands for the selection sort. Slots are reused through the running index cmdbntIdx.
        // It then builds the magic row for player disciples and labels the command buttons with
        // F-keys. A reused slot may change kind between calls, so every click handler is detached
        // before the right one is attached.
        var SelectSortType = UILogicMode_Select.Instance.CurSelectType;
        // An NPC selection always uses the Npc sort, whatever sort the select mode reports.
        if (thing != null && thing.ThingType == XiaWorld.g_emThingType.Npc)
        {
            SelectSortType = XiaWorld.g_emSelectThingSort.Npc;
        }

        var cmdbntIdx = -1;

        // Items held in someone's bag (InWhoseBag > 0) get no story buttons; Lua buttons are still
        // considered.
        var inItemBag = thing != null && thing.ThingType == g_emThingType.Item && (thing as ItemThing).InWhoseBag > 0;

        if (thing != null && thing.Actable && (thing.def.StoryBnts != null) && thing.AtG && thing.CheckWorkingAfterPutdown() && !inItemBag)
        {
            for (var i = 0; i < thing.def.StoryBnts.Count; i++)
            {
                // While StoryCMD resolves to a pending command, only the button whose index equals
                // P1 is built, selected and labelled as cancel. With no pending command every
                // story button appears. Example: P1 = 2 with three entries shows only entry 2.
                var cmd = CommandMgr.Instance.FindCommandByID(thing.StoryCMD) as CommandSimpleAction;
                var hascmd = cmd != null && cmd.P1.Get<int>() == i;
                if (cmd != null)
                {
                    if (!hascmd) continue;
                }

                var bntdata = thing.def.StoryBnts[i];

                cmdbntIdx++;

                UI_ThingCMDButton bnt = null;

                if (Panel.m_cmdbnts.numChildren <= cmdbntIdx)
                {
                    bnt = Panel.m_cmdbnts.AddItemFromPool() as UI_ThingCMDButton;
                }
                else
                {
                    bnt = Panel.m_cmdbnts.GetChildAt(cmdbntIdx) as UI_ThingCMDButton;
                }

                bnt.title = (hascmd ? TFMgr.Get("取消") : string.Empty) + bntdata.Name;
                bnt.selected    = hascmd;
                bnt.tooltips    = bntdata.Desc;
                bnt.icon        = string.IsNullOrEmpty(bntdata.Icon) ? "res/Sprs/ui/icon_hand" : bntdata.Icon;
                bnt.data        = i;
                // Detaches every handler this method may have attached to the slot earlier, then
                // attaches only the one that matches this state.
                bnt.onRollOver.Remove(OnBntTouchBegin);
                bnt.onRollOut.Remove(OnBntTouchEnd);
                bnt.onClick.Remove(OnClickCMD);
                bnt.onClick.Remove(OnClickStoryBnt);
                bnt.onClick.Remove(OnClickStoryBntCancel);
                bnt.onClick.Remove(OnClickThingLuaBtns);
                if (!hascmd)
                {
                    bnt.onClick.Add(OnClickStoryBnt);
                }
                else
                {
                    bnt.onClick.Add(OnClickStoryBntCancel);
                }
            }
        }

        // lua 生成的按钮
        if (thing != null && thing.Actable && (thing.btns != null) && thing.AtG && thing.CheckWorkingAfterPutdown())
        {
            // Lua buttons appear selected, with a cancel prefix, while their cmd is queued on the
            // thing. Each click goes to OnClickThingLuaBtns.
            for (var i = 0; i < thing.btns.Count; i++)
            {
                var bntdata = thing.btns[i];

                cmdbntIdx++;

                UI_ThingCMDButton bnt = null;

                if (Panel.m_cmdbnts.numChildren <= cmdbntIdx)
                {
                    bnt = Panel.m_cmdbnts.AddItemFromPool() as UI_ThingCMDButton;
                }
                else
                {
                    bnt = Panel.m_cmdbnts.GetChildAt(cmdbntIdx) as UI_ThingCMDButton;
                }

                if (string.IsNullOrEmpty(bntdata.cmd))
                { bnt.selected = false; }
                else
                { bnt.selected = thing.CheckCommandSingle(bntdata.cmd) != null; }
                bnt.title   = bnt.selected ? TFMgr.Get("取消") + bntdata.name : bntdata.name;
                bnt.tooltips = bntdata.desc;
                bnt.icon = string.IsNullOrEmpty(bntdata.icon) ? "res/Sprs/ui/icon_hand" : bntdata.icon;
                bnt.grayed  = false;
                bnt.data    = i;
                bnt.onRollOver.Remove(OnBntTouchBegin);
                bnt.onRollOut.Remove(OnBntTouchEnd);
                bnt.onClick.Remove(OnClickCMD);
                bnt.onClick.Remove(OnClickStoryBnt);
                bnt.onClick.Remove(OnClickStoryBntCancel);
                bnt.onClick.Remove(OnClickThingLuaBtns);
                bnt.onClick.Add(OnClickThingLuaBtns);
            }
        }

        // God NPCs get neither the registered commands nor the magic row.
        var IsGod = false;
        if (SelectSortType == XiaWorld.g_emSelectThingSort.Npc && (thing as Npc).IsGod)
        {
            IsGod = true;
        }

        if (ThingUICommandDefine.sThingUICommands != null &&
            ThingUICommandDefine.sThingUICommands.ContainsKey(SelectSortType) &&
            !IsGod)
        {
            var cmdbntderfs = ThingUICommandDefine.sThingUICommands[SelectSortType];
            
            {
                // Definitions are walked from last to first, so the last-defined command appears
                // first in the row. Each definition object is shared, and its index and ThingSort
                // are overwritten here on every rebuild.
                for (var i = cmdbntderfs.Count - 1; i >= 0; i--)

                {
                    var cmdbnt = cmdbntderfs[i];
                    if (!cmdbnt.IsVaild(thing, area))
                    {
                        continue;
                    }

                    cmdbntIdx++;

                    UI_ThingCMDButton bnt = null;

                    if (Panel.m_cmdbnts.numChildren <= cmdbntIdx)
                    {
                        bnt = Panel.m_cmdbnts.AddItemFromPool() as UI_ThingCMDButton;
                    }
                    else
                    {
                        bnt = Panel.m_cmdbnts.GetChildAt(cmdbntIdx) as UI_ThingCMDButton;
                    }

                    cmdbnt.index    = i;
                    cmdbnt.ThingSort = SelectSortType;
                    
                    var shifting = UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftShift);
                    // With LeftShift held, Shift-capable commands show as not yet acted, so they
                    // can be issued again for more targets. Otherwise the label gets the cancel
                    // prefix while IsActed holds.
                    var actupdate = cmdbnt.Shift && shifting ? false : cmdbnt.IsActed(thing, area);
                    bnt.title    =  (actupdate ? TFMgr.Get("取消") : string.Empty) + cmdbnt.Name;
                    bnt.selected = actupdate;
                    bnt.m_shift.visible = cmdbnt.Shift && shifting;
                    var desc = cmdbnt.Desc;
                    if (cmdbnt.WorkKind != XiaWorld.g_emBehaviourWorkKind.None)
                        desc += string.Format(TFMgr.Get("\n[color=#0000FF]所属工作:{0}[/color]"), XiaWorld.GameDefine.GetWorkName(cmdbnt.WorkKind, false));
                    if (cmdbnt.Shift)
                        desc += TFMgr.Get("\n-\n[color=#009900][按住Shift可指定多个目标][/color]");
                    // PlantArea and TangArea buttons take their tooltip and icon from what the
                    // area is bound to: the chosen plant def, or the bound tang and its mastery.
                    // An unbound area falls back to the command's own text and icon. The bound
                    // branches do not show the work-kind or Shift notes held in desc.
                    if (cmdbnt.Flag == "PlantArea")
                    {
                        var a = area as AreaPlant;
                        if (string.IsNullOrEmpty(a.PlantName))
                        {
                            bnt.tooltips = desc;
                            bnt.icon     = cmdbnt.Icon;
                        }
                        else
                        {
                            var plntdef = ThingMgr.Instance.GetDef(XiaWorld.g_emThingType.Plant, a.PlantName);
                            bnt.tooltips = plntdef.ThingName + "\n" + plntdef.Desc;
                            bnt.icon     = plntdef.GetTexPath(0);
                        }
                    }
                    else if (cmdbnt.Flag == "TangArea")
                    {
                        var a = area as AreaTang;
                        if (a.BindTang == 0)
                        {
                            bnt.tooltips = desc;
                            bnt.icon     = cmdbnt.Icon;
                        }
                        else
                        {
                            var t = SchoolMgr.Instance.GetTang(a.BindTang);
                            // If the mastery def is missing, a fixed icon path and "none" text are
                            // used in place of the mastery icon and name.
                            var masterydef = SchoolGlobleMgr.Instance.GetTangMasteryDef(t.Mastery);
                            if( masterydef!=null )
                                bnt.icon = masterydef.Icon;
                            else
                                bnt.icon = "Res/Sprs/ui/xrui_bg42";
                            var master = ThingMgr.Instance.FindThingByID(t.Master);
                            bnt.tooltips = string.Format(TFMgr.Get("{0}\n堂主：{1}\n\n专精：{2}\n{3}"),t.Name, master == null ? TFMgr.Get("无"): master.GetName(),masterydef == null ? TFMgr.Get("无") :  masterydef.DisplayName, masterydef == null ? string.Empty : masterydef.Desc);
                        }
                    }
                    else
                    {
                        bnt.tooltips = desc;
                        bnt.icon     = string.IsNullOrEmpty(cmdbnt.Icon) ? "res/Sprs/ui/icon_hand" : cmdbnt.Icon;
                    }

                    bnt.data    = cmdbnt;
                    // Grayed state follows IsEnable at build time. OnClickCMD checks grayed and
                    // IsEnable again at click time.
                    bnt.grayed  = !cmdbnt.IsEnable(thing, area);
                    bnt.onClick.Remove(OnClickCMD);
                    bnt.onClick.Remove(OnClickStoryBnt);
                    bnt.onClick.Remove(OnClickStoryBntCancel);
                    bnt.onClick.Remove(OnClickThingLuaBtns);
                    bnt.onClick.Add(OnClickCMD);
                    // Command buttons get hover handlers, so target lines appear on mouse-over.
                    bnt.onRollOver.Add(OnBntTouchBegin);
                    bnt.onRollOut.Add(OnBntTouchEnd);
                }
            }
        }

        // Children past the last used index go back to the pool, so no leftover buttons from a
        // larger earlier row remain.
        if (Panel.m_cmdbnts.numChildren > cmdbntIdx + 1)
        {
            for (var i = cmdbntIdx + 1; i < Panel.m_cmdbnts.numChildren; i++)
            {
                Panel.m_cmdbnts.RemoveChildToPoolAt(i);
            }
        }

        // The index restarts at −1 for the magic row, which reuses its children the same way.
        cmdbntIdx = -1;

        var npc = thing as Npc;

        Panel.m_magicplane.visible = false;

        // The magic row is built only for the player's own disciples who are not visitors. Outside
        // a fight and without the thunder flag it lists practice magics. During a fight or under
        // the thunder flag it lists fight skills that have entries. Otherwise the row is hidden.
        if (SelectSortType == XiaWorld.g_emSelectThingSort.Npc && thing.IsPlayerThing && npc.Rank == XiaWorld.g_emNpcRank.Disciple && !npc.IsVistor)
        {
            // Magic buttons are listed only when the NPC has at least one magic.
            if (!npc.FightBody.IsFighting && !npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_THUNDERING) && npc.PropertyMgr.Practice.Magics.Count > 0)
            {
                if (!IsGod)
                {
                    for (var i = 0; i < npc.PropertyMgr.Practice.Magics.Count; i++)
                    {
                        var magic = npc.PropertyMgr.Practice.Magics[i];
                        // GetBntData may return null for a magic, and such magics get no button.
                        var bntdata = NpcMagicBnt.GetBntData(magic);
                        if (bntdata == null) continue;
                        if ((!bntdata.IsVaild(thing, area)))
                        {
                            continue;
                        }

                        cmdbntIdx++;

                        UI_ThingMagicButton bnt = null;

                        if (Panel.m_magicbnts.numChildren <= cmdbntIdx)
                        {
                            bnt = Panel.m_magicbnts.AddItemFromPool() as UI_ThingMagicButton;
                        }
                        else
                        {
                            bnt = Panel.m_magicbnts.GetChildAt(cmdbntIdx) as UI_ThingMagicButton;
                        }

                        bntdata.index    = i;
                        bntdata.ThingSort = SelectSortType;
                        
                        var shifting = UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftShift);
                        // Same Shift rule as the command buttons: a Shift-capable magic shows as
                        // not acted while LeftShift is held.
                        var actupdate = bntdata.Shift && shifting ? false : bntdata.IsActed(thing, area);
                        bnt.title    =  (actupdate ? TFMgr.Get("取消") : string.Empty) + bntdata.Name;
                        bnt.selected = actupdate;
                        var tip = bntdata.Desc;
                        var md = PracticeMgr.Instance.GetMagicDef(magic);
                        var tipadd = string.Empty;
                        // Each cost line shows the requirement with the current stock in brackets
                        // and turns red when the stock is short. Example: CostLing 500 with LingV
                        // 320 gives a red line ending "500(320)". Remaining lifespan is MaxAge −
                        // Age.
                        if (md.CostLing > 0)
                        {
                            var tt = string.Format(TFMgr.Get("\n灵气：{0:N0}({1:N0})"), md.CostLing, npc.LingV);
                            if (md.CostLing > npc.LingV) 
                                tt = "[color=#FF0000]"+tt+"[/color]";
                            tipadd += tt;
                        }

                        if (md.CostAge > 0)
                        {
                            var tt = string.Format(TFMgr.Get("\n寿元：{0:N0}({1:N0})"), md.CostAge, npc.MaxAge - npc.Age);
                            if (md.CostAge >npc.MaxAge - npc.Age) 
                                tt = "[color=#FF0000]"+tt+"[/color]";
                            tipadd += tt;
                        }

                        // Item costs are compared with the warehouse count of each item name,
                        // giving "name: need/have", in red when need exceeds have.
                        if (md.ItemCost != null && md.ItemCost.Count > 0)
                        {
                            foreach (var item in md.ItemCost)
                            {
                                var def = ThingMgr.Instance.GetDef(XiaWorld.g_emThingType.Item,item.name);
                                var have = World.Instance.Warehouse.GetItemCount(item.name);
                                var tt = string.Format("\n{0}: {1}/{2}", def.ThingName,item.count, have);
                                if ( item.count > have  ) 
                                    tt = "[color=#FF0000]"+tt+"[/color]";
                                tipadd += tt;
                            }
                        }

                        if (md.CostGong > 0)
                        {
                            var tt = string.Format(TFMgr.Get("\n修为：{0:N0}({1:N0})"), md.CostGong, npc.PropertyMgr.Practice.StageValue);
                            if (md.CostGong > npc.PropertyMgr.Practice.StageValue) 
                                tt = "[color=#FF0000]"+tt+"[/color]";
                            tipadd += tt;
                        }

                        if (!string.IsNullOrEmpty(tipadd))
                        {
                            tip += '\n' + tipadd;
                        }
                        
                        bnt.tooltips = tip;
                        bnt.icon     = bntdata.Icon;
                        bnt.data     = bntdata;
                        bnt.m_cd.fillAmount = 0;
                        bnt.grayed  = !bntdata.IsEnable(thing, area);
                        
                        // Cleared rather than removed, because the handler is a new lambda on each
                        // rebuild and the old one could not be matched.
                        bnt.onClick.Clear();
                        
                        // Checks IsEnable again, then runs the action. A ReplayCommandThingBnt is
                        // recorded with the sort and index set above, even if the action threw,
                        // and the panel hides for Hide commands.
                        bnt.onClick.Add((EventContext context) =>
                        {
                            var btn = (UI_ThingMagicButton) context.sender;
                            var cmdbnt = (ThingUIActionBntBase) btn.data;
                            if (!cmdbnt.IsEnable(thing, area))
                            {
                                return;
                            }

                            try
                            {
                                cmdbnt.Act(thing, area);
                            }
                            catch (Exception e) { KLog.Err(e.ToString()); }

                            ReplayMgr.Instance.RecordCMD(new ReplayCommandThingBnt(thing, area, bntdata.ThingSort, bntdata.index, false));

                            if (cmdbnt.Hide)
                            {
                                Hide();
                            }
                        });
                        
                        
                        bnt.onRollOver.Add(OnBntTouchBegin);
                        bnt.onRollOut.Add(OnBntTouchEnd);
                    }

                    // The magic panel appears only when at least one magic button was built.
                    if (cmdbntIdx >= 0)
                    {
                        Panel.m_magicplane.visible = true;
                    }
                }
            }
            else if ((npc.FightBody.IsFighting || npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_THUNDERING)) && npc.FightBody.Skills.Count > 0)
            {
                // One button per non-empty skill key whose def has ShowInUI > 0. skill.Value is
                // compared against World.Instance.TolSecond for the cooldown.
                foreach (var skill in npc.FightBody.Skills)
                {
                    if (string.IsNullOrEmpty(skill.Key)) continue;
                    var skilldef = FightMgr.Instance.GetSkillDef(skill.Key);
                    if (skilldef.ShowInUI <= 0)
                        continue;

                    cmdbntIdx++;

                    UI_ThingMagicButton bnt = null;

                    if (Panel.m_magicbnts.numChildren <= cmdbntIdx)
                    {
                        bnt = Panel.m_magicbnts.AddItemFromPool() as UI_ThingMagicButton;
                    }
                    else
                    {
                        bnt = Panel.m_magicbnts.GetChildAt(cmdbntIdx) as UI_ThingMagicButton;
                    }

                    var cd = FightMgr.Instance.GetSkillCD(skilldef, npc);
                    // Fill = 1 − (TolSecond − Value) / cd. Example: cd 10, TolSecond 104, Value
                    // 100 gives 1 − 0.4 = 0.6. Once more than cd has passed the value goes
                    // negative, which the > 0 check below treats as ready.
                    bnt.m_cd.fillAmount = 1 - ((World.Instance.TolSecond - skill.Value) / cd);
                    bnt.title    = skilldef.DisplayName;
                    bnt.tooltips = FightDefine.GetSkillDesc(skilldef.Name, npc);
                    bnt.icon     = skilldef.GetIcon();
                    bnt.onClick.Clear();
                    // The base ling cost is scaled by 1 plus the NPC's spell ling cost property
                    // before it is compared with current ling.
                    var lingCost = skilldef.LingCost * (1 + npc.GetProperty("NpcFight_SpellLingCostAddP"));
                    // A skill that is cooling down, lacks ling, or is already waiting or casting
                    // stays grayed with no click handler, because onClick was cleared above.
                    if (bnt.m_cd.fillAmount > 0 || lingCost > npc.LingV)
                    {
                        bnt.grayed = true;
                        continue;
                    }

                    if (npc.FightBody.WaitCast != null && npc.FightBody.WaitCast.Skill == skilldef.Name)
                    {
                        bnt.grayed = true;
                        continue;
                    }

                    if (npc.FightBody.Casting != null && npc.FightBody.Casting.Skill == skilldef.Name)
                    {
                        bnt.grayed = true;
                        continue;
                    }

                    // Without the thunder flag, skills that target a Thing, Point or Area enter
                    // IndividualCommand mode to pick the target, and other skills cast at once.
                    // Under the thunder flag, FightBody casts the skill on the NPC itself.
                    bnt.onClick.Add(() =>
                    {
                        if (!npc.HasSpecialFlag(XiaWorld.g_emNpcSpecailFlag.FLAG_THUNDERING))
                        {
                            var helper = FightDefine.SelectHelpers[skilldef.SelectType];
                            if (helper.Type == g_emFightSkillTargetType.Thing)
                            {
                                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, new UIMainMenuListDef_Data() {Icon = bnt.icon}, false, new object[]
                                {
                                    npc, g_emIndividualCommandType.CastSkill, skill.Key
                                });
                            }
                            else if (helper.Type == g_emFightSkillTargetType.Point || helper.Type == g_emFightSkillTargetType.Area)
                            {
                                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, new UIMainMenuListDef_Data() {Icon = bnt.icon}, false, new object[]
                                {
                                    npc, g_emIndividualCommandType.CastSkill, skill.Key
                                });
                            }
                            else
                            {
                                npc.CastSkill(skilldef.Name);
                            }
                        }
                        else
                        {
                            npc.FightBody.CastSkill(skilldef.Name, npc, npc.Key);
                        }
                    });
                    bnt.grayed = false;
                }

                if (cmdbntIdx >= 0)
                {
                    Panel.m_magicplane.visible = true;
                }
            }
            else
            {
                Panel.m_magicplane.visible = false;
            }

            // Extra magic buttons from a larger earlier row go back to the pool.
            if (Panel.m_magicbnts.numChildren > cmdbntIdx + 1)
            {
                for (var i = cmdbntIdx + 1; i < Panel.m_magicbnts.numChildren; i++)
                {
                    Panel.m_magicbnts.RemoveChildToPoolAt(i);
                }
            }

        }
        else
        {
            Panel.m_magicplane.visible = false;
        }


        // Labels the command buttons in reverse: the first child gets F{count} and the last gets
        // F1. With 3 buttons that reads F3, F2, F1. OnUpdate polls the keys with the same mapping.
        if (Panel.m_cmdbnts.numChildren > 0)
        {
            int idx = 0;
            for (var i = Panel.m_cmdbnts.numChildren; i > 0; i--)
            {
                (Panel.m_cmdbnts.GetChildAt(idx) as UI_ThingCMDButton).m_inputkey.text =  $"F{i}";
                idx++;
            }
        }
    }

    /// <summary>
    /// Tooltip builder for the room feng shui icon. It returns null, meaning no tooltip, in real
    /// mode, for areas other than rooms, and for rooms with FengShui 0. Otherwise it assembles UBB
    /// lines: layout, room kinds, leak warning, building marks, cave, and feng shui items.
    /// </summary>
    string GetRoomFengshui(GObject gobj, object obj)
    {
        if (World.Instance.IsRealMode) return null;
        if (area == null || area.def.Name != "Room") return null;
        var room = area as AreaRoom;
        if (room.FengShui == 0) return null;
        var str = TFMgr.Get("[align=center]风水详情[/align]");
        // The layout value maps to a level: a positive level gives a green "+++", and zero or
        // below a red "---".
        var lv  =GameDefine.GetValueByMap(GameDefine.LayoutValueLevel, room.LayoutValue);
        str += string.Format(TFMgr.Get("\n[color=#{1}]{0}房间布局(拥挤程度)[/color]"), lv > 0 ? "+++" : "---", lv > 0 ? "009900" : "FF0000");
        
        // Tests every enum value as a flag against RoomKind and lists each one whose bitwise AND
        // is non-zero. Its RoomFengshuiRs result (0 to 2) indexes DesColor and DesFlag. While
        // RoomFengshuiRs is empty, every kind shows as a red "---".
        foreach (var n in Enum.GetNames(typeof(g_emRoomKind)))
        {
            var roomkind = (g_emRoomKind) Enum.Parse(typeof(g_emRoomKind), n);
            if ((room.RoomKind & roomkind) > 0)
            {
                var rm = GameDefine.m_RoomKindData[roomkind];
                str += $"\n[color=#{(room.RoomFengshuiRs.Count > 0 ? DesColor[room.RoomFengshuiRs[roomkind]] : "FF0000")}]{(room.RoomFengshuiRs.Count > 0 ? DesFlag[room.RoomFengshuiRs[roomkind]] : "---")}" + rm.Name + "[/color]";
            }
        }

        if (room.FengshuiOut)
        {
            str += string.Format(TFMgr.Get("\n[color=#FF0000]---风水外泄[/color]"));
        }
        // Buildings flagged NoFengshui are skipped. A building's FengShui value indexes FlagTxt: 0
        // to 3 are drawn green (0 adds no mark) and 4 to 6 red with minus marks.
        foreach (var t in room.m_lisThingsInRoom)
        {
            if (t.ThingType != XiaWorld.g_emThingType.Building || t.def.Building.NoFengshui > 0) continue;
            var b = t as BuildingThing;
            str += $"\n[color=#{((int) b.FengShui <= 3 ? "009900" : "FF0000")}]{FlagTxt[(int) b.FengShui]+b.GetName()}[/color]";
        }

        // For the cave line, the negated DragonHoleSub is mapped through GetBuildingFengshui and
        // then to a FlagTxt mark.
        if (room.DragonHoleSub > 0)
        {
            str += string.Format(TFMgr.Get("\n特殊:\n[color=#FF0000]{0}神秘洞穴[/color]"),FlagTxt[(int) GameDefine.GetBuildingFengshui(-room.DragonHoleSub)]);
        }
        
        str += TFMgr.Get("\n镇物:");
        if (room.LastFengshuiItem.Count == 0)
        {
            str += TFMgr.Get("\n无");
        }
        else
        {
            // Each item is paired by index with LastFengshuiItemValue. A non-negative value is a
            // match in green and a negative value a mismatch in red. The strength word comes from
            // |v| mapped through FengshuiItemPowerLevel into FSitemValue. Null items are skipped.
            for (int i = 0; i < room.LastFengshuiItem.Count; i++)
            {
                var item = room.LastFengshuiItem[i];
                if( item == null ) continue;
                var v    = room.LastFengshuiItemValue[i];
                str += $"\n    [color=#{(v >= 0 ? "009900" : "FF0000")}][{(v >= 0 ? TFMgr.Get("契合") : TFMgr.Get("不合"))}]{item.GetName()}({FSitemValue[GameDefine.GetValueByMap(GameDefine.FengshuiItemPowerLevel,Mathf.Abs(v))]})[/color]";
            }
        }

        return str;
    }

    /// <summary>
    /// Lookup tables for the feng shui tooltip. DesColor and DesFlag are indexed by a room kind
    /// result from 0 to 2, and FlagTxt by a building FengShui value from 0 to 6.
    /// </summary>
    static string[] DesColor        = {"FF0000", "660000", "009900"};
    static string[] DesFlag         = {"---",    "-",      "+++"};
    static string[] FlagTxt         = {string.Empty, "+++", "++", "+", "-", "--", "---"};
    static string[] FSitemValue     = {TFMgr.Get("弱"), TFMgr.Get("中"), TFMgr.Get("强")};
    /// <summary>
    /// Indexed in ShowNpc by GetFoodEquilibrium values 0 to 3; each entry is the fraction of the
    /// food bar where the balance marker is drawn.
    /// </summary>
    static float[]  FoodF2          = {1f, 0.3f, 0, 2, 0};

    /// <summary>
    /// Picks the room or area page, fires SelectArea, then builds the title per area kind. Renaming
    /// (m_n60) is enabled for rooms, storage, plant and breeding areas, but not for tang areas.
    /// </summary>
    void ShowArea()
    {
        if (area.def.Name == "Room")
        {
            Panel.m_Mode.SetSelectedPage("room");
        }
        else
        {
            Panel.m_Mode.SetSelectedPage("area");
        }

        XiaWorld.EventMgr.Instance.EventTrigger(XiaWorld.g_emEvent.SelectArea, null, area);

        Panel.m_RoomFengshuiGroup.visible = false;
        Panel.m_n60.visible = false;
        // Rooms show their name or a default, the grid count and a size level, owners, optional
        // feng shui, and four stat fields.
        if (area.def.Name == "Room")
        {
            Panel.m_n60.visible = true;
            if (string.IsNullOrEmpty(area.Name))
            {
                Panel.m_n12.text = TFMgr.Get("房间");
            }
            else
            {
                Panel.m_n12.text = area.Name;
            }

            // The grid count maps through FSItemRoomLevel to an index into RoomLevelDesc. Both are
            // appended to the title, for example a 20-grid room followed by its level text.
            var lvdesc = GameDefine.GetValueByMap(GameDefine.FSItemRoomLevel, area.m_lisGrids.Count);
            Panel.m_n12.text +=  string.Format(TFMgr.Get("  ({0}格[{1}])"),
                                               area.m_lisGrids.Count, GameDefine.RoomLevelDesc[lvdesc]);

            var room = area as AreaRoom;
            if (room.m_lisOwner.Count > 0)
            {
                var oname = string.Empty;
                for (var i = 0; i < room.m_lisOwner.Count; i++)
                {
                    oname += '\n' + room.m_lisOwner[i].Name;
                }

                Panel.m_n35.text = string.Format(TFMgr.Get("拥有者:{0}"), oname);
                Panel.m_ExInfo.selectedIndex = 1;
            }
            else
            {
                Panel.m_ExInfo.selectedIndex = 0;
            }
            

            // The feng shui group is shown only when the world has feng shui enabled. Its tooltip
            // is built when shown, through GetRoomFengshui.
            if (World.Instance.Fengshui)
            {
                Panel.m_Roomfengshui.m_Fs.selectedIndex = (int) room.FengShui;
                Panel.m_RoomFengshuiGroup.visible       = true;
                Panel.m_n130.SetTooltip(GetRoomFengshui, null);
            }

            // Temperature is shown with one decimal place. Layout, impression and beauty values
            // are mapped to text through their GameDefine tables.
            Panel.m_n109.title   = string.Format("{0:N1}℃", room.Temperature);
            Panel.m_n109.tooltips = TFMgr.Get("房间温度\n室内的当前温度");
            Panel.m_n114.title   = string.Format("{0}", GameDefine.GetValueByMap(GameDefine.LayoutValueDesc, room.LayoutValue));
            Panel.m_n114.tooltips = TFMgr.Get("房间布局\n房间内家具摆放拥挤或空旷程度。");
            Panel.m_n110.title   = string.Format("{0}", GameDefine.GetValueByMap(GameDefine.ImpressionValueDesc, room.ImpressionValue));
            Panel.m_n110.tooltips = TFMgr.Get("房间影响\n房屋内家具设施的品阶高低。");
            Panel.m_n112.title   = string.Format("{0}", GameDefine.GetValueByMap(GameDefine.BeautyValueDesc, room.BeautyValue));
            Panel.m_n112.tooltips = TFMgr.Get("房间美观\n房间内的美观程度。");
        }
        else if (area.def.Name == "Storage")
        {
            Panel.m_n60.visible = true;
            if (string.IsNullOrEmpty(area.Name))
            {
                Panel.m_n12.text = string.Format(TFMgr.Get("储存区 ({0}格)"), area.m_lisGrids.Count);
            }
            else
            {
                Panel.m_n12.text = string.Format(TFMgr.Get("{0} ({1}格)"), area.Name, area.m_lisGrids.Count);
            }
        }
        else if (area.def.Name == "Plant" || area.def.Name == "DisciplePlant")
        {
            Panel.m_n60.visible = true;
            if (string.IsNullOrEmpty(area.Name))
            {
                Panel.m_n12.text = string.Format(TFMgr.Get("种植区 ({0}格)"), area.m_lisGrids.Count);
            }
            else
            {
                Panel.m_n12.text = string.Format(TFMgr.Get("{0} ({1}格)"), area.Name, area.m_lisGrids.Count);
            }

            var plant = (AreaPlant) area;
        }
        else if (area.def.Name == "Tang")
        {
            Panel.m_n12.text = string.Format(TFMgr.Get("{0} ({1}格)"), area.Name, area.m_lisGrids.Count);
        }
        else if (area.def.Name == "Breeding")
        {
            Panel.m_n60.visible = true;
            if (string.IsNullOrEmpty(area.Name))
            {
                Panel.m_n12.text = string.Format(TFMgr.Get("兽圈 ({0}格)"), area.m_lisGrids.Count);
            }
            else
            {
                Panel.m_n12.text = string.Format(TFMgr.Get("{0} ({1}格)"), area.Name, area.m_lisGrids.Count);
            }
        }
    }

    /// <summary>
    /// Fills the wildnpc page with health and a status line. A dead NPC shows its corpse or dying
    /// timer, and a boss corpse shows no timer. Otherwise the line is the current job description,
    /// then health states, then idle text. Buffs are refreshed last.
    /// </summary>
    void ShowWildNpc()
    {
        var npc = (Npc) thing;
        Panel.m_Hp.value = npc.HealthValue * 100;
        Panel.m_Mode.SetSelectedPage("wildnpc");
        if (npc.IsDeath)
        {
            if (npc.IsCorpse)
            {
                if (npc.IsBoss)
                {
                    Panel.m_count.text = TFMgr.Get("尸体");
                }
                else
                {
                    Panel.m_count.text = string.Format(TFMgr.Get("尸体({0:N0}秒)"), npc.CorpseTime);
                }
            }
            else
            {
                Panel.m_count.text = string.Format(TFMgr.Get("弥留({0:N0}秒)"), npc.CorpseTime);
            }
        }
        else if (npc.JobEngine.CurJob != null)
        {
            Panel.m_count.text = npc.JobEngine.CurJob.GetDesc();
        }
        else if (npc.HealthState != XiaWorld.g_emNpcHealthState.Normal)
        {
            var d = string.Empty;

            // Health text concatenates every state that matches, so a sleeping NPC that is also
            // downed shows both words.
            if (npc.IsSleeping)
                d = TFMgr.Get("(睡觉)");
            if (npc.CheckHealthState(g_emNpcHealthState.Downed))
                d += TFMgr.Get("倒地")   + ' ';
            if (npc.CheckHealthState(g_emNpcHealthState.Coma))
                d += TFMgr.Get("昏迷") + ' ';
            if (npc.CheckHealthState(g_emNpcHealthState.Dying))
                d += TFMgr.Get("濒死");

            Panel.m_count.text = d;
        }
        else
        {
            Panel.m_count.text = TFMgr.Get("(发呆)");
        }

        UpdateBuff();
    }

    /// <summary>
    /// Golden-core bar. v maps through GoldDanLevel to a grade dan. The bar fills between
    /// GoldDanValue[dan − 1] and GoldDanValue[max(0, dan − 2)].
    /// </summary>
    void UpdateGold(float v)
    {
        Panel.m_NpcProgress.visible = true;

        var dan = (int) GameDefine.GetValueByMap(GameDefine.GoldDanLevel, v);

        Panel.m_NpcProgressName.text = string.Format(TFMgr.Get("{0}品金丹"), GameUlt.Num2Chinese(dan));

        // Example: dan 3 reads bounds at indexes 2 and 1, and a v halfway between them fills the
        // bar to 50.
        var last = GameDefine.GoldDanValue[dan - 1];
        var next = GameDefine.GoldDanValue[Mathf.Max(0, dan - 2)];

        Panel.m_NpcProgressBar.value = (float) ((v - last) / (next - last)) * 100;
        Panel.m_NpcProgressValue.text = string.Format("{0:N0}", v);
    }

    /// <summary>
    /// Thunder-cloud bar for the NPC's cloud fabao; nothing is shown when no fabao is found.
    /// </summary>
    void UpdateCloud(ToilBrokenNeck toil)
    {
        var npc = (Npc) thing;
        var fabao = FightMgr.Instance.FabaoMgr.GetFaBao(npc.PropertyMgr.Practice.JieCloudID);
        if (fabao != null)
        {
            Panel.m_NpcProgress.visible = true;
            Panel.m_NpcProgressName.text = TFMgr.Get("劫云灵气");
            
            float ling = 0;
            // While waiting, ling rises from 0 to CloudDamage as waitcloud falls from waitcloudMax
            // to 0. Example: waitcloud 30 of 120 with CloudDamage 1000 gives 750 and a bar of 75.
            // After the wait the fabao's own Ling is shown.
            if (toil.waitcloud > 0)
            {
                ling = (1 - toil.waitcloud / toil.waitcloudMax) * fabao.CloudDamage;
            }
            else
            {
                ling = fabao.Ling;
            }

            Panel.m_NpcProgressBar.value  = ling / fabao.CloudDamage * 100;
            Panel.m_NpcProgressValue.text = string.Format("{0:F0}", ling);
        }
    }

    /// <summary>
    /// Tooltip providers run when the tooltip opens, so they always read the current mode and need
    /// no refresh.
    /// </summary>
    string GetAtkTip(GObject gobj, object obj)
    {
        var npc = (Npc) thing;
        if (npc == null) return null;
        return string.Format(
                             TFMgr.Get("{0}\n选择一个目标，对其发起攻击。(快捷键：[keycode]Attack[/keycode])\n[color=#D06508]右击可改变模式[/color]"), npc.AtkMode == 0 ? TFMgr.Get("[击败模式]") : TFMgr.Get("[color=#FF0000][击杀模式][/color]"));
    }

    string GetDefTip(GObject gobj, object obj)
    {
        var npc = (Npc) thing;
        if (npc == null) return null;
        return string.Format(
                             TFMgr.Get("{0}\n防御及保护，开启后会自动反击发起攻击的敌人\n[color=#D06508]点击可改变模式[/color]"), npc.DefMode == 0 ? TFMgr.Get("[关闭]") : TFMgr.Get("[color=#009900][打开][/color]"));
    }

    /// <summary>
    /// Indexed by TargetMode 0 to 2. ShowNpc shows TargetMode + 1 on the target button's
    /// controller.
    /// </summary>
    string[] Targettxt = new string[] {TFMgr.Get("仅外门"), TFMgr.Get("仅内门"), TFMgr.Get("外门及内门")};

    string GetTargetTip(GObject gobj, object obj)
    {
        var npc = (Npc) thing;
        if (npc == null) return null;
        return string.Format(TFMgr.Get("[{0}]\n自动攻击目标\n[color=#D06508]点击可改变模式[/color]"), Targettxt[npc.TargetMode]);
    }

    /// <summary>
    /// Rebuilds the single-NPC view on each refresh, in this order: combat command visibility,
    /// breakthrough progress, fabao ling bars, info tab buttons, page choice, status line, needs
    /// bars, mood, buffs and belonging.
    /// </summary>
    void ShowNpc()
    {
        var npc = (Npc) thing;

        if (npc == null) return;

        if (npc.IsPlayerThing)
        {
            // The hot point of 5 is added only when a different player NPC is shown, not on every
            // refresh.
            if (lastnpc != npc)
            {
                NpcMgr.Instance.AddNpcHotPoint(npc.ID, 5);
                lastnpc = npc;
            }

            UILogicMgr.Instance.ShowMiniHelp(1, true);
        }

        // Defence and target toggles are shown for the player's non-visitor NPCs. The target
        // toggle is grayed for non-disciples, which disables its click handler.
        Panel.m_def.visible = npc.IsPlayerThing && !npc.IsVistor;
        Panel.m_target.visible = npc.IsPlayerThing && !npc.IsVistor;
        Panel.m_target.grayed   = !npc.IsDisciple;

        Panel.m_atk.m_AtkMode.selectedIndex = npc.AtkMode;
        Panel.m_def.m_DefMode.selectedIndex = npc.DefMode;
        Panel.m_target.m_Mode.selectedIndex = npc.TargetMode + 1;

        Panel.m_atk.SetTooltip(GetAtkTip, null);
        Panel.m_def.SetTooltip(GetDefTip, null);
        Panel.m_target.SetTooltip(GetTargetTip, null);

        Panel.m_NpcProgress.visible = false;

        Panel.m_n60.visible      = npc.IsPlayerThing;
        Panel.m_atkleave.visible = npc.IsPlayerThing && !npc.IsVistor;
        Panel.m_atk.visible      = npc.IsPlayerThing && !npc.IsVistor;

        Panel.m_atkPanel.visible = npc.IsSmartRace && npc.IsPlayerThing && !npc.IsVistor;

        var job = npc.JobEngine.CurJob;
        if (job != null)
        {
            var toil = job.GetCurToil();
            // Breakthrough progress appears only while the current toil is a ToilBrokenNeck of a
            // JobBrokenNeck. Gold necks use the golden-core bar; Thunder and God necks use the
            // cloud bar. m_NpcProgress was hidden above, so every other case leaves it hidden.
            if (toil != null && job is JobBrokenNeck && toil is ToilBrokenNeck)
            {
                var toilbroken = toil as ToilBrokenNeck;
                var neck       = npc.PropertyMgr.Practice.CurNeck;
                if (neck.Kind == XiaWorld.g_emGongBottleNeckType.Gold)
                {
                    UpdateGold(toilbroken.gold);
                }
                else if (neck.Kind == XiaWorld.g_emGongBottleNeckType.Thunder ||
                         neck.Kind == XiaWorld.g_emGongBottleNeckType.God)
                {
                    UpdateCloud(toilbroken);
                }
            }
        }

        var count = Panel.m_fabaoLingList.numChildren;
        var idx   = 0;

        // Elite enemies get one ling bar per fabao in their bag; other NPCs get one per equipped
        // attack fabao. Bars are reused by index, and a bar shows LingV / MaxLing as a percentage.
        if (npc.IsEliteEnemy)
        {
            foreach (ItemThing fabao in npc.Bag.m_lisItems)
            {
                if (!fabao.IsFaBao) continue;
                UI_FabaoSlider bar = null;
                if (idx >= count)
                {
                    bar = Panel.m_fabaoLingList.AddItemFromPool() as UI_FabaoSlider;
                }
                else
                {
                    bar = Panel.m_fabaoLingList.GetChildAt(idx) as UI_FabaoSlider;
                }

                float max = fabao.MaxLing;
                bar.value = fabao.LingV / max * 100;
                bar.tooltips = string.Format(TFMgr.Get("{2}\n灵气值：{0:N0}/{1:N0}\n法宝在空闲时，或灵气耗完后会从角色身上吸取灵气。"), fabao.LingV, max, fabao.GetName());
                idx++;
            }
        }
        else
        {
            foreach (var equiptype in GameDefine.AtkFabaoEquipTypes)
            {
                var fabao = npc.GetEquip(equiptype);
                if (fabao == null)
                {
                    continue;
                }

                UI_FabaoSlider bar = null;
                if (idx >= count)
                {
                    bar = Panel.m_fabaoLingList.AddItemFromPool() as UI_FabaoSlider;
                }
                else
                {
                    bar = Panel.m_fabaoLingList.GetChildAt(idx) as UI_FabaoSlider;
                }

                float max = fabao.MaxLing;
                bar.value = fabao.LingV / max * 100;
                bar.tooltips = string.Format(TFMgr.Get("{2}\n灵气值：{0:N0}/{1:N0}\n法宝在空闲时，或灵气耗完后会从角色身上吸取灵气。"), fabao.LingV, max, fabao.GetName());
                idx++;
            }
        }

        count = Panel.m_fabaoLingList.numChildren;
        // Extra bars are removed by deleting at idx repeatedly, since the later children shift
        // down. For example, 5 bars with idx 2 removes three times at index 2.
        for (var i = idx; i < count; i++)
        {
            Panel.m_fabaoLingList.RemoveChildAt(idx);
        }

        // Every info-tab child is cast to UI_Button_NpcData. Health is always visible. Info and
        // Equpt need the Wisdom race. Mood also excludes puppets and zombies. Parctice needs a
        // smart-race player NPC or disciple that is not a puppet or zombie.
        foreach (UI_Button_NpcData bnt in Panel.m_NpcInfoBnts.GetChildren())
        {
            switch (bnt.name)
            {
                case "Info":
                    bnt.visible = npc.Race.RaceType == g_emNpcRaceType.Wisdom;
                    break;
                case "Equpt":
                    bnt.visible = npc.Race.RaceType == g_emNpcRaceType.Wisdom;
                    break;
                case "Mood":
                    bnt.visible = (npc.Race.RaceType == g_emNpcRaceType.Wisdom && !npc.IsPuppet &&
                                   !npc.IsZombie);
                    break;
                case "Health":
                    bnt.visible = true;
                    break;
                case "Parctice":
                    bnt.visible = (npc.IsPlayerThing || npc.IsDisciple) && !npc.IsPuppet &&
                                  !npc.IsZombie &&
                                  npc.IsSmartRace;
                    bnt.m_plus.visible = npc.PropertyMgr.Practice.TreeActived && !npc.IsPuppet &&
                                          !npc.IsZombie;
                    break;
            }
        }

        // Attack and move-to are shown only for a living, valid player NPC in Normal health
        // without FLAG_NOFIGHT. This overrides the m_atk visibility set earlier in this method.
        var cansee = true;
        if ((npc.HealthState != XiaWorld.g_emNpcHealthState.Normal) ||
            npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOFIGHT))
        {
            cansee = false;
        }
        else
        {
            cansee = npc.IsPlayerThing && !npc.IsDeath && npc.IsValid;
        }

        Panel.m_atk.visible = cansee;
        Panel.m_moveto.visible = Panel.m_atk.visible;

        // Flee is enabled only while such an NPC is fighting and its fight can be stopped.
        var ais = true;
        if (npc.HealthState != XiaWorld.g_emNpcHealthState.Normal)
        {
            ais = false;
        }
        else
        {
            ais = npc.IsPlayerThing && !npc.IsDeath && npc.IsValid && npc.FightBody.IsFighting &&
                  !npc.FightBody.CantStop;
        }

        Panel.m_atkleave.grayed = !ais;

        Panel.m_Hp.value = npc.HealthValue * 100;

        // Page choice: Boss race gets the boss page with its focus toggle synced from
        // m_bossFouseWindows. Disciples that are not puppets get Dnpc, puppets and zombies get
        // puppet, and all others get npc.
        if (npc.Race.RaceType == XiaWorld.g_emNpcRaceType.Boss)
        {
            Panel.m_Mode.SetSelectedPage("boss");
            Panel.m_setfocus.selected = m_bossFouseWindows.ContainsKey(npc.ID);
        }
        else
        {
            if (npc.IsDisciple && !npc.IsPuppet)
            {
                Panel.m_Mode.SetSelectedPage("Dnpc");
            }
            else
            {
                if (npc.IsPuppet || npc.IsZombie)
                    Panel.m_Mode.SetSelectedPage("puppet");
                else
                    Panel.m_Mode.SetSelectedPage("npc");
            }
        }

        if (npc.Race.RaceType == XiaWorld.g_emNpcRaceType.Boss && npc.FightParts != null)
        {
            UpdateParts();
        }

        // GongStateLevel indexes the stage text table; the tooltip adds DaoHang and the current
        // stage's display name when one exists.
        Panel.m_lvl.text = GameDefine.GongStageLevelTxt[npc.PropertyMgr.Practice.GongStateLevel];

        var stage    = npc.PropertyMgr.Practice.CurStage;

        Panel.m_lvl.tooltips = string.Format(TFMgr.Get("道行:{0}\n{1}"), npc.PropertyMgr.Practice.DaoHang, stage != null ? stage.DisplayName : null);

        // Same status-line rules as ShowWildNpc, except that corpse timers are shown for bosses
        // too.
        if (npc.IsDeath)
        {
            if (npc.IsCorpse)
            {
                Panel.m_count.text = string.Format(TFMgr.Get("尸体({0:N0}秒)"), npc.CorpseTime);
            }
            else
            {
                Panel.m_count.text = string.Format(TFMgr.Get("弥留({0:N0}秒)"), npc.CorpseTime);
            }
        }
        else if (npc.JobEngine.CurJob != null)
        {
            Panel.m_count.text = npc.JobEngine.CurJob.GetDesc();
        }
        else if (npc.HealthState != XiaWorld.g_emNpcHealthState.Normal)
        {
            var d = string.Empty;

            if (npc.IsSleeping)
                d = TFMgr.Get("(睡觉)");
            if (npc.CheckHealthState(g_emNpcHealthState.Downed))
                d += TFMgr.Get("倒地")   + ' ';
            if (npc.CheckHealthState(g_emNpcHealthState.Coma))
                d += TFMgr.Get("昏迷") + ' ';
            if (npc.CheckHealthState(g_emNpcHealthState.Dying))
                d += TFMgr.Get("濒死");

            Panel.m_count.text = d;
        }
        else
        {
            Panel.m_count.text = TFMgr.Get("(发呆)");
        }

        // Disciples that are alive and lack WorkBroken show mind state, practice mode and ling,
        // with mind state hidden for elite enemies. Other smart-race player NPCs show foundation
        // progress, when school practice is on, instead.
        if (npc.IsDisciple && !npc.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken) && !npc.IsDeath)
        {
            Panel.m_MindState.visible = !npc.IsEliteEnemy;
            Panel.m_n39.value         = npc.Needs.GetNeedValue(XiaWorld.g_emNeedType.MindState);
            var lv = npc.Needs.GetNeedLevel(XiaWorld.g_emNeedType.MindState);
            Panel.m_n39.tooltips =
                string.Format(TFMgr.Get("心境:{0:N0} ({1})\n心境会大幅度影响修炼相关行为的效率和成功率。"), Panel.m_n39.value, GameDefine.MindState2Txt[lv]);
            Panel.m_n47.selectedIndex = (int) npc.PropertyMgr.Practice.PracticeMode;

            var @as = npc.MaxLing;
            Panel.m_lingvalue.max   = @as;
            Panel.m_lingvalue.value   = npc.LingV;
            Panel.m_n102.text        = string.Format(TFMgr.Get("+{0:N2}/秒"), npc.DynamicLing);
            Panel.m_lingvalue.tooltips = string.Format(TFMgr.Get("灵气:{0:N0}/{1:N0}\n灵气是施展内门行为的基础资源。\n角色会从环境中吸取灵气"), npc.LingV, @as);
        }
        else
        {
            Panel.m_MindState.visible = false;
            if (npc.IsPlayerThing && XiaWorld.SchoolMgr.Instance.Practice && npc.IsSmartRace)
            {
                Panel.m_zhuji.visible = true;
                // Foundation progress is a percentage of 25000; ZhuJiValue 12500 gives 50.
                Panel.m_zhuji.value   = npc.PropertyMgr.Practice.ZhuJiValue / 25000 * 100;
                Panel.m_zhuji.tooltips = string.Format(TFMgr.Get("筑基值:{0:F0}/{1:F0} ({2:F0}%)"),
                        npc.PropertyMgr.Practice.ZhuJiValue, 25000F, Panel.m_zhuji.value);
            }
            else
            {
                Panel.m_zhuji.visible = false;
            }
        }

        if (npc.IsPlayerThing && !npc.IsVistor)
        {
            Panel.m_pra.visible = true;
        }
        else
        {
            Panel.m_pra.visible = false;
        }

        var bntnames = new string[] {TFMgr.Get("食物"), TFMgr.Get("饮水"), TFMgr.Get("精力"), TFMgr.Get("娱乐"), TFMgr.Get("精元")};

        var bntcount = 5;

        // Bars 1 to 5 map to g_emNeedType values 1 to 5 by cast and are labelled from bntnames.
        // The fifth bar is hidden for non-disciples. Wisdom-race NPCs also hide bars 2, 4 and 5,
        // leaving 1 and 3.
        for (var i = 1; i <= bntcount; ++i)
        {
            var bar = Panel.m_npcjineng.GetChildAt(i - 1) as UI_SkillProgressBar;
            if (i == bntcount && npc.Rank != g_emNpcRank.Disciple)
            {
                bar.visible = false;
                continue;
            }

            if (npc.Race.RaceType == g_emNpcRaceType.Wisdom)
            {
                if (i == 2 || i >= 4)
                {
                    bar.visible = false;
                    continue;
                }
            }

            bar.visible = true;

            var value = npc.Needs.GetNeedValue((XiaWorld.g_emNeedType) i);
            // Values for bars 1 and 2 are capped at 100. The fifth bar's max is set to 999 below.
            if (i == 1 || i == 2)
            {
                value = Mathf.Min(100f, value);
            }

            bar.value       = value;
            bar.m_level.text = string.Format("{0:N0}", bar.value);
            bar.m_text.text  = bntnames[i - 1];

            var ext = string.Empty;

            if (i == bntcount)
            {
                bar.max = 999;
            }

            // A food equilibrium below 4 indexes FoodF2 and places the marker at that fraction of
            // the bar width minus 2. For example, 1 gives 0.3, so the marker sits at 30% and the
            // tooltip shows 30. At 4 or more the marker is hidden.
            if (i == 1)
            {
                var foodeq = npc.GetFoodEquilibrium();
                if (foodeq < 4)
                {
                    bar.m_S2.selectedIndex = 1;
                    var foodpoint = FoodF2[foodeq];
                    bar.m_bar2.width =
                        Mathf.Lerp(0, bar.m_barbg.width - 2,
                                   foodpoint);
                    ext = string.Format(TFMgr.Get("\n[color=#FF8B00]消耗平衡点:{0:N0}\n(内门弟子吞服天地灵气补充食物的速度与自身消耗食物的速度在此处达到平衡)[/color]"), foodpoint * 100);
                }
                else
                {
                    bar.m_S2.selectedIndex = 0;
                }
            }

            bar.tooltips = string.Format("{0}:{1:N0}{2}", bntnames[i - 1], bar.value, ext);
        }

        Panel.m_n74.visible = npc.IsSmartRace;

        Panel.m_n28.value          = npc.PropertyMgr.MoodData.RealMoodValue;
        Panel.m_n28.m_Flag.value   = npc.PropertyMgr.MoodData.CurMoodValue;
        Panel.m_n28.tooltips       = string.Format(TFMgr.Get("情绪:{0:N0}\n外门弟子情绪低于30会发生怠工。\n内门弟子的情绪太差则会影响到心境的变化甚至发生入魔"),
                                                   npc.PropertyMgr.MoodData.RealMoodValue,
                                                   npc.PropertyMgr.MoodData.CurMoodValue);

        // The direction indicator is 1 when the current mood is below the real mood, 0 when they
        // are equal, and 2 when it is above.
        if (npc.PropertyMgr.MoodData.CurMoodValue < npc.PropertyMgr.MoodData.RealMoodValue)
        {
            Panel.m_n28.m_Dir.selectedIndex = 1;
        }
        else if (npc.PropertyMgr.MoodData.CurMoodValue == npc.PropertyMgr.MoodData.RealMoodValue)
        {
            Panel.m_n28.m_Dir.selectedIndex = 0;
        }
        else
        {
            Panel.m_n28.m_Dir.selectedIndex = 2;
        }
        
        UpdateBuff();

        if (npc.Race.RaceType == g_emNpcRaceType.Boss)
        {
            var @as = npc.MaxLing;
            Panel.m_Ling.max         = @as;
            Panel.m_Ling.value       = npc.LingV;
            Panel.m_Ling.tooltips    = string.Format(TFMgr.Get("灵气:{0:N0}/{1:N0}"), npc.LingV, @as);
        }

        // With a BelongSenseStep, belonging is shown as sense / 1000 + 30; for example, sense
        // 20000 shows 50. Without one, the extra-info page is reset.
        var se = npc.GetStep<XiaWorld.ThingStep.BelongSenseStep>();
        if (se == null)
        {
            Panel.m_ExInfo.selectedIndex = 0;
        }
        else
        {
            Panel.m_ExInfo.selectedIndex = 1;
            Panel.m_n35.text             = string.Format(TFMgr.Get("归属感：{0:0}"), se.sense / 1000 + 30);
            Panel.m_n35.SetTooltip(null, null);
        }
    }

    /// <summary>
    /// Lists boss parts other than "root" and null entries, reusing bars by index. Parts with St 1
    /// get a disabled full bar labelled as lost. Other parts get a ling bar, but only when their
    /// NPC exists and is selectable.
    /// </summary>
    void UpdateParts()
    {
        var npc  = (Npc) thing;
        var idx = -1;
        foreach (var part in npc.FightParts)
        {
            if (part.Key == "root") continue;
            if (part.Value == null) continue;
            // St 1 marks a lost part. Its bar keeps a fixed 100/100 value and is disabled, so it
            // cannot be selected like the live parts.
            if (part.Value.St == 1)
            {
                idx++;
                var pdef = npc.Race.GetPart(part.Key);

                UI_BossPartProgressBar bar = null;
                if (Panel.m_bossparts.numChildren <= idx)
                {
                    bar = Panel.m_bossparts.AddItemFromPool() as UI_BossPartProgressBar;
                }
                else
                {
                    bar = Panel.m_bossparts.GetChildAt(idx) as UI_BossPartProgressBar;
                }

                bar.m_text.text     = pdef.DisplayName;
                bar.value           = 100;
                bar.max             = 100;
                bar.enabled         = false;
                bar.tooltips        = string.Format(TFMgr.Get("{0}\n已失去"), pdef.DisplayName);
            }
            else
            {
                var p = ThingMgr.Instance.FindThingByID(part.Value.ID) as Npc;
                if (p != null && p.IsSelectAble)
                {
                    idx++;
                    var pdef = npc.Race.GetPart(part.Key);

                    UI_BossPartProgressBar bar = null;
                    if (Panel.m_bossparts.numChildren <= idx)
                    {
                        bar = Panel.m_bossparts.AddItemFromPool() as UI_BossPartProgressBar;
                    }
                    else
                    {
                        bar = Panel.m_bossparts.GetChildAt(idx) as UI_BossPartProgressBar;
                    }

                    var @as  = p.MaxLing;
                    bar.m_text.text     = pdef.DisplayName;
                    bar.value           = p.LingV;
                    bar.max             = @as;
                    bar.tooltips        = string.Format(TFMgr.Get("{2}\n灵气:{0:N0}/{1:N0}"), p.LingV, @as, pdef.DisplayName);
                    bar.enabled         = true;
                }
            }
        }


        if (Panel.m_bossparts.numChildren > idx + 1)
        {
            for (var i = idx + 1; i < Panel.m_bossparts.numChildren; i++)
            {
                Panel.m_bossparts.RemoveChildToPoolAt(i);
            }
        }
    }

    /// <summary>
    /// Builds buff icons from the NPC's modifiers, reusing icons by index and pooling the extras.
    /// </summary>
    void UpdateBuff()
    {
        var npc   = (Npc) thing;
        var buffs = npc.PropertyMgr.m_lisModifiers;

        var idx = -1;

        for (var i = 0; i < buffs.Count; i++)
        {
            var buff = buffs[i];

            // Skips invalid modifiers and, unless ShowAllBuff is on, modifiers whose def Display
            // is 0 or less.
            if (!buff.IsVaild || ((buff.def.Display <= 0) && !GameMain.Instance.ShowAllBuff)) continue;
            idx++;

            UI_bufficon bar = null;
            if (Panel.m_buffs.numChildren <= idx)
            {
                bar = Panel.m_buffs.AddItemFromPool() as UI_bufficon;
            }
            else
            {
                bar = Panel.m_buffs.GetChildAt(idx) as UI_bufficon;
            }

            var dd = buff.GetCurDuration();

            // dd.x is used as the elapsed fraction and dd.y as the total duration. A non-negative
            // duration shows the remaining time (1 − x) × y; for example, x 0.25 and y 400 give
            // 300. A negative duration omits the time line.
            if (dd.y >= 0)
            {
                bar.tooltips = string.Format(TFMgr.Get("{2}{3}\n {0}\n剩余:{1}"), buff.GetDesc(),
                                             GameDefine.Time2String(Mathf.Max(0, (1 - dd.x) * dd.y), false),
                                             buff.GetName(), buff.Stack > 1 ? $"({buff.Stack})" : string.Empty);
            }
            else
            {
                bar.tooltips = $"{buff.GetName()}{(buff.Stack > 1 ? $"({buff.Stack})" : string.Empty)}\n {buff.GetDesc()}";
            }

            bar.m_n59.fillAmount = 1 - dd.x;
            var ch = buff.GetName();
            if (string.IsNullOrEmpty(ch)) ch = buff.Name;

            // The icon title is the first character of the display name, falling back to the
            // modifier's Name when the display name is empty.
            bar.title = ch.Substring(0, 1);

            bar.icon = buff.def.Icon;
            // Default-icon buffs are tinted from their name so they can be told apart. The hue
            // starts at sRandomColor[9] and shifts with name length and progress. Saturation and
            // value are picked between entries 11 and 13 from character codes.
            if (bar.icon == ModifierDefine.DEFAULT_ICON)
            {
                var dat = GameDefine.sRandomColor;
                var hue = dat[9];
                var min = dat[11];
                var max = dat[13];
                var di = 0.9f * ch.Length + dd.x;
                // Character products modulo 200 give a 0–1 fraction. For a one-character name, 1 %
                // 1 and 2 % 1 are both 0, so both saturation and value use ch[0] squared.
                var s = Mathf.Lerp(min, max, (ch[0] * ch[1 % ch.Length]) % 200 / 200f);
                var v = Mathf.Lerp(min, max, (ch[0] * ch[2 % ch.Length]) % 200 / 200f);
                bar.m_n60.image.color =
                    Color.HSVToRGB((float) ((hue + 3.1415927f / GameDefine.PI2 * di) % 1f), s, v);
                bar.title = ch.Substring(0, 1);
                
            }
            else
            {
                bar.m_n60.image.color = Color.white;
                // Armor and weapon icons take the NPC's own icon colours; every other icon is
                // white.
                if (bar.icon == ModifierDefine.ARMIR_ICON)
                    bar.m_n60.image.color = npc.ArmorIconColor;
                else if (bar.icon == ModifierDefine.WEAPON_ICON)
                    bar.m_n60.image.color = npc.WeaponIconColor;
            }

            if (buff.Stack > 1)
            {
                bar.m_n62.text = buff.Stack.ToString();
            }
            else
            {
                bar.m_n62.text = string.Empty;
            }
        }

        if (Panel.m_buffs.numChildren > idx + 1)
        {
            for (var i = idx + 1; i < Panel.m_buffs.numChildren; i++)
            {
                Panel.m_buffs.RemoveChildToPoolAt(i);
            }
        }
    }

    /// <summary>
    /// Item view: health percentage, priority, the item page, a SelectItem event, and count with
    /// label. Only equipment can be renamed.
    /// </summary>
    void ShowItem()
    {
        UILogicMgr.Instance.ShowMiniHelp(4, true);

        // Health is Hp / MaxHp × 100, so 30 of 120 fills the bar to 25.
        Panel.m_Hp.value       = thing.Hp / thing.MaxHp * 100;

        Panel.m_Priority.selectedIndex = thing.Priority;

        Panel.m_Mode.SetSelectedPage("item");

        Panel.m_n60.visible = false;

        var item = thing as ItemThing;

        XiaWorld.EventMgr.Instance.EventTrigger(XiaWorld.g_emEvent.SelectItem, item);

        if (item.def.Item.Kind == XiaWorld.g_emItemKind.Equipment)
        {
            Panel.m_n60.visible = true;
        }

        if (item != null)
            Panel.m_count.text = "x" + item.Count + " [" + GameDefine.GetItemLalbeName(thing.def.Item.Lable) + "]";

        // When the thing's ThingType reports Npc, the title shows it as that thing's corpse.
        if (thing.ThingType == XiaWorld.g_emThingType.Npc)
        {
            Panel.m_n12.text = string.Format(TFMgr.Get("{0}的尸体"), thing.GetName());
        }
    }

    /// <summary>
    /// Redraws the building's material needs when the selected building's bag changes.
    /// </summary>
    void OnBagUpdateData(XiaWorld.Thing t, params object[] objs)
    {
        if (thing == null) return;
        if (t != thing) return;
        if (thing.ThingType == XiaWorld.g_emThingType.Building)
        {
            UpdateBuildingNeed(thing as BuildingThing);
        }
    }

    /// <summary>
    /// Builds the waiting-materials text in m_n35. Each pending fetch that is not disabled adds a
    /// line. A named item shows count, warehouse stock and a hauling mark, in red when unlocked and
    /// short. A label request with a chosen item shows that item. Otherwise the allowed names are
    /// listed.
    /// </summary>
    void UpdateBuildingNeed(BuildingThing building)
    {
        string add = null;
        if (building.Bag.m_lisGetingList.Count > 0)
        {
            add = TFMgr.Get("等待物品:\n");
            bool IsCanAdd = false;
            bool showtip = false;
            foreach (var b in building.Bag.m_lisGetingList)
            {
                // Disabled fetch commands are skipped. If every entry is skipped, IsCanAdd stays
                // false and the text is cleared below.
                if (b.cmd != null && b.cmd.ActDisable) continue;
                IsCanAdd = true;

                if (!string.IsNullOrEmpty(b.name))
                {
                    var thingdef = ThingMgr.Instance.GetDef(XiaWorld.g_emThingType.Item, b.name);

                    var locked = b.cmd != null && b.cmd.HaveLocked;
                    var needCont = string.Format("x{1} {0} ({2}) {3}\n", thingdef.ThingName, b.locktool.LockCount,
                                                 World.Instance.Warehouse.GetItemCount(b.name), locked ? TFMgr.Get("搬运中") : string.Empty);
                    // Hauling entries are never shown in red; only unlocked entries are compared
                    // with warehouse stock.
                    if (!locked)
                    {
                        var curCount = World.Instance.Warehouse.GetItemCount(thingdef.Name);
                        if (curCount < b.locktool.LockCount)
                            needCont = GameDefine.BindUBBColor(Color.red, needCont);
                    }
                    add += needCont;
                }
                else if (b.lables != null)
                {
                    CommandBagBegItem cmd = b.cmd;
                    if (cmd != null && cmd.WorkParam2 != null)
                    {
                        ItemThing ite = b.cmd.WorkParam2 as ItemThing;
                        add += string.Format("x{0} {1} ({3}) {2}\n",
                                             b.locktool.LockCount, ite.def.ThingName, cmd.HaveLocked ? TFMgr.Get("搬运中") : string.Empty,
                                             World.Instance.Warehouse.GetItemCount(ite.def.Name));
                    }
                    else
                    {
                        string lm    = string.Empty;
                        if (b.restricts != null)
                        {
                            foreach (var c in b.restricts)
                            {
                                var cdef = ThingMgr.Instance.GetDef(XiaWorld.g_emThingType.Item, c);
                                lm += cdef.ThingName + ' ';
                            }
                        }
                        else
                        {
                            bool check = World.Instance.Warehouse.CheckLableCount(b.lables, b.count);
                            foreach (g_emItemLable le in b.lables)
                            {
                                lm += GameDefine.GetItemLalbeName(le) + TFMgr.Get(" 或 ");
                            }

                            // Removes the last two characters of the joined label names to trim
                            // the trailing separator.
                            lm = lm.Substring(0, lm.Length - 2);
                            if (!check)
                                lm = string.Format("[color=#ff0000]{0}[/color]", lm);
                        }

                        if (cmd != null && cmd.HaveLocked)
                        {
                            add += string.Format(TFMgr.Get("{0} 搬运中\n"), lm);
                        }
                        else
                        {
                            add += string.Format("{0}\n", lm);
                            // Only unlocked label requests without a chosen item turn on the
                            // GetTip material tooltip.
                            showtip = true;
                        }
                    }
                }
            }

            // With no usable entries the text is dropped and the page is reset; a blocked
            // workspace can still add its line after this.
            if (IsCanAdd)
            {
                Panel.m_ExInfo.selectedIndex = 1;
                if (showtip) Panel.m_n35.SetTooltip(GetTip, thing);
                else Panel.m_n35.SetTooltip(null, null);
            }
            else
            {
                add = null;
                Panel.m_ExInfo.selectedIndex = 0;
            }
        }

        // A blocked workspace puts a red line above any material text and forces the extra-info
        // page on.
        if (!building.CheckWorkSpaceOK())
        {
            Panel.m_ExInfo.selectedIndex = 1;
            add = TFMgr.Get("[color=#FF0000]工作位被阻挡[/color]\n") + add;
        }

        // The final page choice follows whether any text remains, overriding the earlier choices
        // in this method.
        Panel.m_ExInfo.selectedIndex = string.IsNullOrEmpty(add) ? 0 : 1;
        Panel.m_n35.text = add;
    }
    
    /// <summary>
    /// Tooltip for label requests. For each candidate item in the warehouse it lists the count
    /// against the need. When nothing qualifies it shows the "no suitable material" text.
    /// </summary>
    string GetTip(GObject gobj, object obj)
    {
        string str  = null;
        var    b    = obj as BuildingThing;
        if (b.Bag.m_lisGetingList.Count > 0)
        {
            foreach (var g in b.Bag.m_lisGetingList)
            {
                var c = g.cmd;
                if (c != null && c.ActDisable)
                {
                    continue;
                }

                if (g.lables != null)
                {
                    var counts = World.Instance.Warehouse.GetLableCount(g.lables, g.count);
                    if (counts != null && counts.Count > 0)
                    {
                        foreach (var data in counts)
                        {
                            var def = ThingMgr.Instance.GetDef(XiaWorld.g_emThingType.Item, data.name);
                            if (data.count < data.need)
                            {
                                // The pair is shown as need/count, with count in red when it is
                                // below need.
                                str += string.Format("[{0}] : {2}/[color=#ff0000]{1}[/color]\n", def.ThingName, data.count, data.need);
                            }
                            else
                            {
                                str += string.Format("[{0}] : {2}/{1}\n", def.ThingName, data.count, data.need);
                            }
                        }
                    }
                }
            }
        }

        if (str == null)
        {
            str = TFMgr.Get("无合适材料");
        }

        return str;
    }

    /// <summary>
    /// Building view: SelectBuilding event, priority, optional permission and feng shui, state
    /// text, health or build progress, material needs, produce page, and owners or fabao count in
    /// the extra line.
    /// </summary>
    void ShowBuilding()
    {
        var building = (BuildingThing) thing;
        XiaWorld.EventMgr.Instance.EventTrigger(XiaWorld.g_emEvent.SelectBuilding, building);
        Panel.m_Priority.selectedIndex = building.Priority;
        // Virtual buildings, doors, beds and non-work buildings get no permission control.
        if (building.def.Building.IsVirtualBuilding > 0 || building.def.Building.IsDoor > 0 ||building.def.Building.IsBed > 0 || !building.IsWorkBuilding())
        {
            Panel.m_Permission.visible = false;
        }
        else
        {
            Panel.m_Permission.visible = true;
            Panel.m_Permission.selectedIndex = (int)building.Permission;
            // Cleared before adding, because the lambda captures this building and the view is
            // rebuilt on every refresh.
            Panel.m_Permission.onChanged.Clear();
            Panel.m_Permission.onChanged.Add(() =>
                                            {
                                                building.Permission = (g_emBuildingPermission) Panel.m_Permission.selectedIndex;
                                            });
        }
        
        var str = string.Empty;

        if (World.Instance.Fengshui)
        {
            Panel.m_fengshui.m_Fs.selectedIndex = (int) building.FengShui;
            Panel.m_fengshui.visible            = true;
            Panel.m_fengshui.tooltips           = GameDefine.FengshuiTxts[building.FengShui];
        }

        switch (building.BuildingState)
        {
            case g_emBuildingState.Stoped:
                str = TFMgr.Get("(停止工作)");
                break;
            case g_emBuildingState.Building:
                str = TFMgr.Get("(建造中)");
                break;
            case g_emBuildingState.WaitBuild:
                str = TFMgr.Get("(等待建造)");
                break;
            case g_emBuildingState.WaitingMats:
                str = TFMgr.Get("(缺乏建造材料)");
                break;
            case g_emBuildingState.WaitMats:
                str = TFMgr.Get("(等待建造材料)");
                break;
            case g_emBuildingState.WaitMove:
                str = TFMgr.Get("(等待被移动)");
                break;
            case g_emBuildingState.WaitMoveHere:
                str = TFMgr.Get("(等待安装)");
                break;
            case g_emBuildingState.Working:
                str = TFMgr.Get("(正常工作)");
                break;
            case g_emBuildingState.Destroied:
                str = TFMgr.Get("(被摧毁)");
                break;
        }

        // Relies on the enum order: states from Working up to, but not including, Destroied show
        // health. All other states show build percentage.
        if (building.BuildingState >= g_emBuildingState.Working &&
            building.BuildingState < g_emBuildingState.Destroied)
        {
            Panel.m_Hp.value = building.Hp / building.MaxHp * 100;
        }
        else
        {
            Panel.m_Hp.value = building.BuildPercentage * 100;
        }

        UpdateBuildingNeed(building);
        // The produce page is shown only for a working building whose produce machine has entries.
        if ((building.ProduceMachine) != null && building.BuildingState >= g_emBuildingState.Working && building.ProduceMachine.m_lisProduceList.Count > 0)
        {
            Panel.m_Mode.SetSelectedPage("buildingWithProduce");
            ProduceList.SetBuilding(building);
        }
        else
        {
            Panel.m_Mode.SetSelectedPage("building");
        }

        Panel.m_count.text = str;
        
        if (building.Owners != null && building.Owners.Count > 0)
        {
            var oname = string.Empty;
            for (var i = 0; i < building.Owners.Count; i++)
            {
                oname += '\n' + building.Owners[i].Name;
            }

            Panel.m_n35.text             = string.Format(TFMgr.Get("拥有者:{0}"), oname);
            Panel.m_ExInfo.selectedIndex = 1;
        }

        // Working buildings tagged Zhen replace the extra line with their fabao count, overriding
        // the owner text.
        if (building.TagData.CheckTag("Zhen") > 0 && building.BuildingState == XiaWorld.g_emBuildingState.Working)
        {
            Panel.m_ExInfo.selectedIndex = 1;
            Panel.m_n35.text             = string.Format(TFMgr.Get("法宝:{0}件"), building.Bag.m_lisItems.Count);
        }
    }

    /// <summary>
    /// Plant view: SelectPlant event, priority, lingzhi or plant page, health, a state line, and
    /// the ling/sha bar for ling plants.
    /// </summary>
    void ShowPlant()
    {
        UILogicMgr.Instance.ShowMiniHelp(4, true);

        var plant = (PlantThing) thing;
        XiaWorld.EventMgr.Instance.EventTrigger(XiaWorld.g_emEvent.SelectPlant, plant);

        Panel.m_Priority.selectedIndex = plant.Priority;

        if (plant.bLingPlant)
        {
            Panel.m_Mode.SetSelectedPage("lingzhi");
        }
        else
        {
            Panel.m_Mode.SetSelectedPage("plant");
        }

        Panel.m_Hp.value = plant.Hp / plant.MaxHp * 100;
        // Mine plants and plants with GrowDisable get no state text.
        if (plant.def.Plant.Kind == XiaWorld.g_emPlantKind.Mine)
        {
            Panel.m_count.text = string.Empty;
        }
        else
        {
            var str = string.Empty;
            if (!plant.GrowDisable)
            {
                switch (plant.PlantState)
                {
                    case g_emPlantState.Growing:
                        str = TFMgr.Get("(成长中)");
                        break;
                    case g_emPlantState.HarvestedDie:
                        str = TFMgr.Get("(被收获)");
                        break;
                    case g_emPlantState.Riped:
                        str = TFMgr.Get("(已成熟)");
                        break;
                    case g_emPlantState.Riping:
                        str = TFMgr.Get("(成熟中)");
                        break;
                    case g_emPlantState.Wither:
                        str = TFMgr.Get("(凋谢中)");
                        break;
                    case g_emPlantState.FireDie:
                        str = TFMgr.Get("(被烧毁)");
                        break;
                }
            }

            Panel.m_count.text = str;
        }

        if (plant.bLingPlant)
        {
            var value = plant.LingShaValue;
            // Bar width is |value| × 1.29, mirrored through scaleX and coloured red when negative.
            // For example, −50 gives width 64.5, flipped and red.
            Panel.m_lingshavalue.width = Mathf.Abs(value) * 1.29f;
            Panel.m_lingshavalue.scaleX     = value >= 0 ? 1 : -1;
            Panel.m_lingshavalue.color      = value >= 0
                ? new Color(76 / 255f, 155 / 255f, 198 / 255f)
                : new Color(221 / 255f, 0 / 255f, 0 / 255f);
            // The speed is multiplied by 600 for the per-day figure, so 0.01 gives "+6.00". Only
            // positive values get an explicit "+".
            Panel.m_lingshaspeed.text = string.Format(TFMgr.Get("{1}{0:N2}/天"), plant.LingPlantAddvSpeed * 600,
                                                      plant.LingPlantAddvSpeed > 0 ? "+" : string.Empty);
            Panel.m_lingshaspeed.color =
                plant.LingPlantAddvSpeed >= 0 ? Color.green : Color.red;
            // The detailed tooltip is attached only when the plant has a LingPlantAreaID.
            if (plant.LingPlantAreaID > 0)
            {
                Panel.m_lingshatip.SetTooltip(GetLingZhiToolTip, plant);
            }
            else
            {
                Panel.m_lingshatip.SetTooltip(null, null);
            }
        }
    }

    /// <summary>
    /// Fills the ling-plant tooltip by placeholder index. {8} is the sign, {9} the title chosen by
    /// the sign of LingShaValue, and {10} its absolute value. Each bonus goes through ValueToSymbol
    /// with its own scale and 5.
    /// </summary>
    string GetLingZhiToolTip(GObject a, object obj)
    {
        var p = obj as PlantThing;
        return string.Format(TFMgr.Get("{9}：{10:N2}%\n灵煞趋势：{8}{0:N2}/天\n\u3000蕴养加成：{1}\n\u3000天气加成：{2}\n\u3000季节加成：{3}\n\u3000五行加成：{4}\n\u3000交感加成：{5}\n\n当前状态：{6}\n\u3000{7}\n"),
                              p.LingPlantAddvSpeed * 600,
                              GameDefine.ValueToSymbol(p.YunYangLingShaSpeed, 0.001352f, 5),
                              GameDefine.ValueToSymbol(p.WeatherSpeed, 0.0012f, 5),
                              GameDefine.ValueToSymbol(p.world.Weather.GetSeasonLingShaIncreaseSpeed(p.ElementKind, p.world.YearDayCount), 0.0012f, 5),
                              GameDefine.ValueToSymbol(p.AreaElemPowerAverage, 0.0004f, 5),
                              GameDefine.ValueToSymbol(p.JiaoGanIncreaseSpeed, 0.00096f, 5),
                              GameDefine.GetValueByMap(GameDefine.LingShaTitle, p.LingShaValue),
                              GameDefine.GetValueByMap(GameDefine.LingShaDesc, p.LingShaValue),
                              p.LingPlantAddvSpeed < 0 ? string.Empty : "+",
                              p.LingShaValue >= 0 ? TFMgr.Get("当前灵性") : TFMgr.Get("当前煞性"),
                              Mathf.Abs(p.LingShaValue));
    }

    /// <summary>
    /// Nothing to do here; UpdateThing and UpdateThings control the panel's visibility.
    /// </summary>
    public override void OnShow(object[] objs = null)
    {
    }

    /// <summary>
    /// Redraws target lines for CurBnt when the game requests it.
    /// </summary>
    void OnUpdateUIBntLine(XiaWorld.Thing sender, params object[] objs)
    {
        ShowLines(null);
    }

    /// <summary>
    /// Clears the ten target lines when individual command mode ends.
    /// </summary>
    void OnIndividualLeave(Thing sender, params object[] objs)
    {
        for (var i = 0; i < 10; i++)
            MapRender.Instance.LineView.SetLine(10000 + i);
    }
    /// <summary>
    /// Maps the pressed hotkey to a panel button and clicks it. It returns unless the panel is
    /// visible and an NPC or a non-empty group is selected.
    /// </summary>
    void OnHotKey(Thing t, params object[] objs)
    {
        if (!Panel.visible)
        {
            return;
        }

        // A non-NPC single selection still continues when a non-empty group list is stored.
        if (thing == null || thing.ThingType != g_emThingType.Npc)
        {
            if (things == null || things.Count == 0)
            {
                return;
            }
        }

        GButton bnt = null;
        // The group page handles only RunAway, Attack and Moveto. The single page also maps the
        // five info hotkeys to the info-tab children 0 to 4.
        if (Panel.m_Mode.selectedIndex == 10)
        {
            if (InputMgr.Instance.GetInputKey("RunAway"))
            {
                bnt = Panel.m_atkleave;
            }
            else if (InputMgr.Instance.GetInputKey("Attack"))
            {
                bnt = Panel.m_atk;
            }
            else if (InputMgr.Instance.GetInputKey("Moveto"))
            {
                bnt = Panel.m_moveto;
            }
        }
        else
        {
            if (InputMgr.Instance.GetInputKey("RunAway"))
            {
                bnt = Panel.m_atkleave;
            }
            else if (InputMgr.Instance.GetInputKey("AttributePanel"))
            {
                bnt = Panel.m_NpcInfoBnts.GetChildAt(0) as GButton;
            }
            else if (InputMgr.Instance.GetInputKey("MoodPanel"))
            {
                bnt = Panel.m_NpcInfoBnts.GetChildAt(1) as GButton;
            }
            else if (InputMgr.Instance.GetInputKey("HealthPanel"))
            {
                bnt = Panel.m_NpcInfoBnts.GetChildAt(2) as GButton;
            }
            else if (InputMgr.Instance.GetInputKey("PracticePanel"))
            {
                bnt = Panel.m_NpcInfoBnts.GetChildAt(3) as GButton;
            }
            else if (InputMgr.Instance.GetInputKey("EquipmentPanel"))
            {
                bnt = Panel.m_NpcInfoBnts.GetChildAt(4) as GButton;
            }
            else if (InputMgr.Instance.GetInputKey("Attack"))
            {
                bnt = Panel.m_atk;
            }
            else if (InputMgr.Instance.GetInputKey("Moveto"))
            {
                bnt = Panel.m_moveto;
            }
        }

        if (bnt != null && bnt.visible)
        {
            if (bnt.group == null || bnt.group.visible)
            {
                // FireClick(true) plays the pressed effect, and onClick.Call runs the handlers.
                // The click happens only when the button and its group, if any, are visible.
                bnt.FireClick(true);
                bnt.onClick.Call();
            }
        }
    }

    /// <summary>
    /// Clears lastnpc and removes the update, hotkey and line event handlers.
    /// </summary>
    public override void OnHide()
    {
        lastnpc = null;
        XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.ThingUpdate, OnThingUpdateData);
        XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.HotKey, OnHotKey);
        XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.UpdateUIBntLine, OnUpdateUIBntLine);
    }

    /// <summary>
    /// Returns at once while the panel is hidden.
    /// </summary>
    public override void OnUpdate(float dt)
    {
        if (!Panel.visible)
        {
            return;
        }

        // Redraws the group, or the single selection through UpdateThing, which also rebuilds the
        // buttons, and updates the produce list.
        if (things != null && things.Count > 1)
        {
            UpdateThings();
        }
        else
        {

            UpdateThing(thing, area);
            ProduceList.OnUpdate(dt);
        }

        // F-key polling is skipped while teach mode has input open.
        if (GameMain.Instance.TeachMode && InputMgr.Instance._OpenState)
        {
            return;
        }

        GButton forcecmd = null;

        if (Panel.m_cmdbnts.numChildren > 0)
        {
            var idx = 0;
            // Uses the same reverse mapping as the labels: with n buttons, F{n} clicks child 0 and
            // F1 clicks child n − 1. If several F keys go down in one update, the highest child
            // index wins.
            for (var k = Panel.m_cmdbnts.numChildren; k > 0; k--)
            {
                if (Input.GetKeyDown(KeyCode.F1 + k - 1))
                {
                    forcecmd = Panel.m_cmdbnts.GetChildAt(idx) as GButton;
                }

                idx++;
            }
        }

        if (forcecmd != null)
        {
            forcecmd.onClick.Call();
            
        }
    }
}
