using System.IO;
using Xunit;

/// <summary>Issue 11: the windows the world opens from the map, a thing's commands and the build menu.</summary>
public class WorldWindowsTests
{
    static PlayerRun InTheBeginnerWorld(params string[] commands)
    {
        var run = new PlayerRun();
        Directory.CreateDirectory(run.UserFolder);
        File.WriteAllText(Path.Combine(run.UserFolder, "PlayerPrefs.txt"), "i\tTeach\t1\n");
        var all = new System.Collections.Generic.List<string> { "wait 6", "click Wnd_MainMenu/n64", "wait 5", "click Wnd_NpcGentrate/entergame", "wait 8" };
        all.AddRange(commands);
        return run.Run("-st", all.ToArray());
    }

    [Fact]
    public void ADraggedStorageAreaShowsItsSizeAtTheMouseAndItsFilterWindowKeepsTheKindsTakenOut()
    {
        // The build menu's storage tool, a drag on the map (a look while the button is down), a right
        // click back to selecting, a click on the new area, its filter command; wood taken out, the
        // window closed and opened again.
        using (var run = InTheBeginnerWorld("click Wnd_GameMain/buildbnt", "wait 0.5", "click Wnd_GameMain/MainList/List/0", "wait 0.2",
            "drag UI_WorldLayer 900 500 1000 560 hold", "show", "drop", "wait 0.5", "show",
            "rclick UI_WorldLayer", "wait 0.2", "mouse 950 530", "click UI_WorldLayer", "wait 0.5",
            "click Wnd_GameMain/thinginfo/cmdbnts/2", "wait 0.3", "show",
            "click Wnd_StorageArea/list/0/title", "click Wnd_StorageArea/frame/n5", "wait 0.3",
            "click Wnd_GameMain/thinginfo/cmdbnts/2", "wait 0.3", "show"))
        {
            string[] screens = run.Output.Split("\n--\n");
            Assert.True(screens.Length >= 4, run.Output);
            Assert.Contains("Wnd_TipMouse/title GRichTextField \"2x2\"", screens[0]);
            Assert.DoesNotContain("Wnd_TipMouse [", screens[1]);
            Assert.Contains("Wnd_GameMain/thinginfo/cmdbnts/2 UI_ThingCMDButton \"仓库筛选\"", screens[2]);
            Assert.Contains("Wnd_StorageArea/frame UI_WindowFrame \"仓库的储存类型\"", screens[2]);
            Assert.Contains("Wnd_StorageArea/list/0/title UI_Checkbox \"木材\" selected", screens[2]);
            Assert.Contains("Wnd_StorageArea/list/16/title UI_Checkbox \"食物\" selected", screens[2]);
            Assert.Contains("Wnd_StorageArea/list/0/title UI_Checkbox \"木材\"\n", screens[3]);
            Assert.Contains("Wnd_StorageArea/all UI_Checkbox \"全部\"\n", screens[3]);
        }
    }
}
