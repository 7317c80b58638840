using System.Collections.Generic;

namespace XiaWorld
{
    /// <summary>
    /// 教学扩展
    /// The guided tutorial of teach mode (GameMain.TeachMode): while a tutorial window speaks, the map
    /// takes no input (LockInput / UnLockInput nest); Test starts the guided run once the tutorial
    /// world has loaded, by reporting the first tutorial tasks still open.
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class TeachExMgr : IManagerModule
    {
        public static TeachExMgr Instance { get; private set; }

        int m_LockCount;

        /// <summary>
        /// True while the tutorial runs (from Test to Destroy).
        /// </summary>
        public bool Running { get; private set; }

        public TeachExMgr()
        {
            Instance = this;
        }

        public bool IsLockInput
        {
            get { return m_LockCount > 0; }
        }

        public void LockInput()
        {
            m_LockCount++;
        }

        /// <summary>
        /// Undoes one LockInput; more unlocks than locks leave the map unlocked.
        /// </summary>
        public void UnLockInput()
        {
            if (m_LockCount > 0)
            {
                m_LockCount--;
            }
        }

        /// <summary>
        /// Starts the guided tutorial: logs the open tasks of the current tier so the player (and the
        /// log) know what comes first.
        /// </summary>
        public void Test()
        {
            Running = true;
            if (TeachMgr.Instance == null)
            {
                return;
            }
            int level = TeachMgr.Instance.GetLevel();
            var open = new List<string>();
            foreach (var kv in TeachMgr.Instance.Tasks)
            {
                if (kv.Key / 10 == level && !TeachMgr.Instance.CheckTask(kv.Key))
                {
                    open.Add(kv.Value[0]);
                }
            }
            KLog.Dbg("Teach start, tier {0}: {1}", level, string.Join(", ", open));
        }

        public override void Init()
        {
            Instance = this;
            m_LockCount = 0;
        }

        public override void Destroy()
        {
            m_LockCount = 0;
            Running = false;
        }
    }
}
