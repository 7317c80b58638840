/*
 * Base for every replay command. The typed constructor stamps a command with its type and the
 * current world frame count. Write puts the frame count first and then the subclass fields through
 * OnWrite, and Read mirrors it through OnRead. Do applies the command, and Check returns true
 * unless a subclass overrides it.
 */
using System.IO;

namespace XiaWorld
{
    public abstract class ReplayData
    {
        public g_emReplayDataType DataType { get; private set; }
        public int FrameCount { get; private set; }
        
        /// <summary>
        /// Used before Read: FrameCount stays 0 until Read runs, and DataType keeps its default,
        /// because Read never sets it.
        /// </summary>
        public ReplayData()
        {
        }

        /// <summary>
        /// Recording needs WorldMgr.Instance.curWorld to exist, since the frame count is taken from
        /// it.
        /// </summary>
        public ReplayData(g_emReplayDataType type)
        {
            DataType = type;
            FrameCount = WorldMgr.Instance.curWorld.FrameCount;
        }
        
        protected abstract void OnWrite(BinaryWriter bw);
        protected abstract void OnRead(BinaryReader br);

        public abstract void Do();

        public virtual bool Check()
        {
            return true;
        }

        /// <summary>
        /// The frame count always comes before the subclass fields, so Read must consume them in
        /// the same order.
        /// </summary>
        public void Write(BinaryWriter bw)
        {
            bw.Write(FrameCount);
            OnWrite(bw);
        }

        public void Read(BinaryReader br)
        {
            FrameCount = br.ReadInt32();
            OnRead(br);
        }
    }
}
