using System.Collections.Generic;
using XiaWorld;

/// <summary>
/// Answers "can one walk from this cell to that one" without a path search: the walkable cells of
/// the map (the fog graph's or the main graph's, as the map's walkable arrays hold them) are
/// split into regions joined by orthogonal steps, which is exactly what A* can cross since it
/// cuts no corners. Clear marks the regions stale after walkability changed; they are worked out
/// again on the next Step or question.
/// </summary>
public class MapTouchCache
{
    readonly int m_nSize;
    readonly bool m_bFog;
    int[] m_arrRegion;
    bool m_bDirty = true;

    public MapTouchCache(int size, bool fog)
    {
        m_nSize = size;
        m_bFog = fog;
        m_arrRegion = new int[size * size];
    }

    public void Clear()
    {
        m_bDirty = true;
    }

    public void Step(float dt)
    {
        if (m_bDirty)
        {
            Build();
        }
    }

    public bool CheckPathable(int okey, int tkey)
    {
        int n = m_nSize * m_nSize;
        if (okey < 0 || tkey < 0 || okey >= n || tkey >= n)
        {
            return false;
        }
        if (m_bDirty)
        {
            Build();
        }
        int r = m_arrRegion[okey];
        return r > 0 && r == m_arrRegion[tkey];
    }

    bool Walkable(Map map, int key)
    {
        return m_bFog ? map.CheckDatakeyWalkAbleFog(key) : map.CheckDatakeyWalkAble(key);
    }

    void Build()
    {
        Map map = World.Instance != null ? World.Instance.map : null;
        if (map == null)
        {
            return;
        }
        int n = m_nSize * m_nSize;
        System.Array.Clear(m_arrRegion, 0, n);
        Stack<int> open = new Stack<int>();
        int region = 0;
        for (int k = 0; k < n; k++)
        {
            if (m_arrRegion[k] != 0 || !Walkable(map, k))
            {
                continue;
            }
            region++;
            m_arrRegion[k] = region;
            open.Push(k);
            while (open.Count > 0)
            {
                int c = open.Pop();
                int x = c % m_nSize, y = c / m_nSize;
                if (x > 0) Visit(map, c - 1, region, open);
                if (x < m_nSize - 1) Visit(map, c + 1, region, open);
                if (y > 0) Visit(map, c - m_nSize, region, open);
                if (y < m_nSize - 1) Visit(map, c + m_nSize, region, open);
            }
        }
        m_bDirty = false;
    }

    void Visit(Map map, int k, int region, Stack<int> open)
    {
        if (m_arrRegion[k] == 0 && Walkable(map, k))
        {
            m_arrRegion[k] = region;
            open.Push(k);
        }
    }

    /// <summary>
    /// The region number of the cell (0 when it is not walkable or off the map): two cells with
    /// the same number reach each other.
    /// </summary>
    public int GetFlagNodeKey(int key)
    {
        if (key < 0 || key >= m_nSize * m_nSize)
        {
            return 0;
        }
        if (m_bDirty)
        {
            Build();
        }
        return m_arrRegion[key];
    }
}
