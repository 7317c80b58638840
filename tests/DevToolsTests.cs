using System.IO;
using Xunit;

/// <summary>The developer tools. Ctrl+F8 opens the Lua console; typed Lua runs only in a world.</summary>
public class DevToolsTests
{
    [Fact]
    public void InAWorldTheConsoleRunsTypedLuaAndShowsWhatItPrints()
    {
        using (var run = new PlayerRun())
        {
            // The tutorial button unlocks the beginner mode, which starts a world on a fixed seed.
            run.TutorialSeen();
            run.Run("-st",
                "wait 6",
                "click Wnd_MainMenu/n64",
                "wait 5",
                "click Wnd_NpcGentrate/entergame",
                "wait 3",
                "key LeftControl+F8",
                "type Wnd_ConsoleWindow/n119/title print('hello from lua', 1 + 2) world:ShowMsgBox('a box from lua', 'Lua')",
                "click Wnd_ConsoleWindow/DO",
                "show");
            Assert.Contains("Wnd_GameMain [Wnd_GameMain]", run.Output);
            string log = run.Output.Substring(run.Output.IndexOf("Wnd_ConsoleWindow/context/title"));
            Assert.Contains("hello from lua\t3", log.Substring(0, log.IndexOf('\n')));
            Assert.Contains("Wnd_Message/text GTextField \"a box from lua\"", run.Output);
        }
    }

    [Fact]
    public void TheSystemMenuFilesABugReportAndTakesAScreenshotIntoTheUserFolder()
    {
        using (var run = new PlayerRun())
        {
            // A player who has done the tutorial once starts the beginner mode.
            run.TutorialSeen();
            run.Run("-st",
                "wait 6",
                "click Wnd_MainMenu/n64",
                "wait 5",
                "click Wnd_NpcGentrate/entergame",
                "wait 3",
                "click Wnd_GameMain/MainMenu/4",
                "click PopupMenu/list/1",
                "type Wnd_Bug/n98 The sky is green",
                "type Wnd_Bug/n97 It should be blue.",
                "type Wnd_Bug/nLIanxi me@example.org",
                "click Wnd_Bug/n99",
                "wait 2",
                "click Wnd_GameMain/MainMenu/4",
                "click PopupMenu/list/0",
                "click Wnd_Camera/n130",
                "wait 1",
                "show");
            Assert.Contains("问题已提交，感谢您的反馈！", run.Output);
            string[] reports = Directory.GetFiles(Path.Combine(run.UserFolder, "BugReports"), "*.txt");
            string report = File.ReadAllText(Assert.Single(reports));
            Assert.Contains("Summary: The sky is green", report);
            Assert.Contains("Description: It should be blue.", report);
            Assert.Contains("Contacts: me@example.org", report);
            Assert.Single(Directory.GetFiles(Path.Combine(run.UserFolder, "ScreenShot"), "*.jpg"));
            Assert.Contains("截图已经保存到", run.Output);
        }
    }

    [Fact]
    public void AtTheMenuTheConsoleReloadsThingsAndRefusesLua()
    {
        using (var run = new PlayerRun().Run("-st",
            "wait 6",
            "key LeftControl+F8",
            "type Wnd_ConsoleWindow/n119/title print('hi')",
            "click Wnd_ConsoleWindow/DO",
            "click Wnd_ConsoleWindow/function/1",
            "show",
            "key LeftControl+F8",
            "show"))
        {
            string[] screens = run.Output.Split("\n--");
            Assert.True(screens.Length >= 3, run.Output);
            string open = screens[0], closed = screens[1];
            Assert.Contains("Wnd_ConsoleWindow/function/1 UI_ConsoleBtn \"重载Thing\"", open);
            string log = open.Substring(open.IndexOf("Wnd_ConsoleWindow/context/title"));
            Assert.Contains("游戏中才能执行Lua", log);
            Assert.Contains("Load ThingDefs Count:", log);
            Assert.Contains("成功！", log);
            Assert.DoesNotContain("Wnd_ConsoleWindow [", closed);
        }
    }

    [Fact]
    public void InTheSandboxTheGMMenuListsItemsAndDropsOneOnTheMap()
    {
        using (var run = new PlayerRun().Start("-st"))
        {
            // The tutorial unlocks the sandbox; its world opens with the build mode's menu, whose item
            // generator opens the GM menu on the plain items.
            run.Do(PlayerRun.TutorialThenBackToTheMenu);
            run.Do("click Wnd_MainMenu/n67", "click Wnd_MainMenu/n17");
            run.Until(s => s.Contains("Wnd_GameMain/buildmenulist/3 GButton \"生成物品\""), 20, "wait 1");
            string menu = run.Do("click Wnd_GameMain/buildmenulist/3", "wait 0.5");
            Assert.Contains("Wnd_GM/n53/0 GButton \"普通物品\"", menu);
            Assert.Contains("Wnd_GM/n54/0 GButton \"木头\"", menu);
            // A click drops the item on the map and selects it.
            string dropped = run.Do("click Wnd_GM/n54/0", "wait 0.5");
            Assert.Contains("Wnd_GameMain/thinginfo/n12 GRichTextField \"木头\"", dropped);
            Assert.Equal(0, run.End().ExitCode);
        }
    }

    [Fact]
    public void AReplayOfAnEarlierGamePlacesItsBuildOrderAgain()
    {
        using (var recorded = new PlayerRun())
        using (var replayed = new PlayerRun())
        {
            // A build order given in one game (the carpenter's table placed, then the build mode left with a
            // right click) is recorded and written as the last replay when the game ends.
            string[] placeTheTable = { "click Wnd_GameMain/buildbnt", "wait 0.5", "click Wnd_GameMain/MainList/ListType/1", "wait 0.3",
                "click Wnd_GameMain/MainList/List/0", "wait 0.3", "mouse 900 600", "click UI_WorldLayer", "wait 0.3", "rclick UI_WorldLayer", "wait 0.3" };
            recorded.IntoTheBeginnerWorld();
            recorded.Do(placeTheTable);
            Assert.Equal(0, recorded.End().ExitCode);
            string replay = Path.Combine(recorded.UserFolder, "saves", "replays", "Last.replay");
            Assert.True(File.Exists(replay), Path.Combine(recorded.UserFolder, "saves"));

            // The next game, started with that replay, gives the same order by itself at the same time.
            replayed.ReplayFile = replay;
            replayed.IntoTheBeginnerWorld();
            string log = Path.Combine(replayed.UserFolder, "Player.log");
            replayed.Until(s => File.ReadAllText(log).Contains("Replay finished"), 60, "wait 1");
            // A disciple goes to build the table (the head list shows what each one does).
            replayed.Until(s => s.Contains("/n11 GTextField \"(建造)建造:木工台"), 240, "wait 0.25");
            Assert.Equal(0, replayed.End().ExitCode);
        }
    }
}
