using Xunit;

/// <summary>Job 11: the developer tools. At the menu the console opens; typed Lua runs only in a world.</summary>
public class DevToolsTests
{
    [Fact]
    public void CtrlF8OpensTheConsoleWhichRunsItsReloadAndRefusesLuaOutsideAWorld()
    {
        using (var run = new PlayerRun().Run("-st",
            "wait 6",
            "key LeftControl+F8",
            "type Wnd_ConsoleWindow/n119/title world:ShowMsgBox(\"hi\", \"Lua\")",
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
}
