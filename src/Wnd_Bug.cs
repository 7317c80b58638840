using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// The problem report: a title, a description, a contact and whether to send a full screenshot.
/// Sending hands them to GameWatch, which writes the report with the current game attached; the
/// window waits (Mode 1) until FinishSubmitting.
/// </summary>
public class Wnd_Bug : Window
{
    private UI_WindowBug UIInfo;

    public static Wnd_Bug Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_Bug>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowBug.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        modal = true;
        UIInfo.m_frame.title = TFMgr.Get("问题上报");
        UIInfo.m_n99.title = TFMgr.Get("提交");
        UIInfo.m_n100.title = TFMgr.Get("附带截图");
        UIInfo.m_n99.onClick.Add(OnClickSubmit);
    }

    protected override void OnShown(params object[] objs)
    {
        UIInfo.m_Mode.selectedIndex = GameWatch.Instance.isSubmitting ? 1 : 0;
        Center();
    }

    void OnClickSubmit()
    {
        string title = UIInfo.m_n98.text;
        string desc = UIInfo.m_n97.text;
        if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(desc))
        {
            Wnd_Message.Show(TFMgr.Get("请填写问题的标题和描述。"));
            return;
        }
        UIInfo.m_Mode.selectedIndex = 1;
        UIInfo.m_n99.enabled = false;
        GameWatch.Instance.CreateBugReport(title, desc, UIInfo.m_n100.selected, UIInfo.m_nLIanxi.text);
    }

    /// <summary>The report is sent: the form is cleared and the window closes.</summary>
    public void FinishSubmitting()
    {
        UIInfo.m_Mode.selectedIndex = 0;
        UIInfo.m_n99.enabled = true;
        UIInfo.m_n98.text = string.Empty;
        UIInfo.m_n97.text = string.Empty;
        Hide();
        Wnd_Message.Show(TFMgr.Get("问题已提交，感谢您的反馈！"));
    }
}
