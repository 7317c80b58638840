using System.IO;
using Xunit;

/// <summary>The windows that tell a story or teach: Wnd_TeachMash, Wnd_StorySelect, Wnd_TalkPanel.</summary>
public class StoryWindowsTests
{
    [Fact]
    public void WithAModInstalledTheFirstStartsNoticeLeadsThePlayerToTheModButton()
    {
        using (var run = new PlayerRun())
        {
            string mod = Path.Combine(run.UserFolder, "Mods", "TestMod");
            Directory.CreateDirectory(mod);
            File.WriteAllText(Path.Combine(mod, "Info.json"), "{\"Name\":\"TestMod\",\"DisplayName\":\"Test Mod\",\"Author\":\"me\",\"Desc\":\"A mod\",\"Version\":1.0,\"Tags\":[\"Function\"]}");
            // Past the title screen the update notes show; closing them brings the mod notice,
            // whose OK lays the teaching mask over the menu with the mod button left free.
            run.Run("-st", "wait 6", "click Wnd_MainMenu/n38", "wait 2", "click Wnd_Update/frame/n5", "wait 1", "show",
                "click Wnd_Message/n27", "wait 1", "show", "click Wnd_MainMenu/n46", "wait 1", "show");
            string[] screens = run.Output.Split("\n--\n");
            Assert.Contains("Wnd_Message/text GTextField \"您好，模组管理器已经上线", screens[0]);
            Assert.Contains("Wnd_TeachMash [Wnd_TeachMash]", screens[1]);
            Assert.DoesNotContain("Wnd_Message [", screens[1]);
            Assert.Contains("Wnd_WorkShopUIManager [Wnd_WorkShopUIManager]", screens[2]);
            Assert.DoesNotContain("Wnd_TeachMash", screens[2]);

            // The notice is shown once.
            run.Run("-st", "wait 6", "click Wnd_MainMenu/n38", "wait 2", "show");
            Assert.DoesNotContain("Wnd_Message [", run.Output);
        }
    }

    [Fact]
    public void AStoryWithChoicesPopsUpInAWorldAndThePlayersChoiceGoesBackToIt()
    {
        using (var run = new PlayerRun())
        {
            run.TutorialSeen();
            // A script pops the story the way the game's Lua does; the choices are the player's.
            run.Run("-st", "wait 6", "click Wnd_MainMenu/n64", "wait 5", "click Wnd_NpcGentrate/entergame", "wait 3",
                "key LeftControl+F8",
                "type Wnd_ConsoleWindow/n119/title world:ShowStoryBox('路边有一只受伤的小狐狸。', '小狐狸', {'带回门派', '视而不见'}, function(i) return '选了' .. i end)",
                "click Wnd_ConsoleWindow/DO", "key LeftControl+F8", "wait 1", "show",
                "click Wnd_StorySelect/list/1", "wait 1", "show",
                "click Wnd_StorySelect/list/0", "wait 1", "show",
                "wait 8", "show", "click Wnd_TalkPanel/desc", "wait 3", "show");
            string[] screens = run.Output.Split("\n--\n");
            Assert.Contains("Wnd_StorySelect/frame/title GTextField \"小狐狸\"", screens[0]);
            Assert.Contains("Wnd_StorySelect/desc GRichTextField \"路边有一只受伤的小狐狸。\"", screens[0]);
            Assert.Contains("Wnd_StorySelect/list/0 UI_NormlSelectItem \"带回门派\"", screens[0]);
            Assert.Contains("Wnd_StorySelect/list/1 UI_NormlSelectItem \"视而不见\"", screens[0]);
            // The second choice went back to the script, whose answer replaces the story.
            Assert.Contains("Wnd_StorySelect/desc GRichTextField \"选了1\"", screens[1]);
            Assert.Contains("Wnd_StorySelect/list/0 UI_NormlSelectItem \"确定\"", screens[1]);
            Assert.DoesNotContain("Wnd_StorySelect/list/1 ", screens[1]);
            Assert.DoesNotContain("Wnd_StorySelect", screens[2]);
            Assert.Contains("Wnd_GameMain [Wnd_GameMain]", screens[2]);
            // The first day's mysterious teacher lands and speaks; a click on his words closes them.
            Assert.Contains("Wnd_TalkPanel/title GTextField \"神秘修行者\"", screens[3]);
            Assert.Contains("Wnd_TalkPanel/desc GTextField \"贫道云游至此", screens[3]);
            Assert.DoesNotContain("Wnd_TalkPanel", screens[4]);
        }
    }
}
