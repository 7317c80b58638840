/*
 * Handles the input that works across the whole map view: right-click to return to selection,
 * dragging with button 2 to pan, scrolling to zoom, and, every frame in OnUpdate, keyboard and
 * screen-edge panning, hover tips, Escape handling, number hotkeys and the named shortcuts in
 * CheckKeyCodeState. When TeachExMgr locks input, camera movement and zoom are blocked, and
 * OnUpdate returns before any of its other work. The only state kept between calls is the NPC
 * cycling index and the drag starting point. OnDraging measures from that starting point, which
 * OnDragBegin stores.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

namespace XiaWorld
{
    public class UILogicMode_Global : UILogicModeBase
    {
        /// <summary>
        /// Index of the NPC last picked by SelectNpc. Starting at -1 makes the first press pick
        /// index 0.
        /// </summary>
        private int lastindex = -1;
        private int lastkey = -1;
        /// <summary>
        /// Drag start point that OnDragBegin stores and OnDraging measures from.
        /// </summary>
        private Vector3 dragbegin;

        private bool isdraging;

        public UILogicMode_Global()
        {
        }

        public override void OnClickMap(Vector3 v, int k, int bnt)
        {
            // Button 1 clears the current selection when the player is already in Select mode, and
            // switches to Select mode from any other mode.
            if (bnt == 1)
            {
                if (TeachExMgr.Instance.IsLockInput)
                {
                    return;
                }

                if (UILogicMgr.Instance.GetCurMode().Mode == g_emUILogicMode.Select)
                {
                    Wnd_GameMain.Instance.CancelSelect();
                    UILogicMode_Select.Instance.ClearSelect();
                }
                else
                {
                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select);
                }

                return;
            }
        }

        public override void OnDestroy()
        {
        }

        /// <summary>
        /// Steps to the next of the player's active Wisdom-race NPCs, wrapping back to 0 at the
        /// end, and selects it. The loop body returns on its first pass, so each call moves by one.
        /// Example: with 3 NPCs and lastindex 2, the index wraps to 0. A null or empty list leaves
        /// the selection unchanged.
        /// </summary>
        void SelectNpc()
        {
            List<Npc> selectnpcs = World.Instance.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
            if (selectnpcs != null)
            {
                for (int i = 0; i < selectnpcs.Count; i++)
                {
                    lastindex++;
                    if (lastindex >= selectnpcs.Count)
                    {
                        lastindex = 0;
                    }

                    Npc n = selectnpcs[lastindex];
                    UILogicMode_Select.Instance.SelectThing(n);
                    return;
                }
            }
        }

        public override void OnDragBegin(Vector3 pos, int key, int bnt)
        {
            // Only button 2 starts a camera drag. OnDraging ignores other buttons in the same way.
            if (bnt != 2)
            {
                return;
            }

            this.isdraging = true;
            this.dragbegin = pos;
        }

        public override void OnUpdate(int key, float dt)
        {
            // When input is locked, the else branch returns at once, so hover tips, Escape and
            // every hotkey are skipped too, not just panning.
            if (!TeachExMgr.Instance.IsLockInput)
            {
                MapRender.Instance.MouseLight.transform.position = UI_WorldLayer.Instance.MousePostion;
                float dx = 0.0f;
                float dy = 0.0f;
                if (InputMgr.Instance.GetInputKey("Up"))
                {
                    dy += 1f;
                }

                if (InputMgr.Instance.GetInputKey("down"))
                {
                    dy -= 1f;
                }

                if (InputMgr.Instance.GetInputKey("left"))
                {
                    dx -= 1f;
                }

                if (InputMgr.Instance.GetInputKey("right"))
                {
                    dx += 1f;
                }

                // Screen-edge panning works like the arrow keys and adds to them. A pointer within
                // 10 pixels of an edge, including up to 10 pixels outside it, moves the camera.
                // The top band grows to 15 pixels in fullscreen. With key and edge together, dx or
                // dy can reach 2.
                Vector3 pos = Input.mousePosition;
                if (pos.x < 10 && pos.x >= -10)
                {
                    dx -= 1f;
                }
                else if (pos.x > Screen.width - 10 && pos.x <= Screen.width + 10)
                {
                    dx += 1f;
                }

                if (pos.y < 10 && pos.y >= -10)
                {
                    dy -= 1f;
                }
                else if (pos.y > Screen.height - (Screen.fullScreen ? 15 : 10) && pos.y <= Screen.height + 10)
                {
                    dy += 1f;
                }

                // The step is divided by Time.timeScale, so panning speed does not change with
                // game speed, and it is scaled from 0.5 at orthographic size 6 to 1 at size 20.
                // Example: moving right, dt 0.02, time scale 1, size 6 gives 1*20*0.02*0.5 = 0.2
                // units. At size 20 the same step is 0.4 units.
                MapCamera.Instance.transform.position += new Vector3(dx, dy, 0.0f) * 10 * 2 * dt / Time.timeScale *
                                                         Mathf.Lerp(0.5f, 1f,
                                                             (MapCamera.Instance.MainCamera.orthographicSize - 6.0f) /
                                                             (20.0f - 6.0f));
            }
            else
            {
                return;
            }

            // Hover tips run only when the pointer is over the map, not over UI, on a valid grid
            // key outside darkness.
            if (!Stage.isTouchOnUI)
            {
                key = UI_WorldLayer.Instance.MouseGridKey;
                if (GridMgr.Inst.KeyVaild(key) && !World.Instance.map.IsInDark(key, true))
                {
                    // Probes physics layer 10 (mask 1<<10) for an NPC view under the pointer. An
                    // NPC found there is kept only when it is a puppet or a zombie.
                    Collider2D hit = Physics2D.OverlapPoint(UI_WorldLayer.Instance.MousePostion, 1 << 10);
                    Npc catchnpc = null;
                    if (hit != null)
                    {
                        catchnpc = hit.GetComponentInParent<NpcView>().npc;
                        if (catchnpc != null && !catchnpc.IsPuppet && !catchnpc.IsZombie)
                        {
                            catchnpc = null;
                        }
                    }

                    // Tip priority is a caught NPC first, then a visible building, then an item,
                    // then a plant on the hovered cell.
                    if (catchnpc != null)
                    {
                        Wnd_TipPopPanel.Instance.ShowOrUpdate(catchnpc);
                    }
                    else
                    {
                        Thing b = World.Instance.map.Things.GetThingAtGrid(key, g_emThingType.Building);
                        if (b != null && !b.IsHide)
                        {
                            Wnd_TipPopPanel.Instance.ShowOrUpdate(b);
                        }
                        else
                        {
                            Thing b2 = World.Instance.map.Things.GetThingAtGrid(key, g_emThingType.Item);
                            if (b2 != null && !b2.IsHide)
                            {
                                Wnd_TipPopPanel.Instance.ShowOrUpdate(b2);
                            }
                            else
                            {
                                Thing b3 = World.Instance.map.Things.GetThingAtGrid(key, g_emThingType.Plant);
                                if (b3 != null && !b3.IsHide)
                                {
                                    Wnd_TipPopPanel.Instance.ShowOrUpdate(b3);
                                }
                            }
                        }
                    }
                }
            }

            // Escape closes the top window when it has a close button. Otherwise, in Select mode,
            // it opens the main menu when nothing is selected and no popup is open, and clears the
            // selection when something is. In any other mode it returns to Select mode.
            if (!GameMain.Instance.TeachMode && !InputMgr.Instance._OpenState && Input.GetKeyDown(KeyCode.Escape))
            {
                Window w = GRoot.inst.GetTopWindow();
                if (w.closeButton != null)
                {
                    w.Hide();
                }
                else if (UILogicMgr.Instance.GetCurMode().Mode == g_emUILogicMode.Select)
                {
                    if (UILogicMode_Select.Instance.CurSelectArea == null &&
                        UILogicMode_Select.Instance.CurSelectThing == null && !GRoot.inst.hasAnyPopup)
                    {
                        Wnd_GameMain.Instance.ShowMainMenu();
                    }
                    else
                    {
                        Wnd_GameMain.Instance.CancelSelect();
                        UILogicMode_Select.Instance.ClearSelect();
                    }
                }
                else
                {
                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select);
                }
            }

            // Returns while a text field has focus, so typing does not trigger the number or named
            // hotkeys.
            if (Stage.inst.focus != null && Stage.inst.focus is InputTextField)
            {
                return;
            }

            if (Input.GetKey(KeyCode.LeftControl))
            {
                if (UILogicMode_Select.Instance.CurSelectThing != null)
                {
                    // Ctrl plus a digit stores the selection under group 0 to 9, taken from the
                    // key's distance from Alpha0. A multi-selection stores the whole list, and a
                    // single selection stores just that thing.
                    for (KeyCode i = KeyCode.Alpha0; i <= KeyCode.Alpha9; i++)
                    {
                        if (Input.GetKeyDown(i))
                        {
                            if (UILogicMode_Select.Instance.SelectThings.Count > 1)
                            {
                                ThingMgr.Instance.SetHotKey(UILogicMode_Select.Instance.SelectThings, i - KeyCode.Alpha0);
                            }
                            else if (UILogicMode_Select.Instance.CurSelectThing != null)
                            {
                                ThingMgr.Instance.SetHotKey(UILogicMode_Select.Instance.CurSelectThing, i - KeyCode.Alpha0);
                            }
                        }
                    }
                }

                if (Input.anyKeyDown)
                {
                    EventMgr.Instance.EventTrigger(g_emEvent.HotKey);
                }
            }
            else
            {
                // In Build mode F10 opens the GM window. When no modal window is open, a plain
                // digit instead jumps to that hotkey group.
                if ((GameWatch.Instance.Mode == g_emGameMode.Build || Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt)) && Input.GetKeyDown(KeyCode.F10))
                {
                    UILogicMgr.GetWindow<Wnd_GM>().Show();
                }
                else if (!GRoot.inst.hasModalWindow)
                {
                    for (KeyCode i = KeyCode.Alpha0; i <= KeyCode.Alpha9; i++)
                    {
                        if (Input.GetKeyDown(i))
                        {
                            ThingMgr.Instance.Jump2HotKey(i - KeyCode.Alpha0);
                        }
                    }
                }

                if (Input.anyKeyDown)
                {
                    EventMgr.Instance.EventTrigger(g_emEvent.HotKey);
                }
            }

            this.CheckKeyCodeState();
        }

        /// <summary>
        /// Checks the named input bindings every frame. Within each else-if chain, only the first
        /// binding pressed in a frame is acted on.
        /// </summary>
        private void CheckKeyCodeState()
        {
            if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.ShowOrHide)))
            {
                UILogicMgr.Instance.HideOrShowUI();
            }

            // Quick save is disabled in HardCore mode and while the story selection window is on
            // top.
            if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.QuickSave)) && World.Instance.GameMode != g_emGameMode.HardCore)
            {
                Window window = GRoot.inst.GetTopWindow();
                if (window != null && window.GetType().Name == "Wnd_StorySelect")
                {
                    return;
                }

                MainManager.Instance.DoSave(GameConst.QuickSave);
            }

            // In teach mode, only the show/hide and quick-save bindings above are handled.
            if (GameMain.Instance.TeachMode)
            {
                return;
            }

            if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.GamePauseOrPlay)))
            {
                if (MainManager.Instance.Runing)
                {
                    MainManager.Instance.Pause();
                }
                else
                {
                    MainManager.Instance.Play();
                }
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.SpeedP)))
            {
                Wnd_GameMain.Instance.SpeedP();
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.SpeedN)))
            {
                Wnd_GameMain.Instance.SpeedN();
            }

            if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.Work)))
            {
                if (Wnd_NpcWork.Instance.isShowing)
                {
                    Wnd_NpcWork.Instance.Hide();
                }
                else
                {
                    Wnd_NpcWork.Instance.ShowOrUpdate();
                }
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.School)))
            {
                if (Wnd_School.Instance.isShowing)
                {
                    Wnd_School.Instance.Hide();
                }
                else
                {
                    Wnd_School.Instance.ShowOrUpdate();
                }
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.World)))
            {
                if (Wnd_World.Instance.isShowing)
                {
                    Wnd_World.Instance.Hide();
                }
                else
                {
                    Wnd_World.Instance.ShowOrUpdate();
                }
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.Help)))
            {
                if (Wnd_Help.Instance.isShowing)
                {
                    Wnd_Help.Instance.Hide();
                }
                else
                {
                    Wnd_Help.Instance.ShowOrUpdate();
                }
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.BuildPanel)))
            {
                Wnd_GameMain.Instance.OpenBuild();
            }

            if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.RepeatBuild)))
            {
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Build);
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.Harvest)))
            {
                Wnd_GameMain.Instance.SelectCMD("Harvest");
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.Cutoff)))
            {
                Wnd_GameMain.Instance.SelectCMD("Cutoff");
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.Mine)))
            {
                Wnd_GameMain.Instance.SelectCMD("Mine");
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.Log)))
            {
                Wnd_GameMain.Instance.SelectCMD("Log");
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.RemoveFloor)))
            {
                UIMainMenuListDef_Data uimainMenuListDef_ = new UIMainMenuListDef_Data();
                uimainMenuListDef_.Icon = "res/Sprs/ui/icon_dismantle1a";
                // Removing floors opens Command mode directly with a dismantle icon and the
                // RemoveFloor command type, instead of going through SelectCMD like the other
                // orders.
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Command, uimainMenuListDef_, false, g_emUICommandType.RemoveFloor);
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.Explore)))
            {
                Wnd_GameMain.Instance.SelectCMD("Explore");
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.Melting)))
            {
                Wnd_GameMain.Instance.SelectCMD("Melting");
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.Hunting)))
            {
                Wnd_GameMain.Instance.SelectCMD("Hunting");
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.CancelCMD)))
            {
                Wnd_GameMain.Instance.SelectCMD("CancelCMD");
            }
            else if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.Dismantle)))
            {
                Wnd_GameMain.Instance.SelectCMD("Dismantle");
            }

            if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.SwitchWMShow)))
            {
                Wnd_GameMain.Instance.ShowWorker = !Wnd_GameMain.Instance.ShowWorker;
            }

            if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.SwitchNMShow)))
            {
                Wnd_GameMain.Instance.ShowDisciple = !Wnd_GameMain.Instance.ShowDisciple;
            }

            if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.SimpleMode)))
            {
                Wnd_GameMain.Instance.NpcHeadSimpleMode = !Wnd_GameMain.Instance.NpcHeadSimpleMode;
            }

            if (InputMgr.Instance.GetInputKeyDown(nameof(GameConst.SwichNpc)) && !GRoot.inst.hasModalWindow)
            {
                this.SelectNpc();
            }
        }

        public override void OnDraging(Vector3 pos, int key, int bnt)
        {
            if (bnt != 2)
            {
                return;
            }

            // The offset is measured from the drag start, not from the last event, and scaled by
            // -1.5, so the map follows the pointer. Example: a pointer 2 units right of the start
            // gives a look position 3 units left of the current camera. LockAtThing(null) then
            // stops the camera following any thing.
            Vector3 dt = pos - this.dragbegin;
            dt *= -1.5f;

            if (!TeachExMgr.Instance.IsLockInput)
            {
                MapCamera.Instance.LookPos(MapCamera.Instance.transform.position + dt);
                MapCamera.Instance.LockAtThing(null);
            }
        }

        public override void OnDragEnd(Vector3 pos, int key, int bnt)
        {
            this.isdraging = false;
        }

        public override void OnScroll(Vector2 offset)
        {
            if (TeachExMgr.Instance.IsLockInput)
            {
                return;
            }

            // Scrolling up shrinks the orthographic size by half the scroll amount, which zooms
            // in. The size is clamped to 6–20, the same range OnUpdate uses to scale panning
            // speed. Example: size 10 with offset.y 2 becomes 9.
            MapCamera.Instance.MainCamera.orthographicSize = Mathf.Clamp(
                MapCamera.Instance.MainCamera.orthographicSize - offset.y * 0.5f,
                6,
                20);
        }

        public override void OnModeLeave()
        {
            base.OnModeLeave();
        }

        public override void OnModeEnter(params object[] objs)
        {
        }
    }
}
