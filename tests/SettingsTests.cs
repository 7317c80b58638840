using System.IO;
using Xunit;

/// <summary>Settings kept across starts, and back to the menu, the quit confirmation and settings saved on the way out.</summary>
public class SettingsTests
{
    [Fact]
    public void SettingsChosenOnTheMenuAndInAWorldAreKeptOnTheNextStart()
    {
        using (var run = TutorialDone())
        {
            // On the menu, then in a world (its system menu's "系统设置"); the world's quit, confirmed.
            run.Run("-st",
                "wait 6",
                "click Wnd_MainMenu/n12",
                "type Wnd_Setting/music 80",
                "type Wnd_Setting/uiscale 70",
                "type Wnd_Setting/save 30",
                "click Wnd_Setting/n118",
                "type Wnd_Setting/n119 5倍速",
                "type Wnd_Setting/n135 境界",
                "type Wnd_Setting/n124 优美",
                "click Wnd_Setting/frame/n5",
                "type Wnd_MainMenu/LagSelect en",
                "click Wnd_MainMenu/n64", "wait 3", "click Wnd_NpcGentrate/entergame", "wait 8", "click Wnd_GameMain/MainMenu/4",
                "click PopupMenu/list/4",
                "click Wnd_Setting/n121",
                "click Wnd_Setting/frame/n5",
                "quit",
                "click Wnd_Message/n30");
            Assert.Equal(0, run.ExitCode);

            // The resolution is chosen outside a world; the game asks for a restart and quits.
            run.Run("-st", "wait 6", "click Wnd_MainMenu/n12", "show", "type Wnd_Setting/n113 1280×720", "click Wnd_Setting/frame/n5",
                "click Wnd_Message/frame/n5", "show");
            Assert.Equal(0, run.ExitCode);
            string[] screens = run.Output.Split("--\n");
            string shown = screens[0];
            Assert.Contains("Wnd_Setting/music UI_SliderH value=80/100", shown);
            Assert.Contains("Wnd_Setting/uiscale UI_SliderH value=70/100", shown);
            Assert.Contains("Wnd_Setting/save UI_SliderH value=30/100", shown);
            Assert.Contains("Wnd_Setting/n118 UI_Checkbox selected", shown);
            Assert.Contains("Wnd_Setting/n119 UI_ComboBox \"5倍速\"", shown);
            Assert.Contains("Wnd_Setting/n135 UI_ComboBox \"境界\"", shown);
            Assert.Contains("Wnd_Setting/n124 UI_ComboBox \"优美\"", shown);
            Assert.Contains("Wnd_Setting/n121 UI_Checkbox selected", shown);
            Assert.Contains("Wnd_MainMenu/LagSelect UI_FlagSelect \"en\" value=en", shown);
            // The autosave label comes from the English dictionary now.
            Assert.Contains("Wnd_Setting/n111 GTextField \"30 min\"", shown);
            Assert.Equal(2, screens.Length);

            run.Run("-st", "click Wnd_MainMenu/n12", "show");
            Assert.Contains("Wnd_Setting/n113 UI_ComboBox \"1280×720\"", run.Output);

            // A language.txt holding the language's line alone, no dictionary or UI file lines.
            File.WriteAllText(Path.Combine(run.UserFolder, "language.txt"), "en");
            run.Run("-st", "wait 6", "show");
            Assert.Contains("Wnd_MainMenu/LagSelect UI_FlagSelect \"en\" value=en", run.Output);
        }
    }

    /// <summary>A player who has done the tutorial once (its flag unlocks the beginner start).</summary>
    static PlayerRun TutorialDone()
    {
        var run = new PlayerRun();
        run.TutorialSeen();
        return run;
    }

    /// <summary>Into a beginner world, some 14 s in (the teacher has landed and talks), and its system menu (the game screen's last main button).</summary>
    static readonly string[] IntoTheWorldsSystemMenu =
    {
        "wait 6", "click Wnd_MainMenu/n64", "wait 3", "click Wnd_NpcGentrate/entergame", "wait 14", "click Wnd_GameMain/MainMenu/4",
    };

    static string[] Then(params string[] more)
    {
        var all = new System.Collections.Generic.List<string>(IntoTheWorldsSystemMenu);
        all.AddRange(more);
        return all.ToArray();
    }

    [Fact]
    public void AHotkeyRebindingIsKeptOnTheNextStart()
    {
        using (var run = TutorialDone())
        {
            // The system menu's "自定义快捷键"; the first action's second key becomes I.
            run.Run("-st", Then("click PopupMenu/list/3", "click Wnd_InputPanel/n1/0/n3/0/n19", "key I", "wait 0.2", "click Wnd_InputPanel/CloseBtn"));
            run.Run("-st", Then("click PopupMenu/list/3", "show"));
            Assert.Contains("Wnd_InputPanel/n1/0/n3/0/n9 GTextField \"镜头上移\"", run.Output);
            Assert.Contains("Wnd_InputPanel/n1/0/n3/0/n18/title GTextField \"W\"", run.Output);
            Assert.Contains("Wnd_InputPanel/n1/0/n3/0/n19/title GTextField \"I\"", run.Output);
        }
    }

    [Fact]
    public void BackToTheMenuFromAWorldASecondGameThenQuitAsksFirstAndConfirmingEndsTheGameWithTheSettingsSaved()
    {
        using (var run = TutorialDone())
        {
            // The system menu's "返回主菜单", confirmed; a quit asked and refused on the menu, a second game, its quit confirmed.
            run.Run("-st", Then(
                "show",
                "click PopupMenu/list/5",
                "show",
                "click Wnd_Message/n30",
                "wait 1",
                "click Wnd_MainMenu/n12",
                "type Wnd_Setting/voice 20",
                "quit",
                "show",
                "click Wnd_Message/n31",
                "show",
                "click Wnd_Setting/frame/n5",
                "click Wnd_MainMenu/n64", "wait 3", "click Wnd_NpcGentrate/entergame", "wait 15",
                "show",
                "quit",
                "click Wnd_Message/n30",
                "show"));
            Assert.Equal(0, run.ExitCode);
            string[] screens = run.Output.Split("--\n");
            // The first world; it asking about going back, the quit question, the game still running after "no";
            // the second world; nothing after "yes".
            Assert.Equal(6, screens.Length);
            Assert.Contains("Wnd_MessageBox [", screens[0]);
            Assert.Contains("Wnd_GameMain [", screens[1]);
            Assert.Contains("Wnd_Message/text GTextField \"返回主菜单将会丢失所有未保存的进度，确定要返回吗？\"", screens[1]);
            Assert.DoesNotContain("Wnd_GameMain [", screens[2]);
            Assert.Contains("Wnd_MainMenu [", screens[2]);
            Assert.Contains("Wnd_Message/text GTextField \"是否确定退出游戏\"", screens[2]);
            Assert.DoesNotContain("Wnd_Message [", screens[3]);
            Assert.Contains("Wnd_Setting [", screens[3]);
            // The second game has its own game screen, with the message box its start shows.
            Assert.Contains("Wnd_GameMain [", screens[4]);
            Assert.Contains("Wnd_MessageBox [", screens[4]);
            Assert.Equal("", screens[5].Trim());
            // The first world is left while its teacher talks, and the game's log tells of no fault from
            // his talk; the second world's teacher talks.
            Assert.Contains("Wnd_TalkPanel [", screens[1]);
            Assert.Contains("Wnd_TalkPanel [", screens[4]);
            Assert.DoesNotContain("at Wnd_TalkPanel.", File.ReadAllText(Path.Combine(run.UserFolder, "Player.log")));

            run.Run("-st", "click Wnd_MainMenu/n12", "show");
            Assert.Contains("Wnd_Setting/voice UI_SliderH value=20/100", run.Output);
        }
    }
}
