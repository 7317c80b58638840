/*
 * Tracks how many units of a shared capacity are reserved, and by whom. It keeps a total count, a
 * running locked count and a map from each locker's ID to the units it holds, all serialized
 * opt-in with Json.NET. Lock and UnLock change the running count and the map together. Fix
 * rebuilds the running count from the map whenever the two may disagree. IsLocked reports full
 * once locked reaches total, Owner resolves the stored owner ID at read time, and FixNpcJobLock
 * releases units held by NPCs no longer doing a named job.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.ComponentModel;
using XiaWorld;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LockTool
    {
        /// <summary>
        /// Total capacity; with a total of 0 the tool never reports locked.
        /// </summary>
        [DefaultValue(1)]
        [JsonProperty]
        int m_nTCount = 1;
        [JsonProperty]
        int m_nLCount = 0;
        [JsonProperty]
        public int OwenerID = 0;

        /// <summary>
        /// Units held per locker ID. It is created lazily, so it may be null until the first Lock
        /// or Fix.
        /// </summary>
        [JsonProperty]
        private Dictionary<int, int> m_mapLockSave;

        public LockTool(int tolcount = 1, ILockUnit owner = null)
        {
            if (owner != null)
                OwenerID = owner.ID;
            m_nTCount = tolcount;
        }
        public bool IsLocked
        {
            get
            {
                return CheckLocked();
            }
        }
        public int LockCount
        {
            get
            {
                return m_nLCount;
            }
        }
        public int FreeCount
        {
            get
            {
                // Example: a total of 3 with 2 locked gives 1 free. This goes negative if
                // ChangeTotalCount sets a total below the locked count.
                return m_nTCount - m_nLCount;
            }
        }
        public int ToltalCount
        {
            get
            {
                return m_nTCount;
            }
        }
        public ILockUnit Owner
        {
            get
            {
                // Negative IDs mean no owner. IDs of 900000 and above are looked up as commands,
                // and all others as things, including the default 0.
                if (OwenerID < 0)
                    return null;
                if(OwenerID >= 900000)
                    return CommandMgr.Instance.FindCommandByID(OwenerID);
                return ThingMgr.Instance.FindThingByID(OwenerID);
            }
        }

        /// <summary>
        /// Rebuilds the locked count as the sum of the map, creating an empty map if none exists.
        /// For example, {5: 2, 9: 1} gives 3.
        /// </summary>
        public void Fix()
        {
            if (m_mapLockSave == null)
                m_mapLockSave = new Dictionary<int, int>();
            int realcount = 0;
            foreach(KeyValuePair<int, int> d in m_mapLockSave)
            {
                realcount += d.Value;
            }
            m_nLCount = realcount;
        }

        /// <summary>
        /// Returns the units held by one locker ID, or 0 when the ID or the map is absent.
        /// </summary>
        public int GetOwerCout(int ID)
        {
            int c = 0;
            if (m_mapLockSave != null)
                m_mapLockSave.TryGetValue(ID, out c);
            return c;
        }

        public void ChangeTotalCount(int count, bool check = true)
        {
            // The new total is applied whether or not this check trips. The branch only recomputes
            // the locked count from the map and logs the owner ID.
            if(GException.G_LogProcessError(!(check && count < m_nLCount)))
            {
                Fix();
                KLog.Dbg(OwenerID.ToString());
            }
            m_nTCount = count;
        }

        bool CheckLocked()
        {
            if (m_nTCount == 0)
                return false;
            // Reading IsLocked has a side effect: a positive locked count with an empty map is
            // reset to 0 and logged.
            if (m_nLCount > 0 && m_mapLockSave.Count == 0)
            {
                m_nLCount = 0;
                KLog.Err("LockerError");
            }
            // Full once locked reaches total, e.g. 2 of 2.
            return m_nLCount >= m_nTCount;
        }
        
        public void Lock(int ID, int count = 1)
        {
            // The guard compares free units with the request, e.g. 1 free against a request of 2.
            // When G_LogProcessError returns true, nothing is locked and the locked count is
            // rebuilt from the map.
            if (GException.G_LogProcessError(m_nTCount - m_nLCount >= count, (Owner == null ? 0 : Owner.ID) + " Lock Error:" + (m_nTCount - m_nLCount) + "<" + count))
            {
                Fix();
                KLog.Dbg(OwenerID.ToString());
                return;
            }
            if (m_mapLockSave == null)
                m_mapLockSave = new Dictionary<int, int>();
            // The running count and the per-ID map are kept in step so that Fix can recover one
            // from the other.
            m_nLCount += count;
            if (!m_mapLockSave.ContainsKey(ID))
            {
                m_mapLockSave[ID] = count;
            }
            else
            {
                m_mapLockSave[ID] += count;
            }
        }
        public void Lock(ILockUnit t, int count = 1)
        {
            Lock(t.ID, count);
        }

        public void UnLock(int ID, int count = 1)
        {
            if (GException.G_LogProcessError(m_nLCount >= count))
            {
                KLog.Err("{0} : {1}", OwenerID, ID);
            }
            if (GException.G_LogProcessError(m_mapLockSave.ContainsKey(ID) && m_mapLockSave[ID] >= count))
            {
                KLog.Err("{0} : {1}", OwenerID, ID);
            }
            // The two checks above only log; the unlock still goes ahead, with the locked count
            // clamped at 0.
            m_nLCount -= count;
            m_nLCount = UnityEngine.Mathf.Max(0, m_nLCount);
            if (m_mapLockSave.ContainsKey(ID))
            {
                m_mapLockSave[ID] -= count;
                // An ID whose units drop to exactly 0 is removed from the map.
                if (m_mapLockSave[ID] == 0)
                {
                    m_mapLockSave.Remove(ID);
                }
            }
        }
        public void UnLock(ILockUnit t, int count = 1)
        {
            UnLock(t.ID, count);
        }

        public int UnLockAllByOwner(int ID)
        {
            if (m_mapLockSave == null)
                return 0;
            if (!m_mapLockSave.ContainsKey(ID))
                return 0;
            // Releases every unit held by this ID at once and returns how many were released. The
            // locked count is not clamped here.
            int count = m_mapLockSave[ID];
            m_nLCount -= count;
            m_mapLockSave.Remove(ID);
            return count;
        }
        public int UnLockAllByOwner(ILockUnit t)
        {
            return UnLockAllByOwner(t.ID);
        }

        public void FixNpcJobLock(string name)
        {
            // IDs are gathered first and released after the loop, because removing from a
            // dictionary while enumerating it throws.
            List<int> remove = new List<int>();
            if (m_mapLockSave != null)
            {
                foreach (KeyValuePair<int, int> d in m_mapLockSave)
                {
                    Npc p = ThingMgr.Instance.FindThingByID(d.Key) as Npc;
                    if (p != null && p.JobEngine != null)
                    {
                        // Only Npc lockers with a job engine are checked. An NPC whose current job
                        // or job definition is missing, or whose job has a different name, loses
                        // its locks, and any current job is flagged LockerFixByOther.
                        if (p.JobEngine.CurJob == null || p.JobEngine.CurJob.jobdef == null || p.JobEngine.CurJob.jobdef.Name != name)
                        {
                            if (p.JobEngine.CurJob != null)
                                p.JobEngine.CurJob.LockerFixByOther = true;
                            remove.Add(d.Key);
                        }
                    }
                }
            }
            foreach (int id in remove)
            {
                UnLockAllByOwner(id);
            }
        }
    }
}
