using System;

/// <summary>
/// One value of T per cell of the map grid (GridMgr), kept in an array that grows to the grid's
/// size when first written. Cells never written read as the default asked for.
/// </summary>
public class GridManager<T>
{
    protected T[] m_arrData = new T[0];
    protected bool[] m_arrHas = new bool[0];

    protected void Ensure(int key)
    {
        if (key < m_arrData.Length)
        {
            return;
        }
        int size = Math.Max(key + 1, GridMgr.Inst.GridCount);
        Array.Resize(ref m_arrData, size);
        Array.Resize(ref m_arrHas, size);
    }

    public bool IsVaild(int key)
    {
        return GridMgr.Inst.KeyVaild(key);
    }

    public T GetGridData(int key, T def = default(T))
    {
        if (key < 0 || key >= m_arrData.Length || !m_arrHas[key])
        {
            return def;
        }
        return m_arrData[key];
    }

    /// <summary>Stores data for the cell; null clears it.</summary>
    public void SetGridData(int key, T data)
    {
        if (key < 0)
        {
            return;
        }
        if (data == null)
        {
            if (key < m_arrData.Length)
            {
                m_arrData[key] = default(T);
                m_arrHas[key] = false;
            }
            return;
        }
        Ensure(key);
        m_arrData[key] = data;
        m_arrHas[key] = true;
    }
}
