/*
 * A modal popup that shows text passed to SetUpdateText; each time it is shown it plays a sound,
 * centers itself and can take a mode index from its first argument, and hiding it hands control
 * back to the main menu window.
 */
using FairyGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using XiaWorld.UI.InGame;

public class Wnd_Update : Window
{
    private UI_WindowUpdate UIInfo;

    public Wnd_Update()
    {
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowUpdate.CreateInstance();
        contentPane = UIInfo;
        UIInfo.opaque = false;
        closeButton = UIInfo.m_frame.m_n5;
        modal = true;
    }

    public void SetUpdateText(string txt)
    {
        UIInfo.m_n175.text = txt;
    }

    protected override void OnShown(params object[] objs)
    {
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        GameWatch.Instance.PlayUIAudio("Sound/UI/Story");
        Center();
        // The first argument must be a boxed int, or the cast throws; with no arguments the mode
        // keeps its previous index.
        if (objs.Length > 0)
            UIInfo.m_Mode.selectedIndex = (int)objs[0];
    }

    protected override void OnUpdate()
    {
        // This runs on every update call while mode 0 is selected, not once per showing.
        if(UIInfo.m_Mode.selectedIndex==0)
             Wnd_MainMenu.Instance.UpdateGotIt();
        base.OnUpdate();
       
    }
    protected override void OnHide()
    {
        Wnd_MainMenu.Instance.CheckAndShowFristModMsg();
    }

    public override void Dispose()
    {
        base.Dispose();
    }
}
