/*
 * Models one cell of an area that holds a single stack of one kind of item or plant, tracked
 * through CurThing and a LockTool whose capacity is the smaller of the cell's and the item's max
 * stack. PutInThing and PickOutThing change the stack and call the parent area's SpaceFull when no
 * room is left and SpaceFree when room opens; KeepFor and UpdateLock adjust the reservation. The
 * parent area and the reserved kind are saved as an ID and a def name and resolved on each read.
 * Commands added through AddSpaceCommand are counted, and a cell with no area removes itself once
 * they all finish.
 */
using System;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld {
    [JsonObject(MemberSerialization.OptIn)]
    public class SpaceThing : Thing
    {
        /// <summary>
        /// 0 means there is no parent area. Any positive ID is looked up through AreaMgr on every
        /// read.
        /// </summary>
        [JsonProperty]
        private int ParentAreaID;
        public AreaBase ParentArea
        {
            get
            {
                if (ParentAreaID > 0)
                {
                    return AreaMgr.Instance.FindAreaByID(ParentAreaID);
                }
                return null;
            }
            set
            {
                if (value == null)
                    ParentAreaID = 0;
                else
                    ParentAreaID = value.ID;
            }
        }
        public Thing CurThing { get; private set; }

        [JsonProperty]
        private string LockDefName;
        [JsonProperty]
        private bool LockCantStack;
        /// <summary>
        /// The held stack takes priority over the saved name, and the name is resolved as an Item
        /// def, so this returns null while the cell is empty and unreserved. Setting null also
        /// clears the cannot-stack flag, but setting a def leaves that flag unchanged.
        /// </summary>
        public ThingDef LockThingDef
        {
            get
            {
                if (CurThing != null) return CurThing.def;
                if (!string.IsNullOrEmpty(LockDefName)) return ThingMgr.Instance.GetDef(g_emThingType.Item, LockDefName);
                return null;
            }
            set
            {
                if (value == null)
                {
                    LockDefName = null;
                    LockCantStack = false;
                }
                else
                    LockDefName = value.Name;
            }
        }
        public bool LockThingCantStack
        {
            // Reads the live stack when one is held, and the saved flag otherwise.
            get { if (CurThing != null) return !CurThing.CanStack; return LockCantStack; }
            set { LockCantStack = value; }
        }
        /// <summary>
        /// Keeps the cell for the item's kind while a carrier reserves it, so no other kind is carried onto it;
        /// an empty cell takes no more than one stack of the kind, as PutInThing caps it.
        /// </summary>
        public void KeepFor(ItemThing it)
        {
            // If a stack is already held, the capacity stays as PutInThing or UpdateLock set it.
            if (CurThing == null)
            {
                Lock.ChangeTotalCount(Mathf.Min(this.def.MaxStack, it.def.MaxStack));
            }
            LockThingDef = it.def;
            LockThingCantStack = !it.CanStack;
        }
        /// <summary>
        /// CMDCount and the finish handlers are not saved. After a load, each unfinished command at
        /// this cell is counted again and hooked up, so the cell can still remove itself when those
        /// commands end.
        /// </summary>
        protected override void OnAfterLoad(SL_Thing data)
        {
            var dict = CommandMgr.Instance.GetCommandsAtThing(this);
            if (dict != null)
            {
                foreach (var kp in dict)
                {
                    foreach (var cmd in kp.Value)
                    {
                        if (!cmd.m_bFinished)
                        {
                            CMDCount++;
                            cmd.EventOnFinished += SpaceCommandFinished;
                        }
                    }
                }
            }
        }
        private int CMDCount = 0;
        private void SpaceCommandFinished(bool ok)
        {
            CMDCount--;
            // Only a cell with no parent area is removed; cells that belong to an area stay after
            // their commands end.
            if (CMDCount <= 0 && ParentAreaID <= 0)
            {
                ThingMgr.Instance.RemoveThing(this);

            }
        }
        public Command AddSpaceCommand(string name, params object[] objs)
        {
            // An existing command of that name is returned as it is and not counted again, so each
            // counted command matches exactly one handler.
            var cmd = CheckCommandSingle(name);
            if (cmd == null)
            {
                cmd = AddCommand(name, objs);
                cmd.EventOnFinished += SpaceCommandFinished;
                ++CMDCount;
            }
            return cmd;
        }

        public int Index;

        /// <summary>
        /// Rebuilds the reservation from the held stack: it drops this stack's locks, resets the
        /// capacity, then locks the current count.
        /// </summary>
        public void UpdateLock()
        {
            if (CurThing == null) return;
            Lock.UnLockAllByOwner(CurThing);
            Lock.ChangeTotalCount(Mathf.Min(this.def.MaxStack, CurThing.def.MaxStack));
            Lock.Lock(CurThing, CurThing.Count);
            // A stack taken from in part has room again.
            if (Lock.FreeCount > 0)
            {
                this.ParentArea.SpaceFree(this);
            }
        }
        public void PutInThing(Thing t, bool fromdrop = false)
        {
            // An empty cell, or one whose stack is no longer valid, takes t as its stack.
            // Otherwise t is merged into the held stack and removed, which expects t to be of the
            // reserved kind.
            if (CurThing == null || !CurThing.IsValid)
            {
                this.CurThing = t;
                CurThing.SpaceThing = this;
                // A dropped item, or one already on the ground, keeps its position; any other item
                // is moved onto this cell's key.
                if (!fromdrop && !CurThing.AtG)
                {
                    CurThing.SetPostion(Key);
                }
                // While loading, the lock is not touched, and OnInit builds a new LockTool only
                // when not loading.
                if (!WorldMgr.Instance.IsLoading)
                {
                    Lock.ChangeTotalCount(Mathf.Min(this.def.MaxStack, t.def.MaxStack));
                    Lock.Lock(CurThing, CurThing.Count);
                }
            }
            else
            {
                GException.G_LogProcessError(this.LockThingDef == t.def);
                CurThing.ChangeCount(CurThing.Count + t.Count);
                CurThing.AddLing(t.LingV);
                ThingMgr.Instance.RemoveThing(t);
            }
            if (Lock.FreeCount == 0)
            {
                this.ParentArea.SpaceFull(this);
            }
        }

        public void PickOutThing(int count)
        {
            if (CurThing == null)
            {
                KLog.Err("CurThing null");
                return;
            }
            Lock.UnLock(CurThing, count);
            // The cell lets go of the stack only when none of its count is still locked. For
            // example, picking 5 of 5 unlinks it, while picking 3 of 5 keeps it.
            if (Lock.GetOwerCout(CurThing.ID) <= 0)
            {
                if (CurThing != null)
                {
                    CurThing.SpaceThing = null;
                }
                this.CurThing = null;
            }
            // With nothing locked, the reserved kind is dropped, so an item of any kind can take
            // the cell next.
            if (this.Lock.LockCount == 0)
            {
                LockDefName = null;
            }
            if (this.Lock.LockCount == 0)
            {
                LockDefName = null;
            }
            if (Lock.FreeCount > 0 && this.ParentArea != null)
            {
                this.ParentArea.SpaceFree(this);
            }
        }
        protected override void OnPutToGround()
        {
            // When the space is placed on a cell that already holds an item (in a storage area) or
            // a plant (in a plant area), that thing is taken in as the cell's stack without being
            // moved.
            if (this.ParentArea != null && this.ParentArea.def.IsStorage > 0)
            {
                var t = map.Things.GetThingAtGrid(Key, g_emThingType.Item);
                if (t != null)
                {
                    PutInThing(t, true);
                    // Stored, it needs no carrying (ItemThing.FixItem gives none to a stored item), unless the
                    // area refuses it; on a load the item keeps the orders it was saved with.
                    if (!WorldMgr.Instance.IsLoading && (this.ParentArea as AreaStorage).CheckItemVaild(t as ItemThing))
                        t.RemoveCommand("Carry");
                }
            }
            if (this.ParentArea != null && this.ParentArea.def.IsPlant > 0)
            {
                var t = map.Things.GetThingAtGrid(Key, g_emThingType.Plant);
                if (t != null)
                    PutInThing(t, true);
            }
        }
        public void InitArea(AreaBase area)
        {
            this.ParentArea = area;
        }
        public SpaceThing() : base()
        {
        }
        public SpaceThing(Map _map, g_emThingType type = g_emThingType.Space) : base(type, _map, g_emThingDir.Down)
        {
        }
        public override void OnInit(ThingDef def, bool load = false)
        {
            // The lock starts sized by the space's own max stack; PutInThing, KeepFor and
            // UpdateLock narrow it to the item's max stack.
            if (!load)
            {
                Lock = new LockTool(def.MaxStack, this);
            }
        }


        public override void OnDraw(bool frist)
        {
        }
        public override void OnClearDraw()
        {
        }
        protected override void OnDestroy()
        {
        }
        /// <summary>
        /// Each step is passed to the parent area, and a cell with no area does nothing.
        /// </summary>
        protected override void OnStep(float dt)
        {
            if (ParentArea != null)
            {
                ParentArea.SpaceStep(dt, this);
            }
        }
    }
}
