using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Walks the npc along a found path to a cell or a thing. The end cell comes from the map's
    /// path check for the end mode (on the cell, or touching it), a building is reached at its
    /// work space or its walkable touch cell, and a moving thing is followed by finding the path
    /// again when it moves. The step fails when no path is left.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilGoto : ToilBase
    {
        [JsonProperty]
        public int TargetKey;
        [JsonProperty]
        public int TargetID;
        [JsonProperty]
        public g_emPathEndMode EndMode = g_emPathEndMode.OnPos;
        [JsonProperty]
        public int WorkSpace;
        /// <summary>
        /// Follow a thing that moves: the path is found again when it leaves its cell.
        /// </summary>
        [JsonProperty]
        public bool Follow;
        [JsonProperty]
        public string Desc;
        /// <summary>
        /// Search through the fogged graph (cells not yet seen count as walkable).
        /// </summary>
        [JsonProperty]
        public bool FogFind = true;
        /// <summary>
        /// Set by jobs whose walk should keep to cells others don't stand on; the map's end-cell
        /// choice already weighs the npcs' move locks.
        /// </summary>
        [JsonProperty]
        public bool MoveLock;
        /// <summary>
        /// The walk ends as soon as the npc is this close to the target's position.
        /// </summary>
        [JsonProperty]
        public float MinDis;
        /// <summary>
        /// Above 0: the walk ends once the target is within this distance (GotoAndSee).
        /// </summary>
        [JsonProperty]
        public float SeeDis;

        private Thing m_Target;
        private List<int> m_lisPath;
        private int m_nPathIndex;
        private int m_nEndKey;
        private int m_nTargetLastKey;
        private bool m_bNeedFind = true;

        public ToilGoto()
        {
        }

        public ToilGoto(int key, g_emPathEndMode mode = g_emPathEndMode.OnPos, string desc = null)
        {
            TargetKey = key;
            EndMode = mode;
            Desc = desc;
        }

        public static ToilGoto GotoGrid(int key, g_emPathEndMode mode = g_emPathEndMode.OnPos, string desc = null)
        {
            return new ToilGoto(key, mode, desc);
        }

        public static ToilGoto GotoThing(Thing t, g_emPathEndMode mode = g_emPathEndMode.Touch, int workspace = 0, bool follow = false, string desc = null)
        {
            ToilGoto toil = new ToilGoto(t != null ? t.Key : 0, mode, desc);
            toil.m_Target = t;
            toil.TargetID = t != null ? t.ID : 0;
            toil.WorkSpace = workspace;
            toil.Follow = follow;
            return toil;
        }

        public static ToilGoto GotoAndSee(int key, float dis)
        {
            ToilGoto toil = new ToilGoto(key, g_emPathEndMode.Touch, null);
            toil.SeeDis = Mathf.Max(0.1f, dis);
            return toil;
        }

        public static ToilGoto GotoAndSeeThing(Thing t, float dis)
        {
            ToilGoto toil = GotoThing(t, g_emPathEndMode.Touch, 0, true, null);
            toil.SeeDis = Mathf.Max(0.1f, dis);
            return toil;
        }

        public ToilGoto SetFogFind(bool b)
        {
            FogFind = b;
            return this;
        }

        public ToilGoto SetMoveLock(bool b)
        {
            MoveLock = b;
            return this;
        }

        public ToilGoto SetMinDis(float dis)
        {
            MinDis = dis;
            return this;
        }

        /// <summary>
        /// Asks for a new path on the next step, e.g. after the npc took off or landed.
        /// </summary>
        public void FindPathFlag()
        {
            m_bNeedFind = true;
        }

        /// <summary>
        /// The cells still to walk, the current one first.
        /// </summary>
        public List<int> GetCurPath()
        {
            List<int> ret = new List<int>();
            if (m_lisPath != null)
            {
                for (int i = m_nPathIndex; i < m_lisPath.Count; i++)
                {
                    ret.Add(m_lisPath[i]);
                }
            }
            return ret;
        }

        public override string ToilAnimation
        {
            get
            {
                return "Run";
            }
        }

        public override string GetDesc()
        {
            return string.IsNullOrEmpty(Desc) ? TFMgr.Get("移动") : Desc;
        }

        public override string GetToilKey()
        {
            return "goto";
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            if (TargetID > 0)
            {
                m_Target = ThingMgr.Instance.FindThingByID(TargetID);
            }
            m_bNeedFind = true;
        }

        protected override bool OnCheckCondition()
        {
            if (TargetID > 0 && (m_Target == null || !m_Target.IsValid))
            {
                return false;
            }
            return true;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            npc.IsMoving = true;
            m_bNeedFind = true;
            if (!FindPath())
            {
                FinishToil(false);
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            npc.IsMoving = false;
            m_lisPath = null;
        }

        private Vector3 TargetPos
        {
            get
            {
                if (m_Target != null)
                {
                    return m_Target.Pos;
                }
                return GridMgr.Inst.Grid2Pos(TargetKey);
            }
        }

        private bool Reached()
        {
            Vector3 tpos = TargetPos;
            float dis = Vector2.Distance(npc.Pos, tpos);
            if (MinDis > 0f && dis <= MinDis)
            {
                return true;
            }
            if (SeeDis > 0f && dis <= SeeDis)
            {
                return true;
            }
            if (m_lisPath != null && m_nPathIndex >= m_lisPath.Count)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works out the end cell and the path to it. False when the target cannot be reached.
        /// </summary>
        private bool FindPath()
        {
            m_bNeedFind = false;
            m_lisPath = null;
            m_nPathIndex = 0;
            if (m_Target != null)
            {
                TargetKey = m_Target.Key;
            }
            m_nTargetLastKey = TargetKey;
            Map map = npc.map;
            if (map == null || TargetKey <= 0)
            {
                return false;
            }
            int end = 0;
            BuildingThing building = m_Target as BuildingThing;
            if (building != null && WorkSpace > 0)
            {
                end = map.CheckPath(npc, WorkSpace, g_emPathEndMode.OnPos, true, FogFind) > 0 ? WorkSpace : 0;
            }
            else if (building != null && EndMode != g_emPathEndMode.OnPos)
            {
                end = building.GetWalkAbleTouchGrid(npc.Key, false, true);
            }
            else if (EndMode == g_emPathEndMode.Immediately)
            {
                end = map.CheckGridWalkAble(TargetKey, FogFind) ? TargetKey : map.GetWalkableAround(TargetKey, 1, true);
            }
            else
            {
                end = map.CheckPath(npc, TargetKey, EndMode, true, FogFind);
            }
            if (end <= 0)
            {
                return false;
            }
            m_nEndKey = end;
            int start = npc.InBuilding != null ? npc.LastWalkable : npc.Key;
            if (start == end)
            {
                m_lisPath = new List<int> { end };
                return true;
            }
            if (npc.IsFlying || npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_FREEPATH) && EndMode == g_emPathEndMode.Immediately)
            {
                m_lisPath = new List<int> { end };
                return true;
            }
            List<int> path = map.PathFind(start, end, false, FogFind, null, true, npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_FREEPATH));
            if (path == null || path.Count == 0)
            {
                return false;
            }
            m_lisPath = new List<int>(path);
            // The path may begin with the cell the npc stands on.
            if (m_lisPath.Count > 1 && m_lisPath[0] == start)
            {
                m_nPathIndex = 1;
            }
            if (m_lisPath[m_lisPath.Count - 1] != end)
            {
                m_lisPath.Add(end);
            }
            return true;
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            if (Follow && m_Target != null && m_Target.Key != m_nTargetLastKey)
            {
                m_bNeedFind = true;
            }
            if (m_bNeedFind && !FindPath())
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            if (Reached())
            {
                unit.IsFinished = true;
                m_bDid = true;
                return;
            }
            float move = npc.GetSpeed() * dt;
            if (move <= 0f)
            {
                return;
            }
            if (npc.InBuilding != null)
            {
                npc.JumpOutFromBuilding(false);
            }
            Vector3 pos = npc.Pos;
            while (move > 0f && m_nPathIndex < m_lisPath.Count)
            {
                int next = m_lisPath[m_nPathIndex];
                // A cell that got blocked on the way sends the npc looking for a new path.
                if (!npc.IsFlying && m_nPathIndex < m_lisPath.Count - 1 && !npc.map.CheckGridWalkAble(next, FogFind))
                {
                    m_bNeedFind = true;
                    break;
                }
                Vector3 npos = GridMgr.Inst.Grid2Pos(next);
                npos.z = pos.z;
                float dis = Vector2.Distance(pos, npos);
                npc.Face2Pos(npos);
                if (dis <= move)
                {
                    pos = npos;
                    move -= dis;
                    m_nPathIndex++;
                }
                else
                {
                    pos = Vector3.MoveTowards(pos, npos, move);
                    move = 0f;
                }
            }
            npc.SetPostion(pos);
            if (m_lisPath != null && m_lisPath.Count > 0)
            {
                SetProgress((float)m_nPathIndex / m_lisPath.Count);
            }
            if (Reached())
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }
    }
}
