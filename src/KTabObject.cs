using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A tab-separated table as the data files hold it: one line per row, cells split by tabs. Rows
/// and columns count from 1 and row 1 is the header line naming the columns (most files add a
/// second header line of comments, which their readers skip by starting at row 3). Row is the
/// number of the last row.
/// </summary>
public class KTabObject
{
    readonly List<string[]> m_lisRows = new List<string[]>();
    readonly Dictionary<string, int> m_mapColumns = new Dictionary<string, int>();

    public KTabObject(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        string[] lines = text.TrimStart('\uFEFF').Split('\n');
        int last = lines.Length;
        // Blank lines at the end of the file are not rows.
        while (last > 0 && lines[last - 1].Trim('\r', ' ', '\t').Length == 0)
        {
            last--;
        }
        for (int i = 0; i < last; i++)
        {
            m_lisRows.Add(lines[i].TrimEnd('\r').Split('\t'));
        }
        if (m_lisRows.Count > 0)
        {
            string[] head = m_lisRows[0];
            for (int c = 0; c < head.Length; c++)
            {
                string name = head[c].Trim();
                // The first column of a name wins.
                if (name.Length > 0 && !m_mapColumns.ContainsKey(name))
                {
                    m_mapColumns[name] = c + 1;
                }
            }
        }
    }

    /// <summary>Number of the last row (the header counts as row 1).</summary>
    public int Row
    {
        get { return m_lisRows.Count; }
    }

    /// <summary>Number of columns in the header line.</summary>
    public int ColumnCount
    {
        get { return m_lisRows.Count == 0 ? 0 : m_lisRows[0].Length; }
    }

    /// <summary>The column of a header name, from 1; 0 when there is none.</summary>
    public int GetColumnNumber(string name)
    {
        int col;
        if (name != null && m_mapColumns.TryGetValue(name, out col))
        {
            return col;
        }
        return 0;
    }

    public string GetString(int row, int col)
    {
        if (row < 1 || row > m_lisRows.Count || col < 1)
        {
            return null;
        }
        string[] cells = m_lisRows[row - 1];
        if (col > cells.Length)
        {
            return null;
        }
        return cells[col - 1];
    }

    public T GetValue<T>(int row, string col, T def = default(T))
    {
        return GetValue<T>(row, GetColumnNumber(col), def);
    }

    /// <summary>
    /// The cell converted to T (string, numbers, bool, enums by name or number). An empty or
    /// missing cell gives def; a cell that does not convert throws.
    /// </summary>
    public T GetValue<T>(int row, int col, T def = default(T))
    {
        string cell = GetString(row, col);
        if (cell == null)
        {
            return def;
        }
        Type type = typeof(T);
        if (type == typeof(string))
        {
            return (T)(object)cell;
        }
        cell = cell.Trim();
        if (cell.Length == 0)
        {
            return def;
        }
        Type under = Nullable.GetUnderlyingType(type) ?? type;
        object v;
        if (under.IsEnum)
        {
            v = Enum.Parse(under, cell.Replace('|', ','), true);
        }
        else if (under == typeof(bool))
        {
            v = cell == "1" || string.Equals(cell, "true", StringComparison.OrdinalIgnoreCase);
        }
        else if (under == typeof(int) && cell.IndexOf('.') >= 0)
        {
            v = (int)double.Parse(cell, CultureInfo.InvariantCulture);
        }
        else
        {
            v = Convert.ChangeType(cell, under, CultureInfo.InvariantCulture);
        }
        return (T)v;
    }
}
