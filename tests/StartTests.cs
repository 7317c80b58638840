/*
 * Starts the game with or without a launcher argument and checks the dumped UI. It covers the main
 * menu and the reason a locked mode gives, the update notice that stops showing once seen, and a
 * quiet exit when no launcher argument is passed.
 */
using Xunit;

/// <summary>The launcher argument, GameWatch's waking, the main menu and its buttons.</summary>
public class StartTests
{
    [Fact]
    public void SteamStartShowsTheMainMenuAndALockedModeSaysWhy()
    {
        using (var run = new PlayerRun().Run("-st", "show", "click Wnd_MainMenu/n6", "show"))
        {
            int menu = run.Output.IndexOf("Wnd_MainMenu [Wnd_MainMenu]");
            Assert.True(menu >= 0, run.Output);
            Assert.Contains("Wnd_MainMenu/n32 UI_MainMenuBnt", run.Output);
            // Only the text after the first "--" is searched, so the lock message must come from
            // the click and not from the first dump.
            Assert.Contains("经典模式需要先完成基础教学才能解锁", run.Output.Substring(run.Output.IndexOf("--") + 2));
        }
    }

    [Fact]
    public void TheUpdateNoticeShowsTheNewVersionAndItsNotesOnceSeenItDoesNotComeBack()
    {
        using (var run = new PlayerRun())
        {
            // The first start shows the big update page once, on entering the menu.
            run.Run("-st", "wait 6", "click Wnd_MainMenu/n38", "wait 1", "click Wnd_Update/frame/n5");
            // Second start: the menu's new label must read 1.1, and the update window must carry
            // the version notes.
            run.Run("-st", "wait 6", "click Wnd_MainMenu/n38", "wait 1", "show", "click Wnd_Update/frame/n5");
            Assert.Contains("Wnd_MainMenu/new GTextField \"1.1\"", run.Output);
            Assert.Contains("Wnd_Update/n175 GTextField \"Version 1.1", run.Output);

            // Third start: the label must be hidden and the update window must never open.
            run.Run("-st", "wait 6", "click Wnd_MainMenu/n38", "wait 1", "show");
            Assert.Contains("Wnd_MainMenu/new GTextField hidden \"1.1\"", run.Output);
            Assert.DoesNotContain("Wnd_Update [", run.Output);
        }
    }

    [Fact]
    public void WithoutALauncherArgumentTheGameQuitsBeforeTheMenu()
    {
        using (var run = new PlayerRun().Run(null, "show"))
        {
            // A null launcher argument must end with exit code 0 before any menu is drawn.
            Assert.Equal(0, run.ExitCode);
            Assert.DoesNotContain("Wnd_MainMenu", run.Output);
        }
    }
}
