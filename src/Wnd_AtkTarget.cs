/*
 * Shows a non-touchable marker at a world position with a name, state and fill bar. Show creates a
 * new window for each call and returns it, so the caller must keep the instance and call
 * UpdatePos, SetState or SetLing on it.
 */
using UnityEngine;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_AtkTarget : Window
{
    UI_AtkTarget UIInfo;

    protected override void OnInit()
    {
        UIInfo = UI_AtkTarget.CreateInstance();
        contentPane = UIInfo;
        UIInfo.touchable = false;
    }
    public static Wnd_AtkTarget Show(Vector3 pos,string name)
    {
        Wnd_AtkTarget wnd = new Wnd_AtkTarget();
        wnd.Show();

        wnd.UpdatePos(pos);
        wnd.UIInfo.title = name;
        return wnd;
    }
    public void SetState(int s)
    {
        UIInfo.m_State.selectedIndex = s;
    }
    public void SetLing(float p)
    {
        // fillAmount is a fraction, so p is expected in the range 0 to 1.
        UIInfo.m_n7.fillAmount = p;
    }
    public void UpdatePos(Vector3 pos)
    {
        Vector3 sp = (MapCamera.Instance.MainCamera.WorldToScreenPoint(pos));
        // This flips Y from Unity screen space to FairyGUI space. The world z is kept so markers
        // can be layered.
        sp.y = Screen.height - sp.y;
        Vector2 posi = GRoot.inst.GlobalToLocal(sp);
        UIInfo.xy = posi;
        UIInfo.z = pos.z;
    }
    protected override void OnShowUpdate(params object[] objs)
    {

    }

}
