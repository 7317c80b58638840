/*
 * A modal, full-screen picture window that builds its content pane once, stretches to fill the
 * screen each time it is shown, and hides when the pane is clicked.
 */
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_PicMsg : Window
{
    public static Wnd_PicMsg Instance
    {
        get { return UILogicMgr.GetWindow<Wnd_PicMsg>(); }
    }

    private UI_WindowShowPic UIInfo;

    protected override void OnInit()
    {
        UIInfo = UI_WindowShowPic.CreateInstance();
        contentPane = UIInfo;
        UIInfo.opaque = false;
        modal = true;

        UIInfo.onClick.Add(() =>
        {
            Hide();
        });
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        MakeFullScreen();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnHide()
    {
    }
}
