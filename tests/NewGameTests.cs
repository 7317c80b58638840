using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>A new game from the main menu, and the world it makes running.</summary>
public class NewGameTests
{
    /// <summary>A new player who has started the tutorial (it unlocks the other starts) and then the beginner's start.</summary>
    static PlayerRun StartBeginnerGame(params string[] after)
    {
        var run = new PlayerRun();
        var commands = new System.Collections.Generic.List<string>(PlayerRun.TutorialThenBackToTheMenu) { "click Wnd_MainMenu/n64", "wait 3" };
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
            // The beginner's own disciples, by the names the game gives them.
            Assert.Contains("Wnd_NpcGentrate/n67/0 UI_WndBnt_NpcGenerate \"秋思\"", screens[0]);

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

    /// <summary>
    /// A classic game with the map seed typed into the custom difficulty and the lead disciple named
    /// in Wnd_InputNpc, played until the game's first autosave; returns the lead's panel (name,
    /// five values, skills, traits) and the saved world's terrain.
    /// </summary>
    static (string lead, string terrain) ClassicGameOfSeed67890(PlayerRun run, bool tutorialFirst)
    {
        run.Start("-st");
        if (tutorialFirst)
        {
            // A new player's first click: the tutorial, its world opening with the teacher's talk.
            run.Do("wait 6", "click Wnd_MainMenu/n32");
            string tutorial = run.Until(s => s.Contains("Wnd_TalkPanel ["), 30, "wait 0.5");
            Assert.Contains("Wnd_GameMain [Wnd_GameMain]", tutorial);
            Assert.Contains("Wnd_TalkPanel/title GTextField \"神秘修行者\"", tutorial);
            run.Do("click Wnd_TalkPanel/desc", "wait 1", "click Wnd_GameMain/MainMenu/4", "click PopupMenu/list/5", "click Wnd_Message/n30");
        }
        string rolled = run.Do("wait 6", "click Wnd_MainMenu/n6", "click Wnd_Message/n30", "wait 1", "show",
            "click Wnd_GameDIY/n188", "type Wnd_Message/input 67890", "click Wnd_Message/n30", "click Wnd_GameDIY/n175", "wait 5",
            "click Wnd_NpcGentrate/PropertyPanel/n78", "type Wnd_InputNpc/F 林", "type Wnd_InputNpc/L 远山", "click Wnd_InputNpc/ok", "wait 0.5");
        // The custom difficulty's totals, each label at its normal step.
        Assert.Contains("Wnd_GameDIY/n131/txt GTextField \"100 %\"", rolled);
        // The others are named from the race's name tables, not "男人"/"女人".
        Assert.Matches("Wnd_NpcGentrate/n67/1 UI_WndBnt_NpcGenerate \"\\p{IsCJKUnifiedIdeographs}{2,}\"", rolled);
        Assert.DoesNotMatch("Wnd_NpcGentrate/n67/\\d+ UI_WndBnt_NpcGenerate \"[男女]人\"", rolled);
        var lead = new StringBuilder();
        foreach (Match m in Regex.Matches(rolled, "^Wnd_NpcGentrate/PropertyPanel/(name|desc|n80/n9\\d|skills/\\d+|features/\\d+) .*$", RegexOptions.Multiline))
            lead.Append(m.Value).Append('\n');
        Assert.Contains("Wnd_NpcGentrate/PropertyPanel/name GTextField \"林远山\"", lead.ToString());

        string saves = Path.Combine(run.UserFolder, "saves");
        DateTime entered = DateTime.Now;
        string Autosave() => Directory.Exists(saves) ? Directory.GetFiles(saves, "AutoSave*.save").Where(f => File.GetLastWriteTime(f) >= entered).FirstOrDefault() : null;
        run.Do("click Wnd_NpcGentrate/entergame", "click Wnd_Message/n30", "wait 5");
        for (int i = 0; i < 20 && Autosave() == null; i++)
            run.Do("wait 1");
        run.Do("wait 1");
        run.End();
        Assert.True(Autosave() != null, PlayerRun.Tail(run.Output));
        // The save's body after its head and the NUL byte: the world as the game wrote it.
        string body = File.ReadAllText(Autosave(), Encoding.UTF8);
        Match terrain = Regex.Match(body, "\"Terrain\\|F\":.*?\"Ling\\|F\"", RegexOptions.Singleline);
        Assert.True(terrain.Success, PlayerRun.Tail(body));
        return (lead.ToString(), terrain.Value);
    }

    [Fact]
    public void TheTutorialComesFirstThenAClassicGameOfATypedSeedAndANamedLeadIsTheSameWorldEachTime()
    {
        using (var run = new PlayerRun())
        {
            var first = ClassicGameOfSeed67890(run, true);
            // The same player starts the game again and makes the same choices.
            var again = ClassicGameOfSeed67890(run, false);
            Assert.Equal(first.lead, again.lead);
            Assert.True(first.terrain == again.terrain, "the seed 67890 made two terrains");
        }
    }
}
