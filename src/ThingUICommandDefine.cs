/*
 * Builds two static tables that map each g_emSelectThingSort to an ordered list of action buttons.
 * sThingUIFightCommands holds only Npc buttons, while sThingUICommands covers buildings, items,
 * plants, four area kinds and NPCs. Each button is a ThingUIActionBntBase, and all its delegates
 * receive the thing t and the area a: IsVaild and IsEnable hold the checks, IsActed reports a
 * pending order, Act runs the click, and GetTargetPos returns related world points. Most Act
 * delegates toggle a named command: they finish or remove an existing one, or open a UILogicMgr
 * mode or picker that creates one. ThingUIActionBntCMD packages that toggle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// Holds no instance state. It contains the nested ThingUIActionBntCMD type and the two static
/// button tables, which its static field initializers build.
/// </summary>
public class ThingUICommandDefine
{
    /// <summary>
    /// A button that toggles a single named command on the thing. The constructor wires Act to
    /// DoAct and IsActed to CheckActed. An object initializer runs after the constructor, so
    /// entries below that set Act in their initializer replace DoAct. IsActed stays CheckActed
    /// unless the initializer sets it too.
    /// </summary>
    public class ThingUIActionBntCMD : ThingUIActionBntBase
    {
        /// <summary>
        /// The command name that DoAct and CheckActed pass to CheckCommand, AddCommand and
        /// RemoveCommand. Only the constructor sets it.
        /// </summary>
        protected string CommandName;
        /// <summary>
        /// Commands removed from the thing whenever CommandName is added, so that orders which
        /// exclude each other cancel out. The constructor overwrites this empty list with linkcmds,
        /// so Links is null whenever no list is passed, and DoAct checks for that.
        /// </summary>
        List<string> Links = new List<string>();

        /// <summary>
        /// Example: new ThingUIActionBntCMD("Harvest", null, new List&lt;string&gt; { "Cutoff" })
        /// gives a button that adds a Harvest command and drops any pending Cutoff command.
        /// </summary>
        public ThingUIActionBntCMD(string cmd, object param = null, List<string> linkcmds = null)
        {
            CommandName = cmd;
            Links = linkcmds;
            // Both delegates are assigned before the object initializer runs, so they act only as
            // defaults that an initializer may overwrite.
            this.Act = DoAct;
            this.IsActed = CheckActed;
        }

        /// <summary>
        /// With no command named CommandName (a null or empty list), DoAct adds one and then
        /// removes each linked name. Otherwise it removes CommandName. Example: for the Log button,
        /// a tree carrying Harvest gets Log added and Harvest removed, and a second click removes
        /// Log again.
        /// </summary>
        void DoAct(Thing t, AreaBase a)
        {
            var cmds = t.CheckCommand(CommandName, false);
            if (cmds == null || cmds.Count == 0)
            {
                // The add comes before the linked removals, so the new order is already in place
                // when the conflicting ones are cleared.
                t.AddCommand(CommandName);
                if (Links != null)
                {
                    Links.ForEach((name) =>
                    {
                        t.RemoveCommand(name, false);
                    });
                }
            }
            else
                t.RemoveCommand(CommandName, false);
        }

        /// <summary>
        /// Reports active only if at least one command with this name passes IsValid. A null
        /// result, or a list of only invalid commands, gives false. DoAct counts commands without
        /// checking validity, so a click in that state still removes them.
        /// </summary>
        bool CheckActed(Thing t, AreaBase a)
        {
            var cmds = t.CheckCommand(CommandName, false);
            if (cmds == null)
                return false;
            foreach (var cmd in cmds)
            {
                if (cmd.IsValid())
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A table separate from sThingUICommands with a single Npc entry that holds two buttons. It is
    /// independent of the Npc list in the main table.
    /// </summary>
    static public Dictionary<g_emSelectThingSort,List<ThingUIActionBntBase>> sThingUIFightCommands = new Dictionary<g_emSelectThingSort, List<ThingUIActionBntBase>>
    {
        { g_emSelectThingSort.Npc, new List<ThingUIActionBntBase>(){
            new ThingUIActionBntBase()
            {
                // Shown for an Npc only when its HealthState is Normal and it is a living, valid
                // player NPC. The as-cast relies on t being an Npc.
                Name = TFMgr.Get("攻击"),
                Desc=TFMgr.Get("选择一个单位,对其发起攻击。"),
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    var npc = t as Npc;
                    // HealthState is tested first, so any state other than Normal hides the button
                    // whatever the ownership.
                    if(npc.HealthState!=g_emNpcHealthState.Normal)
                        return false;
                    return npc.IsPlayerThing && !npc.IsDeath&&npc.IsValid;
                },
                Act= delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;

                    // The data object carries only the icon path. The NPC and
                    // g_emIndividualCommandType.Attack go to ChangeMode as trailing arguments.
                    UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                    {
                        Icon = "res/Sprs/ui/icon_yangshen01"
                    };
                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data,
                        false, npc, g_emIndividualCommandType.Attack);
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("逃跑"),
                Desc=TFMgr.Get("脱离战斗并尝试逃跑"),
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    // The visibility test is the same as for the attack button. IsEnable below
                    // adds the combat conditions, so the button can be visible yet disabled.
                    var npc = t as Npc;
                    if(npc.HealthState!=g_emNpcHealthState.Normal)
                        return false;
                    return npc.IsPlayerThing && !npc.IsDeath&&npc.IsValid;
                },
                IsEnable= delegate (Thing t, AreaBase a) {
                    var npc=t as Npc;
                    // Enabled only while FightBody.IsFighting is true and CantStop is false.
                    // Example: an NPC idling outside combat sees the button but cannot use it.
                    return npc.IsPlayerThing && !npc.IsDeath&&npc.IsValid && npc.FightBody.IsFighting && !npc.FightBody.CantStop;
                },
                Act= delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;

                    // The order matters. The fight is interrupted first, RunAway is then set to
                    // 180, and only then does JobRunAway start immediately, so the new job begins
                    // with the fight stopped and RunAway already set.
                    npc.FightBody.InterruptFight();
                    npc.FightBody.RunAway = 180;
                    npc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobRunAway", null, true));
                }
            },
        }},
    };

    /// <summary>
    /// The main table. A Dictionary collection initializer throws on a duplicate key, so each sort
    /// appears once here, and each list keeps its buttons in the order written.
    /// </summary>
    static public Dictionary<g_emSelectThingSort,List<ThingUIActionBntBase>> sThingUICommands = new Dictionary<g_emSelectThingSort, List<ThingUIActionBntBase>>
    {
        {g_emSelectThingSort.Building, new List<ThingUIActionBntBase>(){
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("取消建造"),
                Hide = true,
                Icon="res/Sprs/ui/icon_quxiaojianzao01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Cancelling is possible from WaitMats (a new building's first state) up to, but not including, Working,
                    // which covers buildings still in construction.
                    return building.BuildingState >= g_emBuildingState.WaitMats && building.BuildingState < g_emBuildingState.Working;
                },
                Act= delegate (Thing t, AreaBase a)
                {
                    // Removes the unfinished building at once through ThingMgr with the true flag.
                    // The dismantle button below makes the same call when removal is immediate.
                    BuildingThing building = t as BuildingThing;
                    ThingMgr.Instance.RemoveThing(building, true);
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("指定归属"),
                Icon="res/Sprs/ui/icon_guishu01",
                Desc=TFMgr.Get("制定归属，如果对象是床也会改变房间所有者。"),
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Requires a finished building (Working or later) that carries a Practice tag.
                    // Beds and other owned places share this button, and def.Building.IsBed tells
                    // them apart later.
                    return building.BuildingState >= g_emBuildingState.Working && t.TagData.CheckTag("Practice") > 0;
                },
                Act= delegate (Thing t, AreaBase a)
                {
                    BuildingThing bed = t as BuildingThing;
                    // Gathers the IDs of the current owners and passes them to the selection
                    // window along with the other arguments. The list stays empty when Owners is
                    // null.
                    var ids = new List<int>();
                    if (bed.Owners != null)
                    {
                        foreach(var npc in bed.Owners)
                        {
                            ids.Add(npc.ID);
                        }
                    }
                    // Adds an upper bound of Destroied to the Working-or-later test that IsVaild
                    // already made.
                    if (((BuildingThing)t).BuildingState >= g_emBuildingState.Working && ((BuildingThing)t).BuildingState < g_emBuildingState.Destroied)
                    {
                        // Beds open the picker on g_emNpcRank.Normal and other places on Disciple.
                        // 0 and def.Building.OwnerCount are passed alongside the current owner
                        // IDs.
                        Wnd_SelectNpc.Instance.Select((npcs) =>
                        {
                            // The callback first clears every current owner and only then assigns
                            // the chosen ones. Looping over a copied array keeps the loop valid
                            // even if SetBed(null) or SetPracticePlace(null) removes the NPC from
                            // Owners.
                            if (bed.Owners != null && bed.Owners.Count > 0)
                            {
                                var objs = new Npc[bed.Owners.Count];
                                bed.Owners.CopyTo(objs);
                                foreach (var npc in objs)
                                {
                                    if (bed.def.Building.IsBed > 0)
                                        npc.SetBed(null);
                                    else
                                        npc.SetPracticePlace(null);
                                }
                            }
                            // A null selection leaves the place with no owners, because the owners
                            // were already cleared above. IDs that no longer resolve to an Npc are
                            // skipped. Example: owners {5}, chosen {5, 9}: NPC 5 is cleared and
                            // set again, and NPC 9 is added.
                            if (npcs != null)
                            {
                                foreach (var id in npcs)
                                {
                                    Npc npc = ThingMgr.Instance.FindThingByID(id) as Npc;
                                    if (npc != null)
                                    {
                                        if (bed.def.Building.IsBed > 0)
                                            npc.SetBed(bed);
                                        else
                                            npc.SetPracticePlace(bed);
                                    }
                                }
                            }
                        }, bed.def.Building.IsBed >0? g_emNpcRank.Normal:g_emNpcRank.Disciple, 0, bed.def.Building.OwnerCount, ids, null, null, null, null, true);
                    }

                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("生产"),
                Icon = "res/Sprs/ui/icon_shengchan01",
                Desc = TFMgr.Get("打开生产面板"),
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // This button and the next share the same Act and differ only in the _YITUI
                    // tag: a level of 0 or less here, above 0 there, so at most one of the two
                    // shows. Both need a Working building whose ProduceMachine is non-null and has
                    // a non-empty produce menu.
                    return building.ProduceMachine != null && building.BuildingState == g_emBuildingState.Working&&building.TagData.CheckTag("_YITUI") <= 0 && building.ProduceMachine.m_lisProduceMenu.Count>0;
                },
                Act= delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Act tests Working again instead of relying on IsVaild. ShowOrUpdate gets no
                    // building argument from here.
                    if(building.BuildingState == g_emBuildingState.Working)
                    {
                        Wnd_BuildingProduce.Instance.ShowOrUpdate();
                    }
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("祭祀"),
                Icon = "res/Sprs/ui/icon_baishi01",
                Desc = TFMgr.Get("祭祀仙人遗蜕"),
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    return building.ProduceMachine != null && building.BuildingState == g_emBuildingState.Working&&building.TagData.CheckTag("_YITUI")>0 && building.ProduceMachine.m_lisProduceMenu.Count>0;
                },
                Act= delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    if(building.BuildingState == g_emBuildingState.Working)
                    {
                        Wnd_BuildingProduce.Instance.ShowOrUpdate();
                    }
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("激活"),
                Desc = TFMgr.Get("激活剑阵,需要一个角色前来操作，剑阵会在战斗结束后自动关闭。"),
                Icon = "res/Sprs/ui/icon_shouliu01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Shown for Working buildings with a Zhen tag. IsActed and Act both read State
                    // through Helper cast to BuildingHelperZhen.
                    return building.BuildingState == g_emBuildingState.Working&& building.TagData.CheckTag("Zhen") > 0;
                },

                IsActed =delegate(Thing t,AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    BuildingHelperZhen zhen = building.Helper as BuildingHelperZhen;
                    // Any state at or after WaitNpc in the ZhenState order counts as active.
                    return zhen.State >= BuildingHelperZhen.ZhenState.WaitNpc;
                },
                Act= delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    BuildingHelperZhen zhen = building.Helper as BuildingHelperZhen;
                    // Uses the same WaitNpc threshold as IsActed, so the click toggles: an active
                    // formation is closed through CloseCMD and an inactive one opened through
                    // OpenCMD.
                    if(zhen.State >= BuildingHelperZhen.ZhenState.WaitNpc)
                    {
                        zhen.CloseCMD();
                    }
                    else
                    {
                        zhen.OpenCMD();
                    }
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("除魔"),
                Desc = TFMgr.Get("消耗49点香火值，祖师分身下凡战斗，持续一天。"),
                Icon="res/Sprs/ui/icon_zhuangbeidaoju01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Each _YITUI button below repeats this pattern: a Working building with a
                    // positive _YITUI tag, whose BuildingHelperYiTui.NpcID resolves to an Npc
                    // whose Gong knows a given skill. This one asks for chumo.
                    bool isvaild = building.BuildingState == g_emBuildingState.Working &&building.TagData.CheckTag("_YITUI") > 0;
                    if (!isvaild)
                        return false;
                    // A direct cast, so it throws unless Helper is a BuildingHelperYiTui. The NPC
                    // is then looked up by ID, and a missing one hides the button.
                    int bodyNpcID = ((BuildingHelperYiTui)building.Helper).NpcID;
                    Npc body = ThingMgr.Instance.FindThingByID(bodyNpcID) as Npc;
                    if (body == null) { return false; }
                    if (!body.PropertyMgr.Practice.Gong.CheckSkill("chumo")) { return false; }

                    return true;
                },
                IsEnable= delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Enabled only with Incense of at least 49 and an NPC that is found and not
                    // AtG. Example: Incense 48 disables the button; Incense 60 enables it, and Act
                    // leaves 11.
                    if (building.Incense < 49)
                        return false;
                    int bodyNpcID = ((BuildingHelperYiTui)building.Helper).NpcID;
                    Npc body = ThingMgr.Instance.FindThingByID(bodyNpcID) as Npc;
                    if(body == null || body.AtG) { return false; }

                    return true;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Act relies on IsEnable for both the 49 Incense and a found NPC, and
                    // subtracts the cost before any other step.
                    building.Incense -= 49;
                    int bodyNpcID = ((BuildingHelperYiTui)building.Helper).NpcID;
                    Npc body = ThingMgr.Instance.FindThingByID(bodyNpcID) as Npc;
                    // The NPC is moved to the building Key, gets the Sys_Jianglingfenshen
                    // modifier, is refilled to MaxLing and has its attack, defence and target
                    // modes set. All of this happens before its JobIdle starts, so the job begins
                    // with these values in place.
                    body.SetPostion(building.Key);
                    body.AddModifier("Sys_Jianglingfenshen", 1, false, 1);
                    body.AddLing(body.MaxLing);
                    body.AtkMode = 1;
                    body.DefMode = 1;
                    body.TargetMode = 2;
                    body.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobIdle", null, 1 * 1.0f, "Jumpoffjian", TFMgr.Get("落地")));
                    EffectPool.Instance.GetEffect(100003, body.Pos, 10);
                    // MessageMgr.UseOldMessage picks the path. MsgMgr gets message 54 with the NPC
                    // itself, and MessageMgr gets message 14 with a one-element list. The name and
                    // the trailing 0 are the same on both paths.
                    if (MessageMgr.UseOldMessage)
                        MsgMgr.Instance.AddMsg(54, body, body.GetName(), 0);
                    else
                        MessageMgr.Instance.AddMessage(14, new List<Thing> { body }, body.GetName(), 0);
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("讲道"),
                Desc = TFMgr.Get("消耗49点香火值，祖师分身下凡讲道，持续一天。(内门弟子会在选择周围的蒲团或者空地听讲)"),
                Icon="res/Sprs/ui/icon_baishi01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    bool isvaild = building.BuildingState == g_emBuildingState.Working && building.TagData.CheckTag("_YITUI") > 0;
                    if (!isvaild)
                        return false;
                    int bodyNpcID = ((BuildingHelperYiTui)building.Helper).NpcID;
                    Npc body = ThingMgr.Instance.FindThingByID(bodyNpcID) as Npc;
                    if (body == null) { return false; }
                    // Same pattern with the jiangdao skill. IsEnable below is the same as the
                    // previous button's, AtG check included.
                    if (!body.PropertyMgr.Practice.Gong.CheckSkill("jiangdao")) { return false; }

                    return true;
                },
                IsEnable= delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    if (building.Incense < 49)
                        return false;
                    int bodyNpcID = ((BuildingHelperYiTui)building.Helper).NpcID;
                    Npc body = ThingMgr.Instance.FindThingByID(bodyNpcID) as Npc;
                    if(body == null || body.AtG) { return false; }

                    return true;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    // This Act subtracts no Incense itself. It only hands the building t to
                    // IndividualCommand mode with the JiangDao type.
                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, null, false, t, g_emIndividualCommandType.JiangDao);
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("灌顶"),
                Desc = TFMgr.Get("消耗9点香火值，为一名弟子灌顶，直接赐予其50000点参悟值。"),
                Icon="res/Sprs/ui/icon_shouliu01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    bool isvaild = building.BuildingState == g_emBuildingState.Working && building.TagData.CheckTag("_YITUI") > 0;
                    if (!isvaild)
                        return false;
                    int bodyNpcID = ((BuildingHelperYiTui)building.Helper).NpcID;
                    Npc body = ThingMgr.Instance.FindThingByID(bodyNpcID) as Npc;
                    if (body == null) { return false; }
                    // Requires the guanding skill. IsEnable here checks only for Incense of at
                    // least 9 and does not look up the NPC.
                    if (!body.PropertyMgr.Practice.Gong.CheckSkill("guanding")) { return false; }

                    return true;
                },
                IsEnable= delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    if (building.Incense < 9)
                        return false;

                    return true;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    // Hands t to IndividualCommand mode with the Guanding type. Nothing is
                    // subtracted inside this delegate.
                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, null, false, t, g_emIndividualCommandType.Guanding);
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("赐器"),
                Desc = TFMgr.Get("消耗25点香火值，获得祖师的赏赐。"),
                Icon="res/Sprs/ui/icon_liandan01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    bool isvaild = building.BuildingState == g_emBuildingState.Working && building.TagData.CheckTag("_YITUI") > 0;
                    if (!isvaild)
                        return false;
                    int bodyNpcID = ((BuildingHelperYiTui)building.Helper).NpcID;
                    Npc body = ThingMgr.Instance.FindThingByID(bodyNpcID) as Npc;
                    if (body == null) { return false; }
                    if (!body.PropertyMgr.Practice.Gong.CheckSkill("ciqi")) { return false; }

                    return true;
                },
                IsEnable= delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Enabled at 25 Incense or more. Unlike the chumo button, IsEnable does not
                    // check the NPC or AtG here.
                    if (building.Incense < 25)
                        return false;

                    return true;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    // Spawns Item_ZuShiZhiCi at a key that GetFreeKey finds from t.Key, with 25 as
                    // its second argument. Incense drops only when the item was created, so a null
                    // result costs nothing. Example: Incense 30 with a successful spawn leaves 5.
                    ItemThing item = ThingMgr.Instance.AddItemThing(World.Instance.map.GetFreeKey(t.Key, 25, true), "Item_ZuShiZhiCi", t.map);
                    if (item != null)
                    {
                        BuildingThing building = t as BuildingThing;
                        building.Incense -= 25;
                        int bodyNpcID = ((BuildingHelperYiTui)building.Helper).NpcID;
                        Npc body = ThingMgr.Instance.FindThingByID(bodyNpcID) as Npc;
                        // The body NPC's name is put in front of the item's own name, then a
                        // fly-line effect runs from the building to the item's ViewPos.
                        item.SetName(body.GetName() + item.GetName());
                        FlyLineRender.Fly(building.Pos, item.ViewPos, 0.2f);
                    }
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("开光"),
                Desc = TFMgr.Get("消耗25点香火值，随机为一个物品提高1~4阶品阶，最高不超过12阶。"),
                Icon="res/Sprs/ui/icon_lianbao01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    bool isvaild = building.BuildingState == g_emBuildingState.Working && building.TagData.CheckTag("_YITUI") > 0;
                    if (!isvaild)
                        return false;
                    int bodyNpcID = ((BuildingHelperYiTui)building.Helper).NpcID;
                    Npc body = ThingMgr.Instance.FindThingByID(bodyNpcID) as Npc;
                    if (body == null) { return false; }
                    if (!body.PropertyMgr.Practice.Gong.CheckSkill("kaiguang")) { return false; }

                    return true;
                },
                IsEnable= delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    if (building.Incense < 25)
                        return false;

                    return true;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    // Hands t to IndividualCommand mode with the KaiGuang type. IsEnable required
                    // 25 Incense, but nothing is subtracted here.
                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, null, false, t, g_emIndividualCommandType.KaiGuang);
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("淬体"),
                Desc = TFMgr.Get("消耗25点香火值，为一个外门角色治疗所有疾病，恢复所有器官，并提高五维。"),
                Icon="res/Sprs/ui/icon_shouliu01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    bool isvaild = building.BuildingState == g_emBuildingState.Working && building.TagData.CheckTag("_YITUI") > 0;
                    if (!isvaild)
                        return false;
                    int bodyNpcID = ((BuildingHelperYiTui)building.Helper).NpcID;
                    Npc body = ThingMgr.Instance.FindThingByID(bodyNpcID) as Npc;
                    if (body == null) { return false; }
                    if (!body.PropertyMgr.Practice.Gong.CheckSkill("cuiti")) { return false; }

                    return true;
                },
                IsEnable= delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    if (building.Incense < 25)
                        return false;

                    return true;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    // Same hand-off with the CuiTi type after the same 25 Incense gate. The cuiti
                    // skill check mirrors the buttons above.
                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, null, false, t, g_emIndividualCommandType.CuiTi);
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("庇护"),
                Desc = TFMgr.Get("消耗9点香火值，清除所有天气并获得庇护。"),
                Icon="res/Sprs/ui/icon_chuanshou01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    bool isvaild = building.BuildingState == g_emBuildingState.Working && building.TagData.CheckTag("_YITUI") > 0;
                    if (!isvaild)
                        return false;
                    int bodyNpcID = ((BuildingHelperYiTui)building.Helper).NpcID;
                    Npc body = ThingMgr.Instance.FindThingByID(bodyNpcID) as Npc;
                    if (body == null) { return false; }
                    if (!body.PropertyMgr.Practice.Gong.CheckSkill("bihu")) { return false; }

                    return true;
                },
                IsEnable= delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    if (building.Incense < 9)
                        return false;

                    return true;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    // Subtracts 9 Incense, clears all current weather and only then begins
                    // ZuShiBiHu, so the clear does not remove the new weather. Effect 90016 is
                    // spawned at the building's view position.
                    BuildingThing building = t as BuildingThing;
                    building.Incense -= 9;
                    World.Instance.Weather.ClearAllWeather(true);
                    World.Instance.Weather.BeginWeather("ZuShiBiHu", true, 0, false);
                    EffectPool.Instance.GetEffect(90016, t.ViewPos, 3);
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("法宝归阵"),
                Desc = TFMgr.Get("选择一个法宝，将其归入阵法之中。"),
                Hide = false,
                Icon="res/Sprs/ui/icon_lianbao01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Shown for any Working Zhen building. It shares its BagCarryItem toggle and
                    // GetTargetPos with the shelf button further down, and differs only in the tag
                    // and the ItemShelfFabo command type.
                    return building.BuildingState == global::XiaWorld.g_emBuildingState.Working&&building.TagData.CheckTag("Zhen") > 0;
                },

                IsActed = delegate (Thing t, AreaBase a)
                {
                    return t.CheckCommandSingle("BagCarryItem", false) != null;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    // Toggle: with no BagCarryItem command, IndividualCommand mode opens so an
                    // item can be picked; with one, it is removed.
                    if(t.CheckCommandSingle("BagCarryItem", false) == null)
                    {
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, null, false, t, g_emIndividualCommandType.ItemShelfFabo);
                    }
                    else
                        t.RemoveCommand("BagCarryItem", false);
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    // Returns the single pending position, or null when no BagCarryItem exists, in
                    // line with IsActed.
                    CommandBagCarryItem command = t.CheckCommandSingle("BagCarryItem", false)as CommandBagCarryItem;
                    if(command == null)
                        return null;
                    return new List<Vector3> { command.Pos };
                },
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("撰写内容"),
                Desc = TFMgr.Get("在这个建筑上撰写内容，只有一次机会。"),
                Hide = false,
                Icon="res/Sprs/ui/icon_chuanshou01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Visible for a Working WriteTxt building only while ExDesc is null or empty.
                    // Once any text is stored the button disappears, which is what makes writing a
                    // one-time action.
                    return building.BuildingState == global::XiaWorld.g_emBuildingState.Working&&building.TagData.CheckTag("WriteTxt") > 0&& string.IsNullOrEmpty(building.ExDesc);
                },

                Act = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Opens an input message with an empty body and limits the input to 7 through
                    // SetInputLength. The callback stores whatever rs it receives and sends it to
                    // the view as SetTitle. building is captured from Act, and the null check
                    // guards the as-cast.
                    Wnd_Message.Show(string.Empty, 1, (rs) =>
                    {
                        if (building != null)
                        {
                            building.ExDesc = rs;
                            building.View.SendViewMessage("SetTitle", building.ExDesc);
                        }
                    }, true, TFMgr.Get("撰写内容")).SetInputLength(7);

                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("敲钟"),
                Desc = TFMgr.Get("敲响警钟,外门弟子会聚集到周围。"),
                Hide = false,
                Icon="res/Sprs/ui/icon_hand",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    return building.BuildingState == global::XiaWorld.g_emBuildingState.Working&& building.TagData.CheckTag("Zhong") > 0;
                },

                Act = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Two states are checked in order. A pending Alarmbell command is finished
                    // first; failing that, a simple action named AlarmbellAction with Flag
                    // Alarmbell is finished. Only when neither exists is a new action queued.
                    // IsActed below makes the same two checks, so the button reads active in
                    // either state.
                    Command command = building.CheckCommandSingle("Alarmbell", false);
                    if (command != null)
                    {
                        command.FinishCommand(true);
                    }
                    else
                    {
                        CommandSimpleAction action = building.CheckCommandSingle("AlarmbellAction", false) as CommandSimpleAction;
                        if (action != null && action.Flag == "Alarmbell")
                        {
                            action.FinishCommand(true);
                        }
                        else
                        {
                            // Queues the bell action with flag Alarmbell under the command name
                            // AlarmbellAction, which is the name that both the second lookup above
                            // and IsActed search for.
                            building.AddSimpleActionCommand(3, "kszdpugong2", TFMgr.Get("敲钟"), "Alarmbell", 0, null, 1, null, "AlarmbellAction");
                        }
                    }
                },

                IsActed = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    Command command = building.CheckCommandSingle("Alarmbell", false);
                    if (command != null)
                    {
                        return true;
                    }
                    else
                    {
                        CommandSimpleAction action = building.CheckCommandSingle("AlarmbellAction", false) as CommandSimpleAction;
                        if (action != null && action.Flag == "Alarmbell")
                        {
                            return true;
                        }
                        return false;
                    }
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("打水"),
                Desc = TFMgr.Get("从井里打水。"),
                Hide = false,
                Icon="res/Sprs/ui/icon_hand",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // The well is matched by def.Name equal to "Well" rather than by a tag.
                    return building.BuildingState == global::XiaWorld.g_emBuildingState.Working&& building.def.Name == "Well";
                },

                Act = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // The well, firecracker and teacher buttons share the SimpleAction command
                    // name and tell their orders apart by Flag. A SimpleAction with another flag
                    // counts as absent here, and a new one is requested through
                    // AddSimpleActionCommand.
                    CommandSimpleAction action = building.CheckCommandSingle("SimpleAction", false) as CommandSimpleAction;
                    if (action != null && action.Flag == "DrewWater")
                    {
                        action.FinishCommand(true);
                    }
                    else
                        building.AddSimpleActionCommand(5, "assemble", TFMgr.Get("打水"), "DrewWater");
                },

                IsActed = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    CommandSimpleAction action = building.CheckCommandSingle("SimpleAction", false) as CommandSimpleAction;
                    if (action != null && action.Flag == "DrewWater")
                    {
                        return true;
                    }
                    return false;
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("点燃"),
                Desc = TFMgr.Get("点燃烟花"),
                Hide = false,
                Icon="res/Sprs/ui/icon_hand",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    BuildingHelperFirecracker firecracker = building.Helper as BuildingHelperFirecracker;
                    // Requires a BuildingHelperFirecracker helper that is not Runing, so the
                    // button hides while it runs. The null test covers buildings that have the tag
                    // but another helper type.
                    return building.BuildingState == g_emBuildingState.Working && building.TagData.CheckTag("_FIRECRACKER") > 0 && firecracker != null && !firecracker.Runing;
                },

                Act = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    CommandSimpleAction action = building.CheckCommandSingle("SimpleAction", false) as CommandSimpleAction;
                    if (action != null && action.Flag == "Firecracker")
                    {
                        action.FinishCommand(true);
                    }
                    else
                        building.AddSimpleActionCommand(5, "assemble", TFMgr.Get("点燃"), "Firecracker");
                },

                IsActed = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    CommandSimpleAction action = building.CheckCommandSingle("SimpleAction", false) as CommandSimpleAction;
                    if (action != null && action.Flag == "Firecracker")
                    {
                        return true;
                    }
                    return false;
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("放置物品"),
                Desc = TFMgr.Get("选择一个物品，将其放在置物台上。"),
                Hide = false,
                Icon="res/Sprs/ui/icon_fangzhiwupin01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // The shelf version of the placement toggle. It uses the ItemShelf tag and the
                    // ItemShelf command type, while IsActed, Act and GetTargetPos match the Zhen
                    // placement button.
                    return building.BuildingState == global::XiaWorld.g_emBuildingState.Working&&building.TagData.CheckTag("ItemShelf") > 0;
                },

                IsActed = delegate (Thing t, AreaBase a)
                {
                    return t.CheckCommandSingle("BagCarryItem", false) != null;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    if(t.CheckCommandSingle("BagCarryItem", false) == null)
                    {
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, null, false, t, g_emIndividualCommandType.ItemShelf);
                    }
                    else
                        t.RemoveCommand("BagCarryItem", false);
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    CommandBagCarryItem command = t.CheckCommandSingle("BagCarryItem", false)as CommandBagCarryItem;
                    if(command == null)
                        return null;
                    return new List<Vector3> { command.Pos };
                },
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("丢下物品"),
                Desc = TFMgr.Get("将置物台上的物品丢下。"),
                Hide = false,
                Icon="res/Sprs/ui/icon_diuxiawupin01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Visible only while the shelf Bag holds at least one item, which is why Act
                    // can index m_lisItems[0] without a check.
                    return building.BuildingState == global::XiaWorld.g_emBuildingState.Working&&building.TagData.CheckTag("ItemShelf") > 0 && building.Bag.m_lisItems.Count > 0;
                },

                Act = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Only the first item is made visible, picked up and unhidden. DropAll then
                    // empties the bag, and RemoveItem tells the building view to clear what it
                    // shows.
                    ItemThing item = building.Bag.m_lisItems[0];
                    if(item.View != null)
                        item.View.gameObject.SetActive(true);
                    item.PickUp();
                    item.SetHide(false);
                    building.Bag.DropAll();
                    building.View.SendViewMessage("RemoveItem");
                },
            },
            new ThingUIActionBntBase()
            {
                Name =TFMgr.Get("移动"),
                Icon = "res/Sprs/ui/icon_yidong02",
                Desc = TFMgr.Get("将这个建筑移动到另一个地方，这个命令会在建筑空闲后被执行。"),
                WorkKind=g_emBehaviourWorkKind.Build,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Requires BePackage above 0 and IsFloor of 0 or less, with a state of None or
                    // a finished state other than Destroied. Example: a building in WaitMats fails
                    // both state tests, while a Working one passes.
                    return building.def.Building.BePackage > 0 && (g_emBuildingState.None == building.BuildingState || (g_emBuildingState.Working <= building.BuildingState && building.BuildingState != g_emBuildingState.Destroied)) && building.def.Building.IsFloor <= 0;
                },
                IsActed=delegate (Thing t, AreaBase a)
                {
                    return t.CheckCommandSingle("MoveBuilding", false) != null;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    if(t.CheckCommandSingle("MoveBuilding", false) == null)
                    {
                        // Enters Build mode with the building's def name, StuffDef and the
                        // building itself. The install button on packed items uses the same mode
                        // and also passes the item.
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Build, null, false, t.def.Name, t.StuffDef,t);
                    }
                    else
                        t.RemoveCommand("MoveBuilding", false);
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    CommandMoveBuilding command = t.CheckCommandSingle("MoveBuilding", false)as CommandMoveBuilding;
                    if(command == null)
                        return null;
                    // Returns the ViewPos of the thing whose ID is MoveToID, or null when no
                    // MoveBuilding command is pending.
                    return new List<Vector3> { ThingMgr.Instance.FindThingByID(command.MoveToID).ViewPos };
                }
            },
            new ThingUIActionBntBase()
            {
                Name =TFMgr.Get("重建"),
                Icon="res/Sprs/ui/icon_building01",
                Desc =TFMgr.Get("重新建造这个建筑。"),
                WorkKind=g_emBehaviourWorkKind.Build,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Rebuild is offered only for a Destroied building.
                    return building.BuildingState == g_emBuildingState.Destroied;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // ChangeState to WaitMats runs before AddMatNeed, so the material needs are
                    // added to a building that is already back in WaitMats. WaitMats is also the
                    // lowest state the cancel button accepts.
                    building.ChangeState(g_emBuildingState.WaitMats);
                    building.AddMatNeed();
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("采掘"),
                Icon="res/Sprs/ui/icon_tuzai01",
                Desc = TFMgr.Get("采掘获取有用的材料。"),
                WorkKind=g_emBehaviourWorkKind.None,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Uses GetTagLevel instead of CheckTag and has no state test, so any building
                    // with a positive Excavation level qualifies.
                    return building.TagData.GetTagLevel("Excavation") > 0;
                },
                IsActed=delegate (Thing t, AreaBase a)
                {
                    BuildingThing bt = t as BuildingThing;
                    CommandSimpleAction action = bt.CheckCommandSingle("SimpleAction", false)as CommandSimpleAction;
                    return action != null && action.Flag == "SlaughterBoss";
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    BuildingThing bt = t as BuildingThing;
                    // Toggles a SimpleAction flagged SlaughterBoss. An existing one is removed by
                    // its command name. A missing one, or one with another flag, leads to a new
                    // action.
                    CommandSimpleAction action = bt.CheckCommandSingle("SimpleAction", false) as CommandSimpleAction;
                    if (action != null && action.Flag == "SlaughterBoss")
                        bt.RemoveCommand("SimpleAction", false);
                    else
                    {
                        // The new action gets 9999 as its first argument and the slaughter
                        // animation name. The returned action is used at once to set NotOnce.
                        action = bt.AddSimpleActionCommand(9999, "slaughter", TFMgr.Get("采掘"), "SlaughterBoss", 0, null, 0);
                        action.NotOnce = true;
                    }
                }
            },
            new ThingUIActionBntCMD("Dismantle")
            {
                Name = TFMgr.Get("拆除"),
                Icon = "res/Sprs/ui/icon_chaichu",
                Desc = TFMgr.Get("拆除这个建筑。"),
                WorkKind = g_emBehaviourWorkKind.Build,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    // Only player buildings in state None or Working and later (Destroied
                    // included), with BodyNpcID of 0 or less and not a floor.
                    return building.IsPlayerThing && (building.BuildingState == g_emBuildingState.None || building.BuildingState >= g_emBuildingState.Working) && building.BodyNpcID <= 0 && building.def.Building.IsFloor <= 0;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    BuildingThing building = t as BuildingThing;
                    ThingDef def = building.def;
                    // Removal is immediate when QuickBuild is on, when the def costs no stuff and
                    // lists no cost items, or when the building is already Destroied. Otherwise
                    // the Dismantle command is toggled. This Act replaces DoAct, and IsActed stays
                    // CheckActed on Dismantle.
                    if (GameMain.Instance.QuickBuild || (def.Building.BeMade.CostStuffCount <= 0 && def.Building.BeMade.CostItems == null) || building.BuildingState == g_emBuildingState.Destroied)
                    {
                        ThingMgr.Instance.RemoveThing(building, true);
                    }
                    else
                    {
                        var cmds = t.CheckCommand("Dismantle", false);
                        if (cmds == null || cmds.Count == 0)
                        {
                            // When Dismantle is added to a building whose ProduceMachine has an
                            // empty produce list, its MakeItem commands are removed and the
                            // JobMakeItem lock is fixed first. A non-empty produce list leaves
                            // MakeItem in place.
                            if (building.ProduceMachine != null && building.ProduceMachine.m_lisProduceList.Count == 0)
                            {
                                building.RemoveCommand("MakeItem", true);
                                building.CMDLock.FixNpcJobLock("JobMakeItem");
                            }
                            t.AddCommand("Dismantle");
                        }
                        else
                            t.RemoveCommand("Dismantle", false);
                    }
                }
            },
        }},
        {g_emSelectThingSort.Item, new List<ThingUIActionBntBase>(){
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("禁用"),
                Icon="res/Sprs/ui/icon_jinyongwupin01",
                Hide = false,
                Desc = TFMgr.Get("禁用这个物品,小人不会对其发起主动交互。"),
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    // Shown for any valid item. IsActed returns the inverse of Actable, so the
                    // button reads active while the item is disabled.
                    return item.IsValid;
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    return !item.Actable;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    if (item == null)
                        return;
                    // Flips Actable and then calls FixItem, so the item is updated after the
                    // change.
                    item.SetActable(!item.Actable);
                    item.FixItem();
                }
            },

            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("放置"),
                Icon="res/Sprs/ui/icon_fangzhiwupin01",
                Hide = false,
                Shift = true,
                Desc = TFMgr.Get("将物品的一个单位放置到置物台上。"),
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    // Requires a valid item with at least one free unit.
                    return item.IsValid&&item.FreeCount > 0;
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    return item.CheckCommandSingle("PutCarry", true) != null;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    Command command = item.CheckCommandSingle("PutCarry", true);
                    // Holding LeftShift always opens ShelfMove mode, even when a PutCarry command
                    // exists, so that order is not finished. Without Shift, an existing PutCarry
                    // is finished. The true third argument to ChangeMode is also passed by the
                    // other Shift buttons.
                    if(command == null ||Input.GetKey(KeyCode.LeftShift))
                    {
                        UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                        {
                            Icon = "res/Sprs/ui/icon_fangzhiwupin01"
                        };
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data, true, item, g_emIndividualCommandType.ShelfMove);
                    }
                    else
                        command.FinishCommand(true);
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    // Collects the ViewPos of each target named by a valid PutCarry command and
                    // skips commands whose TargetID no longer resolves. Returns null rather than
                    // an empty list when nothing was collected.
                    List<Command> commands = item.CheckCommand("PutCarry", true);
                    var points = new List<Vector3>();
                    if (commands != null)
                    {
                        commands.ForEach((cmd) =>
                        {
                            if (cmd != null && cmd.m_bValid)
                            {
                                CommandCarry carry = cmd as CommandCarry;
                                var target = ThingMgr.Instance.FindThingByID(carry.TargetID);
                                if (target != null)
                                    points.Add(target.ViewPos);
                            }
                        });
                    }
                    return points.Count == 0 ? null : points;
                }
            },
            new ThingUIActionBntCMD("Melting")
            {
                Name = TFMgr.Get("熔炼"),
                Desc = TFMgr.Get("内门弟子将会尝试将这个物品熔炼为灵石。\n每500灵气可以熔炼为一个灵石。 如果是法宝，则法宝的品阶越高，熔炼出的灵石越多。"),
                Icon="res/Sprs/ui/icon_ronglian01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    // Uses the default DoAct toggle on Melting. It shows only while the item is
                    // Actable and SchoolMgr reports Created, so disabling an item also hides this
                    // button.
                    if (!item.Actable || !SchoolMgr.Instance.Created)
                        return false;
                    return true;
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("装备给与"),
                Icon="res/Sprs/ui/icon_zhuangbeidaoju01",
                Hide = false,
                Desc = TFMgr.Get("将这个装备给与一个角色，角色会自动前来装备。"),
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    // Valid for an item with free units that has an Equip def, EquptData, or the
                    // Esoterica label.
                    return item.IsValid&&item.FreeCount > 0&&(item.def.Item.Equip != null || item.EquptData != null||item.def.Item.Lable == g_emItemLable.Esoterica);
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    // FightFabao and Esoterica items limit the picker to Disciple rank, and all
                    // others use Normal.
                    bool needMore = (t.def.Item.Lable == g_emItemLable.FightFabao || t.def.Item.Lable == g_emItemLable.Esoterica);
                    Wnd_SelectNpc.Instance.Select((npcids) =>
                    {
                        if (npcids != null && npcids.Count > 0)
                        {
                            var npc = ThingMgr.Instance.FindThingByID(npcids[0]) as Npc;
                            // Only the first chosen ID is used. For an esoterica item, the NPC
                            // must not have learned that EsotericaID, and CheckEquipCell must
                            // return a slot other than None. Each failure shows a message and
                            // queues nothing.
                            if((t as ItemThing).IsEsoterica && npc.PropertyMgr.Practice.LearnedEsoterical((t as ItemThing).EsotericaID))
                            {
                                Wnd_Message.Show(string.Format(TFMgr.Get("{0}已经学过这本秘籍了"), npc.GetName()));
                                return;
                            }
                            if (npc.CheckEquipCell(item) == g_emEquipType.None)
                            {
                                Wnd_Message.Show(string.Format(TFMgr.Get("{0}没有对应的装备槽位了"), npc.GetName()));
                                return;
                            }
                            // The EquipItem command, carrying the item, is added to the chosen
                            // NPC, so the order lives on the NPC rather than on the item.
                            ThingMgr.Instance.FindThingByID(npcids[0]).AddCommand("EquipItem", item);
                        }
                    }
                    , needMore?g_emNpcRank.Disciple:g_emNpcRank.Normal, 1, 1);
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("食用给与"),
                Icon="res/Sprs/ui/icon_shiyong01",
                Hide = false,
                Desc = TFMgr.Get("将这个物品给与一个角色，角色会自动前来食用。"),
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    // Requires a valid item with a free unit that passes EatAble. The picker
                    // callback adds EatItem with the item to the first chosen NPC.
                    return item.IsValid&&item.FreeCount > 0 && item.EatAble();
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    Wnd_SelectNpc.Instance.Select((npcids) =>
                    {
                        if (npcids != null && npcids.Count > 0)
                        {
                            var npc = ThingMgr.Instance.FindThingByID(npcids[0]) as Npc;
                            ThingMgr.Instance.FindThingByID(npcids[0]).AddCommand("EatItem", item);
                        }
                    }, g_emNpcRank.Normal, 1, 1);
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("归阵"),
                Icon="res/Sprs/ui/icon_lianbao01",
                Hide = false,
                Desc = TFMgr.Get("搬运这个法宝并将其放置到阵法之中。"),
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    // Requires at least one Zhen building in the warehouse count and a valid
                    // FightFabao item with a free unit.
                    return World.Instance.Warehouse.GetBuildingCountByTag("Zhen") > 0 && item.IsValid&&item.FreeCount > 0 && item.def.Item.Lable == g_emItemLable.FightFabao;
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    return item.CheckCommandSingle("ZhenCarry", false)!= null;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    Command command = item.CheckCommandSingle("ZhenCarry", false);
                    // With no ZhenCarry command on the item, a Zhen building is searched for from
                    // the item Key with 9999 as the search argument. Its Bag then asks for one
                    // unit under ZhenCarry. If no building is found, nothing happens. An existing
                    // ZhenCarry is finished instead.
                    if(command == null)
                    {
                        var building = World.Instance.map.Things.FindBuilding(null, 9999, "Zhen", item.Key);
                        if (building != null)
                        {
                            building.Bag.AddBegItem(t as ItemThing, 1, "ZhenCarry");
                        }
                    }
                    else
                        command.FinishCommand(true);
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("安装"),
                Icon="res/Sprs/ui/icon_zhuangbeidaoju01",
                Hide = false,
                Desc = TFMgr.Get("将这个建筑安装到地上。"),
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    // PackBuilding holds the ID of the packed building, and any value above 0
                    // makes the item installable.
                    return item.IsValid&&item.FreeCount > 0 && item.PackBuilding > 0;
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    return t.CheckCommandSingle("MoveBuilding", true) != null;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    ItemThing item = t as ItemThing;
                    if(t.CheckCommandSingle("MoveBuilding", true) == null)
                    {
                        var moveto = ThingMgr.Instance.FindThingByID(item.PackBuilding);
                        // If the packed building ID no longer resolves, a message is shown and the
                        // item itself is removed, which ends the action. Otherwise Build mode gets
                        // the building's def and stuff plus both the building and the item.
                        if(moveto == null)
                        {
                            Wnd_Message.Show(TFMgr.Get("这个道具似乎已经损坏了"), 1, null, true);
                            ThingMgr.Instance.RemoveThing(item, false);
                            return;
                        }
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Build, null, false, moveto.def.Name, moveto.StuffDef, moveto, item);
                    }
                    else
                        t.RemoveCommand("MoveBuilding", false);
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    CommandMoveBuilding command = t.CheckCommandSingle("MoveBuilding", true) as CommandMoveBuilding;
                    if (command == null)
                        return null;
                    // Reads MoveBuilding with the same true flag as IsActed and returns the
                    // ViewPos of the MoveToID thing.
                    return new List<Vector3> { ThingMgr.Instance.FindThingByID(command.MoveToID).ViewPos };
                }
            },
        }},
        {g_emSelectThingSort.Plant, new List<ThingUIActionBntBase>(){
            new ThingUIActionBntCMD("Mine")
            {
                Name = TFMgr.Get("开采"),
                Desc = TFMgr.Get("开采这个矿石"),
                Icon = "res/Sprs/ui/icon_kaicai02",
                WorkKind = g_emBehaviourWorkKind.Mine,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    PlantThing plant = t as PlantThing;
                    // Only plants of the Mine kind, with GrowProgress above 0 and the Dig harvest
                    // tag. Uses the default Mine toggle.
                    if (plant.def.Plant.Kind != g_emPlantKind.Mine)
                        return false;
                    return plant.GrowProgress > 0 && plant.def.Harvest.CheckHarvestTag(g_emHarvestTag.Dig);
                }
            },
            new ThingUIActionBntCMD("Harvest", null, new List<string> { "Cutoff" })
            {
                Name = TFMgr.Get("收获"),
                Desc = TFMgr.Get("收获这个植物"),
                Icon = "res/Sprs/ui/icon_shouhuo02",
                WorkKind = g_emBehaviourWorkKind.Plant,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    PlantThing plant = t as PlantThing;
                    if (!plant.IsAlive)
                        return false;
                    // Requires a living plant with HarvestProgress above 50 and one of the
                    // Harvest, SquatCollection or StandCollection tags. Example: 50 fails and 51
                    // passes. Adding Harvest removes Cutoff through Links, and Log and Cutoff both
                    // list Harvest, so a harvest order and a cutting order replace each other.
                    return plant.HarvestProgress > 50 && (plant.def.Harvest.CheckHarvestTag(g_emHarvestTag.Harvest) || plant.def.Harvest.CheckHarvestTag(g_emHarvestTag.SquatCollection) || plant.def.Harvest.CheckHarvestTag(g_emHarvestTag.StandCollection));
                }
            },
            new ThingUIActionBntCMD("Log", false, new List<string> { "Harvest" })
            {
                Name = TFMgr.Get("砍伐"),
                Desc = TFMgr.Get("砍伐这棵树木"),
                Icon = "res/Sprs/ui/icon_kanfa02",
                WorkKind = g_emBehaviourWorkKind.Cutoff,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    PlantThing plant = t as PlantThing;
                    // Hidden for HarvestedDie plants. Otherwise the plant needs growth and the Cut
                    // tag.
                    if (plant.PlantState == g_emPlantState.HarvestedDie)
                        return false;
                    return plant.GrowProgress > 0 && plant.def.Harvest.CheckHarvestTag(g_emHarvestTag.Cut);
                }
            },
            new ThingUIActionBntCMD("Cutoff", true, new List<string> { "Harvest" })
            {
                Name = TFMgr.Get("移除"),
                Desc = TFMgr.Get("移除这个植物"),
                Icon = "res/Sprs/ui/icon_gechu02",
                WorkKind = g_emBehaviourWorkKind.Cutoff,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    PlantThing plant = t as PlantThing;
                    // Mine and Object kinds never get this button.
                    if (plant.def.Plant.Kind == g_emPlantKind.Mine || plant.def.Plant.Kind == g_emPlantKind.Object)
                        return false;
                    // Parsed as (GrowProgress > 0 && no Cut tag) || HarvestedDie. Example: a grown
                    // plant without Cut passes; a HarvestedDie plant with Cut also passes, while
                    // Log hides for it.
                    return plant.GrowProgress > 0 && !plant.def.Harvest.CheckHarvestTag(g_emHarvestTag.Cut) || plant.PlantState == g_emPlantState.HarvestedDie;
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("蕴养"),
                Desc = TFMgr.Get("蕴养这株灵植，调整灵植的养成趋势，并借此收获一些珍稀材料。"),
                Icon = "res/Sprs/ui/icon_shiyong01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    PlantThing plant = t as PlantThing;
                    if (plant.def.Plant.Kind == g_emPlantKind.Mine || plant.def.Plant.Kind == g_emPlantKind.Object)
                        return false;
                    // Requires a bLingPlant that reports CanYunYang, after the Mine and Object
                    // kinds have been excluded.
                    if (!plant.bLingPlant)
                        return false;
                    return plant.CanYunYang();
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    PlantThing plant = t as PlantThing;
                    // With no YunYang command, Lua mode opens under the name YunYang with the
                    // plant. An existing command is removed.
                    if (plant.CheckCommandSingle("YunYang", false) == null)
                    {
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Lua, null, false, "YunYang", plant);
                    }
                    else
                        plant.RemoveCommand("YunYang", false);
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    PlantThing plant = t as PlantThing;
                    return plant.CheckCommandSingle("YunYang", false) != null;
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    PlantThing plant = t as PlantThing;
                    Command command = plant.CheckCommandSingle("YunYang", false);
                    if (command == null)
                        return null;
                    // Casts the pending command to CommandMoveThingTo and returns the position of
                    // its moveItem.
                    return new List<Vector3> { (command as CommandMoveThingTo).moveItem.Pos };
                }
            },
        }},
        {g_emSelectThingSort.StorageSpace, new List<ThingUIActionBntBase>(){
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("仓库筛选"),
                Desc = TFMgr.Get("修改仓库储存类型"),
                Icon = "res/Sprs/ui/icon_dakai01",
                Act = delegate (Thing t, AreaBase a)
                {
                    // The storage buttons set no IsVaild. This one casts a directly to AreaStorage
                    // and opens the filter window for it; the next one casts with as and calls
                    // CleanExcludeItems.
                    Wnd_StorageArea.Instance.Select((AreaStorage)a);
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("重新整理"),
                Desc = TFMgr.Get("重新整理仓库"),
                Icon = "res/Sprs/ui/icon_hand",
                Act = delegate (Thing t, AreaBase a)
                {
                    (a as AreaStorage).CleanExcludeItems(true);
                }
            },
            new ThingUIActionBntBase()
            {
                Name =TFMgr.Get("删除区域"),
                Desc=TFMgr.Get("删除这个区域"),
                Hide = true,
                Icon = "res/Sprs/ui/icon_shanchuquyu01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    // Offered only while the area still has grids, and Act removes them all
                    // through RemoveAllGrid. The same pair repeats for the plant, tang and
                    // breeding areas.
                    return a.m_lisGrids != null && a.m_lisGrids.Count > 0;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    a.RemoveAllGrid();
                }
            },
        }},
        {g_emSelectThingSort.PlantSpace, new List<ThingUIActionBntBase>(){
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("种植物"),
                Flag = "PlantArea",
                Desc = TFMgr.Get("设置种植植物"),
                Icon = "res/Sprs/ui/icon_what",
                Act = delegate (Thing t, AreaBase a)
                {
                    // The choices come from the current world's biome PlantGroup, filtered with
                    // the area def's name. The callback ignores an empty result and a choice equal
                    // to the current PlantName, so picking the same plant again records nothing.
                    Wnd_SelectThing.Instance.Select(BiomenMgr.Instance.GetPlantFromGroup(WorldMgr.Instance.curWorld.map.Biomedef.PlantGroup, a.def.Name), (rs) =>
                    {
                        if (!string.IsNullOrEmpty(rs) && rs != ((AreaPlant)a).PlantName)
                        {
                            ((AreaPlant)a).PlantName = rs;
                            // The change is recorded for replay after PlantName is set. Tutorial
                            // tasks 3 and 12 are finished only in NewBee worlds, for Wheat and for
                            // MagicHerb.
                            ReplayMgr.Instance.RecordCMD(new ReplayCommandPlantArea((AreaPlant)a, rs));
                            if (World.Instance.NewBee && rs == "Wheat")
                            {
                                TeachMgr.Instance.FinishTask(3);
                            }
                            if(World.Instance.NewBee && rs == "MagicHerb")
                            {
                                TeachMgr.Instance.FinishTask(12);
                            }
                            // With QuickBuild on, every grid is replanted at once. Any existing
                            // plant is removed, and the new plant is added only where the terrain
                            // accepts the def's SowPlaceKind, so grids that reject it end up
                            // empty.
                            if (GameMain.Instance.QuickBuild)
                            {
                                foreach (var grid in a.m_lisGrids)
                                {
                                    var thing = World.Instance.map.Things.GetThingAtGrid(grid, g_emThingType.Plant);
                                    if (thing != null)
                                        ThingMgr.Instance.RemoveThing(thing, false);
                                    if (!string.IsNullOrEmpty(rs))
                                    {
                                        var terrain = World.Instance.map.Terrain.GetTerrain(grid);
                                        var def = ThingMgr.Instance.GetDef(g_emThingType.Plant, rs);
                                        if (terrain.CheckVaild(def.Plant.SowPlaceKind))
                                            ThingMgr.Instance.AddPlantThing(grid, rs, World.Instance.map);
                                    }
                                }
                            }
                        }
                    }, TFMgr.Get("选择种植物"), g_emThingType.Plant, true);
                }
            },
            new ThingUIActionBntBase()
            {
                Name =TFMgr.Get("删除区域"),
                Desc=TFMgr.Get("删除这个区域"),
                Hide = true,
                Icon = "res/Sprs/ui/icon_shanchuquyu01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    return a.m_lisGrids != null && a.m_lisGrids.Count > 0;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    a.RemoveAllGrid();
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("生长程度"),
                Desc = TFMgr.Get("设置种植植物的生长程度"),
                Icon = "res/Sprs/ui/icon_what",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    // Offered only while QuickBuild is on.
                    return GameMain.Instance.QuickBuild;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    // The slider value v drives both values: GrowProgress = min(100, v) and
                    // HarvestProgress = clamp(v - 100, 0, 100). Example: v 60 gives 60 and 0, and
                    // v 150 gives 100 and 50. The label lambda shows the same two values divided
                    // by 100 as percentages, and 200 is passed as the last argument.
                    Wnd_Message.ShowSlider(TFMgr.Get("选择生长程度"), 2,(v)=>
                    {
                        AreaPlant area = a as AreaPlant;
                        if(area.m_lisSpace != null)
                        {
                            foreach(var space in area.m_lisSpace)
                            {
                                // Null spaces, and spaces whose CurThing is not a PlantThing, are
                                // skipped. After each change the texture and size are updated.
                                if(space != null)
                                {
                                    PlantThing plant = space.CurThing as PlantThing;
                                    if(plant != null)
                                    {
                                        plant.GrowProgress = Mathf.Min(100, v);
                                        plant.HarvestProgress = Mathf.Clamp(v - 100, 0, 100);
                                        plant.UpdateTex(false);
                                        plant.UpdateSize(false);
                                    }
                                }
                            }
                        }
                    }, true,v => string.Format(TFMgr.Get("生长度:{0:P0} 成熟度:{1:P0}"), Mathf.Min(100,v) / 100.0f, Mathf.Clamp(v - 100,0,100)/100.0f), null, 200);
                }
            },
        }},
        {g_emSelectThingSort.TangSpace, new List<ThingUIActionBntBase>(){
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("归属分堂"),
                Flag = "TangArea",
                Desc = TFMgr.Get("指定归属"),
                Icon = "res/Sprs/ui/xrui_bg42",
                Act = delegate (Thing t, AreaBase a)
                {
                    AreaTang tangarea = a as AreaTang;
                    // Tang names are listed in SchoolMgr.Tangs order, so a selected index maps
                    // straight back into Tangs.
                    var datas = new List<string>();
                    foreach(var tang in SchoolMgr.Instance.Tangs)
                    {
                        datas.Add(tang.Name);
                    }
                    Wnd_SelectCommon.Instance.Select(datas, rs =>
                    {
                        // An empty non-null result unbinds: if the area had a BindTang above 0,
                        // that tang is bound to null. A null result does nothing.
                        if (rs != null && rs.Count == 0)
                        {
                            if(tangarea.BindTang > 0)
                            {
                                SchoolMgr.Instance.BingTangArea(tangarea.BindTang, null);
                            }
                            return;
                        }
                        if (rs != null)
                        {
                            var tang = SchoolMgr.Instance.Tangs[rs[0]];
                            // A tang that already holds a different area needs confirmation, and
                            // only the answer "1" rebinds it. A tang with Area 0, or one already
                            // bound to this area, is bound at once.
                            if(tang.Area > 0 && tang.Area != tangarea.ID)
                            {
                                Wnd_Message.Show(string.Format(TFMgr.Get("{0}已经拥有一块区域了，要替换吗？"), tang.Name), 2, ok =>
                                {
                                    if(ok == "1")
                                        SchoolMgr.Instance.BingTangArea(tang.Id, tangarea);

                                }, true);
                            }
                            else
                                SchoolMgr.Instance.BingTangArea(tang.Id, tangarea);
                        }
                    }, 0, 1,
                    new List<int> { SchoolMgr.Instance.Tangs.FindIndex((tang) => { return tang.Id == tangarea.BindTang; }) },
                    null, null, null,
                    TFMgr.Get("请选择归属"), (item, i) =>
                    {
                        // Decorates each entry: the icon comes from the tang's mastery def or a
                        // fixed path, and the tooltip shows the name, the master's name or a
                        // fallback when the master is not found, and the mastery name and
                        // description.
                        var tang = SchoolMgr.Instance.Tangs[i];
                        var data = SchoolGlobleMgr.Instance.GetTangMasteryDef(tang.Mastery);
                        if (data != null)
                            item.icon = data.Icon;
                        else
                            item.icon = "Res/Sprs/ui/xrui_bg42";
                        item.tooltips = string.Format(TFMgr.Get("{0}\n堂主：{1}\n\n专精：{2}\n{3}"), tang.Name,
                            ThingMgr.Instance.FindThingByID(tang.Master) == null ? TFMgr.Get("无") : ThingMgr.Instance.FindThingByID(tang.Master).GetName(),
                            data == null ? TFMgr.Get("无") : data.DisplayName, data == null ? string.Empty : data.Desc);

                    });
                }
            },
            new ThingUIActionBntBase()
            {
                Name =TFMgr.Get("删除区域"),
                Desc=TFMgr.Get("删除这个区域"),
                Hide = true,
                Icon = "res/Sprs/ui/icon_fentang02",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    return a.m_lisGrids != null && a.m_lisGrids.Count > 0;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    a.RemoveAllGrid();
                }
            },
        }},
        {g_emSelectThingSort.BreedingSpace, new List<ThingUIActionBntBase>(){
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("指定动物"),
                Desc = TFMgr.Get("指定动物活动区域"),
                Icon = "res/Sprs/ui/xrui_bg42",
                Flag = "BreeingArea",
                Act = delegate (Thing t, AreaBase a)
                {
                    AreaBreeding breeding = a as AreaBreeding;
                    var datas = new List<string>();
                    int areaid = breeding.ID;
                    // old collects IDs of animals already bound to this area. Only the filter
                    // lambda at the end fills it, and that lambda returns true just for NPCs whose
                    // BrAnimalData.BAreaID equals this area's ID.
                    var old = new HashSet<int>();
                    Wnd_SelectNpc.Instance.Select((rs) =>
                    {
                        // A null result leaves every assignment unchanged.
                        if (rs == null)
                            return;
                        int cout = rs.Count;
                        // Each chosen NPC gets BAreaID set to this area and is removed from old.
                        // What remains in old was bound before but not chosen, and is reset to 0.
                        // Example: old {4, 7}, chosen {7, 9}: 7 and 9 get this area and 4 is
                        // cleared.
                        for(int i = 0;i < cout;++i)
                        {
                            int npcid = rs[i];
                            Npc npc = ThingMgr.Instance.FindThingByID(npcid) as Npc;
                            npc.BrAnimalData.BAreaID = areaid;
                            old.Remove(npcid);
                        }
                        foreach(var id in old)
                        {
                            Npc oldnpc = ThingMgr.Instance.FindThingByID(id) as Npc;
                            oldnpc.BrAnimalData.BAreaID = 0;
                        }
                    }, g_emNpcRank.Normal, 1, breeding.m_lisGrids.Count, null, null, null, null, null, false, null, false, g_emNpcRaceType.Animal,
                    (npc) => {
                        bool isvalid = npc.BrAnimalData != null && npc.BrAnimalData.BAreaID == areaid;
                        if (isvalid)
                            old.Add(npc.ID);
                        return isvalid;
                    });
                }
            },
            new ThingUIActionBntBase()
            {
                Name =TFMgr.Get("删除区域"),
                Desc=TFMgr.Get("删除这个区域"),
                Hide = true,
                Icon = "res/Sprs/ui/icon_fentang02",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    return a.m_lisGrids != null && a.m_lisGrids.Count > 0;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    a.RemoveAllGrid();
                }
            },
        }},
        {g_emSelectThingSort.Npc, new List<ThingUIActionBntBase>(){
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("食用"),
                Desc = TFMgr.Get("选择并食用一个道具。\n角色会自动食用食物"),
                Shift = true,
                Icon="res/Sprs/ui/icon_shiyong01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;

                    // Eat is limited to the Wisdom race and rejects invalid, corpse, visitor,
                    // puppet and zombie NPCs as well as NPCs that cannot act. Of those that pass,
                    // player NPCs get the button.
                    if (npc.Race.RaceType != g_emNpcRaceType.Wisdom)
                        return false;

                    if(!npc.IsValid || npc.IsCorpse || npc.IsVistor || (!npc.CanDoAction) || npc.IsPuppet || npc.IsZombie)
                        return false;

                    if(npc.IsPlayerThing)
                        return true;

                    return (!npc.CanDoAction);
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    Command command = npc.CheckCommandSingle("EatItem", false);
                    // Holding LeftShift opens EatItem mode even when an order is pending. Without
                    // Shift, a pending EatItem is finished. The feed button below has the same
                    // Act, IsActed and GetTargetPos.
                    if (command == null || UnityEngine.Input.GetKey(KeyCode.LeftShift))
                    {
                        UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                        {
                            Icon = "res/Sprs/ui/icon_shiyong01"
                        };
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data,
                            true, npc, g_emIndividualCommandType.EatItem);
                    }
                    else
                        command.FinishCommand(true);
                },

                IsActed = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    return npc.CheckCommandSingle("EatItem", false)!= null;
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Collects the Pos of each valid EatItem command. If commands exist but none
                    // is valid, the result is an empty list, not null.
                    var commands = npc.CheckCommand("EatItem", false);
                    if (commands == null || commands.Count == 0)
                        return null;
                    var points = new List<Vector3>();
                    commands.ForEach((cmd) =>
                    {
                        if (cmd != null && cmd.m_bValid)
                        {
                            points.Add(cmd.Pos);
                        }
                    });
                    return points;
                },
            },
            new ThingUIActionBntBase()
            {
                Name =TFMgr.Get("喂食"),
                Desc = TFMgr.Get("选择一个道具,其他角色会将其喂给此角色。"),
                Icon="res/Sprs/ui/icon_shiyong01",
                Shift = true,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Feed turns the eat test around: an NPC that can act and is of a smart race
                    // is rejected, as are invalid, corpse, puppet and zombie NPCs. Example: a
                    // player NPC that cannot act passes; a non-player animal that can act clears
                    // the first test but then gets !CanDoAction, which is false.
                    bool isvaild = npc.CanDoAction && npc.IsSmartRace;
                    if (!npc.IsValid || npc.IsCorpse || isvaild || npc.IsPuppet || npc.IsZombie)
                        return false;

                    if(npc.IsPlayerThing)
                        return true;

                    return (!npc.CanDoAction);
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    Command command = npc.CheckCommandSingle("EatItem", false);
                    if (command == null || UnityEngine.Input.GetKey(KeyCode.LeftShift))
                    {
                        UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                        {
                            Icon = "res/Sprs/ui/icon_shiyong01"
                        };
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data,
                            true, npc, g_emIndividualCommandType.EatItem);
                    }
                    else
                        command.FinishCommand(true);
                },

                IsActed = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    return npc.CheckCommandSingle("EatItem", false)!= null;
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    var commands = npc.CheckCommand("EatItem", false);
                    if (commands == null || commands.Count == 0)
                        return null;
                    var points = new List<Vector3>();
                    commands.ForEach((cmd) =>
                    {
                        if (cmd != null && cmd.m_bValid)
                        {
                            points.Add(cmd.Pos);
                        }
                    });
                    return points;
                },
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("装备道具"),
                Desc = TFMgr.Get("装备或者替换一个道具"),
                Shift = true,
                Icon="res/Sprs/ui/icon_zhuangbeidaoju01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // A pending EquipItem order shows the button before any other check, so the
                    // order can still be finished after the NPC's state changes.
                    if(npc.CheckCommandSingle("EquipItem", false) != null)
                        return true;
                    if ((!npc.CanDoAction) || npc.Race.RaceType != g_emNpcRaceType.Wisdom || npc.IsVistor || npc.IsPuppet || npc.IsZombie)
                        return false;
                    return npc.IsPlayerThing && !npc.IsDeath&&npc.IsValid;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    Command command = npc.CheckCommandSingle("EquipItem", false);
                    if (command == null || UnityEngine.Input.GetKey(KeyCode.LeftShift))
                    {
                        UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                        {
                            Icon = "res/Sprs/ui/icon_zhuangbeidaoju01"
                        };
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data,
                            true, npc, g_emIndividualCommandType.EquipItem);
                    }
                    else
                        command.FinishCommand(true);
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    return npc.CheckCommandSingle("EquipItem", false) != null;
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    var commands = npc.CheckCommand("EquipItem", false);
                    if (commands == null || commands.Count == 0)
                        return null;
                    var points = new List<Vector3>();
                    commands.ForEach((cmd) =>
                    {
                        if (cmd != null && cmd.m_bValid)
                        {
                            points.Add(cmd.Pos);
                        }
                    });
                    return points;
                },
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("画符"),
                Desc = TFMgr.Get("绘制一张灵符。"),
                Icon="res/Sprs/ui/icon_huafu01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Hidden for non-player NPCs, NPCs that cannot use magic, visitors, and NPCs
                    // whose LostHand flag is 2 or more. After that, only Disciple rank passes.
                    if (!npc.IsPlayerThing||!npc.CanDoMagic()||npc.IsVistor || npc.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand) >= 2)
                        return false;
                    return npc.IsPlayerThing && npc.Rank == g_emNpcRank.Disciple;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Toggles PaintCharm: with none pending, IndividualCommand mode opens with the
                    // PaintCharm type; otherwise the order is removed.
                    if (npc.CheckCommandSingle("PaintCharm", false) == null)
                    {
                        UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                        {
                            Icon = "res/Sprs/ui/icon_huafu01"
                        };
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data,
                            false, t, g_emIndividualCommandType.PaintCharm);
                    }
                    else
                        npc.RemoveCommand("PaintCharm", false);
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    return npc.CheckCommandSingle("PaintCharm", false) != null;
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    CommandPaintCharm command = npc.CheckCommandSingle("PaintCharm", false) as CommandPaintCharm;
                    if(command == null)
                        return null;
                    return new List<Vector3> { command.Pos };
                },
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("炼宝"),
                Desc = TFMgr.Get("将一个普通物品炼制成战斗法宝,需要[color=#FF0000]炼宝台[/color]。"),
                Icon="res/Sprs/ui/icon_lianbao01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    if (!npc.CanDoMagic()||npc.IsVistor)
                        return false;
                    // Hidden when the Handwork job is banned. The button stays visible but
                    // disabled until the warehouse counts a Refining-tagged building.
                    if (npc.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Handwork))
                        return false;
                    return npc.IsPlayerThing && npc.Rank == g_emNpcRank.Disciple;
                },
                IsEnable = delegate (Thing t, AreaBase a)
                {
                    return World.Instance.Warehouse.GetBuildingCountByTag("Refining") > 0;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    if (npc.CheckCommandSingle("RefiningFabao", false) == null)
                    {
                        UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                        {
                            Icon = "res/Sprs/ui/icon_lianbao01"
                        };
                        // An extra 0 is passed after the RefiningFabao type.
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data,
                            false, t, g_emIndividualCommandType.RefiningFabao,0);
                    }
                    else
                        npc.RemoveCommand("RefiningFabao", false);
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    return npc.CheckCommandSingle("RefiningFabao", false) != null;
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    CommandRefiningFabao command = npc.CheckCommandSingle("RefiningFabao", false) as CommandRefiningFabao;
                    if(command == null)
                        return null;
                    return new List<Vector3> { command.Pos };
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("炼丹"),
                Desc = TFMgr.Get("炼制一炉丹药,需要[color=#FF0000]炼丹炉[/color]。"),
                Icon="res/Sprs/ui/icon_liandan01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    if (!npc.CanDoMagic()||npc.IsVistor)
                        return false;
                    // A Treat job ban hides this button, and IsEnable needs a RefiningDan
                    // building.
                    if (npc.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Treat))
                        return false;
                    return npc.IsPlayerThing && npc.Rank == g_emNpcRank.Disciple;
                },
                IsEnable = delegate (Thing t, AreaBase a)
                {
                    return World.Instance.Warehouse.GetBuildingCountByTag("RefiningDan") > 0;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    var names = new List<string>();
                    var descs = new List<string>();
                    var enables = new List<bool>();
                    var defnames = new List<string>();
                    var elements = new List<int>();

                    // The five lists are filled together, so a single index refers to the same
                    // formula in each. Only formulas marked Normal, or already in the NPC's
                    // DanFormulas, are added.
                    int skillLevel = npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Medicine);
                    foreach (var data in PracticeMgr.Instance.DanFormulaDefs)
                    {
                        if(data.Value.Normal > 0 || npc.PropertyMgr.Practice.DanFormulas.Contains(data.Key))
                        {
                            var item = ThingMgr.Instance.GetDef(g_emThingType.Item, data.Value.ItemName);
                            names.Add(item.ThingName);
                            elements.Add((int)item.ElementKind);
                            // The Ling needed grows with the cube of the item Rate above 5, with a
                            // floor of 1. Example: Rate 6 or lower needs 200, Rate 7 needs 1600,
                            // Rate 8 needs 5400.
                            float needLing = 200.0f * Mathf.Pow(Mathf.Max(1, item.Rate - 5), 3.0f);
                            // An entry is enabled only when the Medicine skill level reaches the
                            // formula Level and LingV covers needLing. Each shortfall adds a red
                            // note to the description.
                            enables.Add(skillLevel >= data.Value.Level && npc.LingV >= needLing);
                            var desc = item.Desc;
                            if (skillLevel < data.Value.Level)
                            {
                                desc += GameDefine.BindUBBColor(Color.red, TFMgr.Get("\n需要炼丹等级:") + data.Value.Level);
                            }
                            if(npc.LingV < needLing)
                            {
                                desc += GameDefine.BindUBBColor(Color.red, TFMgr.Get("\n需要灵气:") + needLing);
                            }

                            desc = desc + "\n\n" + GameDefine.GetBeMadeTip(item.Item.BeMade);


                            descs.Add(desc);
                            defnames.Add(data.Key);
                        }
                    }

                    Wnd_SelectCommon.Instance.Select(names, (rs) => {
                        // rs[0] is an index into names, and it matches defnames because both lists
                        // grow in the same branch.
                        if (rs == null)
                            return;

                        UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                        {
                            Icon = "res/Sprs/ui/icon_liandan01"
                        };
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data,
                            false, t, g_emIndividualCommandType.RefiningDan, defnames[rs[0]]);
                    }, 1, 1,null,null, descs, enables, TFMgr.Get("选择要炼制的丹药"),
                    (item,index) =>
                    {
                        // The formula is looked up again by name, and its icon, colour and element
                        // selection are set from elements[index].
                        var def = PracticeMgr.Instance.GetDanFormulaDef(defnames[index]);
                        var itemDef = ThingMgr.Instance.GetDef(g_emThingType.Item, def.ItemName);
                        item.icon = itemDef.GetTexPath();
                        item.m_icon.color = itemDef.Color;
                        item.m_element.m_Fouls.selectedIndex = elements[index];
                    } );
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    // Always false, so this button never reads as active.
                    return false;
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("传授"),
                Desc = TFMgr.Get("传授给低辈弟子符合其境界的秘籍，参悟消耗降低25%。如果是自身弟子，则再额外降低25%。\n当选择了传授多个秘籍后，传授者会逐个等待弟子参悟值足够时再进行传授。"),
                Icon="res/Sprs/ui/icon_chuanshou01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Requires the ability to use magic, no visitor status and GongStateLevel at
                    // least GuanFu, then a living, valid player Disciple.
                    if (!npc.CanDoMagic()||npc.IsVistor || npc.PropertyMgr.Practice.GongStateLevel < g_emGongStageLevel.GuanFu)
                        return false;
                    return npc.IsPlayerThing && !npc.IsDeath&&npc.IsValid&& npc.Rank == g_emNpcRank.Disciple;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    Command command = npc.CheckCommandSingle("TeachHim", false);
                    // Toggles TeachHim: with none pending, Teach mode opens for the NPC; otherwise
                    // the order is removed.
                    if (command == null)
                    {
                        UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                        {
                            Icon = "res/Sprs/ui/icon_chuanshou01"
                        };
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data,
                            false, npc, g_emIndividualCommandType.Teach);
                    }
                    else
                        npc.RemoveCommand("TeachHim", false);
                },
                IsEnable = delegate (Thing t, AreaBase a)
                {
                    return true;
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    return npc.CheckCommandSingle("TeachHim", false) != null;
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    CommandTeachHim command = npc.CheckCommandSingle("TeachHim", false) as CommandTeachHim;
                    if(command == null)
                        return null;
                    return new List<Vector3> { command.Pos };
                }
            },
            new ThingUIActionBntCMD("Hunting", true, new List<string>())
            {
                Name = TFMgr.Get("狩猎"),
                Desc = TFMgr.Get("狩猎这个动物并进行屠宰"),
                Icon="res/Sprs/ui/icon_hunt",
                WorkKind=g_emBehaviourWorkKind.Hunting,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Applies to living non-Wisdom NPCs that are not elite enemies, and player
                    // NPCs qualify only when they are animals. Links is an empty list, so DoAct
                    // removes nothing else.
                    bool isAnimal = npc.Race.RaceType == g_emNpcRaceType.Animal;
                    if (npc.IsPlayerThing && !isAnimal)
                        return false;
                    if (npc.Race.RaceType == g_emNpcRaceType.Wisdom || npc.IsDeath || npc.IsEliteEnemy)
                        return false;
                    return true;
                },
            },
            new ThingUIActionBntCMD("Slaughter", true, new List<string>())
            {
                Name = TFMgr.Get("屠宰"),
                Desc = TFMgr.Get("屠宰这个动物获得产物。"),
                Icon="res/Sprs/ui/icon_tuzai01",
                WorkKind=g_emBehaviourWorkKind.Hunting,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    bool isAnimal = npc.Race.RaceType == g_emNpcRaceType.Animal;
                    if (npc.IsPlayerThing && !isAnimal)
                        return false;
                    // Uses the same filter as hunting but requires IsDeath.
                    if (npc.Race.RaceType == g_emNpcRaceType.Wisdom || !npc.IsDeath)
                        return false;
                    return true;
                },
            },
            new ThingUIActionBntCMD("Seach", true, new List<string>())
            {
                Name = TFMgr.Get("搜索"),
                Desc = TFMgr.Get("搜索这个角色，获得他身上的道具。"),
                Icon="res/Sprs/ui/icon_hand",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Requires an NPC that cannot act and is of the Wisdom race. Player NPCs
                    // qualify only as visitors.
                    if (npc.IsPlayerThing && !npc.IsVistor)
                        return false;
                    if (npc.CanDoAction || npc.Race.RaceType != g_emNpcRaceType.Wisdom)
                        return false;
                    return true;
                },
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("移动"),
                Desc = TFMgr.Get("搬运并移动这个角色到指定地点。"),
                Icon="res/Sprs/ui/icon_yidong01",
                WorkKind=g_emBehaviourWorkKind.Carry,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Player NPCs of a smart race that are not corpses are excluded, and so is any
                    // NPC that can act.
                    if (npc.IsPlayerThing && npc.IsSmartRace&&!npc.IsCorpse)
                        return false;
                    if (npc.CanDoAction)
                        return false;
                    return true;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    Command command = npc.CheckCommandSingle("MoveNpc", false);
                    if (command == null)
                    {
                        UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                        {
                            Icon = "res/Sprs/ui/icon_yidong01"
                        };
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data,
                            false, t, g_emIndividualCommandType.MoveNpc);
                    }
                    else
                        npc.RemoveCommand("MoveNpc", false);
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    return npc.CheckCommandSingle("MoveNpc", false) != null;
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    CommandMoveNpc command = npc.CheckCommandSingle("MoveNpc", false) as CommandMoveNpc;
                    if(command == null)
                        return null;
                    return new List<Vector3>{ command.Pos };
                }
            },
            new ThingUIActionBntBase()
            {
                Name =TFMgr.Get("埋葬"),
                Icon="res/Sprs/ui/icon_maizang01",
                Desc = TFMgr.Get("埋葬这个尸体，需要选择一个空闲的墓地。"),
                WorkKind=g_emBehaviourWorkKind.Carry,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Any corpse qualifies. GetTargetPos returns the ViewPos of the BuryMe
                    // command's Building.
                    return npc.IsCorpse;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    Command command = npc.CheckCommandSingle("BuryMe", false);
                    if (command == null)
                    {
                        UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                        {
                            Icon = "res/Sprs/ui/icon_maizang01"
                        };
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data,
                            false, t, g_emIndividualCommandType.Bury);
                    }
                    else
                        npc.RemoveCommand("BuryMe", false);
                },
                IsEnable = delegate (Thing t, AreaBase a)
                {
                    return true;
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    return npc.CheckCommandSingle("BuryMe", false) != null;
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    CommandBuryMe command = npc.CheckCommandSingle("BuryMe", false) as CommandBuryMe;
                    if(command == null)
                        return null;
                    return new List<Vector3> { command.Building.ViewPos };
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("晋升内门"),
                Desc = TFMgr.Get("将这个筑基成功的弟子晋升到内门"),
                Icon = "res/Sprs/ui/icon_neimen",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Requires a living, acting player NPC that is not a visitor or disciple and
                    // has IsZhuJi. SchoolMgr must have Practice on, and the NPC must not be
                    // waiting to be received as an apprentice.
                    return !npc.IsDeath&&npc.IsPlayerThing&&npc.CanDoAction&&!npc.IsVistor&&!npc.IsDisciple&&npc.PropertyMgr.Practice.IsZhuJi && SchoolMgr.Instance.Practice && !npc.PropertyMgr.Practice.IsWaitReceive();
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    SchoolMgr.Instance.UpNpc2Disciple(npc);
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("突破"),
                Desc = TFMgr.Get("突破瓶颈"),
                Icon = "res/Sprs/ui/icon_tupo01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    if(npc.IsVistor || !npc.IsPlayerThing|| !npc.CanDoMagic())
                        return false;
                    // Shown while TouchNeck is true for player NPCs that are not visitors and can
                    // use magic. GetTargetPos follows a BrokenNeck command if one is pending.
                    return npc.PropertyMgr.Practice.TouchNeck;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    Wnd_BrokenNeck.Instance.ShowOrUpdate(t as Npc);
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    CommandBrokenNeck command = npc.CheckCommandSingle("BrokenNeck", false) as CommandBrokenNeck;
                    if(command == null)
                        return null;
                    return new List<Vector3> { command.Pos };
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("叫醒"),
                Desc = TFMgr.Get("尝试叫醒这个人"),
                Icon = "res/Sprs/ui/icon_jiaoxing01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Requires a sleeping player NPC of a smart race in Normal health that is not
                    // a visitor.
                    return npc.IsPlayerThing && !npc.IsVistor && npc.IsSleeping && npc.HealthState == g_emNpcHealthState.Normal && npc.IsSmartRace;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    npc.CallWeakUp();
                },
            },
            new ThingUIActionBntCMD("WalkerAccept", true)
            {
                Name = TFMgr.Get("收留"),
                Desc = TFMgr.Get("留下这个角色"),
                Icon = "res/Sprs/ui/icon_bangzhu01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    var flag = npc.CheckSpecialFlag(g_emNpcSpecailFlag.HelperType);
                    // Requires Joiner rank, HelperType 2, 3 or 12, CanDoAction and the WaitHelping
                    // flag.
                    return npc.Rank == g_emNpcRank.Joiner && (flag == 2 || flag == 3 || flag == 12) && npc.CanDoAction
                    && npc.HasSpecialFlag(g_emNpcSpecailFlag.WaitHelping);
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    // This Act replaces DoAct and removes a pending WalkerAccept first. Otherwise
                    // it refuses when the school NPC count plus WaitAccept has reached
                    // GetSchoolMaxNpc for the school Level, but HelperType 3 skips that limit.
                    // Example: with a limit of 20, 18 NPCs and 2 waiting make 20 and show the
                    // message.
                    Npc npc = t as Npc;
                    string CommandName = "WalkerAccept";
                    var cmds = t.CheckCommand(CommandName, false);
                    if (cmds != null && cmds.Count > 0)
                    {
                        t.RemoveCommand(CommandName, false);
                        return;
                    }
                    var checkflag = npc.CheckSpecialFlag(g_emNpcSpecailFlag.HelperType);
                    if(checkflag != 3 && SchoolMgr.Instance.GetNpcCount() + SchoolMgr.Instance.GetSchoolData(g_emSchoolData.WaitAccept) >= GameDefine.GetSchoolMaxNpc(SchoolMgr.Instance.Level))
                    {
                        Wnd_Message.Show(string.Format(TFMgr.Get("门派弟子数量达到上限:{0}。\n你可以扩大门派规模或者将其他弟子踢出门派。"),GameDefine.GetSchoolMaxNpc(SchoolMgr.Instance.Level)));
                        return;
                    }
                    // By this point cmds is null or empty, so the command is always added.
                    if(cmds == null || cmds.Count == 0)
                        t.AddCommand(CommandName);
                },
            },
            new ThingUIActionBntCMD("WalkerHelp", true)
            {
                Name = TFMgr.Get("帮助"),
                Desc = TFMgr.Get("为他提供帮助"),
                Icon = "res/Sprs/ui/icon_bangzhu01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Requires HelperType 1 at Joiner rank and CanDoAction. Uses the default DoAct
                    // toggle on WalkerHelp.
                    var type = npc.CheckSpecialFlag(g_emNpcSpecailFlag.HelperType);
                    return npc.Rank == g_emNpcRank.Joiner && type == 1 && npc.CanDoAction;
                }
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("请教"),
                Desc = TFMgr.Get("请教神秘人。"),
                Icon = "res/Sprs/ui/icon_bangzhu01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Requires FLAG_ISTEACHER and CanDoAction. Act toggles a SimpleAction flagged
                    // NeedTeach.
                    if (!npc.CanDoAction || !npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_ISTEACHER))
                        return false;
                    return true;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    CommandSimpleAction action = npc.CheckCommandSingle("SimpleAction", false) as CommandSimpleAction;
                    if (action != null && action.Flag == "NeedTeach")
                    {
                        action.FinishCommand(true);
                    }
                    else
                        npc.AddSimpleActionCommand(5, "ksXL", TFMgr.Get("请教"), "NeedTeach");
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    CommandSimpleAction action = npc.CheckCommandSingle("SimpleAction", false) as CommandSimpleAction;
                    if (action != null && action.Flag == "NeedTeach")
                    {
                        return true;
                    }
                    return false;
                }
            },
            new ThingUIActionBntCMD("WalkerPersuade", true)
            {
                Name = TFMgr.Get("劝说"),
                Desc = TFMgr.Get("试着劝说这个人留在门派"),
                Icon = "res/Sprs/ui/icon_quanshuo01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Either a Joiner with HelperType 1 or any visitor, who must also be able to
                    // act and carry WaitHelping.
                    return ((npc.Rank == g_emNpcRank.Joiner && npc.CheckSpecialFlag(g_emNpcSpecailFlag.HelperType) == 1)
                    || npc.IsVistor) && npc.CanDoAction
                    && npc.HasSpecialFlag(g_emNpcSpecailFlag.WaitHelping);
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    string CommandName = "WalkerPersuade";
                    var cmds = t.CheckCommand(CommandName, false);
                    if(cmds != null && cmds.Count>0)
                    {
                        t.RemoveCommand(CommandName, false);
                        return;
                    }
                    // Two caps are checked before anything is queued: school NPCs plus WaitAccept
                    // against GetSchoolMaxNpc, and, when the NPC IsDisciple, NumDisciple plus
                    // WaitReceive against GetDiscipleMax. Either limit shows a message and
                    // returns.
                    if (SchoolMgr.Instance.GetNpcCount() + SchoolMgr.Instance.GetSchoolData(g_emSchoolData.WaitAccept)>=GameDefine.GetSchoolMaxNpc(SchoolMgr.Instance.Level))
                    {
                        Wnd_Message.Show(string.Format(TFMgr.Get("门派弟子数量达到上限:{0}。\n你可以扩大门派规模或者将其他弟子踢出门派。"), GameDefine.GetSchoolMaxNpc(SchoolMgr.Instance.Level)));
                        return;
                    }

                    if (npc.IsDisciple && SchoolMgr.Instance.GetSchoolData(g_emSchoolData.NumDisciple) + SchoolMgr.Instance.GetSchoolData(g_emSchoolData.WaitReceive) >= SchoolMgr.Instance.GetDiscipleMax())
                    {
                        Wnd_Message.Show(string.Format(TFMgr.Get("内门弟子数量达到上限:{0}。\n内门弟子数量受门派规模影响。\n你可以扩大门派规模或者将其他弟子踢出门派。"), SchoolMgr.Instance.GetDiscipleMax()));
                        return;
                    }

                    if (cmds == null || cmds.Count == 0)
                    {
                        // A persuader is picked from Normal-rank NPCs that can act. The command
                        // that AddCommand returns is cast to CommandWalkerHelp, and BindNpc gets
                        // the picked ID, which GetTargetPos reads later.
                        Wnd_SelectNpc.Instance.Select((ids) =>
                        {
                            if (ids != null && ids.Count > 0)
                            {
                                var targetNpc = ThingMgr.Instance.FindThingByID(ids[0]) as Npc;
                                if (targetNpc != null)
                                {
                                    (t.AddCommand(CommandName) as CommandWalkerHelp).BindNpc = targetNpc.ID;
                                }
                            }
                        }, g_emNpcRank.Normal, 1, 1, null, (n) => { return n.CanDoAction; }, TFMgr.Get("指定一个角色进行劝说"), (ttnpc) => {
                            // check is the persuaded NPC's LogicStage squared times 25, and 0
                            // becomes 1 so the division never divides by zero. The rate is the
                            // candidate's SocialContactBaseSuccess times this NPC's RealMoodValue
                            // divided by check. Example: LogicStage 2 gives 100; a base of 0.5 and
                            // mood 80 give 0.4.
                            float check = npc.PropertyMgr.Practice.LogicStage * npc.PropertyMgr.Practice.LogicStage * 25.0f;
                            if (check == 0) check = 1;
                            float vista = ttnpc.GetProperty("SocialContactBaseSuccess") * npc.PropertyMgr.MoodData.RealMoodValue / check;
                            return string.Format(TFMgr.Get("成功率:{0}\n"), GameUlt.GetRateString(vista));
                        });
                    }

                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    CommandWalkerHelp command = t.CheckCommandSingle("WalkerPersuade", false) as CommandWalkerHelp;
                    // A BindNpc of 0 means no persuader was bound, so the result is null.
                    if (command == null || command.BindNpc == 0)
                        return null;
                    return new List<Vector3> { ThingMgr.Instance.FindThingByID(command.BindNpc).ViewPos };
                }
            },
            new ThingUIActionBntCMD("WalkerExpel", true)
            {
                Name = TFMgr.Get("驱逐"),
                Desc = TFMgr.Get("我们什么都不会答应你，你走吧"),
                Icon = "res/Sprs/ui/icon_quzhu01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Parsed as (Joiner with a HelperType flag) or (visitor not of Disciple rank);
                    // either case also needs CanDoAction and WaitHelping. The default DoAct
                    // toggles WalkerExpel.
                    return ((npc.Rank == g_emNpcRank.Joiner && npc.HasSpecialFlag(g_emNpcSpecailFlag.HelperType))
                    || npc.IsVistor && npc.Rank != g_emNpcRank.Disciple) && npc.CanDoAction
                    && npc.HasSpecialFlag(g_emNpcSpecailFlag.WaitHelping);
                },
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("历练"),
                Desc = TFMgr.Get("前往其他地方进行历练"),
                Icon = "res/Sprs/ui/icon_lilian01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Shown only while a GoMapExplore command exists. IsActed is always true, so
                    // the button only cancels that command.
                    return npc.CheckCommandSingle("GoMapExplore", false) != null;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    npc.RemoveCommand("GoMapExplore", false);
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    return true;
                },

            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("拜师"),
                Desc = TFMgr.Get("选择一个金丹期或以上境界的内门弟子拜师。"),
                Icon="res/Sprs/ui/icon_baishi01",
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    if((!npc.CanDoAction) || npc.IsVistor||!npc.IsPlayerThing || npc.IsPuppet || npc.IsZombie)
                        return false;
                    // Shown when the NPC is waiting to be received, or is a Disciple with no
                    // master and no apprentices.
                    return npc.PropertyMgr.Practice.IsWaitReceive() || (npc.Rank == g_emNpcRank.Disciple && npc.PropertyMgr.Practice.MasterID == 0&&(npc.PropertyMgr.Practice.ApprenticeList == null || npc.PropertyMgr.Practice.ApprenticeList.Count == 0));
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // A waiting NPC cancels the pending apprenticeship instead of opening the
                    // picker.
                    if(npc.PropertyMgr.Practice.IsWaitReceive())
                        npc.PropertyMgr.Practice.CancelApprentice();
                    else
                    {
                        Wnd_SelectNpc.Instance.Select((ids) =>
                        {
                            if (ids != null && ids.Count > 0)
                            {
                                npc.PropertyMgr.Practice.PreApprentice(null, ThingMgr.Instance.FindThingByID(ids[0]) as Npc);
                            }
                        }, g_emNpcRank.Disciple, 1, 1, null, (onpc) =>
                        {
                            // A candidate master must not be the NPC itself or IsGod, must be
                            // GuanFu or higher, must not be this NPC's apprentice, and must have
                            // fewer than 8 apprentices. Example: a candidate with 8 apprentices is
                            // filtered out, and one with 7 is offered.
                            if (onpc == t)
                                return false;
                            return !onpc.IsGod && onpc.PropertyMgr.Practice.GongStateLevel >= g_emGongStageLevel.GuanFu && onpc.PropertyMgr.Practice.MasterID != npc.ID && (onpc.PropertyMgr.Practice.ApprenticeList == null || onpc.PropertyMgr.Practice.ApprenticeList.Count < 8);
                        },TFMgr.Get("请选择合适的内门弟子"));
                    }
                },
                IsActed = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    return npc.PropertyMgr.Practice.IsWaitReceive();
                },
                GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Points to the thing with MasterID, and returns null when none is found.
                    Thing master = ThingMgr.Instance.FindThingByID(npc.PropertyMgr.Practice.MasterID);
                    if (master != null)
                        return new List<Vector3> { master.ViewPos };
                    return null;
                },
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("阴神夺舍"),
                Icon="res/Sprs/ui/icon_yinshen01",
                Desc = TFMgr.Get("低端夺舍方式，夺取一个无修为活物的身体。永久降低全部属性。"),
                WorkKind=g_emBehaviourWorkKind.Carry,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Both body-taking buttons need a player NPC that is not a visitor, puppet or
                    // zombie, has IsDeath but is not yet a corpse, and has the matching RobBodyLow
                    // or RobBodyHigh magic.
                    return npc.IsPlayerThing&&!npc.IsVistor && !npc.IsPuppet && !npc.IsZombie && npc.IsDeath && !npc.IsCorpse && npc.PropertyMgr.Practice.CheckMagic("RobBodyLow");
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                    {
                        Icon = "res/Sprs/ui/icon_yinshen01"
                    };
                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data,
                        false, t, g_emIndividualCommandType.RobBodyLow, "RobBodyLow");
                },
                IsEnable = delegate (Thing t, AreaBase a)
                {
                    return true;
                },
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("阳神夺舍"),
                Desc = TFMgr.Get("高级夺舍方式，完全夺取一个无修为活物的身体，无负面作用。"),
                Icon="res/Sprs/ui/icon_yangshen01",
                WorkKind=g_emBehaviourWorkKind.Carry,
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    return npc.IsPlayerThing&&!npc.IsVistor && !npc.IsPuppet && !npc.IsZombie && npc.IsDeath && !npc.IsCorpse && npc.PropertyMgr.Practice.CheckMagic("RobBodyHigh");
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                    {
                        Icon = "res/Sprs/ui/icon_yangshen01"
                    };
                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data,
                        false, t, g_emIndividualCommandType.RobBodyHigh, "RobBodyHigh");
                },
                IsEnable = delegate (Thing t, AreaBase a)
                {
                    return true;
                },
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("跟随"),
                Icon="res/Sprs/ui/icon_tuolo01",
                Desc = TFMgr.Get("跟随一个友方角色"),
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    // Follow and cancel-follow split on whether followNpc is null, so at most one
                    // of them shows. Starting a follow runs a Lua call, and cancelling calls
                    // ClearFollow.
                    return npc.IsPlayerThing && npc.Race.RaceType == g_emNpcRaceType.Wisdom && npc.IsValid && npc.followNpc == null;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    LuaMgr.Instance.NpcDoLua(t as Npc, "GameUlt.SelectFollowTarget()");
                },
            },
            new ThingUIActionBntBase()
            {
                Name = TFMgr.Get("取消跟随"),
                Icon="res/Sprs/ui/icon_tuolo01",
                Desc = TFMgr.Get("取消跟随当前目标"),
                IsVaild = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    return npc.IsPlayerThing && npc.Race.RaceType == g_emNpcRaceType.Wisdom && npc.IsValid && npc.followNpc != null;
                },
                Act = delegate (Thing t, AreaBase a)
                {
                    Npc npc = t as Npc;
                    npc.ClearFollow();
                },
            },
        }},
    };
}
