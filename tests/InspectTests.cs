using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Inspecting things and people, and cultivation.</summary>
public class InspectTests
{
    /// <summary>A player past the tutorial starts a beginner game, enters the world and clicks the first disciple's head.</summary>
    static PlayerRun InTheWorldWithTheFirstDiscipleSelected(params string[] after)
    {
        var run = new PlayerRun();
        run.TutorialSeen();
        var commands = new List<string> { "wait 6", "click Wnd_MainMenu/n64", "wait 3", "click Wnd_NpcGentrate/entergame", "wait 3", "click Wnd_GameMain/lisNpcs/0" };
        commands.AddRange(after);
        return run.Run("-st", commands.ToArray());
    }

    static string[] Screens(string output)
    {
        return output.Split("\n--\n");
    }

    [Fact]
    public void ASelectedDisciplesInfoWindowShowsTheirNameHealthBarsAndEquipmentAndABarShowsItsTip()
    {
        using (var run = InTheWorldWithTheFirstDiscipleSelected("show", "click Wnd_GameMain/thinginfo/NpcInfoBnts/0", "show", "click Wnd_NpcInfo/NpcInfoBnts/1", "show",
            "click Wnd_NpcInfo/NpcInfoBnts/2", "hover Wnd_NpcInfo/Heath/n120/1", "wait 0.2", "show", "click Wnd_NpcInfo/NpcInfoBnts/4", "show"))
        {
            string[] screens = Screens(run.Output);
            Assert.True(screens.Length >= 5, run.Output);
            string head = Regex.Match(screens[0], "^Wnd_GameMain/lisNpcs/0 UI_Bnt_NpcHead \"([^\"]+)\"", RegexOptions.Multiline).Groups[1].Value;
            Assert.NotEmpty(head);
            // The thing panel shows the person picked, with the buttons of the person's pages.
            Assert.Contains("Wnd_GameMain/thinginfo/n12 GRichTextField \"" + head + "\"", screens[0]);
            Assert.DoesNotContain("Wnd_NpcInfo [", screens[0]);
            // The resource tree beside it: one row a group, seven groups.
            Assert.Contains("Wnd_GameMain/resfull/n76/6 UI_ResTreeNode", screens[0]);
            Assert.DoesNotContain("Wnd_GameMain/resfull/n76/7 ", screens[0]);

            Assert.Contains("Wnd_NpcInfo/frame UI_WindowFrame \"" + head + "\"", screens[1]);
            Assert.Contains("Wnd_NpcInfo/NpcInfoBnts/0 GButton \"信息\" selected", screens[1]);
            Assert.Matches("Wnd_NpcInfo/NpcInfo/n99/0 UI_FeatureItem \"[^\"]+\"", screens[1]);

            Assert.Contains("Wnd_NpcInfo/NpcInfoBnts/1 GButton \"心情\" selected", screens[2]);
            Assert.Contains("Wnd_NpcInfo/n116/n77/0 UI_InfoListItem \"基本期望-10\"", screens[2]);

            // The health page's body-function bars; the pointer resting on one shows its tip.
            Assert.Contains("Wnd_NpcInfo/Heath/n120/1 UI_JinengProgressBar value=100/100", screens[3]);
            Assert.Contains("Wnd_NpcInfo/Heath/n120/1/text GTextField \"意识\"", screens[3]);
            Assert.Matches("tooltips/title GTextField \"意识\\(100 ?%\\)", screens[3]);
            // The equipment page shows what the person fights with.
            Assert.Contains("Wnd_NpcInfo/equpt/Weapon UI_Bnt_EquipItem \"拳头\"", screens[4]);
        }
    }

    [Fact]
    public void ADiscipleRaisedThroughTheConsoleShowsRealmStageAndGongOnThePracticePageWhichOpensGongAndSkillTree()
    {
        using (var run = InTheWorldWithTheFirstDiscipleSelected("show", "click Wnd_GameMain/lisNpcs/0",
            "key LeftControl+F8",
            "type Wnd_ConsoleWindow/n119/title world:GetSelectThing().PropertyMgr.Practice:Up2Disciple(\"Gong_1_Shui\", 0) " +
            "world:GetSelectThing():AddMemery(\"[color=#FF0000]甲[/color]遇见了[color=#00FF00]乙[/color]\", 0)",
            "click Wnd_ConsoleWindow/DO",
            "key LeftControl+F8",
            "click Wnd_GameMain/thinginfo/NpcInfoBnts/3", "wait 0.5", "show",
            "click Wnd_NpcInfo/Practice/gongname", "show",
            "click Wnd_SelectGongs2/n59", "click Wnd_NpcInfo/Practice/n249", "show"))
        {
            string[] screens = Screens(run.Output);
            Assert.True(screens.Length >= 3, run.Output);
            string head = Regex.Match(screens[0], "^Wnd_GameMain/lisNpcs/0 UI_Bnt_NpcHead \"([^\"]+)\"", RegexOptions.Multiline).Groups[1].Value;
            Assert.Contains("Wnd_GameMain/thinginfo/lvl GRichTextField \"无\"", screens[0]);

            // Up2Disciple: the realm of the first stage, the stage's progress, the school's gong.
            Assert.Contains("Wnd_GameMain/thinginfo/lvl GRichTextField \"练气期\"", screens[1]);
            Assert.Contains("Wnd_NpcInfo/NpcInfoBnts/3 GButton \"修行\" selected", screens[1]);
            Assert.Contains("Wnd_NpcInfo/Practice/stagename UI_Button \"练气初期\"", screens[1]);
            Assert.Contains("Wnd_NpcInfo/Practice/nextstage UI_Button \"练气中期\"", screens[1]);
            Assert.Contains("Wnd_NpcInfo/Practice/n126 GTextField \"0/100\"", screens[1]);
            Assert.Contains("Wnd_NpcInfo/Practice/gongname UI_Button \"水玄诀\"", screens[1]);
            // A memory coloured as the stories colour names shows over the head of the disciple (whom the second
            // click on the head has centred) as its words alone.
            Assert.Contains("Wnd_DialogboxWindow/n1 GRichTextField \"甲遇见了乙\"", screens[1]);

            // The gong's name opens the gong window on the disciple's gong.
            Assert.Contains("Wnd_SelectGongs2/title GTextField \"" + head + "的功法\"", screens[2]);
            Assert.Matches("Wnd_SelectGongs2/list/\\d+ UI_ThingSelectItem \"水玄诀\" selected", screens[2]);

            // The practice page's button opens the disciple's skill tree with their five work skills.
            Assert.True(screens.Length >= 4, run.Output);
            Assert.Contains("Wnd_SkillTree/frame UI_WindowFrame \"秘籍参悟(" + head + ")\"", screens[3]);
            Assert.Matches("Wnd_SkillTree/workskill/4 UI_BntSkillTree \"[^\"]+\\(\\d+\\)\"", screens[3]);
        }
    }

    [Fact]
    public void TheAchievementsOfTheMenuListTheShownOnesAndCountEveryOne()
    {
        using (var run = new PlayerRun().Run("-st", "click Wnd_MainMenu/n36", "show"))
        {
            // Twenty-six achievements in the table, the fourth hidden until unlocked: twenty-five listed
            // by number, the hidden one skipped, the title counts all twenty-six.
            Assert.Contains("Wnd_Achievement/frame UI_WindowFrame \"成就 (0/26)\"", run.Output);
            Assert.Contains("Wnd_Achievement/n36/2 UI_AchievementBnt \"画符百张\"", run.Output);
            Assert.Contains("Wnd_Achievement/n36/3 UI_AchievementBnt \"神兵化铁\"", run.Output);
            Assert.Contains("Wnd_Achievement/n36/24 UI_AchievementBnt \"妖兽成精\"", run.Output);
            Assert.DoesNotContain("Wnd_Achievement/n36/25 ", run.Output);
            Assert.DoesNotContain("夺舍重生", run.Output);
            Assert.Contains("Wnd_Achievement/n32/0 UI_GodCount \"飞升：0人\"", run.Output);
        }
    }
}
