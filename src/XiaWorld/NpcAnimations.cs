using System.Collections.Generic;

namespace XiaWorld
{
    /// <summary>
    /// The character animations by name (Settings/Npc/Animation tables, data from row 3): the clip
    /// played, its length, the sound with it, whether a female variant ("@F") exists, whether eyes
    /// close and the character may blink, and the props bound to bones while it plays.
    /// </summary>
    public class NpcAnimations
    {
        /// <summary>A prop bound to a bone during an animation.</summary>
        public class AniBind
        {
            public string path;
            public string bone;
        }

        public class AniData
        {
            public string name;
            public string ani;
            public float length;
            public string sound;
            public bool loop;
            public bool hasf;
            public bool eye;
            public bool san;
            public List<AniBind> bind = new List<AniBind>();
        }

        Dictionary<string, AniData> m_mapAnis = new Dictionary<string, AniData>();

        public void Init()
        {
            m_mapAnis.Clear();
            ModsMgr.Instance.LoadTable("Settings/Npc/Animation", (tab, flag, file) =>
            {
                for (int row = 3; row <= tab.Row; row++)
                {
                    string name = tab.GetValue<string>(row, "Name");
                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }
                    AniData data = new AniData();
                    data.name = name;
                    data.ani = tab.GetValue<string>(row, "Ani");
                    if (string.IsNullOrEmpty(data.ani))
                    {
                        data.ani = name;
                    }
                    data.length = tab.GetValue<float>(row, "Length");
                    data.sound = tab.GetValue<string>(row, "Sound");
                    data.loop = tab.GetValue<int>(row, "Loop") > 0;
                    data.hasf = tab.GetValue<int>(row, "HasF") > 0;
                    data.eye = tab.GetValue<int>(row, "Eye") > 0;
                    data.san = tab.GetValue<int>(row, "San") > 0;
                    // Binds are "path:bone" pairs separated by ';'.
                    string binds = tab.GetValue<string>(row, "Bind");
                    if (!string.IsNullOrEmpty(binds))
                    {
                        foreach (string b in binds.Split(';'))
                        {
                            string[] pb = b.Split(':');
                            if (pb.Length == 2)
                            {
                                data.bind.Add(new AniBind { path = pb[0], bone = pb[1] });
                            }
                        }
                    }
                    m_mapAnis[name] = data;
                }
            });
        }

        /// <summary>The animation of that name, or null when the tables have none.</summary>
        public AniData GetAnimationData(string name)
        {
            AniData data;
            if (name != null && m_mapAnis.TryGetValue(name, out data))
            {
                return data;
            }
            return null;
        }
    }
}
