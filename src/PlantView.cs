using UnityEngine;
using XiaWorld;

/// <summary>
/// A plant's view on the map: its sprite, scaled as it grows, tinted, glowing (a spirit plant) or
/// burning, shaking while cut. In the game it draws the plant; here it is a stand-in that keeps its sprite renderer
/// and those values, and draws nothing.
/// </summary>
public class PlantView : ThingViewBase
{
    public SpriteRenderer MainSpr;

    public float Scale { get; private set; } = 1f;
    public bool Glow { get; private set; }
    public bool Burning { get; private set; }
    public bool Cutting { get; private set; }

    void Awake()
    {
        MainSpr = new GameObject("MainSpr").AddComponent<SpriteRenderer>();
        MainSpr.transform.SetParent(transform);
    }

    /// <summary>Shows the texture at texPath (null: none).</summary>
    public void ChangeMainSpr(string texPath)
    {
        MainSpr.sprite = string.IsNullOrEmpty(texPath) ? null : RenderPool.Instance.GetSprite(texPath);
    }

    public void ChangeMainSprColor(Color color)
    {
        MainSpr.color = color;
    }

    public void SetScale(float scale)
    {
        Scale = scale;
        transform.localScale = new Vector3(scale, scale, 1f);
    }

    public void ShowGlow(bool glow)
    {
        Glow = glow;
    }

    public void SetPostion(Vector3 pos)
    {
        transform.position = pos;
    }

    /// <summary>Someone starts cutting the plant (it shakes).</summary>
    public void BeginCut()
    {
        Cutting = true;
    }

    public void CutEnd()
    {
        Cutting = false;
    }

    public void OnFire()
    {
        Burning = true;
    }

    /// <summary>The fire on the plant is out.</summary>
    public void FireRemove()
    {
        Burning = false;
    }

    /// <summary>The plant burnt down to its rest.</summary>
    public void FireRest()
    {
        Burning = false;
        MainSpr.color = Color.gray;
    }
}
