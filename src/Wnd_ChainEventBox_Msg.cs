/*
 * Shows chain-event text in a draggable FairyGUI window placed at the top right. The instance
 * comes from UILogicMgr, and SetContext replaces the text and then scrolls to the bottom so the
 * newest lines stay visible.
 */
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_ChainEventBox_Msg : Window
{
    private static Wnd_ChainEventBox_Msg _Instance;
    public static Wnd_ChainEventBox_Msg Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_ChainEventBox_Msg>();
        }
    }
    public UI_ChainEventBox ChainEventBox;
    protected override void OnInit()
    {
        ChainEventBox = UI_ChainEventBox.CreateInstance();
        contentPane = ChainEventBox;
        closeButton = ChainEventBox.m_closeButton;
        draggable = true;
        RightTop();
        base.OnInit();
    }
    public void SetContext(string txt)
    {
        ChainEventBox.m_context.title = txt;
        ChainEventBox.m_context.scrollPane.ScrollBottom();
    }
}
