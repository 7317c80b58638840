using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mini map's picture of the map: a mark per grid for walls, buildings and mines over the
/// terrain. In the game it paints a texture; here it is a stand-in that holds the marks and the
/// grids whose terrain changed, and draws nothing.
/// </summary>
public class MiniMapRender : MonoBehaviour
{
    public enum MiniMapType
    {
        None,
        Building,
        Wall,
        Mine,
    }

    readonly Dictionary<int, MiniMapType> m_mapPoints = new Dictionary<int, MiniMapType>();
    readonly HashSet<int> m_setTerrainDirty = new HashSet<int>();

    /// <summary>Marks grid key (None takes the mark away).</summary>
    public void SetPoint(int key, MiniMapType type)
    {
        if (type == MiniMapType.None)
        {
            m_mapPoints.Remove(key);
        }
        else
        {
            m_mapPoints[key] = type;
        }
    }

    /// <summary>The terrain at key changed and is painted again.</summary>
    public void UpdateTerrain(int key)
    {
        m_setTerrainDirty.Add(key);
    }
}
