/*
 * Shows the sprite and colour of the item held by the parent NpcView's npc. After each enable it
 * checks every frame until a held item exists, then stops.
 */
using UnityEngine;

public class XiangziIcon : MonoBehaviour
{
    public SpriteRenderer sr;
    private void OnEnable()
    {
        needupdate = true;
    }
    bool needupdate;
    void Update()
    {
        if (!needupdate)
        {
            return;
        }
        var v = GetComponentInParent<NpcView>();
        if (v != null) {
            if (v.npc.ItemInHand != null) {
                var thing = v.npc.ItemInHand;
                sr.sprite = RenderPool.Instance.GetSprite(thing.def.TexPath);
                Color val = thing.def.Color;
                // When the held item has a stuff def, that stuff's main-material colour replaces
                // the def colour.
                if (thing.StuffDef != null) {
                    val = thing.StuffDef.Item.BeMaterial.ColorWhenBeMain;
                }
              
                sr.color =val;
                needupdate = false;
            }
        }
    }
}
