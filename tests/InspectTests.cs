using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Job 6: inspecting things and people; job 7: cultivation.</summary>
public class InspectTests
{
    /// <summary>A player past the tutorial starts a beginner game, enters the world and clicks the first disciple's head.</summary>
    static PlayerRun InTheWorldWithTheFirstDiscipleSelected(params string[] after)
    {
        var run = new PlayerRun();
        Directory.CreateDirectory(run.UserFolder);
        File.WriteAllText(Path.Combine(run.UserFolder, "PlayerPrefs.txt"), "i\tTeach\t1\n");
        var commands = new List<string> { "wait 6", "click Wnd_MainMenu/n64", "wait 3", "click Wnd_NpcGentrate/entergame", "wait 3", "click Wnd_GameMain/lisNpcs/0" };
        commands.AddRange(after);
        return run.Run("-st", commands.ToArray());
    }

    static string[] Screens(string output)
    {
        return output.Split("\n--\n");
    }

    [Fact]
    public void ASelectedDisciplesInfoWindowShowsTheirNameAndItsPagesSwitch()
    {
        using (var run = InTheWorldWithTheFirstDiscipleSelected("show", "click Wnd_GameMain/thinginfo/NpcInfoBnts/0", "show", "click Wnd_NpcInfo/NpcInfoBnts/1", "show"))
        {
            string[] screens = Screens(run.Output);
            Assert.True(screens.Length >= 3, run.Output);
            string head = Regex.Match(screens[0], "^Wnd_GameMain/lisNpcs/0 UI_Bnt_NpcHead \"([^\"]+)\"", RegexOptions.Multiline).Groups[1].Value;
            Assert.NotEmpty(head);
            // The thing panel shows the person picked, with the buttons of the person's pages.
            Assert.Contains("Wnd_GameMain/thinginfo/n12 GRichTextField \"" + head + "\"", screens[0]);
            Assert.DoesNotContain("Wnd_NpcInfo [", screens[0]);

            Assert.Contains("Wnd_NpcInfo/frame UI_WindowFrame \"" + head + "\"", screens[1]);
            Assert.Contains("Wnd_NpcInfo/NpcInfoBnts/0 GButton \"信息\" selected", screens[1]);
            Assert.Matches("Wnd_NpcInfo/NpcInfo/n99/0 UI_FeatureItem \"[^\"]+\"", screens[1]);

            Assert.Contains("Wnd_NpcInfo/NpcInfoBnts/1 GButton \"心情\" selected", screens[2]);
            Assert.Contains("Wnd_NpcInfo/n116/n77/0 UI_InfoListItem \"基本期望-10\"", screens[2]);
        }
    }

    [Fact]
    public void TheAchievementsOfTheMenuListTheShownOnesAndCountEveryOne()
    {
        using (var run = new PlayerRun().Run("-st", "click Wnd_MainMenu/n36", "show"))
        {
            // Four achievements in the table, the fourth hidden until unlocked: three listed, the title counts all four.
            Assert.Contains("Wnd_Achievement/frame UI_WindowFrame \"成就 (0/4)\"", run.Output);
            Assert.Contains("Wnd_Achievement/n36/2 UI_AchievementBnt \"画符百张\"", run.Output);
            Assert.DoesNotContain("Wnd_Achievement/n36/3 ", run.Output);
            Assert.Contains("Wnd_Achievement/n32/0 UI_GodCount \"飞升：0人\"", run.Output);
        }
    }
}
