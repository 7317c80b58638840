using System.Collections.Generic;

/// <summary>
/// A GridManager that also lists the cells holding data.
/// </summary>
public class GridManagerEx<T> : GridManager<T>
{
    /// <summary>The keys of the cells holding data, in key order.</summary>
    public List<int> GetExistDataKeys()
    {
        List<int> rs = new List<int>();
        for (int i = 0; i < m_arrHas.Length; i++)
        {
            if (m_arrHas[i])
            {
                rs.Add(i);
            }
        }
        return rs;
    }

    /// <summary>The data of the cell at (x, y); the default when none is held there.</summary>
    public T GetGridData(int x, int y)
    {
        return GetGridData(GridMgr.Inst.P2Key(x, y));
    }
}
