using System.IO;
using Xunit;

/// <summary>Each window opens from where the game opens it.</summary>
public class WindowsTests
{
    [Fact]
    public void TheMainMenuButtonsOfTheGameOpenTheWorkSchoolAndWorldWindows()
    {
        var run = new PlayerRun();
        run.TutorialSeen();
        using (run.Run("-st", "wait 6", "click Wnd_MainMenu/n64", "wait 3", "click Wnd_NpcGentrate/entergame", "wait 3",
            "click Wnd_GameMain/MainMenu/0", "show", "click Wnd_GameMain/MainMenu/1", "show", "click Wnd_GameMain/MainMenu/2", "show"))
        {
            string[] screens = run.Output.Split("\n--\n");
            Assert.True(screens.Length >= 3, run.Output);
            // Works, School, World: the first three buttons of the main menu.
            Assert.Contains("Wnd_NpcWork/frame UI_WindowFrame \"工作\"", screens[0]);
            Assert.Contains("Wnd_School/frame UI_WindowFrame \"门派\"", screens[1]);
            Assert.Contains("Wnd_World [Wnd_World]", screens[2]);
        }
    }
}
