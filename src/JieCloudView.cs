using UnityEngine;

/// <summary>
/// The tribulation cloud gathering over a fabao: its colour (the fabao's element), how far it has
/// gathered (0..1), its breaking into the tribulation, and its end. In the game it is a cloud
/// effect; here it is a stand-in that keeps those values, and draws nothing.
/// </summary>
public class JieCloudView : MonoBehaviour
{
    public Color Color { get; private set; } = Color.white;
    public float Progress { get; private set; }
    public bool Running { get; private set; }

    public void SetColor(Color color)
    {
        Color = color;
    }

    public void SetP(float p)
    {
        Progress = Mathf.Clamp01(p);
    }

    /// <summary>The cloud breaks: the tribulation begins.</summary>
    public void Begin()
    {
        Running = true;
    }

    /// <summary>The cloud goes away with its object.</summary>
    public void Kill()
    {
        Running = false;
        Object.Destroy(gameObject);
    }
}
