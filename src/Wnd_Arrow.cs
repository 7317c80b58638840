/*
 * Places a non-touchable arrow pointer over a UI object, over a map thing or at a world position.
 * The dir argument selects the arrow's direction controller through OnShowUpdate. A nonzero
 * ThingID makes OnUpdate follow that thing every frame and hide once it is gone. The other two
 * modes set ThingID to 0 and place the arrow once.
 */
using UnityEngine;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_Arrow : Window
{
    static Wnd_Arrow _Instance = null;
    UI_UIArrow UIInfo;
    int ThingID;
    GObject gobj;
    Vector2 Offset;
    public static Wnd_Arrow Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_Arrow>();
        }
    }
    protected override void OnInit()
    {
        UIInfo = UI_UIArrow.CreateInstance();
        contentPane = UIInfo;
        UIInfo.touchable = false;
    }
    public void ArrowUI(GObject obj,int dir = 0)
    {
        ShowOrUpdate(dir);
        gobj = obj;
        xy = Vector2.zero;
        // This anchors the arrow at the top centre of the target object.
        position = UIInfo.GlobalToLocal(
            obj.LocalToGlobal(Vector2.zero + new Vector2(obj.width * 0.5f, 0))
            );
        ThingID = 0;
    }
    public void ArrowThing(int id,int dir = 0,float offsetx = 0,float offsety = 0)
    {
        ShowOrUpdate(dir);
        gobj = null;
        ThingID = id;
        Offset.x = offsetx;
        Offset.y = offsety;
        // This positions the arrow at once instead of waiting for the next frame.
        OnUpdate();
    }
    public void ArrowPos(Vector3 pos, int dir = 0)
    {
        ShowOrUpdate(dir);
        Vector3 sp = MapCamera.Instance.MainCamera.WorldToScreenPoint(pos);
        // Unity screen Y starts at the bottom and FairyGUI's starts at the top, so Y is flipped
        // before converting.
        sp.y = Screen.height - sp.y;
        position = UIInfo.GlobalToLocal(sp);
        ThingID = 0;
        Offset.x = 0;
        Offset.y = 0;
    }
    protected override void OnShowUpdate(params object[] objs)
    {
        // ArrowUI, ArrowThing and ArrowPos each pass dir as the first argument. A call with no
        // arguments keeps the current direction.
        if(objs.Length>0)
            UIInfo.m_Dir.selectedIndex = (int)objs[0];
    }
    protected override void OnUpdate()
    {
        if (!isShowing)
            return;
        if (ThingID > 0)
        {
            Thing t = ThingMgr.Instance.FindThingByID(ThingID);
            // The arrow stops tracking and hides when the thing can't be found, is no longer
            // valid, or AtG is false.
            if (t == null || !t.IsValid || !t.AtG)
            {
                ThingID = 0;
                Hide();
            }
            else
            {
                Vector3 sp = (MapCamera.Instance.MainCamera.WorldToScreenPoint(t.ViewPos));
                sp.y = Screen.height - sp.y;

                Vector2 posi = GRoot.inst.GlobalToLocal(sp);

                // Offset is added in UI coordinates after the world-to-UI conversion.
                position = posi+Offset;
            }

        }

        base.OnUpdate();
    }
    protected override void OnHide()
    {
        ThingID = 0;
    }
}
