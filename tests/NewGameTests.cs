using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Jobs 3 and 4: a new game from the main menu, and the world it makes running.</summary>
public class NewGameTests
{
    /// <summary>A player who has done the tutorial once (its flag unlocks the other starts) and waits for the menu to load.</summary>
    static PlayerRun StartBeginnerGame(params string[] after)
    {
        var run = new PlayerRun();
        Directory.CreateDirectory(run.UserFolder);
        File.WriteAllText(Path.Combine(run.UserFolder, "PlayerPrefs.txt"), "i\tTeach\t1\n");
        var commands = new System.Collections.Generic.List<string> { "wait 6", "click Wnd_MainMenu/n64", "wait 3" };
        commands.AddRange(after);
        return run.Run("-st", commands.ToArray());
    }

    static string[] Screens(string output)
    {
        return output.Split("\n--\n");
    }

    [Fact]
    public void BeginnerModeMakesAWorldAndItsFirstDisciplesEnterIt()
    {
        using (var run = StartBeginnerGame("show", "click Wnd_NpcGentrate/entergame", "wait 1", "show", "wait 9", "show"))
        {
            string[] screens = Screens(run.Output);
            Assert.Contains("Wnd_NpcGentrate [Wnd_NpcGentrate]", screens[0]);
            int offered = Regex.Matches(screens[0], @"^Wnd_NpcGentrate/n67/\d+ UI_WndBnt_NpcGenerate", RegexOptions.Multiline).Count;
            Assert.True(offered >= 3, screens[0]);

            // The intro caption is shown for 8 seconds before the school starts.
            Assert.Contains("Wnd_GameStartDesc [Wnd_GameStartDesc]", screens[1]);
            Assert.DoesNotContain("Wnd_NpcGentrate [", screens[1]);
            Assert.Contains("Wnd_GameMain [Wnd_GameMain]", screens[2]);
            Assert.DoesNotContain("Wnd_GameStartDesc [", screens[2]);
            int heads = Regex.Matches(screens[2], @"^Wnd_GameMain/lisNpcs/\d+ UI_Bnt_NpcHead", RegexOptions.Multiline).Count;
            Assert.Equal(offered, heads);
        }
    }

    [Fact]
    public void TheGameClockRunsWhileThePlayerWaits()
    {
        using (var run = StartBeginnerGame("click Wnd_NpcGentrate/entergame", "wait 10", "show", "wait 10", "show"))
        {
            string[] screens = Screens(run.Output);
            var clock = new Regex("^Wnd_GameMain/n43 GTextField \"第(\\d+)天 (\\d+):(\\d+)", RegexOptions.Multiline);
            Match before = clock.Match(screens[0]);
            Match after = clock.Match(screens[1]);
            Assert.True(before.Success && after.Success, run.Output);
            int Minutes(Match m) => (int.Parse(m.Groups[1].Value) * 24 + int.Parse(m.Groups[2].Value)) * 60 + int.Parse(m.Groups[3].Value);
            // A day is 600 game seconds, so 10 seconds at speed 1 are 24 minutes on the clock.
            Assert.InRange(Minutes(after) - Minutes(before), 20, 28);
        }
    }
}
