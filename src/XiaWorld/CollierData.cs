/*
 * Reads a footprint grid of integer codes into one center cell, a list of work cells and a list of
 * wall cells, then maps those cells onto absolute map keys around an origin key. Init must run
 * first, since it fills Center, Workspaces and BaseWall, which GetKey and GetObstacle read, and it
 * also fixes the render offset. GetObstacle turns each wall cell into a key through GetKey.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    public class CollierData
    {
        public CollierData()
        {
        }
        public Vector3 RenderOffset { get; private set; }
        public Vector2 Center = Vector2.zero;
        public List<Vector2> Workspaces = new List<Vector2>();

        public List<Vector2> BaseWall = new List<Vector2>();
        public List<Vector2> Base = new List<Vector2>();

        private Dictionary<int, Vector2> WorkOffset = new Dictionary<int, Vector2>();

        /// <summary>
        /// One cell can fall into several groups. Codes 2, 3, 6 and 7 mark the center, 4 to 7 mark
        /// a work cell, and any code except 0, 2, 4 and 6 marks a wall cell, so code 7 is all
        /// three.
        /// </summary>
        public void Init(int[,] data, Vector2 offset)
        {
            Center = Vector2.zero;
            Workspaces.Clear();
            BaseWall.Clear();

            RenderOffset =Vector3.zero;
            for (int x = 0; x < data.GetLength(0); x++)
            {
                for (int y = 0; y < data.GetLength(1); y++)
                {
                    int value = data[x, y];
                    if (value == 2 || value == 3 || value == 6 || value == 7)
                    {
                        // The assert only catches a second center when the first one was not at
                        // (0,0), because it compares Center with zero.
                        GException.G_Assert(false || Center == Vector2.zero, "ColliderData have much Center");
                        Center = new Vector2(x, y);
                    }
                    if (value == 4 || value == 6 || value == 5 || value == 7)
                    {
                        Workspaces.Add(new Vector2(x, y));
                    }
                    if (value != 0 && value != 2 && value != 4 && value != 6)
                    {
                        BaseWall.Add(new Vector2(x, y));
                    }
                }
            }
            // A non-zero offset is used as given, with z set to 0. Otherwise the offset moves the
            // center to the middle of the grid: a 3-by-5 grid with center (1,1) gives ((5-1)/2-1,
            // 1-(3-1)/2, 0) = (1, 0, 0).
            if (offset != Vector2.zero)
            {
                RenderOffset = offset;
            }
            else
            {
                var offx = (data.GetLength(1) - 1) / 2f - Center.y;
                var offy = Center.x - (data.GetLength(0) - 1) / 2f;
                RenderOffset = new Vector3(offx, offy, 0);
            }
        }
        /// <summary>
        /// 根据原点 相对坐标获取绝对坐标
        /// </summary>
        public int GetKey(int okey, Vector2 p)
        {
            float cx = Center.x;
            float cy = Center.y;
            int[] pos = GridMgr.Inst.Key2P(okey);

            p.x -= cx;
            p.y -= cy;


            // The cell's first grid index shifts the origin's first coordinate, and its second
            // index shifts the origin's second coordinate inverted. With center (1,1) and p =
            // (2,1), x = pos[1] - 1 and y = pos[0]. The int cast truncates toward zero.
            float x = pos[1] - p.x;
            float y = pos[0] + p.y;
            return GridMgr.Inst.P2Key((int)y, (int)x);
        }
        /// <summary>
        /// Returns one key per wall cell in BaseWall order, and any duplicate keys are kept.
        /// </summary>
        public List<int> GetObstacle(int okey)
        {
            List<int> keys = new List<int>();
            for (int i = 0; i < BaseWall.Count; i++)
            {
                var p = BaseWall[i];
                keys.Add(GetKey(okey, p));
            }
            return keys;
        }
    }
}
