using UnityEngine;
using XiaWorld;

/// <summary>
/// An item's view on the map: its sprite (and the halo round a fabao). In the game it draws the
/// item; here it is a stand-in that keeps its sprite renderers with the texture, position and
/// colour set on them, and draws nothing.
/// </summary>
public class ItemView : ThingViewBase
{
    public SpriteRenderer MainSpr;
    public SpriteRenderer HaloSpr;

    public ItemThing Item { get; private set; }

    void Awake()
    {
        MainSpr = new GameObject("MainSpr").AddComponent<SpriteRenderer>();
        MainSpr.transform.SetParent(transform);
        HaloSpr = new GameObject("HaloSpr").AddComponent<SpriteRenderer>();
        HaloSpr.transform.SetParent(transform);
        HaloSpr.enabled = false;
    }

    /// <summary>Shows the item with the texture at texPath (its def's when empty).</summary>
    public void InitItem(ItemThing item, string texPath)
    {
        Item = item;
        if (string.IsNullOrEmpty(texPath) && item != null)
        {
            texPath = item.def.TexPath;
        }
        MainSpr.sprite = RenderPool.Instance.GetSprite(texPath);
        HaloSpr.enabled = item != null && item.IsFaBao;
    }

    /// <summary>The item leaves the map: its view goes.</summary>
    public void Leave()
    {
        Item = null;
        Object.Destroy(gameObject);
    }
}
