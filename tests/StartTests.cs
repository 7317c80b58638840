using Xunit;

/// <summary>Job 1: the launcher argument, GameWatch's waking, the main menu and its buttons.</summary>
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
            Assert.Contains("经典模式需要先完成基础教学才能解锁", run.Output.Substring(run.Output.IndexOf("--") + 2));
        }
    }

    [Fact]
    public void WithoutALauncherArgumentTheGameQuitsBeforeTheMenu()
    {
        using (var run = new PlayerRun().Run(null, "show"))
        {
            Assert.Equal(0, run.ExitCode);
            Assert.DoesNotContain("Wnd_MainMenu", run.Output);
        }
    }
}
