/*
 * Holds the view-side state for one Thing on a MonoBehaviour: its light object, HUD, icon sprite,
 * item ray and an optional ViewHelperBase on the same GameObject. Init binds a Thing, resets state
 * left from earlier use and creates a HUD for some thing types. Render forwards the frame time to
 * OnUpdate, and PickUp tears down the HUD and helper display. Subclasses extend it through OnInit,
 * OnUpdate, OnPickUp, OnSelected and SetAphla. TrunOnLight and TrunOffLight share the m_bLightTurn
 * flag, so a light created later still honours an earlier off request.
 */
using UnityEngine;
using XiaWorld;


[XLua.LuaCallCSharp(XLua.GenFlag.No)]
public class ThingViewBase:MonoBehaviour{

    protected GameObject lightobj;
    protected ThingHUD hud;
    protected SpriteRenderer icon;
    protected ViewHelperBase ViewHelper;
    /// <summary>
    /// Whether the light should be shown. Init resets it to true, TrunOffLight clears it and
    /// TrunOnLight sets it again.
    /// </summary>
    bool m_bLightTurn = true;
    public Thing thing { get; protected set; }
    protected virtual void OnInit(Thing t)
    {
    }
    protected virtual void OnUpdate(float dt)
    {
    }
    /// <summary>
    /// The helper gets the thing and is initialised before OnInit runs, so subclasses can rely on
    /// it. The view is disabled, and any light from an earlier binding is recycled before the new
    /// thing is stored.
    /// </summary>
    public void Init( Thing t)
    {
        ViewHelper = GetComponent<ViewHelperBase>();
        if (ViewHelper != null) {
            ViewHelper.thing = t;
            ViewHelper.Init();
        }

        enabled = false;
        m_bLightTurn = true;
        if (lightobj != null) {
            ResourceLoader.Inst.Recycle(lightobj);
            lightobj = null;
        }
        thing = t;
        OnInit(t);
        // A HUD is made for every Npc and Item. A Building gets one only when its state is before
        // Working, or when its def lists produces or has a produce kind other than None.
        if (thing.ThingType == g_emThingType.Npc
            || thing.ThingType == g_emThingType.Item
            ||(thing.ThingType == g_emThingType.Building &&
                ((thing as BuildingThing).BuildingState < g_emBuildingState.Working || (thing.def.Building.Produces != null && thing.def.Building.Produces.Count > 0 || thing.def.Building.ProduceKind != g_emProduceKind.None)))) {
            hud = Wnd_GameMain.Instance.CreateThingHUD(thing);
        }
    }
    GameObject ItemLine;
    /// <summary>
    /// Hides any existing ray first, so at most one ray object exists. With no colour given, the
    /// start colour is white. Only startColor is set.
    /// </summary>
    public void ShowItemRay(Color? color=null)
    {
        this.HideItemRay();
        ItemLine = ResourceLoader.Inst.NewGameObject("Effect/System/ItemLight");
        ItemLine.transform.SetParent(transform);
        ItemLine.transform.localPosition = Vector3.zero;
        LineRenderer lr = ItemLine.GetComponent<LineRenderer>();
        if (color != null)
        {
            lr.startColor = color.Value;
        }
        else
        {
            lr.startColor = Color.white;
        }
    }
    public virtual void SetAphla(float v) { 
    }
    public void HideItemRay()
    {
        if (ItemLine != null) {
            ResourceLoader.Inst.Recycle(ItemLine);
            ItemLine = null;
        }
    }
    /// <summary>
    /// Unity's SendMessage on the helper reaches every MonoBehaviour on the helper's GameObject.
    /// DontRequireReceiver means a name with no matching method is silently ignored. Without a
    /// helper, nothing is sent.
    /// </summary>
    public void SendViewMessage(string name, object value=null) { 
        if (ViewHelper == null) {
            return;
        }
        ViewHelper.SendMessage(name, value, SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// The icon object is created only on the first call, and later calls just swap the sprite. The
    /// prefab depends on thing type: Npc and Building have their own, and Item or any other type
    /// uses ItemIcon.
    /// </summary>
    public void SetIcon(string path)
    {
        if (icon==null) {
            string subpinfab = "ItemIcon";
            if (thing.ThingType == g_emThingType.Item)
            {
                subpinfab = "ItemIcon";
            }
            else if (thing.ThingType == g_emThingType.Npc)
            {
                subpinfab = "NpcIcon";
            }
            else if(thing.ThingType ==  g_emThingType.Building)
            {
                subpinfab = "BuildingIcon";
            }
            var g = ResourceLoader.Inst.NewGameObject(subpinfab);
            icon = g.GetComponentInChildren<SpriteRenderer>();
            // The SpriteRenderer's parent transform is what gets attached here, and RemoveIcon
            // recycles that same parent, so the two must refer to the same object.
            icon.transform.parent.transform.SetParent(transform);
            icon.transform.parent.transform.localPosition = Vector3.zero;
            icon.transform.parent.transform.localScale =Vector3.one;

        }
        icon.sprite = RenderPool.Instance.GetSprite(path);
    }
    public void RemoveIcon()
    {
        if (icon != null)
        {
            ResourceLoader.Inst.Recycle(icon.transform.parent.gameObject);
            icon= null;
        
        }
    }

	public void Render(float dt) {
        this.OnUpdate(dt);
    }

    /// <summary>
    /// Does nothing when the thing has no LightSource. The first call creates the light from the
    /// source's radius and value and the thing's HTML colour string, then parents it at the view's
    /// origin. Later calls just reactivate it.
    /// </summary>
    public void TrunOnLight()
    {
        if (thing.LightSource != null) {
            if (lightobj == null) {
                var helper = MapRender.Instance.CreateLight(thing.LightSource.realR,GameUlt.HtmlString2Color( thing.LightColor), thing.LightSource.value);
                helper.thing = thing;
                lightobj = helper.gameObject;

                lightobj.transform.SetParent(transform);
                lightobj.transform.localPosition = Vector3.zero;
                // If the light was marked off, the new light is deactivated right away instead of
                // showing.
                if (!m_bLightTurn) {
                    this.TrunOffLight();
                }

            }
            else
            {
                lightobj.gameObject.SetActive(true);
                m_bLightTurn = true;
            }
        }
    }
    /// <summary>
    /// Without a light object, the flag is left unchanged.
    /// </summary>
    public void TrunOffLight()
    {
        if (lightobj != null)
        {
            lightobj.gameObject.SetActive(false);
            m_bLightTurn = false;
        }
    }
    /// <summary>
    /// The HUD is removed before the subclass hook runs.
    /// </summary>
    public void PickUp() {
        if (hud!= null) {
            Wnd_GameMain.Instance.RemoveHUD(hud);
            hud = null;
        }
        if (ViewHelper != null) {
            ViewHelper.CloseShowFengshui();
        }
        this.OnPickUp();
    }
    protected virtual  void OnPickUp() { 

    }
    public virtual void OnSelected(bool select) { 
        
    }

}
