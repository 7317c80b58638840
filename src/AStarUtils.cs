using System;
using System.Collections.Generic;

/// <summary>
/// A* over a width x height grid of AStarNode, keyed like GridMgr (y * width + x). Steps go to
/// the eight neighbours, a diagonal one only when both cells beside it are walkable, so corners
/// are not cut. FindGridPathEx weighs each step by the cost of the cell stepped into;
/// FindGridPath counts steps only. Paths are lists of keys from the first step to the target (the
/// start left out), empty when start and target are the same cell, null when there is none.
/// </summary>
public class AStarUtils
{
    static readonly int[] s_arrDX = { 0, 1, 0, -1, -1, -1, 1, 1 };
    static readonly int[] s_arrDY = { 1, 0, -1, 0, 1, -1, 1, -1 };
    const float Diagonal = 1.41421356f;

    readonly int m_nWidth;
    readonly int m_nHeight;
    readonly bool m_bFourWay;
    readonly AStarNode[] m_arrNodes;

    // Search state reused between searches; a node's entries count only when its stamp is the
    // current search's.
    readonly int[] m_arrStamp;
    readonly float[] m_arrG;
    readonly int[] m_arrParent;
    readonly bool[] m_arrClosed;
    int m_nSearch;

    public AStarUtils(int width, int height, bool fourWay)
    {
        m_nWidth = width;
        m_nHeight = height;
        m_bFourWay = fourWay;
        int n = width * height;
        m_arrNodes = new AStarNode[n];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                int k = y * width + x;
                m_arrNodes[k] = new AStarNode(this, x, y, k);
            }
        }
        m_arrStamp = new int[n];
        m_arrG = new float[n];
        m_arrParent = new int[n];
        m_arrClosed = new bool[n];
    }

    public AStarNode GetNode(int x, int y)
    {
        if (x < 0 || y < 0 || x >= m_nWidth || y >= m_nHeight)
        {
            return null;
        }
        return m_arrNodes[y * m_nWidth + x];
    }

    public AStarNode GetNode(int key)
    {
        if (key < 0 || key >= m_arrNodes.Length)
        {
            return null;
        }
        return m_arrNodes[key];
    }

    bool Walkable(int x, int y)
    {
        AStarNode n = GetNode(x, y);
        return n != null && n.walkable;
    }

    /// <summary>Whether a step from node in direction d (an index of the step tables) is open.</summary>
    bool CanStep(AStarNode node, int d, out AStarNode next)
    {
        next = GetNode(node.x + s_arrDX[d], node.y + s_arrDY[d]);
        if (next == null || !next.walkable)
        {
            return false;
        }
        if (d >= 4)
        {
            return Walkable(node.x + s_arrDX[d], node.y) && Walkable(node.x, node.y + s_arrDY[d]);
        }
        return true;
    }

    internal void CollectLinks(AStarNode node, List<AStarNode> rs)
    {
        int dirs = m_bFourWay ? 4 : 8;
        for (int d = 0; d < dirs; d++)
        {
            AStarNode next;
            if (CanStep(node, d, out next))
            {
                rs.Add(next);
            }
        }
    }

    /// <summary>Shortest path by steps, whatever the cells cost.</summary>
    public List<int> FindGridPath(AStarNode start, AStarNode end, bool justtouch = false, Func<int, int, bool> stop = null)
    {
        return Search(start, end, false, stop);
    }

    /// <summary>Cheapest path, each step weighed by the cost of the cell stepped into.</summary>
    public List<int> FindGridPathEx(AStarNode start, AStarNode end, bool justtouch = false, Func<int, int, bool> stop = null)
    {
        return Search(start, end, true, stop);
    }

    /// <summary>
    /// A* from start to end. When stop is given, the search also ends at the first cell (other
    /// than the start) for which stop(x, y) holds, and the path leads there.
    /// </summary>
    List<int> Search(AStarNode start, AStarNode end, bool weighted, Func<int, int, bool> stop)
    {
        if (start == null || end == null || !start.walkable || !end.walkable)
        {
            return null;
        }
        if (start == end)
        {
            return new List<int>();
        }
        m_nSearch++;
        if (m_nSearch == int.MaxValue)
        {
            Array.Clear(m_arrStamp, 0, m_arrStamp.Length);
            m_nSearch = 1;
        }
        int search = m_nSearch;
        PriorityQueue<int, float> open = new PriorityQueue<int, float>();
        int s = start.key;
        m_arrStamp[s] = search;
        m_arrG[s] = 0f;
        m_arrParent[s] = -1;
        m_arrClosed[s] = false;
        open.Enqueue(s, Heuristic(start, end));
        int dirs = m_bFourWay ? 4 : 8;
        while (open.Count > 0)
        {
            int k = open.Dequeue();
            if (m_arrClosed[k])
            {
                continue;
            }
            m_arrClosed[k] = true;
            AStarNode node = m_arrNodes[k];
            if (node == end || (stop != null && node != start && stop(node.x, node.y)))
            {
                return MakePath(k);
            }
            for (int d = 0; d < dirs; d++)
            {
                AStarNode next;
                if (!CanStep(node, d, out next))
                {
                    continue;
                }
                int nk = next.key;
                bool seen = m_arrStamp[nk] == search;
                if (seen && m_arrClosed[nk])
                {
                    continue;
                }
                float step = d >= 4 ? Diagonal : 1f;
                if (weighted)
                {
                    step *= Math.Max(1, next.Cost);
                }
                float g = m_arrG[k] + step;
                if (seen && g >= m_arrG[nk])
                {
                    continue;
                }
                m_arrStamp[nk] = search;
                m_arrG[nk] = g;
                m_arrParent[nk] = k;
                m_arrClosed[nk] = false;
                open.Enqueue(nk, g + Heuristic(next, end));
            }
        }
        return null;
    }

    float Heuristic(AStarNode a, AStarNode b)
    {
        // Octile distance: never more than the real cost, since every cell costs at least 1.
        int dx = Math.Abs(a.x - b.x);
        int dy = Math.Abs(a.y - b.y);
        if (m_bFourWay)
        {
            return dx + dy;
        }
        return Math.Max(dx, dy) + (Diagonal - 1f) * Math.Min(dx, dy);
    }

    List<int> MakePath(int k)
    {
        List<int> path = new List<int>();
        while (m_arrParent[k] >= 0)
        {
            path.Add(k);
            k = m_arrParent[k];
        }
        path.Reverse();
        return path;
    }

    /// <summary>
    /// Whether every cell on the straight line between two cells is walkable and costs no more
    /// than cost, so a walker may go straight there.
    /// </summary>
    public bool CanWalkStraight(int from, int to, int cost)
    {
        AStarNode a = GetNode(from);
        AStarNode b = GetNode(to);
        if (a == null || b == null)
        {
            return false;
        }
        int x = a.x, y = a.y;
        int dx = Math.Abs(b.x - a.x), sx = a.x < b.x ? 1 : -1;
        int dy = -Math.Abs(b.y - a.y), sy = a.y < b.y ? 1 : -1;
        int err = dx + dy;
        while (true)
        {
            AStarNode n = GetNode(x, y);
            if (n == null || !n.walkable || n.Cost > cost)
            {
                return false;
            }
            if (x == b.x && y == b.y)
            {
                return true;
            }
            int e2 = 2 * err;
            bool mx = e2 >= dy, my = e2 <= dx;
            // A diagonal move on the line must not cut a blocked corner either.
            if (mx && my && (!Walkable(x + sx, y) || !Walkable(x, y + sy)))
            {
                return false;
            }
            if (mx)
            {
                err += dy;
                x += sx;
            }
            if (my)
            {
                err += dx;
                y += sy;
            }
        }
    }
}
