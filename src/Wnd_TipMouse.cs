using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// A small text beside the mouse, such as the size of the area being dragged out; it follows the
/// mouse until hidden.
/// </summary>
public class Wnd_TipMouse : Window
{
    private UI_Tip_Mouse UIInfo;

    public static Wnd_TipMouse Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_TipMouse>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_Tip_Mouse.CreateInstance();
        contentPane = UIInfo;
        UIInfo.opaque = false;
        // The tip must not catch the clicks and drags meant for the map under it.
        UIInfo.touchable = false;
    }

    /// <summary>Shows the text at the mouse, or changes it while shown.</summary>
    public void Show(string txt)
    {
        ShowOrUpdate(txt);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        UIInfo.m_title.text = objs.Length > 0 ? (string)objs[0] : string.Empty;
        FollowMouse();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        FollowMouse();
    }

    void FollowMouse()
    {
        // Screen y grows upwards and the UI's downwards; the tip sits just below right of the pointer.
        Vector3 m = Input.mousePosition;
        SetXY(m.x + 16f, Screen.height - m.y + 16f);
    }
}
