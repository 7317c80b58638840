using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;

/// <summary>
/// The square map grid: a cell (x, y) has the key y * Size + x, and its centre sits at the world
/// position (x, y). Besides key and position conversions it walks the cells around a key in rings
/// of growing square radius (baseAround50: the offsets of the square of radius 50, the centre
/// first, then ring 1, ring 2 and so on, each ring nearest first), so that index i of a walk lies
/// in ring r exactly when (2r-1)^2 &lt;= i &lt; (2r+1)^2.
/// </summary>
public class GridMgr
{
    static GridMgr s_cInst;

    public static GridMgr Inst
    {
        get
        {
            if (s_cInst == null)
            {
                s_cInst = new GridMgr();
            }
            return s_cInst;
        }
    }

    public const int BaseAroundRadius = 50;

    public int Size { get; private set; }
    public int GridCount { get; private set; }

    /// <summary>Offsets {dx, dy} of the square of radius 50, ring by ring from the centre.</summary>
    public List<int[]> baseAround50 { get; private set; }

    static readonly int[][] s_arrDirs =
    {
        new[] { 0, 0 },   // Null
        new[] { 0, 1 },   // Up
        new[] { 1, 0 },   // Right
        new[] { 0, -1 },  // Down
        new[] { -1, 0 },  // Left
        new[] { -1, 1 },  // LeftUp
        new[] { -1, -1 }, // LeftDown
        new[] { 1, 1 },   // RightUp
        new[] { 1, -1 },  // RightDown
    };

    public GridMgr()
    {
        baseAround50 = MakeBaseAround(BaseAroundRadius);
    }

    static List<int[]> MakeBaseAround(int radius)
    {
        List<int[]> rs = new List<int[]>((2 * radius + 1) * (2 * radius + 1));
        rs.Add(new[] { 0, 0 });
        for (int r = 1; r <= radius; r++)
        {
            List<int[]> ring = new List<int[]>(8 * r);
            for (int dy = -r; dy <= r; dy++)
            {
                for (int dx = -r; dx <= r; dx++)
                {
                    if (Math.Abs(dx) == r || Math.Abs(dy) == r)
                    {
                        ring.Add(new[] { dx, dy });
                    }
                }
            }
            // Nearest first within the ring; ties by row, then column, so the order is fixed.
            ring.Sort((a, b) =>
            {
                int c = (a[0] * a[0] + a[1] * a[1]).CompareTo(b[0] * b[0] + b[1] * b[1]);
                if (c != 0) return c;
                c = a[1].CompareTo(b[1]);
                return c != 0 ? c : a[0].CompareTo(b[0]);
            });
            rs.AddRange(ring);
        }
        return rs;
    }

    public void Init(int size)
    {
        Size = size;
        GridCount = size * size;
    }

    public void Clear()
    {
        Size = 0;
        GridCount = 0;
    }

    public bool KeyVaild(int key)
    {
        return key >= 0 && key < GridCount;
    }

    /// <summary>The key of (x, y), -1 outside the map (unless check is false).</summary>
    public int P2Key(int x, int y, bool check = true)
    {
        if (check && (x < 0 || y < 0 || x >= Size || y >= Size))
        {
            return -1;
        }
        return y * Size + x;
    }

    public int[] Key2P(int key)
    {
        int x, y;
        Key2P(key, out x, out y);
        return new[] { x, y };
    }

    public void Key2P(int key, out int x, out int y)
    {
        if (Size <= 0)
        {
            x = 0;
            y = 0;
            return;
        }
        x = key % Size;
        y = key / Size;
    }

    public Vector3 Grid2Pos(int key)
    {
        int x, y;
        Key2P(key, out x, out y);
        return new Vector3(x, y, 0f);
    }

    public Vector3 Grid2Pos(int x, int y)
    {
        return new Vector3(x, y, 0f);
    }

    /// <summary>
    /// The cell holding a world position (rounded down). Outside the map it is -1, or with clamp
    /// the nearest border cell.
    /// </summary>
    public int Pos2Grid(Vector3 pos, bool clamp = false)
    {
        int x = Mathf.FloorToInt(pos.x);
        int y = Mathf.FloorToInt(pos.y);
        if (clamp && Size > 0)
        {
            x = Mathf.Clamp(x, 0, Size - 1);
            y = Mathf.Clamp(y, 0, Size - 1);
        }
        return P2Key(x, y);
    }

    public int sqrDistance(int key1, int key2)
    {
        int x1, y1, x2, y2;
        Key2P(key1, out x1, out y1);
        Key2P(key2, out x2, out y2);
        int dx = x1 - x2;
        int dy = y1 - y2;
        return dx * dx + dy * dy;
    }

    public float Distance(int key1, int key2)
    {
        return Mathf.Sqrt(sqrDistance(key1, key2));
    }

    /// <summary>
    /// The cell next to key in direction dir. With canIterate the key is simply stepped (a step
    /// off the side of a row lands on the next row); without it a step off the map gives -1.
    /// </summary>
    public int GetGrid(int key, g_emGridDir dir, bool canIterate = true)
    {
        int[] d = s_arrDirs[(int)dir];
        if (canIterate)
        {
            return key + d[0] + d[1] * Size;
        }
        int x, y;
        Key2P(key, out x, out y);
        return P2Key(x + d[0], y + d[1]);
    }

    public int GetGrid(int x, int y, g_emGridDir dir)
    {
        int[] d = s_arrDirs[(int)dir];
        return P2Key(x + d[0], y + d[1]);
    }

    /// <summary>The cell at index idx of baseAround50 around key, -1 outside the map.</summary>
    public int Base50ToKey(int key, int idx)
    {
        int x, y;
        Key2P(key, out x, out y);
        int[] off = baseAround50[idx];
        return P2Key(x + off[0], y + off[1]);
    }

    /// <summary>
    /// Calls fun(i, cell) for the cells of the square of radius r around key (radius capped at
    /// 50), in baseAround50 order, with i the cell's index in that order; cells off the map are
    /// passed over. Returning false stops the walk.
    /// </summary>
    public void DoAroundKey(int key, int r, Func<int, int, bool> fun)
    {
        if (r < 0)
        {
            return;
        }
        if (r > BaseAroundRadius)
        {
            r = BaseAroundRadius;
        }
        int x, y;
        Key2P(key, out x, out y);
        int count = (2 * r + 1) * (2 * r + 1);
        for (int i = 0; i < count; i++)
        {
            int[] off = baseAround50[i];
            int k = P2Key(x + off[0], y + off[1]);
            if (k < 0)
            {
                continue;
            }
            if (!fun(i, k))
            {
                return;
            }
        }
    }

    /// <summary>The cells of the square of radius r around key, the centre only when self.</summary>
    public List<int> GetAroundGrid(int key, int r, bool self = true)
    {
        List<int> rs = new List<int>();
        DoAroundKey(key, r, (i, k) =>
        {
            if (self || k != key)
            {
                rs.Add(k);
            }
            return true;
        });
        return rs;
    }

    /// <summary>
    /// Calls fun(cell, |dx|, |dy|) for each cell around key within the square of radius r, the
    /// centre left out.
    /// </summary>
    public void ForeachAroundGrid(int key, int r, Action<int, int, int> fun)
    {
        int x, y;
        Key2P(key, out x, out y);
        for (int dy = -r; dy <= r; dy++)
        {
            for (int dx = -r; dx <= r; dx++)
            {
                if (dx == 0 && dy == 0)
                {
                    continue;
                }
                int k = P2Key(x + dx, y + dy);
                if (k >= 0)
                {
                    fun(k, Math.Abs(dx), Math.Abs(dy));
                }
            }
        }
    }

    /// <summary>The eight cells around key that lie on the map.</summary>
    public List<int> GetNeighbor(int key)
    {
        List<int> rs = new List<int>(8);
        for (int d = 1; d <= 8; d++)
        {
            int k = GetGrid(key, (g_emGridDir)d, false);
            if (k >= 0)
            {
                rs.Add(k);
            }
        }
        return rs;
    }

    /// <summary>The four cells up, right, down and left of key that lie on the map.</summary>
    public List<int> GetFourWay(int key)
    {
        List<int> rs = new List<int>(4);
        for (int d = 1; d <= 4; d++)
        {
            int k = GetGrid(key, (g_emGridDir)d, false);
            if (k >= 0)
            {
                rs.Add(k);
            }
        }
        return rs;
    }

    /// <summary>Key and the cells beside it, diagonals included.</summary>
    public List<int> GetSideNeighbor(int key)
    {
        List<int> rs = GetNeighbor(key);
        rs.Insert(0, key);
        return rs;
    }

    /// <summary>Every cell of the rectangle with corners (x1, y1) and (x2, y2).</summary>
    public List<int> GetRectGrid(int x1, int y1, int x2, int y2)
    {
        List<int> rs = new List<int>();
        int minx = Math.Min(x1, x2), maxx = Math.Max(x1, x2);
        int miny = Math.Min(y1, y2), maxy = Math.Max(y1, y2);
        for (int y = miny; y <= maxy; y++)
        {
            for (int x = minx; x <= maxx; x++)
            {
                int k = P2Key(x, y);
                if (k >= 0)
                {
                    rs.Add(k);
                }
            }
        }
        return rs;
    }

    /// <summary>
    /// A straight row or column from (x1, y1) towards (x2, y2), along whichever axis the drag is
    /// longer.
    /// </summary>
    public List<int> GetLinearGrid(int x1, int y1, int x2, int y2)
    {
        if (Math.Abs(x2 - x1) >= Math.Abs(y2 - y1))
        {
            return GetRectGrid(x1, y1, x2, y1);
        }
        return GetRectGrid(x1, y1, x1, y2);
    }

    /// <summary>The cells on the line from (x1, y1) to (x2, y2) (Bresenham), start to end.</summary>
    public List<int> GetLineEx(int x1, int y1, int x2, int y2)
    {
        List<int> rs = new List<int>();
        int dx = Math.Abs(x2 - x1), sx = x1 < x2 ? 1 : -1;
        int dy = -Math.Abs(y2 - y1), sy = y1 < y2 ? 1 : -1;
        int err = dx + dy;
        int x = x1, y = y1;
        while (true)
        {
            int k = P2Key(x, y);
            if (k >= 0)
            {
                rs.Add(k);
            }
            if (x == x2 && y == y2)
            {
                break;
            }
            int e2 = 2 * err;
            if (e2 >= dy)
            {
                err += dy;
                x += sx;
            }
            if (e2 <= dx)
            {
                err += dx;
                y += sy;
            }
        }
        return rs;
    }

    /// <summary>
    /// The cells a drag from (x1, y1) to (x2, y2) selects in the given mode: the start cell, a
    /// row or column, a straight line, the ellipse inside the rectangle, or the rectangle.
    /// </summary>
    public List<int> GetShape(int x1, int y1, int x2, int y2, g_emSelectMode mode)
    {
        switch (mode)
        {
            case g_emSelectMode.Single:
                {
                    List<int> rs = new List<int>();
                    int k = P2Key(x1, y1);
                    if (k >= 0)
                    {
                        rs.Add(k);
                    }
                    return rs;
                }
            case g_emSelectMode.Line:
                return GetLinearGrid(x1, y1, x2, y2);
            case g_emSelectMode.Straight:
                return GetLineEx(x1, y1, x2, y2);
            case g_emSelectMode.Ellipse:
                {
                    List<int> rs = new List<int>();
                    float cx = (x1 + x2) * 0.5f, cy = (y1 + y2) * 0.5f;
                    float rx = Math.Abs(x2 - x1) * 0.5f + 0.5f, ry = Math.Abs(y2 - y1) * 0.5f + 0.5f;
                    foreach (int k in GetRectGrid(x1, y1, x2, y2))
                    {
                        int x, y;
                        Key2P(k, out x, out y);
                        float nx = (x - cx) / rx, ny = (y - cy) / ry;
                        if (nx * nx + ny * ny <= 1f)
                        {
                            rs.Add(k);
                        }
                    }
                    return rs;
                }
            default:
                return GetRectGrid(x1, y1, x2, y2);
        }
    }
}
