using UnityEngine;

/// <summary>
/// The six-pointed chart of a character's five base attributes and potential (a view: in the
/// game it draws a coloured star mesh). Here it is a stand-in that keeps its colour, scale and the
/// values it was last given, so the panels that show it work; it draws nothing.
/// </summary>
public class StarofDavid : MonoBehaviour
{
    public Color32 Color { get; private set; }
    public float Scale { get; private set; }

    /// <summary>The six values, each 0..1 from the centre to a point.</summary>
    public float[] Values { get; private set; }

    /// <summary>A second set drawn over the first (null: none).</summary>
    public float[] Overlay { get; private set; }

    public static StarofDavid NewView(Color32 color, float scale)
    {
        GameObject go = new GameObject("StarofDavid");
        StarofDavid view = go.AddComponent<StarofDavid>();
        view.Color = color;
        view.Scale = scale;
        view.Values = new float[6];
        return view;
    }

    public void UpdateData(float[] values, float[] overlay)
    {
        Values = values == null ? new float[6] : (float[])values.Clone();
        Overlay = overlay == null ? null : (float[])overlay.Clone();
    }
}
