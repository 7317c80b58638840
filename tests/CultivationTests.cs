using System.Text.RegularExpressions;
using Xunit;

/// <summary>Job 7: cultivation.</summary>
public class CultivationTests
{
    /// <summary>The Lua console fills the first disciple's foundation; the practice page then offers to take them in.</summary>
    static readonly string[] FoundationFilled =
    {
        "click Wnd_GameMain/lisNpcs/0", "key LeftControl+F8", "type Wnd_ConsoleWindow/n119/title world:GetSelectThing().PropertyMgr.Practice:AddZhuJi(25000)",
        "click Wnd_ConsoleWindow/DO", "key LeftControl+F8", "click Wnd_GameMain/thinginfo/NpcInfoBnts/3", "wait 0.5",
    };

    [Fact]
    public void AnOuterDiscipleWithFullFoundationBecomesADiscipleOfTheGongPickedOnThePracticePage()
    {
        using (var run = new PlayerRun())
        {
            run.IntoTheBeginnerWorld();
            string page = run.Do(FoundationFilled);
            Assert.Contains("Wnd_NpcInfo/Practice/prank GTextField \"无\"", page);
            string head = Regex.Match(page, "^Wnd_GameMain/lisNpcs/0 UI_Bnt_NpcHead \"([^\"]+)\"", RegexOptions.Multiline).Groups[1].Value;

            // n149 opens the school's gongs for the person; the gong picked, they sit and feel heaven and earth.
            string gongs = run.Do("click Wnd_NpcInfo/Practice/n149");
            Assert.Contains("Wnd_SelectGongs2/title GTextField \"" + head + "的功法\"", gongs);
            string gong = Regex.Match(gongs, "^Wnd_SelectGongs2/list/0 UI_ThingSelectItem \"([^\"]+)\"", RegexOptions.Multiline).Groups[1].Value;
            Assert.NotEmpty(gong);
            Assert.DoesNotContain("Wnd_SelectGongs2 [", run.Do("click Wnd_SelectGongs2/list/0", "wait 1"));

            run.Until(s => s.Contains("Wnd_GameMain/thinginfo/lvl GRichTextField \"练气期\""), 10, "wait 5");
            string disciple = run.Do("click Wnd_GameMain/thinginfo/NpcInfoBnts/3", "wait 0.5");
            Assert.Contains("Wnd_NpcInfo/Practice/gongname UI_Button \"" + gong + "\"", disciple);
            Assert.Contains("Wnd_NpcInfo/Practice/stagename UI_Button \"练气初期\"", disciple);
            run.End();
        }
    }
}
