using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// An order placed on a thing (its owner). CommandMgr makes it by class name from the command
    /// defs, Init binds it to the owner, behaviours find it with CheckCouldBeFind, and the job that
    /// takes it locks it, works on it and finishes it. Only the owner's ID is saved; the owner is
    /// found again from ThingMgr.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Command : ILockUnit
    {
        [JsonProperty]
        public int ID { get; set; }
        [JsonProperty]
        public string CommandType;
        [JsonProperty]
        public int m_nOwnerID;
        [JsonProperty]
        public string Icon { get; set; }
        /// <summary>
        /// Each point lowers the search score by 1,000,000 in CommandMgr.FindCommand.
        /// </summary>
        [JsonProperty]
        public int Priority { get; set; }
        [JsonProperty]
        public float CreateTime { get; protected set; }
        [JsonProperty]
        public bool m_bFinished;
        [JsonProperty]
        public bool OnlyWorkOn;
        /// <summary>
        /// A disabled order stays on its owner but is not handed out.
        /// </summary>
        [JsonProperty]
        public bool ActDisable;
        /// <summary>
        /// Searches take the order even when its owner is not actable.
        /// </summary>
        [JsonProperty]
        public bool DisCheckAct;
        /// <summary>
        /// Set to make the manager drop the order on its next pass.
        /// </summary>
        public bool m_bDebugRemove;

        /// <summary>
        /// Who has taken the order; one worker by default, CommandMulCount widens it.
        /// </summary>
        [JsonProperty]
        public LockTool m_cLock;
        /// <summary>
        /// IDs of the npcs whose job is running on this order.
        /// </summary>
        [JsonProperty]
        protected List<int> m_lisWorkOn = new List<int>();

        /// <summary>
        /// Raised once when the order ends, with true when it was done and false when cancelled.
        /// </summary>
        public event Action<bool> EventOnFinished;

        private Thing m_Owner;
        private CommandTypeDef m_Def;

        public Command()
        {
        }

        public CommandTypeDef def
        {
            get
            {
                if (m_Def == null && !string.IsNullOrEmpty(CommandType))
                {
                    m_Def = CommandMgr.Instance.GetDef(CommandType);
                }
                return m_Def;
            }
        }

        public Thing OwnerThing
        {
            get
            {
                if (m_Owner == null && m_nOwnerID > 0)
                {
                    m_Owner = ThingMgr.Instance.FindThingByID(m_nOwnerID);
                }
                return m_Owner;
            }
        }

        /// <summary>
        /// The cell where the work is done: the owner's cell unless a subclass names another.
        /// </summary>
        public virtual int GridKey
        {
            get
            {
                return OwnerThing != null ? OwnerThing.Key : 0;
            }
        }

        public virtual int IconGridKey
        {
            get
            {
                return GridKey;
            }
        }

        public Vector3 Pos
        {
            get
            {
                return GridMgr.Inst.Grid2Pos(GridKey);
            }
        }

        public bool IsLocked
        {
            get
            {
                return m_cLock != null && m_cLock.IsLocked;
            }
        }

        public bool HaveLocked
        {
            get
            {
                return m_cLock != null && m_cLock.LockCount > 0;
            }
        }

        public int WorkOnCount
        {
            get
            {
                return m_lisWorkOn.Count;
            }
        }

        #region Work params
        /// <summary>
        /// Free slots that a command's search fills for the job that takes it (a level, a thing, a
        /// cell key, a magic name). Only plain values are saved; things are found again by the
        /// next search.
        /// </summary>
        public object WorkParam0 { get; set; }
        public object WorkParam1 { get; set; }
        public object WorkParam2 { get; set; }
        public object WorkParam3 { get; set; }

        /// <summary>
        /// WorkParam0 read and written as a number.
        /// </summary>
        public int WorkParam
        {
            get
            {
                return WorkParam0 is int ? (int)WorkParam0 : 0;
            }
            set
            {
                WorkParam0 = value;
            }
        }

        [JsonProperty("WorkParam0")]
        private object SaveParam0 { get { return SaveValue(WorkParam0); } set { WorkParam0 = LoadValue(value); } }
        [JsonProperty("WorkParam1")]
        private object SaveParam1 { get { return SaveValue(WorkParam1); } set { WorkParam1 = LoadValue(value); } }
        [JsonProperty("WorkParam2")]
        private object SaveParam2 { get { return SaveValue(WorkParam2); } set { WorkParam2 = LoadValue(value); } }
        [JsonProperty("WorkParam3")]
        private object SaveParam3 { get { return SaveValue(WorkParam3); } set { WorkParam3 = LoadValue(value); } }

        private static object SaveValue(object v)
        {
            if (v is int || v is float || v is bool || v is string)
            {
                return v;
            }
            return null;
        }

        /// <summary>
        /// Json reads whole numbers back as long and fractions as double; the params held ints and
        /// floats.
        /// </summary>
        private static object LoadValue(object v)
        {
            if (v is long)
            {
                return (int)(long)v;
            }
            if (v is double)
            {
                return (float)(double)v;
            }
            return v;
        }
        #endregion

        public void InitParam(CommandTypeDef cdef)
        {
            m_Def = cdef;
            Icon = cdef.Icon;
        }

        public void Init(Thing thing, params object[] objs)
        {
            m_Owner = thing;
            m_nOwnerID = thing != null ? thing.ID : 0;
            m_bFinished = false;
            CreateTime = World.Instance.TolSecond;
            m_cLock = new LockTool(1, this);
            OnInit(objs);
        }

        protected virtual void OnInit(params object[] objs)
        {
        }

        /// <summary>
        /// Whether this npc may take the order now; a search calls this for each candidate.
        /// </summary>
        protected virtual bool CouldBeFind(Npc npc)
        {
            Thing owner = OwnerThing;
            if (owner == null || !owner.IsValid)
            {
                return false;
            }
            // An order on another map cannot be reached.
            return owner.map == null || npc.map == null || owner.map == npc.map;
        }

        /// <summary>
        /// True when the order has run its course; the manager then finishes and drops it.
        /// </summary>
        protected virtual bool CheckRemoveAble()
        {
            return false;
        }

        protected virtual void OnFinished(bool did)
        {
        }

        public virtual void OnAfterLoad()
        {
        }

        public virtual void OnAfterLoad2()
        {
        }

        /// <summary>
        /// IsValid read as a value.
        /// </summary>
        public bool m_bValid
        {
            get
            {
                return IsValid();
            }
        }

        public bool IsValid()
        {
            if (m_bFinished || m_bDebugRemove)
            {
                return false;
            }
            Thing owner = OwnerThing;
            if (owner == null || !owner.IsValid)
            {
                return false;
            }
            return !CheckRemoveAble();
        }

        /// <summary>
        /// A free, valid, enabled order that this npc could reach and do.
        /// </summary>
        public bool CheckCouldBeFind(Npc npc)
        {
            if (npc == null || !IsValid() || ActDisable)
            {
                return false;
            }
            if (m_cLock != null && m_cLock.FreeCount <= 0)
            {
                return false;
            }
            return CouldBeFind(npc);
        }

        /// <summary>
        /// The cell next to (or on) the target that the npc can walk to, or 0. With no target the
        /// owner is meant. A building is reached through its walkable touch cells.
        /// </summary>
        protected int CheckTouchPath(Npc npc, Thing target, g_emPathEndMode mode)
        {
            if (target == null)
            {
                target = OwnerThing;
            }
            if (target == null || npc == null || npc.map == null)
            {
                return 0;
            }
            if (target == npc)
            {
                return npc.Key;
            }
            if (target.ThingType == g_emThingType.Building && mode != g_emPathEndMode.OnPos)
            {
                return (target as BuildingThing).GetWalkAbleTouchGrid(npc.Key, false, true);
            }
            return npc.map.CheckPath(npc, target.Key, mode);
        }

        public void Lock(Npc npc, int count = 1)
        {
            if (m_cLock == null)
            {
                m_cLock = new LockTool(1, this);
            }
            m_cLock.Lock(npc, count);
        }

        public void UnLock(Npc npc, int count = 1)
        {
            if (m_cLock == null || m_cLock.LockCount == 0 || m_cLock.GetOwerCout(npc.ID) < count)
            {
                return;
            }
            m_cLock.UnLock(npc, count);
        }

        public int UnLockAllByOwner(Npc npc)
        {
            if (m_cLock == null)
            {
                return 0;
            }
            return m_cLock.UnLockAllByOwner(npc);
        }

        public void AddWorkOn(Npc npc)
        {
            if (!m_lisWorkOn.Contains(npc.ID))
            {
                m_lisWorkOn.Add(npc.ID);
            }
        }

        public void RemoveWorkOn(Npc npc)
        {
            m_lisWorkOn.Remove(npc.ID);
        }

        /// <summary>
        /// Clears what this npc still holds on the order after its job was cut off.
        /// </summary>
        public void DebugFix(Npc npc)
        {
            if (npc.JobEngine != null && npc.JobEngine.CurJob != null && npc.JobEngine.CurJob.CMD == this)
            {
                return;
            }
            UnLockAllByOwner(npc);
            RemoveWorkOn(npc);
            if (m_cLock != null)
            {
                m_cLock.Fix();
            }
        }

        /// <summary>
        /// Ages the order as if it were made now plus t seconds.
        /// </summary>
        public void RefushCreateTime(float t)
        {
            CreateTime = World.Instance.TolSecond + t;
        }

        /// <summary>
        /// Makes the order count as old, so age checks let it through at once.
        /// </summary>
        public void ClearCreateTime()
        {
            CreateTime = 0f;
        }

        public void SetIcon()
        {
            if (string.IsNullOrEmpty(Icon))
            {
                return;
            }
            ThingViewBase view = GetOwnerView();
            if (view != null)
            {
                view.SetIcon(Icon);
            }
        }

        public void RemoveIcon()
        {
            ThingViewBase view = GetOwnerView();
            if (view != null)
            {
                view.RemoveIcon();
            }
        }

        private ThingViewBase GetOwnerView()
        {
            Thing owner = OwnerThing;
            if (owner is Npc)
            {
                return (owner as Npc).view;
            }
            if (owner is BuildingThing)
            {
                return (owner as BuildingThing).View;
            }
            if (owner is ItemThing)
            {
                return (owner as ItemThing).View;
            }
            if (owner is PlantThing)
            {
                return (owner as PlantThing).View;
            }
            return null;
        }

        /// <summary>
        /// Ends the order once. With interrupt set (a cancel) the jobs working on it are stopped and
        /// it counts as not done. With cleancommand set the manager drops it at once.
        /// </summary>
        public void FinishCommand(bool interrupt = false, bool cleancommand = false)
        {
            if (cleancommand)
            {
                m_bDebugRemove = true;
            }
            if (m_bFinished)
            {
                return;
            }
            m_bFinished = true;
            RemoveIcon();
            if (interrupt)
            {
                foreach (int id in m_lisWorkOn.ToArray())
                {
                    Npc npc = ThingMgr.Instance.FindThingByID(id) as Npc;
                    if (npc != null && npc.JobEngine != null && npc.JobEngine.CurJob != null && npc.JobEngine.CurJob.CMD == this)
                    {
                        npc.JobEngine.InterruptJob("FinishCommand");
                    }
                }
            }
            try
            {
                OnFinished(!interrupt);
            }
            catch (Exception ex)
            {
                KLog.Err(ex.ToString());
            }
            if (EventOnFinished != null)
            {
                EventOnFinished(!interrupt);
            }
        }

        public string GetDebugLog()
        {
            return string.Format("{0}[{1}] owner:{2} key:{3} lock:{4} workon:{5} finished:{6} valid:{7}", CommandType, ID, m_nOwnerID, GridKey,
                m_cLock != null ? m_cLock.LockCount : 0, m_lisWorkOn.Count, m_bFinished, IsValid());
        }
    }
}
