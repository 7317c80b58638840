using System.Collections.Generic;
using UnityEngine;
using XiaWorld;

/// <summary>
/// The lines drawn on the map, each under its id: a path, a line from a thing to a point or to
/// another thing (targets, orders, links), in a colour. In the game they are line renderers;
/// here it is a stand-in that holds each line's points, ends and colour, and draws nothing.
/// </summary>
public class LineView : MonoBehaviour
{
    public class LineData
    {
        public List<Vector3> Points = new List<Vector3>();
        public List<int> Grids;
        public Thing Begin;
        public Vector3? BeginOffset;
        public Thing TargetThing;
        public Vector3? Target;
        public Color Color = Color.white;
    }

    /// <summary>The view whose thing the lines start from (a character's own LineView).</summary>
    public ThingViewBase View;

    readonly Dictionary<int, LineData> m_mapLines = new Dictionary<int, LineData>();

    LineData Line(int id)
    {
        LineData line;
        if (!m_mapLines.TryGetValue(id, out line))
        {
            line = new LineData();
            m_mapLines[id] = line;
        }
        return line;
    }

    /// <summary>Takes line id away.</summary>
    public void SetLine(int id)
    {
        m_mapLines.Remove(id);
    }

    /// <summary>Line id through the points.</summary>
    public void SetLine(List<Vector3> points, int id)
    {
        LineData line = Line(id);
        line.Points = points == null ? new List<Vector3>() : new List<Vector3>(points);
        line.Grids = null;
    }

    /// <summary>Line id along the grids (a path); id 0 is the view's own path line.</summary>
    public void SetLine(List<int> grids, int id = 0)
    {
        if (grids == null)
        {
            SetLine(id);
            return;
        }
        LineData line = Line(id);
        line.Grids = new List<int>(grids);
        line.Points = new List<Vector3>();
        foreach (int key in grids)
        {
            line.Points.Add(GridMgr.Inst.Grid2Pos(key));
        }
    }

    /// <summary>Line id starts at the thing (moved by offset).</summary>
    public void SetLineBegin(int id, Thing thing, Vector3? offset = null)
    {
        LineData line = Line(id);
        line.Begin = thing;
        line.BeginOffset = offset;
    }

    /// <summary>Line id ends at the point.</summary>
    public void LinkTarget(Vector3 pos, int id)
    {
        LineData line = Line(id);
        line.Target = pos;
        line.TargetThing = null;
    }

    /// <summary>Line id ends at the thing.</summary>
    public void LinkTarget(Thing thing, int id)
    {
        LineData line = Line(id);
        line.TargetThing = thing;
        line.Target = null;
    }

    public void SetColor(Color color, int id)
    {
        Line(id).Color = color;
    }
}
