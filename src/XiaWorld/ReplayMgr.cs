using System;
using System.Collections.Generic;
using System.IO;

namespace XiaWorld
{
    /// <summary>
    /// Records the player's commands (the ReplayCommand* classes) with the world frame they came
    /// on, and plays a recording back: GameMain starts the world on the recorded seed and load
    /// file, then each command is done again when the world reaches its frame.
    /// A replay file is the head, then one entry per command: its g_emReplayDataType, then what
    /// the command writes (its frame first).
    /// </summary>
    public class ReplayMgr : IManagerModule
    {
        public enum emHeadData
        {
            Seed,
        }

        /// <summary>
        /// How a recording starts: the save it was loaded from (empty for a new world) and its
        /// numbers by emHeadData.
        /// </summary>
        public class ReplayHead
        {
            public string LoadFile = string.Empty;

            Dictionary<emHeadData, int> m_mapParams = new Dictionary<emHeadData, int>();

            public int GetParam(emHeadData d)
            {
                int v;
                m_mapParams.TryGetValue(d, out v);
                return v;
            }

            public void SetParam(emHeadData d, int v)
            {
                m_mapParams[d] = v;
            }

            public void Write(BinaryWriter bw)
            {
                bw.Write(Magic);
                bw.Write(LoadFile ?? string.Empty);
                bw.Write(m_mapParams.Count);
                foreach (var kv in m_mapParams)
                {
                    bw.Write((int)kv.Key);
                    bw.Write(kv.Value);
                }
            }

            public void Read(BinaryReader br)
            {
                if (br.ReadString() != Magic)
                {
                    throw new InvalidDataException("Not a replay file");
                }
                LoadFile = br.ReadString();
                m_mapParams.Clear();
                int n = br.ReadInt32();
                for (int i = 0; i < n; i++)
                {
                    emHeadData d = (emHeadData)br.ReadInt32();
                    m_mapParams[d] = br.ReadInt32();
                }
            }
        }

        const string Magic = "XiaWorldReplay1";

        /// <summary>
        /// Where the recording of the last game is written when the game ends.
        /// </summary>
        const string LastReplay = "Last";

        public static ReplayMgr Instance { get; private set; }

        public ReplayHead Head { get; private set; }

        /// <summary>
        /// True while a recording is played back; the player's own commands are not recorded
        /// then.
        /// </summary>
        public bool IsPlaying { get; private set; }

        List<ReplayData> m_lisRecord = new List<ReplayData>();

        BinaryReader m_cPlayReader;

        public ReplayMgr()
        {
            Instance = this;
        }

        public override string Desc
        {
            get { return TFMgr.Get("回放"); }
        }

        public override void Init()
        {
            Instance = this;
        }

        public static string GetReplayPath(string file)
        {
            if (File.Exists(file))
            {
                return file;
            }
            return GFileUtil.LocateFile(string.Format("/saves/replays/{0}.replay", file));
        }

        /// <summary>
        /// Opens a recording for playback and reads its head; false if it can't be read.
        /// </summary>
        public bool StartPlay(string file)
        {
            try
            {
                byte[] bytes = File.ReadAllBytes(GetReplayPath(file));
                BinaryReader br = new BinaryReader(new MemoryStream(bytes));
                ReplayHead head = new ReplayHead();
                head.Read(br);
                Head = head;
                m_cPlayReader = br;
                IsPlaying = true;
                m_lisRecord.Clear();
                return true;
            }
            catch (Exception e)
            {
                KLog.Err(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// A recording starts when a world is about to be made or loaded, after GameMain has set
        /// the seed.
        /// </summary>
        public override void PreRun()
        {
            if (IsPlaying)
            {
                return;
            }
            Head = new ReplayHead();
            Head.LoadFile = GameWatch.Instance.LoadFile ?? string.Empty;
            Head.SetParam(emHeadData.Seed, World.Seed);
            m_lisRecord.Clear();
        }

        /// <summary>
        /// Keeps a command the player gave; its frame was taken when it was made.
        /// </summary>
        public void RecordCMD(ReplayData data)
        {
            if (IsPlaying)
            {
                return;
            }
            m_lisRecord.Add(data);
        }

        /// <summary>
        /// Runs before the world steps, so a command made between two steps is done again at the
        /// same point.
        /// </summary>
        public override void Step(float dt)
        {
            if (!IsPlaying || WorldMgr.Instance.curWorld == null)
            {
                return;
            }
            int frame = WorldMgr.Instance.curWorld.FrameCount;
            Stream s = m_cPlayReader.BaseStream;
            while (s.Position < s.Length)
            {
                long pos = s.Position;
                g_emReplayDataType type = (g_emReplayDataType)m_cPlayReader.ReadInt32();
                int at = m_cPlayReader.ReadInt32();
                if (at > frame)
                {
                    s.Position = pos;
                    return;
                }
                // Back to the command's own data, which begins with the frame.
                s.Position = pos + 4;
                Type t = Type.GetType("XiaWorld.ReplayCommand" + type);
                if (t == null)
                {
                    KLog.Err("Replay: no command for " + type);
                    StopPlay();
                    return;
                }
                ReplayData data = (ReplayData)Activator.CreateInstance(t);
                data.Read(m_cPlayReader);
                if (data.Check())
                {
                    data.Do();
                }
            }
            KLog.Log("Replay finished at frame " + frame);
            StopPlay();
        }

        void StopPlay()
        {
            IsPlaying = false;
            if (m_cPlayReader != null)
            {
                m_cPlayReader.Close();
                m_cPlayReader = null;
            }
        }

        /// <summary>
        /// Writes the recording so far as the replay FILE.
        /// </summary>
        public void SaveReplay(string file)
        {
            string path = GetReplayPath(file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (BinaryWriter bw = new BinaryWriter(File.Create(path)))
            {
                Head.Write(bw);
                foreach (var data in m_lisRecord)
                {
                    bw.Write((int)data.DataType);
                    data.Write(bw);
                }
            }
        }

        public override void Destroy()
        {
            if (!IsPlaying && Head != null && m_lisRecord.Count > 0)
            {
                try
                {
                    SaveReplay(LastReplay);
                }
                catch (Exception e)
                {
                    KLog.Err(e.ToString());
                }
            }
            StopPlay();
            m_lisRecord.Clear();
            Instance = null;
        }
    }
}
