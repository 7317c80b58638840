using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// The grids a thing covers, from its def: Grids holds the rows (';' between rows, ',' between
    /// cells) as the thing faces Down; each cell is what CollierData reads (1 base, 2 centre, 4 work
    /// spot, summed). Init turns it into the grid of each facing; WorkOffset places the work spots.
    /// </summary>
    public class ThingColliderData
    {
        /// <summary>Where a worker stands at work spot Index, for one facing (All: every facing, turned with it).</summary>
        public class WorkOffsetData
        {
            [XmlAttribute]
            public int Index;
            [XmlAttribute]
            public g_emThingDir Dir;
            [XmlAttribute]
            public float X;
            [XmlAttribute]
            public float Y;
            [XmlAttribute]
            public float Z;
            [XmlAttribute]
            public float Ang;
        }

        public string Grids;

        /// <summary>The render offset as the thing faces Down; zero puts the centre in the middle.</summary>
        public Vector2 Offset;

        [XmlArrayItem("li")]
        public List<WorkOffsetData> WorkOffset;

        [XmlIgnore]
        Dictionary<g_emThingDir, int[,]> m_mapGrids;

        /// <summary>Parses Grids once; a def without Grids covers its one cell.</summary>
        public void Init()
        {
            int[,] down = Parse(Grids);
            m_mapGrids = new Dictionary<g_emThingDir, int[,]>();
            m_mapGrids[g_emThingDir.Down] = down;
            m_mapGrids[g_emThingDir.None] = down;
            m_mapGrids[g_emThingDir.Left] = Turn(down);
            m_mapGrids[g_emThingDir.Up] = Turn(m_mapGrids[g_emThingDir.Left]);
            m_mapGrids[g_emThingDir.Right] = Turn(m_mapGrids[g_emThingDir.Up]);
        }

        static int[,] Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new int[,] { { 3 } };
            }
            string[] rows = text.Split(new[] { ';', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            List<string[]> cells = new List<string[]>();
            int width = 0;
            foreach (string row in rows)
            {
                string r = row.Trim();
                if (r.Length == 0)
                {
                    continue;
                }
                string[] c = r.Split(',');
                cells.Add(c);
                width = Math.Max(width, c.Length);
            }
            int[,] data = new int[cells.Count, width];
            for (int x = 0; x < cells.Count; x++)
            {
                for (int y = 0; y < cells[x].Length; y++)
                {
                    int v;
                    int.TryParse(cells[x][y].Trim(), out v);
                    data[x, y] = v;
                }
            }
            return data;
        }

        /// <summary>The grid turned a quarter round.</summary>
        static int[,] Turn(int[,] data)
        {
            int w = data.GetLength(0);
            int h = data.GetLength(1);
            int[,] ret = new int[h, w];
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    ret[h - 1 - y, x] = data[x, y];
                }
            }
            return ret;
        }

        public int[,] GetGridsData(g_emThingDir dir)
        {
            if (m_mapGrids == null)
            {
                Init();
            }
            int[,] data;
            return m_mapGrids.TryGetValue(dir, out data) ? data : m_mapGrids[g_emThingDir.Down];
        }

        /// <summary>Offset turned with the facing (Left -90°, Right 90°, Up 180°, as the work spots).</summary>
        public Vector2 GetOffset(g_emThingDir dir)
        {
            switch (dir)
            {
                case g_emThingDir.Left:
                    return new Vector2(Offset.y, -Offset.x);
                case g_emThingDir.Right:
                    return new Vector2(-Offset.y, Offset.x);
                case g_emThingDir.Up:
                    return new Vector2(-Offset.x, -Offset.y);
                default:
                    return Offset;
            }
        }
    }
}
