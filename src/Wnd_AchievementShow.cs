using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// The notice of a newly unlocked achievement: its icon, name and description slide in and leave
/// again by themselves after a few seconds.
/// </summary>
public class Wnd_AchievementShow : Window
{
    /// <summary>Seconds the notice stays up.</summary>
    const float KeepTime = 4f;

    private UI_WindowAchievementShow UIInfo;

    public static Wnd_AchievementShow Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_AchievementShow>();
        }
    }

    /// <summary>Shows the notice for achievement id, unless its row asks for no notice.</summary>
    public static void AchievementShow(int id)
    {
        var data = GameWatch.Instance.Achievement.GetAchievementData(id);
        if (data == null || data.Hide)
            return;
        Instance.ShowOrUpdate(data);
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowAchievementShow.CreateInstance();
        contentPane = UIInfo;
        UIInfo.opaque = false;
        // A notice only; clicks go through to the game.
        UIInfo.touchable = false;
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        var data = (AchievementMgr.AchievementData)objs[0];
        UIInfo.m_n70.url = data.Icon;
        UIInfo.m_Title2.text = TFMgr.Get("获得成就");
        UIInfo.m_title.text = data.Name;
        UIInfo.tooltips = data.Desc;
        UIInfo.m_ShowAni.Play();
        // A second unlock within the time restarts the wait, so every notice is seen in full.
        Timers.inst.Remove(OnTimeUp);
        Timers.inst.Add(KeepTime, 1, OnTimeUp);
    }

    void OnTimeUp(object param)
    {
        Hide();
    }

    protected override void OnHide()
    {
        Timers.inst.Remove(OnTimeUp);
    }
}
