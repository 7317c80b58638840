/*
 * Gives one targeted order to a bound thing, or to a list of units for the two multi-unit types,
 * after the player picks a target on the map. OnModeEnter reads the command type and its arguments
 * from objs, pauses the game and shows a prompt. OnModeStep runs every step: it looks up a
 * candidate of the kind GetThingType reports, lets CheckThing judge it, and draws green or red
 * guide lines from each bound unit to the target or the cursor. Apply2Thing turns the confirmed
 * choice into commands, jobs or direct effects. CheckThing also writes CheckPos and CheckKey,
 * which OnModeStep reads right after calling it to place the line end and the marker.
 */
namespace XiaWorld
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// 左键指挥单个生物行动模式
    /// </summary>
    public class UILogicMode_IndividualCommand : UILogicMode_SelectThingsBase
    {
        /// <summary>
        /// The single thing the order is for, set whenever Type is not MulAttack or MulMoveTo.
        /// Depending on Type it is cast to Npc, BuildingThing, ItemThing or PlantThing, so the
        /// caller must pass a thing of the kind the command expects.
        /// </summary>
        private Thing BindThing;
        /// <summary>
        /// Units for MulAttack and MulMoveTo, null for every other type. Its nullness decides
        /// throughout the class whether one guide line with id 999 is drawn or one line per unit
        /// with id 999 plus the unit's index.
        /// </summary>
        private List<Thing> things;
        /// <summary>
        /// Command read from objs[1] on entry. Every switch in the class branches on it.
        /// </summary>
        private g_emIndividualCommandType Type;
        /// <summary>
        /// String argument from objs[2]. It is a skill name for CastSkill and a formula name for
        /// RefiningDan. For magic types it is the command name that Apply2Thing passes to
        /// RemoveCommand and AddCommand.
        /// </summary>
        private string szParam;
        /// <summary>
        /// Index read from objs[2] for RefiningFabao. It is added to g_emItemLable.FightFabao
        /// to pick the label of the item to refine.
        /// </summary>
        private int param1;
        private bool oldplay = false;
        /// <summary>
        /// Optional flag from objs[3] for magic types. When it is not None, the Npc-target and
        /// DieStay checks reject targets that already carry it. It is reset to None on each entry
        /// so one magic's flag does not apply to the next.
        /// </summary>
        private g_emNpcSpecailFlag flag = g_emNpcSpecailFlag.None;
        /// <summary>
        /// Read from objs[4], and only when more than three arguments were passed. It is copied
        /// into WorkParam3 of most commands Apply2Thing creates.
        /// </summary>
        private string magicname;
        /// <summary>
        /// Public flag that is true while the selection is for Attack or MulAttack. It is set on
        /// entry and cleared on leave.
        /// </summary>
        public bool SelectAttack = false;
        /// <summary>
        /// Marker object created from the "SelectObj" resource on the first step and reused
        /// afterwards. It is shown at the validated target only when CheckKey is non-zero.
        /// </summary>
        private GameObject SelectObj;

        /// <summary>
        /// Sets Mode so the instance identifies itself as the IndividualCommand mode.
        /// </summary>
        public UILogicMode_IndividualCommand()
            : base()
        {
            this.Mode = g_emUILogicMode.IndividualCommand;
        }

        /// <summary>
        /// 模式监听带入参数的进入事件
        /// </summary>
        /// <param name="objs">第一个参数为角色对象</param>
        public override void OnModeEnter(params object[] objs)
        {
            // Layout of objs: objs[0] is the bound Thing, or a List<Thing> for MulAttack and
            // MulMoveTo. objs[1] is the g_emIndividualCommandType. objs[2] holds a string or a
            // boxed int for some types. objs[3] and objs[4] may hold a flag and a magic name for
            // magic types. The casts below throw if a caller passes values of the wrong kind.
            base.OnModeEnter(objs);
            // Defaults for every type: select one thing, skip targets in fog and require a valid
            // map cell. The blocks below relax these per type.
            SelectThing = true;
            flag = g_emNpcSpecailFlag.None;
            SelectMode = g_emSelectMode.Single;
            CheckFog = true;
            CheckMapVaild = true;
            Type = (g_emIndividualCommandType)objs[1];
            SelectAttack = Type == g_emIndividualCommandType.Attack || Type == g_emIndividualCommandType.MulAttack;
            // Clears the guide lines drawn during the previous selection. things has not been
            // reassigned yet, so it still tells whether one line or one line per old unit was in
            // use.
            if (things != null)
            {
                for (int i = 0; i < things.Count; i++)
                {
                    MapRender.Instance.LineView.SetLine(999 + i);
                }
            }
            else
            {
                MapRender.Instance.LineView.SetLine(999);
            }
            // Only the two multi-unit types take a list. The other field is nulled so the things
            // != null tests later in the class take the right path.
            if (Type == g_emIndividualCommandType.MulAttack || Type == g_emIndividualCommandType.MulMoveTo)
            {
                things = (List<Thing>)objs[0];
                BindThing = null;
            }
            else
            {
                things = null;
                BindThing = (Thing)objs[0];
            }
            if (Type == g_emIndividualCommandType.CastSkill)
            {
                // CastSkill turns the fog check off, so OnModeStep looks up targets even on dark
                // cells.
                CheckFog = false;
                szParam = (string)objs[2];
            }
            if (Type == g_emIndividualCommandType.RefiningDan)
            {
                szParam = (string)objs[2];
            }
            // Every type whose enum value lies between _MAGICBEGIN and _MAGIC_END is treated as a
            // magic and reads its command name from objs[2]. The flag and the magic name are read
            // together, so once objs has more than three entries, objs[4] must also exist.
            if (Type >= g_emIndividualCommandType._MAGICBEGIN && Type < g_emIndividualCommandType._MAGIC_END)
            {
                szParam = (string)objs[2];
                if (objs.Length > 3)
                {
                    flag = (g_emNpcSpecailFlag)objs[3];
                    magicname = (string)objs[4];
                }
            }
            if (Type == g_emIndividualCommandType.RefiningFabao)
            {
                // Unboxing cast, so objs[2] must be a boxed int for this type.
                param1 = (int)objs[2];
            }
            // GetThingType returns None for all of these types, so each of them targets a grid
            // location and thing selection is turned off.
            if (Type == g_emIndividualCommandType.BrokenNeck || Type == g_emIndividualCommandType.BrokenGodNeck || Type == g_emIndividualCommandType.AbsorbLing || Type == g_emIndividualCommandType.MoveNpc || Type == g_emIndividualCommandType.AbsorbLing || Type == g_emIndividualCommandType.JiangDao)
            {
                SelectThing = false;
            }
            // Attack targets are resolved from the mouse position inside CheckThing, so neither
            // map validity nor fog is checked for them.
            if (Type == g_emIndividualCommandType.Attack || Type == g_emIndividualCommandType.MulAttack)
            {
                CheckMapVaild = false;
                CheckFog = false;
            }
            // The game stays paused for the whole selection. OnModeLeave resumes it with Play.
            MainManager.Instance.Pause(true);
            // Listeners receive the command type as the event argument before the prompt appears.
            EventMgr.Instance.EventTrigger(g_emEvent.IndividualEnter, null, Type);
            ShowHeadMsg();
        }

        /// <summary>
        /// 显示头部提示
        /// </summary>
        private void ShowHeadMsg()
        {
            // Generic prompt used for any type that has no case below.
            string szMsg = TFMgr.Get("选择一个目标");
            // Each case only swaps the prompt text, and cases grouped together share one prompt.
            switch (Type)
            {
                case g_emIndividualCommandType.JiangDao:
                    szMsg = TFMgr.Get("请选择一个合适的讲道地点");
                    break;
                case g_emIndividualCommandType.BrokenNeck:
                    szMsg = TFMgr.Get("请选择一个合适的突破地点");
                    break;
                case g_emIndividualCommandType.BrokenGodNeck:
                    szMsg = TFMgr.Get("请选择一个合适的飞升地点");
                    break;
                case g_emIndividualCommandType.CloseDoor:
                    szMsg = TFMgr.Get("请选择一个合适的入定地点");
                    break;
                case g_emIndividualCommandType.AbsorbLing:
                    szMsg = TFMgr.Get("请选择一个合适的吸灵地点");
                    break;
                case g_emIndividualCommandType.AbsorbLing_Live:
                    szMsg = TFMgr.Get("请选择一个无修为的生物");
                    break;
                case g_emIndividualCommandType.DieStay:
                    szMsg = TFMgr.Get("请选择一个弥留的角色");
                    break;
                case g_emIndividualCommandType.AbsorbLing_Body:
                case g_emIndividualCommandType.MakePuppet:
                    szMsg = TFMgr.Get("请选择一具死去的身体");
                    break;
                case g_emIndividualCommandType.SoulCrystalYouPowerUp:
                    szMsg = TFMgr.Get("请选择一个可以幽淬的物品");
                    break;
                case g_emIndividualCommandType.KaiGuang:
                    szMsg = TFMgr.Get("请选择一个物品");
                    break;
                case g_emIndividualCommandType.SoulCrystalLingPowerUp:
                    szMsg = TFMgr.Get("请选择一个可以灵淬的物品");
                    break;
                case g_emIndividualCommandType.AbsorbLing_Thing:
                    szMsg = TFMgr.Get("请选择一个物体(植物、矿物、建筑)");
                    break;
                case g_emIndividualCommandType.BuildPuppet:
                    szMsg = TFMgr.Get("请选择一个可以赋灵的物品");
                    break;
                case g_emIndividualCommandType.AbsorbLing_Item:
                    szMsg = TFMgr.Get("请选择一个物品");
                    break;
                case g_emIndividualCommandType.RebornSelf:
                    szMsg = TFMgr.Get("请选择一个玄牝珠");
                    break;
                case g_emIndividualCommandType.Plant:
                    szMsg = TFMgr.Get("请选择一株植物");
                    break;
                case g_emIndividualCommandType.MoveNpc:
                    szMsg = TFMgr.Get("请选择合适的摆放地点");
                    break;
                case g_emIndividualCommandType.ShelfMove:
                    szMsg = TFMgr.Get("请选择一个置物台");
                    break;
                case g_emIndividualCommandType.EquipItem:
                    szMsg = TFMgr.Get("请选择要穿上的装备");
                    break;
                case g_emIndividualCommandType.EatItem:
                    szMsg = TFMgr.Get("请选择要吃掉的道具");
                    break;
                case g_emIndividualCommandType.RefiningFabao:
                    szMsg = TFMgr.Get("请选择要炼制的道具");
                    break;
                case g_emIndividualCommandType.ItemShelf:
                    szMsg = TFMgr.Get("请选择一个道具");
                    break;
                case g_emIndividualCommandType.ItemShelfFabo:
                    szMsg = TFMgr.Get("请选择一个法宝");
                    break;
                case g_emIndividualCommandType.PaintCharm:
                    szMsg = TFMgr.Get("请选择一张符纸");
                    break;
                case g_emIndividualCommandType.NormalNpcRace:
                    szMsg = TFMgr.Get("请选择一个无修为的同种族角色");
                    break;
                case g_emIndividualCommandType.NormalRaceSexNpc:
                    szMsg = TFMgr.Get("请选择一个无修为的异性同种族角色");
                    break;
                case g_emIndividualCommandType.NpcWithSelf:
                case g_emIndividualCommandType.CuiTi:
                case g_emIndividualCommandType.Npc:
                    szMsg = TFMgr.Get("请选择一个角色");
                    break;
                case g_emIndividualCommandType.MakeSoulCrystal:
                    szMsg = TFMgr.Get("请选择一个无修为或者弥留中的角色");
                    break;
                case g_emIndividualCommandType.RobBodyLow:
                case g_emIndividualCommandType.RobBodyHigh:
                case g_emIndividualCommandType.NormalNpc:
                    szMsg = TFMgr.Get("请选择一个无修为的角色");
                    break;
                case g_emIndividualCommandType.MoveTo:
                case g_emIndividualCommandType.MulMoveTo:
                    szMsg = TFMgr.Get("请选择目标点");
                    break;
                case g_emIndividualCommandType.Attack:
                case g_emIndividualCommandType.MulAttack:
                    szMsg = TFMgr.Get("请选择攻击目标");
                    break;
                case g_emIndividualCommandType.Teach:
                    szMsg = TFMgr.Get("请选择一个要传授的对象");
                    break;
                case g_emIndividualCommandType.CastSkill:
                    szMsg = TFMgr.Get("请选择一个释放的目标");
                    break;
                case g_emIndividualCommandType.Bury:
                    szMsg = TFMgr.Get("请选择一个空的墓地");
                    break;
                case g_emIndividualCommandType.RefiningDan:
                    szMsg = TFMgr.Get("请选择一个空闲的丹炉");
                    break;
                case g_emIndividualCommandType.Guanding:
                    szMsg = TFMgr.Get("请选择需要灌顶的内门弟子");
                    break;
                case g_emIndividualCommandType.YunYang:
                    szMsg = TFMgr.Get("请选择一个物品或者实体");
                    break;
            }
            // BeginHeadMsg opens the prompt. SetHeadMsg changes it on each step, and OnModeLeave
            // closes it with EndHeadMsg.
            Wnd_GameMain.Instance.BeginHeadMsg(szMsg);
        }

        /// <summary>
        /// Replaces the prompt text. When error is true and msg is non-empty, msg is wrapped in a
        /// red font tag. A null or empty msg passes through unwrapped, which OnModeStep uses to
        /// clear the last step's message before CheckThing writes a new one.
        /// </summary>
        private void SetHeadMsg(string msg, bool error = true)
        {
            if (error && !string.IsNullOrEmpty(msg))
            {
                msg = "<font color=#FF0000>" + msg + "</font>";
            }
            Wnd_GameMain.Instance.ChangeHeadMsg(msg);
        }

        /// <summary>
        /// Per-step update for grid key. It re-anchors the guide lines on the bound units, finds a
        /// candidate with the lookup GetThingType asks for, and asks CheckThing whether it fits. It
        /// then links the lines to the target or to the cursor, colors them green when fit and red
        /// otherwise, and raises IndividualUpdate with Type, key and the final fit.
        /// </summary>
        public override void OnModeStep(int key, float dt)
        {
            // Line start points are set again from the bound units on every step.
            if (things != null)
            {
                for (int i = 0; i < things.Count; i++)
                {
                    MapRender.Instance.LineView.SetLineBegin(999 + i, things[i]);
                }
            }
            else
            {
                MapRender.Instance.LineView.SetLineBegin(999, BindThing);
            }
            // The marker is created once and hidden at the start of every step. It is shown again
            // further down only when a target was accepted and CheckKey is non-zero.
            if (SelectObj == null)
            {
                SelectObj = UnityEngine.Object.Instantiate(Resources.Load("SelectObj")) as GameObject;
            }
            SelectObj.SetActive(false);

            // fit and check start empty on every step.
            bool fit = false;
            g_emThingType t = GetThingType();
            Thing check = null;
            SetHeadMsg(null);
            // When the fog check is on and the cell is dark, no lookup happens at all, so fit
            // stays false and check stays null.
            if (!CheckFog || !World.Instance.map.IsInDark(key, true))
            {
                if (t == g_emThingType.Npc)
                {
                    // Npc candidates come from a physics overlap at the mouse position with layer
                    // mask 1024, not from the grid cell. The first selectable Npc that passes
                    // CheckThing ends the loop. If none passes, check holds the last selectable
                    // Npc tried and fit is false.
                    Collider2D[] collider2Ds = Physics2D.OverlapPointAll(UI_WorldLayer.Instance.MousePostion, 1024);

                    if (collider2Ds != null)
                    {
                        foreach (Collider2D collider2D in collider2Ds)
                        {
                            if (collider2D != null)
                            {
                                // Assumes every collider on that mask has an NpcView in its parent
                                // chain.
                                Npc n = collider2D.GetComponentInParent<NpcView>().npc;
                                if (n.IsSelectAble)
                                {
                                    check = n;
                                    fit = CheckThing(key, check);
                                    if (fit)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (t == g_emThingType.None)
                {
                    // Location types judge only the cell, so CheckThing receives a null thing.
                    fit = CheckThing(key, null);
                }
                else if (GridMgr.Inst.KeyVaild(key))
                {
                    // Other thing kinds are read from the grid cell for the requested type. check
                    // may be null, and CheckThing rejects a null thing for these kinds.
                    check = World.Instance.map.Things.GetThingAtGrid(key, t);
                    fit = CheckThing(key, check);
                    switch (t)
                    {
                        case g_emThingType.Npc:
                        case g_emThingType.Item:
                        case g_emThingType.Plant:
                        case g_emThingType.Building:
                            // For a thing found on the grid and accepted without CheckThing
                            // setting a key, the hovered cell is used as CheckKey so the marker
                            // still appears.
                            if (fit && check != null && CheckKey == 0)
                            {
                                CheckKey = key;
                            }
                            break;
                    }
                }
            }
            // The lines link to a target in two cases. One is a visible candidate that is fit, or
            // any visible Item or Npc candidate even when unfit, so a red line still points at it.
            // The other is any position CheckThing stored in CheckPos. Otherwise the lines trail
            // the cursor.
            if (((fit || t == g_emThingType.Item || t == g_emThingType.Npc) && check != null && !check.IsHide) || CheckPos != Vector3.zero)
            {
                // CheckPos takes priority over check, because Attack, YunYang, AbsorbLing_Thing
                // and building targets store a position that may differ from the thing's own, such
                // as a boss's ViewPos.
                if (CheckPos != Vector3.zero)
                {
                    if (things != null)
                    {
                        for (int i = 0; i < things.Count; i++)
                        {
                            MapRender.Instance.LineView.LinkTarget(CheckPos, 999 + i);
                        }
                    }
                    else
                        MapRender.Instance.LineView.LinkTarget(CheckPos, 999);
                }
                else
                {
                    if (things != null)
                    {
                        for (int i = 0; i < things.Count; i++)
                        {
                            MapRender.Instance.LineView.LinkTarget(check, 999 + i);
                        }
                    }
                    else
                        MapRender.Instance.LineView.LinkTarget(check, 999);
                }
                // A zero CheckKey hides the marker. CheckThing leaves it zero for bosses, parts
                // and empty location cells. Otherwise the marker goes to CheckPos, or to the
                // thing's Pos when CheckPos is zero.
                if (CheckKey == 0)
                {
                    SelectObj.SetActive(false);
                }
                else
                {
                    SelectObj.transform.position = (CheckPos != Vector3.zero ? CheckPos : check.Pos);
                    SelectObj.SetActive(true);
                }
            }
            else
            {
                // No linkable target: with a stored CheckPos, multiple units link to it while a
                // single unit's line is reset to a one-point path at CheckPos. Without one, the
                // lines follow the mouse.
                if (CheckPos != Vector3.zero)
                {
                    if (things != null)
                    {
                        for (int i = 0; i < things.Count; i++)
                        {
                            MapRender.Instance.LineView.LinkTarget(CheckPos, 999 + i);
                        }
                    }
                    else
                        MapRender.Instance.LineView.SetLine(new List<Vector3>() { CheckPos }, 999);
                }
                else
                {
                    if (things != null)
                    {
                        for (int i = 0; i < things.Count; i++)
                        {
                            MapRender.Instance.LineView.LinkTarget(UI_WorldLayer.Instance.MousePostion, 999 + i);
                        }
                    }
                    else
                        MapRender.Instance.LineView.LinkTarget(UI_WorldLayer.Instance.MousePostion, 999);
                }
                // For thing types, failing to reach the linking branch forces fit to false.
                // Location types keep whatever CheckThing returned.
                if (t != g_emThingType.None)
                {
                    fit = false;
                }
            }
            // The color shows the final verdict: green when fit, red otherwise, one color per unit
            // line.
            if (things != null)
            {
                for (int i = 0; i < things.Count; i++)
                {
                    MapRender.Instance.LineView.SetColor(fit ? Color.green : Color.red, 999 + i);
                }
            }
            else
                MapRender.Instance.LineView.SetColor(fit ? Color.green : Color.red, 999);
            // Listeners get the same fit value that colored the lines, after the override above.
            EventMgr.Instance.EventTrigger(g_emEvent.IndividualUpdate, null, Type, key, fit);
        }

        public override void OnModeLeave()
        {
            SelectAttack = false;
            if (things != null)
            {
                for (int i = 0; i < things.Count; i++)
                {
                    MapRender.Instance.LineView.SetLine(999 + i);
                }
            }
            else
            {
                MapRender.Instance.LineView.SetLine(999);
            }

            if (SelectObj != null)
            {
                SelectObj.SetActive(false);
            }
            MainManager.Instance.Play(0f, true);
            EventMgr.Instance.EventTrigger(g_emEvent.IndividualLeave, null, Type);
            Wnd_GameMain.Instance.EndHeadMsg();
            base.OnModeLeave();
        }

        /// <summary>
        /// Carries out the order for the confirmed choice: key is the chosen cell and t the chosen
        /// thing, which is null for location types. Several cases only open a dialog and act inside
        /// its callback after this method has returned. Those callbacks read BindThing, things,
        /// Type, szParam and magicname from the fields at that later time. ThingUpdate is raised
        /// for BindThing after every case.
        /// </summary>
        protected override void Apply2Thing(int key, Thing t)
        {
            switch (Type)
            {
                case g_emIndividualCommandType.BrokenNeck:
                    // Shows a confirmation dialog, and the callback acts only when rs is "1". It
                    // checks CanDoMagic again at that moment. It then clears any earlier
                    // BrokenNeck command, adds one bound to the cell and to the building there
                    // (null if none), and starts JobBrokenNeck at once. IndividualApply is raised
                    // on confirm even when CanDoMagic fails.
                    Wnd_Message.Show(TFMgr.Get("这将会打断当前工作，确认立即进行突破吗？"), 2, (rs) =>
                    {
                        if (rs == "1")
                        {
                            if ((BindThing as Npc).CanDoMagic())
                            {
                                Thing building = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building);
                                BindThing.RemoveCommand("BrokenNeck");
                                Command cmd = BindThing.AddCommand("BrokenNeck", key, building);
                                JobBase job = JobMgr.Instance.CreateJob("JobBrokenNeck", cmd);
                                (BindThing as Npc).JobEngine.BeginJobImmediately(job);
                            }
                            EventMgr.Instance.EventTrigger(g_emEvent.IndividualApply, null, Type);
                        }
                    }, true, TFMgr.Get("瓶颈突破"));
                    break;
                case g_emIndividualCommandType.BrokenGodNeck:
                    // Same flow as BrokenNeck, reusing the BrokenNeck command name. The only
                    // difference is the extra true argument passed to CreateJob.
                    Wnd_Message.Show(TFMgr.Get("这将会打断当前工作，确认立即进行突破吗？"), 2, (rs) =>
                    {
                        if (rs == "1")
                        {
                            if ((BindThing as Npc).CanDoMagic())
                            {
                                Thing building = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building);
                                BindThing.RemoveCommand("BrokenNeck");
                                Command cmd = BindThing.AddCommand("BrokenNeck", key, building);
                                JobBase job = JobMgr.Instance.CreateJob("JobBrokenNeck", cmd, true);
                                (BindThing as Npc).JobEngine.BeginJobImmediately(job);
                            }
                            EventMgr.Instance.EventTrigger(g_emEvent.IndividualApply, null, Type);
                        }
                    }, true, TFMgr.Get("瓶颈突破"));
                    break;
                case g_emIndividualCommandType.AbsorbLing:
                    {
                        // Any building on the chosen cell is passed to the command, or null when
                        // the cell has none. The same-named command is cleared before the new one
                        // is added.
                        Thing building = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building);
                        BindThing.RemoveCommand("AbsorbLing");
                        Command cmd = BindThing.AddCommand("AbsorbLing", key, building);
                        cmd.WorkParam3 = magicname;
                    }
                    break;
                case g_emIndividualCommandType.CloseDoor:
                    {
                        Thing building = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building);
                        // Delegates to CloseDoor, which asks for a duration with a slider before
                        // any command is issued. The building on the cell may be null.
                        CloseDoor(BindThing as Npc, building as BuildingThing, key);
                    }
                    break;
                case g_emIndividualCommandType.AbsorbLing_Live:
                    {
                        // Target-based absorb orders aim at the chosen thing t and record
                        // magicname in WorkParam3. The later magic cases follow the same pattern.
                        BindThing.RemoveCommand("AbsorbLing_Live");
                        Command cmd = BindThing.AddCommand("AbsorbLing_Live", t);
                        cmd.WorkParam3 = magicname;
                    }
                    break;
                case g_emIndividualCommandType.AbsorbLing_Body:
                    {
                        BindThing.RemoveCommand("AbsorbLing_Body");
                        Command cmd = BindThing.AddCommand("AbsorbLing_Body", t);
                        cmd.WorkParam3 = magicname;
                    }
                    break;
                case g_emIndividualCommandType.AbsorbLing_Thing:
                    {
                        // Looks for a building first and falls back to a plant on the cell. If
                        // neither exists, nothing is issued.
                        Thing building = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building);
                        if (building == null)
                        {
                            building = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Plant);
                        }
                        if (building != null)
                        {
                            BindThing.RemoveCommand("AbsorbLing_Thing");
                            Command cmd = BindThing.AddCommand("AbsorbLing_Thing", building);
                            cmd.WorkParam3 = magicname;
                        }
                    }
                    break;
                case g_emIndividualCommandType.YunYang:
                    {
                        // Here BindThing is a plant. An Npc on the cell is tried before an Item.
                        // The first one CanYunYang accepts receives LingPlantYunYang, and the
                        // inner break leaves the switch. If neither qualifies, nothing happens.
                        PlantThing plant = BindThing as PlantThing;
                        Thing building = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Npc);
                        if (building != null && plant.CanYunYang(building))
                        {
                            plant.LingPlantYunYang(building);
                            break;
                        }
                        building = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Item);
                        if (building != null && plant.CanYunYang(building))
                        {
                            plant.LingPlantYunYang(building);
                            break;
                        }
                    }
                    break;
                case g_emIndividualCommandType.AbsorbLing_Item:
                    {
                        BindThing.RemoveCommand("AbsorbLing_Item");
                        Command cmd = BindThing.AddCommand("AbsorbLing_Item", t);
                        cmd.WorkParam3 = magicname;
                    }
                    break;
                case g_emIndividualCommandType.RebornSelf:
                    {
                        // Same pattern as the absorb orders, aimed at the chosen item.
                        BindThing.RemoveCommand("RebornSelf");
                        Command cmd = BindThing.AddCommand("RebornSelf", t);
                        cmd.WorkParam3 = magicname;
                    }
                    break;
                case g_emIndividualCommandType.MoveNpc:
                    {
                        // Issues MoveNpc to the chosen cell only. No thing is passed.
                        BindThing.RemoveCommand("MoveNpc");
                        BindThing.AddCommand("MoveNpc", key);
                    }
                    break;
                case g_emIndividualCommandType.ShelfMove:
                    {
                        // BindThing is the item being placed and t is the shelf. One unit is added
                        // to the shelf's bag with "PutCarry" as the last argument, the command
                        // name CheckThing counts on the item. It happens only when t has the
                        // ItemShelf tag.
                        ItemThing item = BindThing as ItemThing;
                        if (t != null && t.TagData.CheckTag("ItemShelf") > 0)
                        {
                            t.Bag.AddBegItem(item, 1, "PutCarry");
                        }
                    }
                    break;
                case g_emIndividualCommandType.JiangDao:
                    {
                        // BindThing is a building whose Helper must be a BuildingHelperYiTui. 49
                        // Incense is spent. The Npc whose ID that helper stores is moved to the
                        // cell, given a modifier, set to modes 1, 1 and 2, and given Ling equal to
                        // its MaxLing. It then starts JobJiangdao at once.
                        BuildingThing building = BindThing as BuildingThing;
                        building.Incense -= 49;
                        int npcid = (building.Helper as BuildingHelperYiTui).NpcID;
                        Npc npc = ThingMgr.Instance.FindThingByID(npcid) as Npc;
                        npc.SetPostion(key);
                        npc.AddModifier("Sys_Jianglingjiangdao");
                        npc.AtkMode = 1;
                        npc.DefMode = 1;
                        npc.TargetMode = 2;
                        npc.AddLing(npc.MaxLing);
                        npc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobJiangdao"));
                        EffectPool.Instance.GetEffect(100003, npc.Pos, 10);
                        // One of two message systems is used, chosen by MessageMgr.UseOldMessage.
                        // Both receive the Npc's name.
                        if (MessageMgr.UseOldMessage)
                        {
                            MsgMgr.Instance.AddMsg(54, npc, npc.GetName());
                        }
                        else
                        {
                            MessageMgr.Instance.AddMessage(14, new List<Thing>() { npc }, npc.GetName(), 0);
                        }
                    }
                    break;
                case g_emIndividualCommandType.ItemShelf:
                case g_emIndividualCommandType.ItemShelfFabo:
                    // Here BindThing is the shelf and t the item, the reverse of ShelfMove. One
                    // unit of the item is added to the shelf's bag.
                    BindThing.Bag.AddBegItem(t as ItemThing, 1, "PutCarry");
                    break;
                case g_emIndividualCommandType.EatItem:
                    // With Shift held, the new EatItem command is added next to earlier ones.
                    // Without Shift, earlier EatItem commands are cleared first.
                    if (!InShift)
                    {
                        BindThing.RemoveCommand("EatItem");
                    }
                    BindThing.AddCommand("EatItem", t);
                    break;
                case g_emIndividualCommandType.EquipItem:
                    // Same Shift rule as EatItem, applied to EquipItem commands.
                    if (!InShift)
                    {
                        BindThing.RemoveCommand("EquipItem");
                    }
                    BindThing.AddCommand("EquipItem", t);
                    break;
                case g_emIndividualCommandType.Teach:
                    // Opens the esoterica picker. Commands are added only after the player
                    // chooses.
                    TeachHim(BindThing as Npc, t as Npc);
                    break;
                case g_emIndividualCommandType.Guanding:
                    {
                        // The building spends 9 Incense and the target disciple gains 50000 tree
                        // experience. A fly line and an effect are then played from the building
                        // to the target.
                        BuildingThing building = BindThing as BuildingThing;
                        building.Incense -= 9;
                        (t as Npc).PropertyMgr.Practice.AddTreeExp(50000);
                        FlyLineRender.Fly(building.Pos, t.ViewPos, 0.2f, null, null, null, "Effect/System/FlyLine");
                        EffectPool.Instance.GetEffect(50, t.ViewPos, 3);
                    }
                    break;
                case g_emIndividualCommandType.KaiGuang:
                    {
                        // Costs the building 25 Incense, then calls SoulCrystalYouPowerUp on the
                        // item with 0, 1 and a value from World.RandomRange(1, 5).
                        BuildingThing building = BindThing as BuildingThing;
                        building.Incense -= 25;
                        ItemThing item = t as ItemThing;
                        item.SoulCrystalYouPowerUp(0, 1, World.RandomRange(1, 5));
                    }
                    break;
                case g_emIndividualCommandType.SoulCrystalYouPowerUp:
                    {
                        // Finds a crystal with the same FindItem query CheckThing used, and issues
                        // nothing if none turns up now. Otherwise the szParam command is aimed at
                        // t, one unit of the crystal is locked to that command, and the crystal's
                        // ID is stored in WorkParam2.
                        ItemThing item = World.Instance.map.Things.FindItem(null, 9999, "Item_SoulCrystalYou", 0, false, null, 0, 9999, null, false);
                        if (item == null)
                        {
                            break;
                        }
                        BindThing.RemoveCommand(szParam);
                        Command cmd = BindThing.AddCommand(szParam, t);
                        item.Lock.Lock(cmd, 1);
                        cmd.WorkParam2 = item.ID;
                        cmd.WorkParam3 = magicname;
                    }
                    break;
                case g_emIndividualCommandType.SoulCrystalLingPowerUp:
                    {
                        // Same flow as the previous case, using the Ling crystal item.
                        ItemThing item = World.Instance.map.Things.FindItem(null, 9999, "Item_SoulCrystalLing", 0, false, null, 0, 9999, null, false);
                        if (item == null)
                        {
                            break;
                        }
                        BindThing.RemoveCommand(szParam);
                        Command cmd = BindThing.AddCommand(szParam, t);
                        item.Lock.Lock(cmd, 1);
                        cmd.WorkParam2 = item.ID;
                        cmd.WorkParam3 = magicname;
                    }
                    break;
                case g_emIndividualCommandType.NpcWithSelf:
                case g_emIndividualCommandType.Npc:
                case g_emIndividualCommandType.NormalNpc:
                case g_emIndividualCommandType.NormalNpcRace:
                case g_emIndividualCommandType.NormalRaceSexNpc:
                case g_emIndividualCommandType.Plant:
                case g_emIndividualCommandType.DieStay:
                    {
                        // Generic magic targets: the szParam command is cleared and added again,
                        // aimed at t.
                        BindThing.RemoveCommand(szParam);
                        Command cmd = BindThing.AddCommand(szParam, t);
                        cmd.WorkParam3 = magicname;
                    }
                    break;
                case g_emIndividualCommandType.CuiTi:
                    {
                        // The building spends 25 Incense. The target rebuilds its body and eats a
                        // newly created Item_Dan_ExtremeLofty. Then every base property from
                        // Perception through Luck, in enum order, receives a bonus.
                        BuildingThing building = BindThing as BuildingThing;
                        building.Incense -= 25;
                        Npc n = t as Npc;
                        n.PropertyMgr.BodyData.BuildBody();
                        //吃一颗尊神至上的八转丹
                        ItemThing item = ThingMgr.Instance.AddItemThing(0, "Item_Dan_ExtremeLofty", t.map, 1);
                        n.EatItem(item);
                        for (g_emNpcBasePropertyType prop = g_emNpcBasePropertyType.Perception; prop <= g_emNpcBasePropertyType.Luck; prop++)
                        {
                            // Per property, bonus = floor(max(RandomRange(6, 10) − current value,
                            // 0) × 0.7), capped at 4. Example: a roll of 9 against a current 3
                            // gives floor(6 × 0.7) = 4. Against a current 8 it gives floor(1 ×
                            // 0.7) = 0, so properties already high gain nothing.
                            int tips = Mathf.FloorToInt(Mathf.Max(World.RandomRange(6, 10) - n.PropertyMgr.BaseData.GetValue(prop), 0) * 0.7f);
                            tips = Mathf.Min(4, tips);
                            n.PropertyMgr.BaseData.AddAddion(prop, tips);
                        }
                        // This flag makes CheckThing refuse a second CuiTi on the same Npc.
                        n.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_ZHUSHI_CUITI);
                        FlyLineRender.Fly(building.Pos, n.ViewPos, 0.2f, null, null, null, "Effect/System/FlyLine");
                        EffectPool.Instance.GetEffect(90016, t.ViewPos, 3);
                    }
                    break;
                case g_emIndividualCommandType.BuildPuppet:
                case g_emIndividualCommandType.MakePuppet:
                    {
                        // The NpcBindPuppet flag value is used as a thing ID. If it names a puppet
                        // that exists and is alive, the player must confirm replacing it. The
                        // command is then issued in the callback, and the break skips the direct
                        // issue below. A dead or missing puppet leads straight to the direct
                        // issue.
                        int puppetid = (BindThing as Npc).CheckSpecialFlag(g_emNpcSpecailFlag.NpcBindPuppet);
                        if (puppetid > 0)
                        {
                            Npc puppet = ThingMgr.Instance.FindThingByID(puppetid) as Npc;
                            if (puppet != null && !puppet.IsDeath)
                            {
                                Wnd_Message.Show(string.Format(TFMgr.Get("旧的傀儡将会被替换掉，确定要继续吗？")), 2, (rs) =>
                                {
                                    if (rs == "1")
                                    {
                                        BindThing.RemoveCommand(szParam);
                                        Command command = BindThing.AddCommand(szParam, t);
                                        command.WorkParam3 = magicname;
                                    }
                                });
                                break;
                            }
                        }
                        BindThing.RemoveCommand(szParam);
                        Command cmd = BindThing.AddCommand(szParam, t);
                        cmd.WorkParam3 = magicname;
                    }
                    break;

                case g_emIndividualCommandType.MakeSoulCrystal:
                    // The confirmation text names the target. On confirm, the command is added
                    // only if the caster is not dead at that time.
                    Wnd_Message.Show(string.Format(TFMgr.Get("确定要对{0}施展吗？这将会导致死亡。"), t.GetName()), 2, (obj) =>
                    {
                        if (obj == "1")
                        {
                            Npc npc = BindThing as Npc;
                            if (!npc.IsDeath)
                            {
                                npc.RemoveCommand(szParam);
                                Command cmd = npc.AddCommand(szParam, t);
                                cmd.WorkParam3 = magicname;
                            }
                        }
                    }, true, TFMgr.Get("凝珀之术"));
                    break;

                case g_emIndividualCommandType.RobBodyLow:
                case g_emIndividualCommandType.RobBodyHigh:
                    // The confirmation text gains an extra note when the target's race is not
                    // Wisdom. On confirm, a living caster gets RobBodyLow or RobBodyHigh with the
                    // target's ID. A dead caster instead plays a fly line and calls
                    // JobRobBody.RobBody right away, with 1 for High and 0 for Low.
                    Wnd_Message.Show(string.Format(TFMgr.Get("确定要夺舍{0}吗？{1}"), t.GetName(), (t as Npc).Race.RaceType != g_emNpcRaceType.Wisdom ? TFMgr.Get("\n(注意：妖修尚未开放，夺舍后果自负)") : string.Empty), 2, (obj) =>
                    {
                        if (obj == "1")
                        {
                            Npc npc = BindThing as Npc;
                            if (!npc.IsDeath)
                            {
                                npc.RemoveCommand(Type == g_emIndividualCommandType.RobBodyLow ? "RobBodyLow" : "RobBodyHigh");
                                Command cmd = npc.AddCommand(Type == g_emIndividualCommandType.RobBodyLow ? "RobBodyLow" : "RobBodyHigh", t.ID);
                                cmd.WorkParam3 = magicname;
                            }
                            else
                            {
                                FlyLineRender.Fly(npc.Pos, t.Pos, 0.3f, null, null, null, "Effect/System/FlyLine");
                                JobRobBody.RobBody(npc, t as Npc, Type == g_emIndividualCommandType.RobBodyHigh ? 1 : 0);
                            }
                        }
                    }, true, TFMgr.Get("夺舍"));
                    break;
                case g_emIndividualCommandType.MulMoveTo:
                    {
                        // Spreads the units over cells around key. DoAroundKey is called with 25
                        // as its second argument. Each visited cell that is valid and has a
                        // positive CheckPath result for the current unit goes to that unit, and
                        // tindex moves on. An unreachable cell leaves the same unit waiting for
                        // the next cell. The callback returns false once every unit has a cell.
                        int tindex = 0;
                        GridMgr.Inst.DoAroundKey(key, 25, (index, node) =>
                        {
                            if (tindex >= things.Count)
                            {
                                return false;
                            }
                            Npc npc = things[tindex] as Npc;
                            if (GridMgr.Inst.KeyVaild(node) && bpf.CheckPath(npc, node, g_emPathEndMode.OnPos) > 0)
                            {
                                // An existing MoveTo command is retargeted instead of adding
                                // another one.
                                CommandMoveTo cmd = npc.CheckCommandSingle("MoveTo") as CommandMoveTo;
                                if (cmd != null)
                                {
                                    cmd.target = node;
                                }
                                else
                                {
                                    npc.AddCommand("MoveTo", node);
                                }
                                tindex++;
                            }
                            return true;
                        });
                    }
                    break;
                case g_emIndividualCommandType.MoveTo:
                    {
                        Npc npc = BindThing as Npc;
                        // Retargets the Npc's existing MoveTo command when there is one. Otherwise
                        // it adds MoveTo to the cell.
                        CommandMoveTo cmd = npc.CheckCommandSingle("MoveTo") as CommandMoveTo;
                        if (cmd != null)
                        {
                            cmd.target = key;
                        }
                        else
                        {
                            npc.AddCommand("MoveTo", key);
                        }
                    }
                    break;
                case g_emIndividualCommandType.Attack:
                    {
                        // The target is found again from the current mouse position instead of
                        // being taken from t. Non-enemy Npcs need confirmation. A target that can
                        // act, or is a Demon, is fought with AutoNext on. Otherwise a disciple
                        // whose job can be interrupted fights it with AutoNext off. Anyone else
                        // starts a JobKill job. RunAway is zeroed in both fight branches.
                        Npc target = GameUlt.GetAttackTargetByPos(UI_WorldLayer.Instance.MousePostion, BindThing);
                        if (target != null)
                        {
                            if (target.Camp != Fight.g_emFightCamp.Enemy)
                            {
                                Wnd_Message.Show(TFMgr.Get("攻击目标为非敌方单位，确定要发起攻击吗？"), 2, (rs) =>
                                {
                                    if (rs == "1")
                                    {
                                        if (target.CanDoAction || target.HealthState == g_emNpcHealthState.Demon)
                                        {
                                            (BindThing as Npc).FightBody.RunAway = 0;
                                            (BindThing as Npc).FightWith(target);
                                            (BindThing as Npc).FightBody.AutoNext = true;
                                        }
                                        else if ((BindThing as Npc).IsDisciple && (BindThing as Npc).JobEngine.CanInterruptJob())
                                        {
                                            (BindThing as Npc).FightBody.RunAway = 0;
                                            (BindThing as Npc).FightWith(target);
                                            (BindThing as Npc).FightBody.AutoNext = false;
                                        }
                                        else
                                        {
                                            (BindThing as Npc).JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobKill", null, target));
                                        }
                                    }
                                }, true, null);
                            }
                            else if (target.CanDoAction || target.HealthState == g_emNpcHealthState.Demon)
                            {
                                (BindThing as Npc).FightBody.RunAway = 0;
                                (BindThing as Npc).FightWith(target);
                                (BindThing as Npc).FightBody.AutoNext = true;
                            }
                            else if ((BindThing as Npc).IsDisciple && (BindThing as Npc).JobEngine.CanInterruptJob())
                            {
                                (BindThing as Npc).FightBody.RunAway = 0;
                                (BindThing as Npc).FightWith(target);
                                (BindThing as Npc).FightBody.AutoNext = false;
                            }
                            else
                            {
                                (BindThing as Npc).JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobKill", null, target));
                            }

                        }
                        else
                        {
                            // No Npc under the mouse: falls back to a building on the cell that
                            // passes the same tests CheckThing used. Player-owned buildings need
                            // confirmation, and buildings are always fought with AutoNext off.
                            BuildingThing building = null;
                            if (GridMgr.Inst.KeyVaild(key))
                            {
                                building = bpf.Things.GetThingAtGrid(key, g_emThingType.Building) as BuildingThing;
                            }
                            if (building != null && building.IsSelectAble && building.def.Building.NoFight <= 0 && building.CheckWorkingAfterPutdown())
                            {
                                if (building.IsPlayerThing)
                                {
                                    Wnd_Message.Show(TFMgr.Get("攻击目标为非敌方单位，确定要发起攻击吗？"), 2, (rs) =>
                                    {
                                        if (rs == "1")
                                        {
                                            (BindThing as Npc).FightBody.RunAway = 0;
                                            (BindThing as Npc).FightWith(building);
                                            (BindThing as Npc).FightBody.AutoNext = false;
                                        }
                                    }, true, null);
                                }
                                else
                                {
                                    (BindThing as Npc).FightBody.RunAway = 0;
                                    (BindThing as Npc).FightWith(building);
                                    (BindThing as Npc).FightBody.AutoNext = false;
                                }
                            }
                        }
                    }
                    break;
                case g_emIndividualCommandType.MulAttack:
                    {
                        // Called without BindThing, which is null for this type. After
                        // confirmation for non-enemies, each unit uses the same three-way rule as
                        // Attack. For an enemy that can act or is a Demon, every unit joins. For
                        // an incapacitated enemy, the loop sends only the first unit that can act
                        // and is not already in JobKill, then stops.
                        Npc target = GameUlt.GetAttackTargetByPos(UI_WorldLayer.Instance.MousePostion);
                        if (target != null)
                        {
                            if (target.Camp != Fight.g_emFightCamp.Enemy)
                            {
                                Wnd_Message.Show(TFMgr.Get("攻击目标为非敌方单位，确定要发起攻击吗？"), 2, (rs) =>
                                {
                                    if (rs == "1")
                                    {
                                        foreach (Npc npc in things)
                                        {
                                            if (target.CanDoAction || target.HealthState == g_emNpcHealthState.Demon)
                                            {
                                                npc.FightBody.RunAway = 0;
                                                npc.FightWith(target);
                                                npc.FightBody.AutoNext = true;
                                            }
                                            else if (npc.IsDisciple && npc.JobEngine.CanInterruptJob())
                                            {
                                                npc.FightBody.RunAway = 0;
                                                npc.FightWith(target);
                                                npc.FightBody.AutoNext = false;
                                            }
                                            else
                                                npc.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobKill", null, target));
                                        }
                                    }
                                }, true, null);
                            }
                            else
                            {
                                foreach (Npc npc in things)
                                {
                                    if (target.CanDoAction || target.HealthState == g_emNpcHealthState.Demon)
                                    {
                                        npc.FightBody.RunAway = 0;
                                        npc.FightWith(target);
                                        npc.FightBody.AutoNext = true;
                                    }
                                    else if (npc.CanDoAction && !npc.JobEngine.IsInJob("JobKill"))
                                    {
                                        if (npc.IsDisciple && npc.JobEngine.CanInterruptJob())
                                        {
                                            npc.FightBody.RunAway = 0;
                                            npc.FightWith(target);
                                            npc.FightBody.AutoNext = false;
                                        }
                                        else
                                            npc.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobKill", null, target));
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Building fallback as in Attack, with every listed unit fighting the
                            // building.
                            BuildingThing building = null;
                            if (GridMgr.Inst.KeyVaild(key))
                            {
                                building = bpf.Things.GetThingAtGrid(key, g_emThingType.Building) as BuildingThing;
                            }
                            if (building != null && building.IsSelectAble && building.def.Building.NoFight <= 0 && building.CheckWorkingAfterPutdown())
                            {
                                if (building.IsPlayerThing)
                                {
                                    Wnd_Message.Show(TFMgr.Get("攻击目标为非敌方单位，确定要发起攻击吗？"), 2, (rs) =>
                                    {
                                        if (rs == "1")
                                        {
                                            foreach (Npc npc in things)
                                            {
                                                npc.FightBody.RunAway = 0;
                                                npc.FightWith(building);
                                                npc.FightBody.AutoNext = false;
                                            }
                                        }
                                    }, true, null);
                                }
                                else
                                {
                                    foreach (Npc npc in things)
                                    {
                                        npc.FightBody.RunAway = 0;
                                        npc.FightWith(building);
                                        npc.FightBody.AutoNext = false;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case g_emIndividualCommandType.CastSkill:
                    {
                        // The skill's SelectType picks a SelectHelper. Thing-targeted skills are
                        // cast on t with cell 0. Point and Area skills are cast on the cell with
                        // no thing. Other target types do nothing here.
                        Fight.FightSkillDef skill = Fight.FightMgr.Instance.GetSkillDef(szParam);
                        Fight.FightDefine.SelectHelper sh = Fight.FightDefine.SelectHelpers[skill.SelectType];
                        Npc self = BindThing as Npc;
                        if (sh.Type == Fight.g_emFightSkillTargetType.Thing)
                        {
                            self.CastSkill(szParam, t, 0);
                        }
                        if (sh.Type == Fight.g_emFightSkillTargetType.Point || sh.Type == Fight.g_emFightSkillTargetType.Area)
                        {
                            self.CastSkill(szParam, null, key);
                        }
                    }
                    break;
                case g_emIndividualCommandType.RefiningDan:
                    {
                        // Queues production on the chosen furnace building instead of giving
                        // BindThing a command. The formula named szParam supplies the item def and
                        // the count, truncated to int, and BindThing's ID is stored as Maker.
                        DanFormulaDef def = PracticeMgr.Instance.GetDanFormulaDef(szParam);
                        BuildingProduce.BuildingProduceData data = new BuildingProduce.BuildingProduceData();
                        data.thingDef = ThingMgr.Instance.GetDef(g_emThingType.Item, def.ItemName);
                        data.name = data.thingDef.ThingName;
                        data.Count = (int)def.Count;
                        data.Maker = BindThing.ID;
                        data.Param = szParam;
                        ((BuildingThing)t).ProduceMachine.AddProduce(data);
                    }
                    break;
                case g_emIndividualCommandType.RefiningFabao:
                    {
                        BindThing.RemoveCommand("RefiningFabao");
                        // Assumes the RefiningFabao labels follow FightFabao in enum order, so
                        // param1 acts as an offset from it.
                        BindThing.AddCommand("RefiningFabao", (g_emItemLable)((int)(g_emItemLable.FightFabao + param1)), t);
                    }
                    break;
                case g_emIndividualCommandType.PaintCharm:
                    {
                        // Opens the charm painter for the Npc. Its callback receives a name n, a
                        // value p and two further arguments i and b.
                        Wnd_FuPatinter.Show((n, p, i, b) =>
                        {
                            // Only an empty name together with p == 0 returns without effect. An
                            // empty name with a non-zero p still creates an item.
                            if (string.IsNullOrEmpty(n))
                            {
                                if (p == 0)
                                {
                                    return;
                                }
                            }
                            // The spell item is built from the paper's def name, n, p, -1 twice, b
                            // and the paper's Rate. It goes into the Npc's bag with the Npc as
                            // Author, and a PaintCharm command then links the paper to the new
                            // item's ID.
                            ItemThing item = PracticeMgr.Instance.RandomSpellItem(t.def.Name, n, p, -1, -1, b, t.Rate);
                            Npc npc = BindThing as Npc;
                            npc.Bag.AddItem(item);
                            item.Author = npc.GetName();
                            npc.RemoveCommand("PaintCharm");
                            npc.AddCommand("PaintCharm", t, item.ID);
                            if (!string.IsNullOrEmpty(n))
                            {
                                // Only a non-empty name has its value saved.
                                // GameWatch.BuryingPoint is called in every case with the name and
                                // the item's quality.
                                GlobleDataMgr.Instance.SaveFuValue(n, p);
                            }
                            GameWatch.Instance.BuryingPoint(BuryingPointType.Fu, new Dictionary<string, object>() { { "Name", n }, { "Value", item.GetQuality() } });
                        }, BindThing as Npc);
                    }
                    break;
                case g_emIndividualCommandType.Bury:
                    {
                        // BindThing gets a BuryMe command aimed at the chosen grave building t.
                        BindThing.RemoveCommand("BuryMe");
                        BindThing.AddCommand("BuryMe", t);
                    }
                    break;
            }
            // Raised for every type, including cases still waiting on a dialog and cases that
            // issued nothing.
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, BindThing);
        }

        private void DeathRobBody(Npc t, Npc from)
        {
            JobBase job = JobMgr.Instance.CreateJob("JobFaceIdle", null, null, 10f, TFMgr.Get("被夺舍"));
            t.JobEngine.BeginJob(job);
            t.BeRobBody(from);
            from.ChangeToCorpse();
        }

        /// <summary>
        /// Lets the player pick a ClosedDoor duration on a slider. The game is paused while this
        /// runs, and every exit path calls Play again, including both refusals and the slider
        /// callback.
        /// </summary>
        private void CloseDoor(Npc t, BuildingThing bd, int key)
        {
            MainManager.Instance.Pause(true);
            // Slider maximum is the remaining lifespan minus one, capped at 100. Example: MaxAge
            // 120 and Age 80 give min(100, 39) = 39. MaxAge 81 and Age 80 give 0, which the check
            // below refuses.
            float maxcount = Mathf.Min(100, t.MaxAge - t.Age - 1);
            MagicDef def = PracticeMgr.Instance.GetMagicDef("ClosedDoor");
            // Divides the current Practice need value by practice cost × def.Param3 × the speed
            // coefficient. The result is only compared with zero, so an empty Practice need
            // refuses the order.
            float hasage = t.Needs.GetNeedValue(g_emNeedType.Practice) / (t.PropertyMgr.Practice.GetPracticeCost() * def.Param3 * t.GetProperty("DeepPracticeSpeedSpecialCoefficient"));
            if (hasage == 0)
            {
                Wnd_Message.Show(TFMgr.Get("修炼速度停滞，无法入定。"), 1, null);
                MainManager.Instance.Play(0f, true);
                return;
            }
            if (maxcount < 1)
            {
                Wnd_Message.Show(TFMgr.Get("寿命不足，无法入定。"), 1, null);
                MainManager.Instance.Play(0f, true);
                return;
            }
            Wnd_Message.ShowSlider(TFMgr.Get("选择入定时长"), 2, (rs) =>
            {
                // The slider result is cast to int. Only a positive count clears the old
                // ClosedDoor command and adds a new one with the cell, the building and the count.
                int count = (int)rs;
                if (count > 0)
                {
                    t.RemoveCommand("ClosedDoor");
                    Command cmd = t.AddCommand("ClosedDoor", key, bd, count);
                    cmd.WorkParam3 = magicname;
                }
                MainManager.Instance.Play(0f, true);
            }, true, (v) =>
            {
                // Description callback. v / def.Param2 is shown as a time string. The Practice
                // cost is (v / Param2) × Param3 × practice cost × speed coefficient. Example: v
                // 10, Param2 2, Param3 3, cost 4 and coefficient 1 give 5 × 12 = 60. The cost
                // turns red when the current need value is below it.
                float vv = v;
                string desc = GameDefine.Time2String(vv / def.Param2);
                float need = (vv / def.Param2) * (def.Param3 * t.PropertyMgr.Practice.GetPracticeCost() * t.GetProperty("DeepPracticeSpeedSpecialCoefficient"));
                bool fit = t.Needs.GetNeedValue(g_emNeedType.Practice) >= need;
                return string.Format(TFMgr.Get("时长:{2}\n消耗寿元:{0:N0}/{1:N0}   消耗精元：{5}{3:N0}{6}/{4:N0}"), vv, t.MaxAge - t.Age, desc, need, t.Needs.GetNeedValue(g_emNeedType.Practice), fit ? string.Empty : "[color=#FF0000]", fit ? string.Empty : "[/color]");
            }, (v) =>
            {
                // Validity callback using the same cost formula. A value is allowed only when its
                // cost does not exceed the current Practice need value.
                float vv = v;
                float need = (vv / def.Param2) * (def.Param3 * t.PropertyMgr.Practice.GetPracticeCost() * t.GetProperty("DeepPracticeSpeedSpecialCoefficient"));
                return need <= t.Needs.GetNeedValue(g_emNeedType.Practice);
            }, (int)maxcount);
        }

        /// <summary>
        /// One row of the teaching picker: display name, tooltip, the esoterica ID later issued
        /// with TeachHim, icon, and whether the row can be chosen.
        /// </summary>
        private struct Teachdata
        {
            public string name;
            public string tip;
            public string id;
            public string icon;
            public bool enable;
        }

        /// <summary>
        /// Builds the esoterica npc could teach him from two sources, npc's learned skill tree and
        /// npc's own esoterica list. It shows them in a selection window and queues one TeachHim
        /// command per chosen row.
        /// </summary>
        private void TeachHim(Npc npc, Npc him)
        {
            // Returns early only when the tree is empty and the list is null. An empty but
            // non-null list still opens the picker, possibly with no rows.
            if (npc.PropertyMgr.Practice.LearnedTree.Count == 0 && npc.PropertyMgr.Practice.EsotericaList == null)
            {
                Wnd_Message.Show(TFMgr.Get("没有可以传授的秘籍或者参悟"), 1, null, false);
                return;
            }
            List<Teachdata> list = new List<Teachdata>();
            if (npc.PropertyMgr.Practice.LearnedTree.Count > 0)
            {
                // Each learned tree node maps to a system esoterica and its template. Nodes
                // without either, templates with Hide equal to 1, and esoterica him cannot be
                // taught are skipped.
                foreach (string id in npc.PropertyMgr.Practice.LearnedTree)
                {
                    NpcSkillTreeDef def = PracticeMgr.Instance.SkillTree.GetDef(id);
                    if (def == null)
                    {
                        continue;
                    }
                    EsotericaData sys = EsotericaMgr.Instance.GetSysEsoterica(def.Esoterica);
                    if (sys == null)
                    {
                        continue;
                    }
                    EsotericaDef  edef = EsotericaMgr.Instance.GetEsotericaTemplate(sys.TID);
                    if (edef == null || edef.Hide == 1)
                    {
                        continue;
                    }
                    if (!him.PropertyMgr.Practice.CanBeTeach(def.Esoterica))
                    {
                        continue;
                    }
                    // The cost rate is 0.75 of the tree-experience need, or 0.5 when npc is him's
                    // master. Example: a need of 1000 is shown as 500 to the master's own disciple
                    // and 750 to anyone else.
                    float rate = 0.75f;
                    if (him.PropertyMgr.Practice.MasterID == npc.ID)
                    {
                        rate = 0.5f;
                    }
                    float need = him.PropertyMgr.Practice.GetTreeExpNeed(sys.GetRealDifficulty(him.PropertyMgr.Practice.Gong.ElementKind)) * rate;
                    string tips = string.Format(TFMgr.Get("参悟经验：{0:F0}/{1:F0}\n"), need, him.PropertyMgr.Practice.TreeExp);
                    // Tree rows leave eligibility to CheckCanLearnEsoteric. When it fails, the
                    // experience line is replaced by its reason in red.
                    bool enable = him.PropertyMgr.Practice.CheckCanLearnEsoteric(sys.Name, npc);
                    if (!enable)
                    {
                        tips = "[color=#ff0000]" + him.PropertyMgr.Practice.GetCheckCanLearnEsotericString(sys.Name, npc) + "[/color]";
                    }
                    tips += string.Format(TFMgr.Get("\n提高道行：{0}"), sys.GetRealDifficultyDesc(him.PropertyMgr.Practice.Gong.ElementKind));
                    list.Add(new Teachdata()
                    {
                        id = def.Esoterica,
                        enable = enable,
                        name = edef.DisplayName,
                        icon = edef.GetIcon(),
                        tip = string.Format("{0}{1}\n{2}",tips, edef.Desc, edef.GetEffectDesc(sys)),
                    });
                }
            }
            if (npc.PropertyMgr.Practice.EsotericaList != null)
            {
                // Owned esoterica are judged here instead. Missing entries, templates with any
                // positive Hide, and esoterica him cannot be taught are skipped. Too little tree
                // experience, or a GongStateLevel below data.GLevel, adds a red note and disables
                // the row.
                foreach (string id in npc.PropertyMgr.Practice.EsotericaList)
                {
                    EsotericaData data = EsotericaMgr.Instance.GetEsoterica(id);
                    if (data == null)
                    {
                        continue;
                    }
                    EsotericaDef def = EsotericaMgr.Instance.GetEsotericaTemplate(data.TID);
                    if (def == null || def.Hide > 0)
                    {
                        continue;
                    }
                    if (!him.PropertyMgr.Practice.CanBeTeach(id))
                    {
                        continue;
                    }
                    float rate = 0.75f;
                    if (him.PropertyMgr.Practice.MasterID == npc.ID)
                    {
                        rate = 0.5f;
                    }
                    float need = him.PropertyMgr.Practice.GetTreeExpNeed(data.GetRealDifficulty(him.PropertyMgr.Practice.Gong.ElementKind)) * rate;
                    string tips = string.Format(TFMgr.Get("参悟经验：{0:F0}/{1:F0}"), need, him.PropertyMgr.Practice.TreeExp);
                    bool enable = true;
                    if (need > him.PropertyMgr.Practice.TreeExp)
                    {
                        tips = "[color=#ff0000]" + tips + "[/color]";
                        enable = false;
                    }
                    if (data.GLevel > him.PropertyMgr.Practice.GongStateLevel)
                    {
                        tips += string.Format(TFMgr.Get("\n[color=#ff0000]境界不够({0}/{1})[/color]"), GameDefine.GongStageLevelTxt[him.PropertyMgr.Practice.GongStateLevel], GameDefine.GongStageLevelTxt[data.GLevel]);
                        enable = false;
                    }
                    if (def.Hide == 2)
                    {
                        tips += string.Format(TFMgr.Get("\n[color=#ff0000]仅限自行领悟[/color]"));
                        enable = false;
                    }
                    tips += string.Format(TFMgr.Get("\n提高道行：{0}"), data.GetRealDifficultyDesc(him.PropertyMgr.Practice.Gong.ElementKind));
                    list.Add(new Teachdata()
                    {
                        id = id,
                        enable = enable,
                        name = data.DisplayName,
                        icon = def.GetIcon(),
                        tip = tips + "\n" + def.Desc + "\n[size=10][color=#D06508]" + def.GetEffectDesc(data) + "[/color][/size]",
                    });
                }
            }
            // Enabled rows are sorted before disabled ones. Comparing d2 to d1 reverses the bool
            // order, in which false comes first. List.Sort is not stable, so order within each
            // group may change.
            list.Sort((d1, d2) =>
            {
                return d2.enable.CompareTo(d1.enable);
            });
            // names and enables are built after sorting, so their indices match list, which both
            // the result callback and the row renderer index into.
            List<string> names = new List<string>();
            List<bool> enables = new List<bool>();
            foreach (Teachdata d in list)
            {
                names.Add(d.name);
                enables.Add(d.enable);
            }
            Wnd_SelectCommon.Instance.Select(names, (rs) =>
            {
                // An empty or null result adds nothing. With several rows chosen, a notice is
                // shown first and a command is still added for each index, carrying him's ID and
                // that row's esoterica ID.
                if (rs == null || rs.Count == 0)
                {
                    return;
                }
                if (rs.Count > 1)
                {
                    Wnd_Message.Show(TFMgr.Get("你选择了传授多个秘籍，传功者会逐个等待弟子参悟值足够时再进行传授。"), 1, null);
                }
                foreach (int index in rs)
                {
                    npc.AddCommand("TeachHim", him.ID, list[index].id);
                }
            }, 1, 10, null, null, null, enables, TFMgr.Get("请选择秘籍"), (item, index) =>
            {
                Teachdata d = list[index];
                item.icon = d.icon;
                item.title = d.name;
                item.tooltips = d.tip;
            });
        }

        private void BuildBody(Npc npc, Npc t)
        {
            List<NpcBodyData.NpcBodyPart> parts = t.PropertyMgr.BodyData.RemovedParts;
            List<NpcBodyData.NpcBodyPart> names = new List<NpcBodyData.NpcBodyPart>();
            foreach (NpcBodyData.NpcBodyPart part in parts)
            {
                if ((part.Parent != null && parts.Contains(part.Parent)) || part.def.Kind == g_emBodyPartKind.Meridian)
                    continue;
                names.Add(part);
            }
            List<string> ns = new List<string>();
            if (names != null)
            {
                foreach (NpcBodyData.NpcBodyPart name in names)
                {
                    ns.Add(name.def.DisplayName);
                }
            }
            Wnd_SelectCommon.Instance.Select(ns, (rs) =>
            {
                if (rs == null || rs.Count == 0)
                {
                    return;
                }
                npc.RemoveCommand("BuildBody");
                npc.AddCommand("BuildBody", t.ID, names[rs[0]].def.Name);
            });
        }

        /// <summary>
        /// Runs only when did is true. Without Shift, the UI switches back to Select mode. With
        /// Shift, UpdateUIBntLine is raised instead of leaving. IndividualApply is raised in both
        /// cases.
        /// </summary>
        protected override void OnApplyFinish(bool did)
        {
            if (did)
            {
                if (!InShift)
                {
                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select, null, false);
                }
                else
                {
                    EventMgr.Instance.EventTrigger(g_emEvent.UpdateUIBntLine);
                }
                EventMgr.Instance.EventTrigger(g_emEvent.IndividualApply, null, Type);
            }
        }

        /// <summary>
        /// Decides whether t at cell key is a valid target for Type, showing a red reason on
        /// refusal. It resets and may set CheckPos and CheckKey for OnModeStep. The first switch
        /// returns for every type it names. The second handles magic-style targets. BrokenNeck,
        /// BrokenGodNeck, JiangDao, CloseDoor and AbsorbLing break out to the location test at the
        /// end. Types named in neither switch are accepted.
        /// </summary>
        protected override bool CheckThing(int key, Thing t)
        {
            CheckPos = Vector3.zero;
            CheckKey = 0;
            // Thing kinds need a thing. The Item test that follows then assumes t is an ItemThing.
            if (GetThingType() != g_emThingType.None && t == null)
            {
                return false;
            }
            // Items with no free unit are refused silently, before any type-specific message.
            if (GetThingType() == g_emThingType.Item && (t as ItemThing).FreeCount == 0)
            {
                return false;
            }
            if (t != null && t.IsHide)
            {
                return false;
            }
            switch (Type)
            {
                case g_emIndividualCommandType.EatItem:
                    ItemThing itemt = t as ItemThing;
                    bool okt = itemt.FreeCount > 0;
                    if (!okt)
                    {
                        SetHeadMsg(TFMgr.Get("没有多余的个数"), true);
                        return false;
                    }
                    // After the free-count test, the item must also be edible.
                    if (!itemt.EatAble())
                    {
                        SetHeadMsg(TFMgr.Get("该物品不能食用"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return okt;
                case g_emIndividualCommandType.EquipItem:
                    Npc npc = BindThing as Npc;
                    // The order of the tests decides which message appears. First the item must be
                    // equippable and have a free unit. Then non-Disciple ranks may not take
                    // FightFabao or Esoterica labels. Then an already learned esoterica is
                    // refused, then an item bound to another Npc (a Bind2Npc of 0 means unbound).
                    // Last, a free equipment slot must exist.
                    if ((t.def.Item.Kind != g_emItemKind.Equipment && t.def.Item.Equip == null && (t as ItemThing).EquptData == null) || (t as ItemThing).FreeCount <= 0)
                    {
                        SetHeadMsg(TFMgr.Get("不能装备或者已被锁定"), true);
                        return false;
                    }
                    if (npc.Rank != g_emNpcRank.Disciple)
                    {
                        if (t.def.Item.Lable == g_emItemLable.FightFabao || t.def.Item.Lable == g_emItemLable.Esoterica)
                        {
                            SetHeadMsg(TFMgr.Get("外门弟子不能装备战斗法宝或秘籍"), true);
                            return false;
                        }
                    }
                    if ((t as ItemThing).IsEsoterica && npc.PropertyMgr.Practice.LearnedEsoterical((t as ItemThing).EsotericaID))
                    {
                        SetHeadMsg(TFMgr.Get("这个秘籍已经学会了"), true);
                        return false;
                    }
                    if ((t as ItemThing).Bind2Npc != 0 && (t as ItemThing).Bind2Npc != npc.ID)
                    {
                        SetHeadMsg(TFMgr.Get("已经被其他角色绑定"), true);
                        return false;
                    }
                    if (npc.CheckEquipCell(t as ItemThing) == 0)
                    {
                        SetHeadMsg(TFMgr.Get("没有对应的装备槽位了"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return true;
                case g_emIndividualCommandType.Attack:
                case g_emIndividualCommandType.MulAttack:
                    // Ignores t and asks GetAttackTargetByPos for the Npc under the mouse. A
                    // valid, non-corpse, selectable Npc other than BindThing is accepted, with its
                    // key and Pos stored. Bosses and parts store ViewPos and a zero key, so the
                    // line goes to the drawn position and the marker stays hidden. view.MouseOver
                    // is set to 0.1f.
                    Npc target = GameUlt.GetAttackTargetByPos(UI_WorldLayer.Instance.MousePostion, BindThing);
                    if (target != null && target.IsValid && !target.IsCorpse && target.IsSelectAble && target != BindThing)
                    {
                        CheckKey = target.Key;
                        CheckPos = target.Pos;
                        if (target.IsBoss || target.IsPart)
                        {
                            CheckPos = target.ViewPos;
                            CheckKey = 0;
                        }
                        target.view.MouseOver = 0.1f;
                        SetHeadMsg(null);
                        return true;
                    }
                    // Otherwise a building on the cell is accepted if it is selectable, has
                    // NoFight not above zero and passes CheckWorkingAfterPutdown. Apply2Thing
                    // repeats this same test.
                    BuildingThing building = null;
                    if (GridMgr.Inst.KeyVaild(key))
                    {
                        building = bpf.Things.GetThingAtGrid(key, g_emThingType.Building) as BuildingThing;
                    }
                    if (building != null && building.IsSelectAble && building.def.Building.NoFight <= 0 && building.CheckWorkingAfterPutdown())
                    {
                        CheckPos = building.Pos;
                        CheckKey = building.Key;
                        SetHeadMsg(null);
                        return true;
                    }
                    SetHeadMsg(TFMgr.Get("该对象不能被攻击"), true);
                    return false;
                case g_emIndividualCommandType.CastSkill:
                    // Only an Npc target is examined: fight relation, the SelectHelper's Con
                    // condition when it has one, and being valid, alive and in Normal health. A
                    // null t, as with point and area skills, is accepted.
                    Npc check = t as Npc;
                    if (check != null)
                    {
                        Fight.FightSkillDef skill = Fight.FightMgr.Instance.GetSkillDef(szParam);
                        if (!Fight.FightDefine.FitFightRelation(BindThing as Npc, check, skill))
                        {
                            SetHeadMsg(TFMgr.Get("不能作为此技能的对象"), true);
                            return false;
                        }
                        Fight.FightDefine.SelectHelper sh = Fight.FightDefine.SelectHelpers[skill.SelectType];
                        if (sh.Con != null && sh.Con(BindThing.FightBody, check.FightBody) <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("不能作为此技能的对象"), true);
                            return false;
                        }
                        if (!check.IsValid || check.IsDeath || check.HealthState != g_emNpcHealthState.Normal)
                        {
                            SetHeadMsg(TFMgr.Get("不能作为此技能的对象"), true);
                            return false;
                        }
                    }
                    SetHeadMsg(null);
                    return true;
                case g_emIndividualCommandType.RefiningFabao:
                    // Items already labelled as a fabao or esoterica are refused, and so are items
                    // with no free unit.
                    if (t.def.Item.Lable == g_emItemLable.FightFabao || t.def.Item.Lable == g_emItemLable.TreasureFabao || t.def.Item.Lable == g_emItemLable.Esoterica)
                    {
                        SetHeadMsg(TFMgr.Get("该物品不能用于炼制"), true);
                        return false;
                    }
                    if ((t as ItemThing).FreeCount <= 0)
                    {
                        SetHeadMsg(TFMgr.Get("没有空闲的个数"), true);
                        return false;
                    }
                    Npc n = BindThing as Npc;
                    // Rate = clamp(0.6 − 0.4 × Rate + 0.1 × Manual skill level + mind-state bonus
                    // + FabaoMake_SuccessRateAddV, 0, 1). Ling cost = Rate² × 500. Example: item
                    // Rate 2, skill 5 and zero bonuses give 0.6 − 0.8 + 0.5 = 0.3 and a cost of
                    // 2000. In real mode the rate is shown as fixed text.
                    float rate = Mathf.Clamp(0.6f - 0.4f * t.Rate + 0.1f * n.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Manual) + 
                        GameDefine.MindState2Refining[n.Needs.GetNeedLevel(g_emNeedType.MindState)] + n.GetProperty("FabaoMake_SuccessRateAddV"), 0f, 1f);
                    int need = t.Rate * t.Rate * 500;
                    if (need > n.LingV)
                    {
                        SetHeadMsg(string.Format(TFMgr.Get("灵气不足:{1}({2:N0}) 炼制成功率:{0}"), World.Instance.IsRealMode ? TFMgr.Get("未知") : GameUlt.GetRateString(rate), need, n.LingV), true);
                        return false;
                    }
                    else
                    {
                        SetHeadMsg(string.Format(TFMgr.Get("成功率:{0} 灵气:{1} 心境:{2}"), World.Instance.IsRealMode ? TFMgr.Get("未知") : GameUlt.GetRateString(rate), need, GameDefine.MindState2Txt[n.Needs.GetNeedLevel(g_emNeedType.MindState)]), false);
                        return true;
                    }
                case g_emIndividualCommandType.Teach:
                    // Must be a valid, player-owned disciple. Unless BindThing is its master, its
                    // MasterRank must not be below the teacher's. Its LogicStage must not exceed
                    // the teacher's. It must not carry FLAG_MAGIC or have its lock fully taken.
                    Npc him = t as Npc;
                    if (!him.IsValid || him.Rank != g_emNpcRank.Disciple || !him.IsPlayerThing)
                    {
                        SetHeadMsg(TFMgr.Get("不是内门弟子"), true);
                        return false;
                    }
                    if (him.PropertyMgr.Practice.MasterID != BindThing.ID && him.PropertyMgr.Practice.MasterRank < (BindThing as Npc).PropertyMgr.Practice.MasterRank)
                    {
                        SetHeadMsg(string.Format(TFMgr.Get("只能传授给低代弟子"), BindThing.GetName()), true);
                        return false;
                    }
                    if (him.PropertyMgr.Practice.LogicStage > (BindThing as Npc).PropertyMgr.Practice.LogicStage)
                    {
                        SetHeadMsg(string.Format(TFMgr.Get("不能传给比自己境界高的弟子"), BindThing.GetName()), true);
                        return false;
                    }
                    if (him.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC) || him.Lock.FreeCount <= 0)
                    {
                        SetHeadMsg(TFMgr.Get("该角色正忙"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return true;
                case g_emIndividualCommandType.RefiningDan:
                    // Needs a valid building tagged RefiningDan that is Working, has work space
                    // and has an empty produce list. AddProduce in Apply2Thing therefore always
                    // starts on an idle furnace.
                    if (!t.IsValid || t.TagData.CheckTag("RefiningDan") <= 0)
                    {
                        SetHeadMsg(TFMgr.Get("不能用来炼丹"), true);
                        return false;
                    }
                    if ((t as BuildingThing).BuildingState != g_emBuildingState.Working || (t as BuildingThing).CheckWorkSpace(true) <= 0 || (t as BuildingThing).ProduceMachine.m_lisProduceList.Count > 0)
                    {
                        SetHeadMsg(TFMgr.Get("该建筑正忙"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return true;
                case g_emIndividualCommandType.Bury:
                    // The grave must be a valid building tagged Bury that is Working, has work
                    // space and has a free lock slot.
                    if (!t.IsValid || t.TagData.CheckTag("Bury") <= 0)
                    {
                        SetHeadMsg(TFMgr.Get("不能用来埋葬"), true);
                        return false;
                    }
                    if ((t as BuildingThing).BuildingState != g_emBuildingState.Working || (t as BuildingThing).CheckWorkSpace(true) <= 0 || t.Lock.FreeCount <= 0)
                    {
                        SetHeadMsg(TFMgr.Get("该建筑正忙"), true);
                        return false;
                    }
                    if ((t as BuildingThing).CheckWorkSpace(true) == -1)
                    {
                        SetHeadMsg(TFMgr.Get("已经被使用"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return true;
                case g_emIndividualCommandType.MoveNpc:
                case g_emIndividualCommandType.MoveTo:
                case g_emIndividualCommandType.MulMoveTo:
                    {
                        // Any building on the cell blocks the move, and so do darkness and a cell
                        // CheckGridWalkAble rejects. No path search is made here.
                        BuildingThing bd = World.Instance.map.Things.GetThingAtGrid(key, g_emThingType.Building) as BuildingThing;
                        if (bd != null)
                        {
                            SetHeadMsg(TFMgr.Get("地点不可达"), true);
                            return false;
                        }
                        SetHeadMsg(null);
                        bool fit = !World.Instance.map.IsInDark(key, true) && World.Instance.map.CheckGridWalkAble(key, false);
                        if (!fit)
                        {
                            SetHeadMsg(TFMgr.Get("地点不可达"), true);
                            return fit;
                        }
                        SetHeadMsg(null);
                        return fit;
                    }
                case g_emIndividualCommandType.PaintCharm:
                    // Needs spell paper with a free unit, and the painter must hold at least a
                    // fixed 200 Ling.
                    if (t.def.Item.Lable != g_emItemLable.SpellPaper)
                    {
                        SetHeadMsg(TFMgr.Get("该物品不能用于绘制符咒"), true);
                        return false;
                    }
                    if ((t as ItemThing).FreeCount <= 0)
                    {
                        SetHeadMsg(TFMgr.Get("没有空闲的个数"), true);
                        return false;
                    }
                    Npc npc2 = BindThing as Npc;
                    float need2 = 200;
                    if (need2 > npc2.LingV)
                    {
                        SetHeadMsg(string.Format(TFMgr.Get("所需灵气不足:{0}({1:N0})"), need2, npc2.LingV), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return true;
                case g_emIndividualCommandType.ItemShelf:
                    bool ok = (t as ItemThing).FreeCount > 0;
                    if (!ok)
                    {
                        SetHeadMsg(TFMgr.Get("没有多余的个数"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return ok;
                case g_emIndividualCommandType.ItemShelfFabo:
                    // Like ItemShelf, but the item must also have a FightFabao label. def.Item is
                    // null-checked first.
                    if (t.def.Item == null || t.def.Item.Lable != g_emItemLable.FightFabao)
                    {
                        SetHeadMsg(TFMgr.Get("不是法宝"), true);
                        return false;
                    }
                    bool ok2 = (t as ItemThing).FreeCount > 0;
                    if (!ok2)
                    {
                        SetHeadMsg(TFMgr.Get("没有多余的个数"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return ok2;
                case g_emIndividualCommandType.Guanding:
                    Npc him2 = t as Npc;
                    // Only validity and disciple rank are checked.
                    if (!him2.IsValid || him2.Rank != g_emNpcRank.Disciple)
                    {
                        SetHeadMsg(TFMgr.Get("不是内门弟子"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return true;
                case g_emIndividualCommandType.KaiGuang:
                    // Items with Rate 12 or more are refused, as are items with no free unit.
                    bool ok3 = (t as ItemThing).FreeCount > 0;
                    if (!ok3)
                    {
                        SetHeadMsg(TFMgr.Get("该物品正在被使用"), true);
                        return false;
                    }
                    if (t.Rate >= 12)
                    {
                        SetHeadMsg(TFMgr.Get("该物品已经不能开光了"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return ok3;
                case g_emIndividualCommandType.CuiTi:
                    Npc n2 = t as Npc;
                    // Refuses protected, puppet, zombie, invalid or dead Npcs. It also refuses any
                    // Npc already carrying FLAG_ZHUSHI_CUITI, the flag CuiTi sets in Apply2Thing.
                    if (n2.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTBEMAGIC) || n2.IsPuppet || n2.IsZombie || !n2.IsValid || n2.IsDeath)
                    {
                        SetHeadMsg(TFMgr.Get("该角色不能作为目标"), true);
                        return false;
                    }
                    if (n2.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_ZHUSHI_CUITI))
                    {
                        SetHeadMsg(TFMgr.Get("该角色已经淬体过了"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return true;
                case g_emIndividualCommandType.ShelfMove:
                    // Here BindThing is the item and t the shelf. A shelf that is not working is
                    // refused without a message.
                    ItemThing item = BindThing as ItemThing;
                    if (item.FreeCount <= 0)
                    {
                        SetHeadMsg(TFMgr.Get("没有多余的个数"), true);
                        return false;
                    }
                    BuildingThing bd2 = t as BuildingThing;
                    if (bd2 == null || !bd2.CheckWorkingAfterPutdown())
                    {
                        return false;
                    }
                    if (bd2.TagData.CheckTag("ItemShelf") <= 0)
                    {
                        SetHeadMsg(TFMgr.Get("不能放置在此处"), true);
                        return false;
                    }
                    // Units already promised to pending PutCarry commands are subtracted from
                    // FreeCount. Example: FreeCount 5 with carries totalling 5 leaves 0, so the
                    // shelf is refused even though units look free.
                    List<Command> cs = item.CheckCommand("PutCarry", true);
                    int count = 0;
                    if (cs != null)
                    {
                        foreach (CommandCarry c in cs)
                        {
                            count += c.TotalCount;
                        }
                    }
                    if (item.FreeCount - count <= 0)
                    {
                        SetHeadMsg(TFMgr.Get("没有多余的个数"), true);
                        return false;
                    }
                    SetHeadMsg(TFMgr.Get("放置物品到置物台"), false);
                    return true;
                case g_emIndividualCommandType.YunYang:
                    PlantThing plant = BindThing as PlantThing;
                    // Dark cells are refused first. Then, in the same order as Apply2Thing, an Npc
                    // on the cell is tried before an Item. The accepted thing's position and key
                    // become the line target.
                    if (BindThing.map.IsInDark(key, true))
                    {
                        SetHeadMsg(TFMgr.Get("无法蕴养"), true);
                        return false;
                    }
                    Thing found = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Npc);
                    if (found != null && plant.CanYunYang(found))
                    {
                        CheckPos = found.Pos;
                        CheckKey = found.Key;
                        SetHeadMsg(null);
                        return true;
                    }
                    found = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Item);
                    if (found != null && plant.CanYunYang(found))
                    {
                        CheckPos = found.Pos;
                        CheckKey = found.Key;
                        SetHeadMsg(null);
                        return true;
                    }
                    SetHeadMsg(TFMgr.Get("无法蕴养"), true);
                    return false;
            }
            // Second pass for types the first switch did not return from. Each magic Npc case
            // first refuses targets carrying FLAG_MAGIC, then applies its own exclusions.
            switch (Type)
            {
                case g_emIndividualCommandType.BrokenNeck:
                case g_emIndividualCommandType.BrokenGodNeck:
                case g_emIndividualCommandType.JiangDao:
                    break;
                case g_emIndividualCommandType.RobBodyLow:
                case g_emIndividualCommandType.RobBodyHigh:
                    Npc nr = t as Npc;
                    if (nr.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC))
                    {
                        SetHeadMsg(TFMgr.Get("该角色正在被施展神通"), true);
                        return false;
                    }
                    // Excludes BindThing itself and protected, invalid, dead, disciple, fully
                    // locked, puppet and zombie Npcs.
                    if (nr == BindThing || nr.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTBEMAGIC) || !nr.IsValid || nr.IsDeath || nr.IsDisciple || nr.Lock.FreeCount <= 0 || nr.IsPuppet || nr.IsZombie)
                    {
                        SetHeadMsg(TFMgr.Get("该角色不能作为夺舍目标"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return true;
                case g_emIndividualCommandType.NpcWithSelf:
                case g_emIndividualCommandType.Npc:
                case g_emIndividualCommandType.NormalNpc:
                case g_emIndividualCommandType.NormalNpcRace:
                case g_emIndividualCommandType.NormalRaceSexNpc:
                    Npc n3 = t as Npc;
                    if (n3.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC))
                    {
                        SetHeadMsg(TFMgr.Get("该角色正在被施展神通"), true);
                        return false;
                    }
                    // Npc and NpcWithSelf allow disciples, and only NpcWithSelf allows BindThing
                    // itself. NormalNpcRace and NormalRaceSexNpc require the caster's Race.
                    // NormalRaceSexNpc also requires a Sex different from the caster's.
                    if (n3.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTBEMAGIC) || n3.IsPuppet || n3.IsZombie || (Type != g_emIndividualCommandType.NpcWithSelf && n3 == BindThing) 
                        || !n3.IsValid || n3.IsDeath || n3.Lock.FreeCount <= 0 
                        || (Type != g_emIndividualCommandType.Npc && Type != g_emIndividualCommandType.NpcWithSelf && n3.IsDisciple) 
                        || ((Type == g_emIndividualCommandType.NormalRaceSexNpc || Type == g_emIndividualCommandType.NormalNpcRace) && n3.Race != (BindThing as Npc).Race) 
                        || (Type == g_emIndividualCommandType.NormalRaceSexNpc && n3.Sex == ((BindThing as Npc).Sex)))
                    {
                        SetHeadMsg(TFMgr.Get("该角色不能作为目标"), true);
                        return false;
                    }
                    // The flag from objs[3] limits a magic to once per target: an Npc already
                    // holding it is refused.
                    if (flag != g_emNpcSpecailFlag.None && n3.HasSpecialFlag(flag))
                    {
                        SetHeadMsg(TFMgr.Get("该角色不能再次作为目标了"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return true;
                case g_emIndividualCommandType.Plant:
                    {
                        // Only HighPlant and LowPlant kinds qualify, and other kinds are refused
                        // silently. The plant's lock must also have a free slot.
                        PlantThing plant = t as PlantThing;
                        if (plant.def.Plant.Kind != g_emPlantKind.HighPlant && plant.def.Plant.Kind != g_emPlantKind.LowPlant)
                        {
                            SetHeadMsg(null);
                            return false;
                        }
                        if (plant.Lock.FreeCount <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("该植物正在被使用"), true);
                            return false;
                        }
                        SetHeadMsg(null);
                    }
                    return true;
                case g_emIndividualCommandType.DieStay:
                    Npc n4 = t as Npc;
                    if (n4.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC))
                    {
                        SetHeadMsg(TFMgr.Get("该角色正在被施展神通"), true);
                        return false;
                    }
                    // Accepts only an Npc other than BindThing with CorpseTime above zero, a free
                    // lock slot, IsCorpse still false, and without flag when flag is set.
                    if (n4 == BindThing || n4.CorpseTime <= 0 || n4.Lock.FreeCount <= 0)
                    {
                        SetHeadMsg(TFMgr.Get("该角色不在弥留状态"), true);
                        return false;
                    }
                    if (n4.IsCorpse)
                    {
                        SetHeadMsg(TFMgr.Get("角色已经死亡"), true);
                        return false;
                    }
                    if (flag != g_emNpcSpecailFlag.None && n4.HasSpecialFlag(flag))
                    {
                        SetHeadMsg(TFMgr.Get("该角色不能再次作为目标了"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return true;
                case g_emIndividualCommandType.AbsorbLing_Live:
                    Npc nl = t as Npc;
                    if (nl.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC))
                    {
                        SetHeadMsg(TFMgr.Get("该角色正在被施展神通"), true);
                        return false;
                    }
                    // Living non-disciple targets only, with the same protection, lock, puppet and
                    // zombie exclusions as RobBody.
                    if (nl == BindThing || nl.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTBEMAGIC) || !nl.IsValid || nl.IsDeath || nl.Rank == g_emNpcRank.Disciple || nl.Lock.FreeCount <= 0 || nl.IsPuppet || nl.IsZombie)
                    {
                        SetHeadMsg(TFMgr.Get("该角色不能被吸灵"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return true;
                case g_emIndividualCommandType.AbsorbLing_Body:
                case g_emIndividualCommandType.MakePuppet:
                    Npc nb = t as Npc;
                    if (nb.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC))
                    {
                        SetHeadMsg(TFMgr.Get("该角色正在被施展神通"), true);
                        return false;
                    }
                    // Needs a corpse that is not BindThing, not a boss, not protected and has a
                    // free lock slot. It must not already be a puppet or zombie, or carry a
                    // PuppetBindNpc value above zero.
                    if (nb == BindThing || nb.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTBEMAGIC) || !nb.IsCorpse || nb.IsBoss || nb.Lock.FreeCount <= 0 || nb.IsPuppet || nb.IsZombie || nb.CheckSpecialFlag(g_emNpcSpecailFlag.PuppetBindNpc) > 0)
                    {
                        SetHeadMsg(TFMgr.Get("该单位不能作为目标"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return true;
                case g_emIndividualCommandType.AbsorbLing_Thing:
                    {
                        // Looks for a building first, otherwise a plant of LowPlant, HighPlant or
                        // Mine kind. Buildings need a walkable touching cell from BindThing's key.
                        // Plants need a visible cell that BindThing can reach by touch. The thing
                        // must have LingV above zero, and its position and key become the line
                        // target.
                        Thing building = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building);
                        if (building == null)
                        {
                            building = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Plant);
                            if (building != null && building.def.Plant.Kind != g_emPlantKind.LowPlant && building.def.Plant.Kind != g_emPlantKind.HighPlant && building.def.Plant.Kind != g_emPlantKind.Mine)
                            {
                                building = null;
                            }
                        }
                        if (building == null)
                        {
                            SetHeadMsg(null);
                            return false;
                        }
                        bool fit;
                        if (building.ThingType == g_emThingType.Building)
                        {
                            fit = (building as BuildingThing).GetWalkAbleTouchGrid(BindThing.Key, false, true, true) > 0;
                        }
                        else
                        {
                            fit = !BindThing.map.IsInDark(key, true) && BindThing.map.CheckPath(BindThing, key, g_emPathEndMode.Touch) > 0;
                        }
                        if (!fit)
                        {
                            SetHeadMsg(TFMgr.Get("地点不可达"), true);
                            return false;
                        }
                        if (building.LingV <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("该物体没有灵气"), true);
                            return false;
                        }
                        CheckPos = building.Pos;
                        CheckKey = building.Key;
                        SetHeadMsg(null);
                    }
                    return true;
                case g_emIndividualCommandType.AbsorbLing_Item:
                    {
                        // Needs a free unit and LingV above zero.
                        bool ok2 = (t as ItemThing).FreeCount > 0;
                        if (!ok2)
                        {
                            SetHeadMsg(TFMgr.Get("该物品正在被使用"), true);
                            return false;
                        }
                        if (t.LingV <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("该物品没有灵气"), true);
                            return false;
                        }
                        SetHeadMsg(null);
                        return ok2;
                    }
                case g_emIndividualCommandType.BuildPuppet:
                    {
                        // Needs a free unit and the Puppet tag.
                        bool ok2 = (t as ItemThing).FreeCount > 0;
                        if (!ok2)
                        {
                            SetHeadMsg(TFMgr.Get("该物品正在被使用"), true);
                            return false;
                        }
                        if (t.TagData.CheckTag("Puppet") <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("该物品不能作为赋灵对象"), true);
                            return false;
                        }
                        SetHeadMsg(null);
                        return ok2;
                    }
                case g_emIndividualCommandType.MakeSoulCrystal:
                    Npc npc = t as Npc;
                    if (npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC))
                    {
                        SetHeadMsg(TFMgr.Get("该角色正在被施展神通"), true);
                        return false;
                    }
                    // Disciples qualify only while IsLingering. Targets that carry
                    // FLAG_DROPSOULCRYSTAL are refused.
                    if (npc == BindThing || npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTBEMAGIC) || !npc.IsValid || npc.IsCorpse || npc.Lock.FreeCount <= 0 || npc.IsPuppet || npc.IsZombie || (npc.IsDisciple && !npc.IsLingering) || npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_DROPSOULCRYSTAL))
                    {
                        SetHeadMsg(TFMgr.Get("该角色不能作为目标"), true);
                        return false;
                    }
                    if (npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_DROPSOULCRYSTAL))
                    {
                        SetHeadMsg(TFMgr.Get("该角色已经失去珀了"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return true;
                case g_emIndividualCommandType.SoulCrystalYouPowerUp:
                    {
                        // Needs a free unit and Rate below 12. A crystal must appear in the
                        // warehouse count, and FindItem must locate one on the map, the same query
                        // Apply2Thing uses to lock it.
                        bool ok2 = (t as ItemThing).FreeCount > 0;
                        if (!ok2)
                        {
                            SetHeadMsg(TFMgr.Get("该物品正在被使用"), true);
                            return false;
                        }
                        if (t.Rate >= 12)
                        {
                            SetHeadMsg(TFMgr.Get("该物品已经不能再幽淬了"),true);
                            return false;
                        }
                        if (World.Instance.Warehouse.GetItemCount("Item_SoulCrystalYou") <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("找不到物品[幽珀]"),true);
                            return false;
                        }
                        if (World.Instance.map.Things.FindItem(null, 9999, "Item_SoulCrystalYou", 0, false, null, 0, 9999, null, false) == null)
                        {
                            SetHeadMsg(TFMgr.Get("找不到物品[幽珀]"),true);
                            return false;
                        }
                        ItemThing item = t as ItemThing;
                        // The shown success rate is 0.8^(Rate + YouPower). Example: Rate 3 and
                        // YouPower 2 give 0.8^5 ≈ 0.33.
                        float value = Mathf.Pow(0.8f, item.Rate + item.YouPower);
                        SetHeadMsg(string.Format(TFMgr.Get("幽淬成功率：{0}"), GameUlt.GetRateString(value)), false);
                        return ok2;
                    }
                case g_emIndividualCommandType.SoulCrystalLingPowerUp:
                    {
                        bool ok2 = (t as ItemThing).FreeCount > 0;
                        if (!ok2)
                        {
                            SetHeadMsg(TFMgr.Get("该物品正在被使用"),true);
                            return false;
                        }
                        // Same checks with the Ling crystal, except that items with Accommodate
                        // below -9999 are refused instead of applying a Rate cap. The rate shown
                        // is 0.8^(Rate + LingPower).
                        if (t.Accommodate < -9999)
                        {
                            SetHeadMsg(TFMgr.Get("该物品不能被灵淬了"),true);
                            return false;
                        }
                        if (World.Instance.Warehouse.GetItemCount("Item_SoulCrystalLing") <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("找不到物品[灵珀]"),true);
                            return false;
                        }
                        if (World.Instance.map.Things.FindItem(null, 9999, "Item_SoulCrystalLing", 0, false, null, 0, 9999, null, false) == null)
                        {
                            SetHeadMsg(TFMgr.Get("找不到物品[灵珀]"),true);
                            return false;
                        }
                        ItemThing item = t as ItemThing;
                        float value = Mathf.Pow(0.8f, item.Rate + item.LingPower);
                        SetHeadMsg(string.Format(TFMgr.Get("灵淬成功率：{0}"), GameUlt.GetRateString(value)), false);
                        return ok2;
                    }
                case g_emIndividualCommandType.RebornSelf:
                    // Only items whose def name is Item_SoulPearl and that have a free unit are
                    // accepted.
                    if (t.def.Name != "Item_SoulPearl")
                    {
                        SetHeadMsg(TFMgr.Get("该物品不是玄牝珠"),true);
                        return false;
                    }
                    {
                        bool ok2 = (t as ItemThing).FreeCount > 0;
                        if (!ok2)
                        {
                            SetHeadMsg(TFMgr.Get("该物品正在被使用"),true);
                            return false;
                        }
                        SetHeadMsg(null);
                        return ok2;
                    }
                // CloseDoor and AbsorbLing break to the location test below. Any type named in
                // neither switch is accepted as is.
                case g_emIndividualCommandType.CloseDoor:
                case g_emIndividualCommandType.AbsorbLing:
                    break;
                default:
                    return true;
            }
            {
                // Location test. An empty cell must be visible and reachable for BindThing on the
                // position itself. A building on the cell must be tagged Practice and have a
                // walkable touching cell for BindThing. Unless BindThing is an Npc already inside
                // it, the building also needs a free lock slot and work space. An accepted
                // building becomes the line target.
                BuildingThing building = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building) as BuildingThing;
                if (building == null)
                {
                    bool fit = !BindThing.map.IsInDark(key, true) && BindThing.map.CheckPath(BindThing, key, g_emPathEndMode.OnPos) > 0;
                    if (!fit)
                    {
                        SetHeadMsg(TFMgr.Get("地点不可达"), true);
                        return false;
                    }
                    SetHeadMsg(null);
                    return fit;
                }
                if (((BindThing.ThingType != g_emThingType.Npc || (BindThing as Npc).InBuilding != building) && (building.Lock.FreeCount == 0 || building.CheckWorkSpace(true) <= 0)) || building.TagData.CheckTag("Practice") <= 0 || building.GetWalkAbleTouchGrid(BindThing, false, true, true) == 0)
                {
                    SetHeadMsg(TFMgr.Get("不适合或者已被占用"), true);
                    return false;
                }
                CheckPos = building.Pos;
                CheckKey = building.Key;
                SetHeadMsg(null);
            }
            return true;
        }

        /// <summary>
        /// Maps Type to the thing kind OnModeStep looks up and CheckThing requires. None means a
        /// location pick, while Item, Npc, Building and Plant mean a collider or grid lookup of
        /// that kind. For CastSkill, the skill's SelectHelper decides: Thing targets need an Npc,
        /// while Point and Area targets need a location.
        /// </summary>
        protected override g_emThingType GetThingType()
        {
            switch (Type)
            {
                case g_emIndividualCommandType.BrokenNeck:
                case g_emIndividualCommandType.Attack:
                case g_emIndividualCommandType.MoveNpc:
                case g_emIndividualCommandType.BrokenGodNeck:
                case g_emIndividualCommandType.MulAttack:
                case g_emIndividualCommandType.JiangDao:
                case g_emIndividualCommandType.YunYang:
                case g_emIndividualCommandType.MoveTo:
                case g_emIndividualCommandType.MulMoveTo:
                case g_emIndividualCommandType.CloseDoor:
                case g_emIndividualCommandType.AbsorbLing:
                case g_emIndividualCommandType.AbsorbLing_Thing:
                    return g_emThingType.None;
                case g_emIndividualCommandType.EatItem:
                case g_emIndividualCommandType.EquipItem:
                case g_emIndividualCommandType.RefiningFabao:
                case g_emIndividualCommandType.PaintCharm:
                case g_emIndividualCommandType.ItemShelf:
                case g_emIndividualCommandType.ItemShelfFabo:
                case g_emIndividualCommandType.KaiGuang:
                case g_emIndividualCommandType.AbsorbLing_Item:
                case g_emIndividualCommandType.BuildPuppet:
                case g_emIndividualCommandType.SoulCrystalYouPowerUp:
                case g_emIndividualCommandType.SoulCrystalLingPowerUp:
                case g_emIndividualCommandType.RebornSelf:
                    return g_emThingType.Item;
                case g_emIndividualCommandType.Teach:
                case g_emIndividualCommandType.Guanding:
                case g_emIndividualCommandType.CuiTi:
                case g_emIndividualCommandType.RobBodyLow:
                case g_emIndividualCommandType.RobBodyHigh:
                case g_emIndividualCommandType.NpcWithSelf:
                case g_emIndividualCommandType.Npc:
                case g_emIndividualCommandType.NormalNpc:
                case g_emIndividualCommandType.NormalNpcRace:
                case g_emIndividualCommandType.NormalRaceSexNpc:
                case g_emIndividualCommandType.DieStay:
                case g_emIndividualCommandType.AbsorbLing_Live:
                case g_emIndividualCommandType.AbsorbLing_Body:
                case g_emIndividualCommandType.MakePuppet:
                case g_emIndividualCommandType.MakeSoulCrystal:
                    return g_emThingType.Npc;
                case g_emIndividualCommandType.CastSkill:
                    Fight.FightSkillDef skill = Fight.FightMgr.Instance.GetSkillDef(szParam);
                    Fight.FightDefine.SelectHelper sh = Fight.FightDefine.SelectHelpers[skill.SelectType];
                    if (sh.Type == Fight.g_emFightSkillTargetType.Thing)
                    {
                        return g_emThingType.Npc;
                    }
                    if (sh.Type == Fight.g_emFightSkillTargetType.Point || sh.Type == Fight.g_emFightSkillTargetType.Area)
                    {
                        return g_emThingType.None;
                    }
                    // Skill target types other than Thing, Point and Area fall through to None.
                    break;
                case g_emIndividualCommandType.RefiningDan:
                case g_emIndividualCommandType.Bury:
                case g_emIndividualCommandType.ShelfMove:
                    return g_emThingType.Building;
                case g_emIndividualCommandType.Plant:
                    return g_emThingType.Plant;
            }
            return g_emThingType.None;
        }
    }
}
