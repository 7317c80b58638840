// Stands in for the fog-of-war plug-in (FoW): a grid of cells, each explored or not, and lit while
// a vision unit or a lit area covers it. Nothing is drawn; the game reads the grid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FoW
{
    public struct Vector2i
    {
        public int x;
        public int y;

        public Vector2i(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>The explored cells, as they are saved and loaded.</summary>
    public class FogOfWarDrawer
    {
        internal int width, height;
        internal byte[] explored = new byte[0];
        /// <summary>Told each cell a load makes explored (its index and row), as exploring tells the game.</summary>
        internal Action<int, int> onExplored;

        internal void Resize(int w, int h)
        {
            width = w;
            height = h;
            explored = new byte[Math.Max(0, w * h)];
        }

        /// <summary>One byte per cell, row by row: 1 explored, 0 not.</summary>
        public byte[] GetSaveData()
        {
            return (byte[])explored.Clone();
        }

        public void Load(byte[] data)
        {
            LoadSaveData(data);
        }

        /// <summary>The saved cells become the explored ones; each that was not explored before is told as newly explored.</summary>
        public void LoadSaveData(byte[] data)
        {
            if (data == null) return;
            for (int i = 0; i < explored.Length; i++)
            {
                byte was = explored[i];
                explored[i] = i < data.Length ? data[i] : (byte)0;
                if (was == 0 && explored[i] != 0 && onExplored != null) onExplored(i, width > 0 ? i / width : 0);
            }
        }
    }

    public class FogOfWar : MonoBehaviour
    {
        public static FogOfWar current { get; private set; }

        public int mapSize = 128;
        public Vector2i mapResolution = new Vector2i(128, 128);
        public Vector2 mapOffset;
        public bool bSendMessage;
        public bool multithreaded;
        public bool fogFarPlane;
        public bool Run;
        /// <summary>Game seconds a cell stays lit after the last unit saw it.</summary>
        public float FreezeTime;
        public Func<float> FuncGetTime;

        public FogOfWarDrawer Drawer { get; } = new FogOfWarDrawer();

        private int[] lightCount = new int[0];
        private float[] lastSeen = new float[0];

        private void Awake()
        {
            current = this;
            Drawer.onExplored = (i, y) => { if (bSendMessage) SendExplored(i, y); };
            Reinitialize();
        }

        private void OnDestroy()
        {
            if (current == this) current = null;
        }

        private float Now { get { return FuncGetTime != null ? FuncGetTime() : Time.time; } }

        /// <summary>Rebuilds the grid at mapResolution; everything is unexplored and dark.</summary>
        public void Reinitialize()
        {
            current = this;
            Drawer.Resize(mapResolution.x, mapResolution.y);
            lightCount = new int[Drawer.explored.Length];
            lastSeen = new float[Drawer.explored.Length];
            for (int i = 0; i < lastSeen.Length; i++) lastSeen[i] = float.NegativeInfinity;
        }

        /// <summary>Builds the fog texture; nothing is drawn here.</summary>
        public void MakeTex() { }

        private int Index(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Drawer.width || y >= Drawer.height) return -1;
            return y * Drawer.width + x;
        }

        private int KeyIndex(int key)
        {
            return key >= 0 && key < Drawer.explored.Length ? key : -1;
        }

        /// <summary>The cell under a world position (cells are centred on whole numbers).</summary>
        public void WorldToCell(Vector3 pos, out int x, out int y)
        {
            x = (int)Math.Floor(pos.x - mapOffset.x + mapResolution.x * 0.5f);
            y = (int)Math.Floor(pos.y - mapOffset.y + mapResolution.y * 0.5f);
        }

        public void Unfog(int x, int y)
        {
            Explore(Index(x, y), y);
        }

        /// <summary>
        /// Marks a cell explored; with bSendMessage the game hears of each newly explored cell, as
        /// the plug-in built into the game tells it: a Fog event on the game's GlobleEvent with the
        /// cell's key and row.
        /// </summary>
        private void Explore(int i, int y)
        {
            if (i < 0 || Drawer.explored[i] != 0)
            {
                if (i >= 0) Drawer.explored[i] = 1;
                return;
            }
            Drawer.explored[i] = 1;
            if (bSendMessage) SendExplored(i, y);
        }

        private static Action<int, int> s_SendExplored;

        private static void SendExplored(int key, int y)
        {
            if (s_SendExplored == null)
            {
                s_SendExplored = (k, r) => { };
                foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type events = a.GetType("GlobleEvent");
                    Type kinds = a.GetType("g_emGlobleEventType");
                    if (events == null || kinds == null) continue;
                    object fog = Enum.Parse(kinds, "Fog");
                    System.Reflection.MethodInfo post = events.GetMethod("PostEvent");
                    System.Reflection.PropertyInfo inst = events.GetProperty("Instance");
                    s_SendExplored = (k, r) => post.Invoke(inst.GetValue(null), new object[] { fog, new object[] { k, r } });
                    break;
                }
            }
            s_SendExplored(key, y);
        }

        /// <summary>Lights a cell (and explores it) until a matching UnLightfog.</summary>
        public void Lightfog(int x, int y)
        {
            int i = Index(x, y);
            if (i < 0) return;
            lightCount[i]++;
            Explore(i, y);
        }

        public void UnLightfog(int x, int y)
        {
            int i = Index(x, y);
            if (i >= 0 && lightCount[i] > 0) lightCount[i]--;
        }

        /// <summary>True for a cell never explored.</summary>
        public bool IsInDrak(int key)
        {
            int i = KeyIndex(key);
            return i < 0 || Drawer.explored[i] == 0;
        }

        /// <summary>True for a cell lit now: by a lit area, or seen by a unit within FreezeTime.</summary>
        public bool IsInLight(int key)
        {
            int i = KeyIndex(key);
            if (i < 0) return false;
            return lightCount[i] > 0 || Now - lastSeen[i] <= FreezeTime;
        }

        /// <summary>0 unexplored, 0.5 explored but not lit, 1 lit.</summary>
        public float GetFogValue(Vector3 pos)
        {
            WorldToCell(pos, out int x, out int y);
            int i = Index(x, y);
            if (i < 0 || Drawer.explored[i] == 0) return 0f;
            return IsInLight(i) ? 1f : 0.5f;
        }

        /// <summary>The vision units whose radius reaches POS.</summary>
        public List<FogOfWarUnit> GetNearlyUnit(Vector3 pos)
        {
            var list = new List<FogOfWarUnit>();
            foreach (var unit in FogOfWarUnit.All)
            {
                if (unit == null || unit.transform == null) continue;
                Vector3 d = unit.transform.position - pos;
                if (d.x * d.x + d.y * d.y <= unit.radius * unit.radius) list.Add(unit);
            }
            return list;
        }

        /// <summary>Each enabled unit explores and lights the cells within its radius.</summary>
        private void Update()
        {
            if (!Run || !enabled) return;
            float now = Now;
            foreach (var unit in FogOfWarUnit.All.ToArray())
            {
                if (unit == null || !unit.enabled || unit.transform == null) continue;
                if (unit.Once && unit.Drawed == 1) continue;
                Reveal(unit.transform.position, unit.radius, now);
                if (unit.Once) unit.Drawed = 1;
            }
        }

        private void Reveal(Vector3 pos, float radius, float now)
        {
            WorldToCell(pos, out int cx, out int cy);
            int r = (int)Math.Ceiling(radius);
            for (int y = cy - r; y <= cy + r; y++)
            {
                for (int x = cx - r; x <= cx + r; x++)
                {
                    int i = Index(x, y);
                    if (i < 0) continue;
                    float dx = x - cx, dy = y - cy;
                    if (dx * dx + dy * dy > radius * radius) continue;
                    Explore(i, y);
                    lastSeen[i] = now;
                }
            }
        }

        /// <summary>
        /// Ends at once the light that UNIT gives: the cells within its radius stay explored but
        /// are no longer lit by it (units still seeing them light them again on their update).
        /// </summary>
        public void CleanLightSharp(FogOfWarUnit unit)
        {
            if (unit == null || unit.transform == null) return;
            WorldToCell(unit.transform.position, out int cx, out int cy);
            int r = (int)Math.Ceiling(unit.radius);
            for (int y = cy - r; y <= cy + r; y++)
            {
                for (int x = cx - r; x <= cx + r; x++)
                {
                    int i = Index(x, y);
                    float dx = x - cx, dy = y - cy;
                    if (i >= 0 && dx * dx + dy * dy <= unit.radius * unit.radius)
                        lastSeen[i] = float.NegativeInfinity;
                }
            }
        }
    }

    public class FogOfWarUnit : MonoBehaviour
    {
        internal static readonly List<FogOfWarUnit> All = new List<FogOfWarUnit>();

        public float radius = 5f;
        public int OwnerID;
        public int lineOfSightMask;
        /// <summary>A unit that explores once (1 after it has), until Drawed is set otherwise.</summary>
        public bool Once;
        public int Drawed;

        private void Awake()
        {
            All.Add(this);
        }

        private void OnDestroy()
        {
            All.Remove(this);
        }
    }
}
