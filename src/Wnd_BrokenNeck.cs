using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// The bottleneck an npc has reached in its practice: its name, element, description and the time
/// left before it turns dangerous. "Break through" closes the window and lets the player pick the
/// place where the npc breaks through.
/// </summary>
public class Wnd_BrokenNeck : Window
{
    private UI_WindowBrokenNeck UIInfo;

    private Npc npc;

    public static Wnd_BrokenNeck Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_BrokenNeck>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowBrokenNeck.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        modal = true;
        UIInfo.m_n145.title = TFMgr.Get("突破");
        UIInfo.m_n145.onClick.Add(OnClickBroken);
        UIInfo.m_cancel.title = TFMgr.Get("取消");
        UIInfo.m_cancel.onClick.Add(Hide);
    }

    /// <summary>Shows the bottleneck npc (objs[0]) is at.</summary>
    protected override void OnShowUpdate(params object[] objs)
    {
        npc = objs[0] as Npc;
        NpcPractice practice = npc != null ? npc.PropertyMgr.Practice : null;
        if (practice == null || !practice.TouchNeck || practice.CurStage == null || practice.NeckIndex < 0 || practice.NeckIndex >= practice.CurStage.Necks.Count)
        {
            Hide();
            return;
        }
        GongStageNeck neck = practice.CurStage.Necks[practice.NeckIndex];
        UIInfo.m_frame.title = string.Format(TFMgr.Get("{0}的瓶颈"), npc.GetName());
        UIInfo.m_neckname.text = neck.DisplayName;
        UIInfo.m_element.m_Fouls.selectedIndex = (int)practice.Gong.ElementKind;
        UIInfo.m_n175.text = neck.Desc;
        UIInfo.m_n187.text = TFMgr.Get("选择一个合适的地点进行突破。突破会打断当前的工作。");
        UIInfo.m_time.text = neck.NeckCountdown > 0f ? GameDefine.Time2String(practice.GetNeckCountdown()) : string.Empty;
        UIInfo.m_n145.enabled = npc.IsPlayerThing && !npc.IsVistor && npc.CanDoMagic();
        Center();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // The bottleneck may be passed or lost while the window is open.
        if (npc == null || !npc.IsValid || !npc.PropertyMgr.Practice.TouchNeck)
            Hide();
    }

    void OnClickBroken()
    {
        Npc n = npc;
        Hide();
        if (n == null || !n.CanDoMagic())
            return;
        var data = new UIMainMenuListDef_Data
        {
            Icon = "res/Sprs/ui/icon_tupo01"
        };
        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data, false, n, g_emIndividualCommandType.BrokenNeck);
    }

    protected override void OnHide()
    {
        npc = null;
    }
}
