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
        var all = new System.Collections.Generic.List<string> { "wait 6", "click Wnd_MainMenu/n64", "wait 5", "click Wnd_NpcGentrate/entergame", "wait 12",
            "click Wnd_TalkPanel/desc", "wait 2.5" };
        all.AddRange(commands);
        return run.Run("-st", all.ToArray());
    }

    [Fact]
    public void DraggedAreasAndWallsShowTheirSizeAtTheMouseAndAStorageAreasFilterWindowKeepsTheKindsTakenOut()
    {
        // The build menu's storage tool, a drag on the map (a look while the button is down), a right
        // click back to selecting, a click on the new area, its filter command; wood taken out, the
        // window closed and opened again; then a wall of the build menu dragged along a line.
        using (var run = InTheBeginnerWorld("click Wnd_GameMain/buildbnt", "wait 0.5", "click Wnd_GameMain/MainList/List/0", "wait 0.2",
            "drag UI_WorldLayer 900 500 1000 560 hold", "show", "drop", "wait 0.5", "show",
            "rclick UI_WorldLayer", "wait 0.2", "mouse 950 530", "click UI_WorldLayer", "wait 0.5",
            "click Wnd_GameMain/thinginfo/cmdbnts/2", "wait 0.3", "show",
            "click Wnd_StorageArea/list/0/title", "click Wnd_StorageArea/frame/n5", "wait 0.3",
            "click Wnd_GameMain/thinginfo/cmdbnts/2", "wait 0.3", "show",
            "click Wnd_StorageArea/frame/n5", "click Wnd_GameMain/buildbnt", "wait 0.3", "click Wnd_GameMain/MainList/ListType/2", "wait 0.3",
            "click Wnd_GameMain/MainList/List/0", "wait 0.3", "drag UI_WorldLayer 900 650 1100 650 hold", "show", "drop", "wait 0.3", "show"))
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
            // A wall dragged out along a line in the build menu's build mode: the same tip, gone at the drop.
            Assert.Contains("Wnd_GameMain/MainList/List/0 UI_bnt_building \"木墙\" selected", screens[4]);
            Assert.Contains("Wnd_TipMouse/title GRichTextField \"3x1\"", screens[4]);
            Assert.DoesNotContain("Wnd_TipMouse [", screens[5]);
        }
    }

    [Fact]
    public void TheBuildMenuPicksABuildingsStuffAndAFinishedTablesProduceWindowQueuesItsRecipe()
    {
        // A right click on the carpenter's table in the build menu opens its stuffs; wood is picked and
        // the table placed. The table is finished through the Lua console (the disciples' building is
        // not this test's), then selected: its produce command opens the window; its recipe is queued twice.
        using (var run = InTheBeginnerWorld("click Wnd_GameMain/buildbnt", "wait 0.5", "click Wnd_GameMain/MainList/ListType/1", "wait 0.3",
            "rclick Wnd_GameMain/MainList/List/0", "wait 0.3", "show",
            "click Wnd_SelectStuff/list/1", "wait 0.3", "mouse 900 600", "click UI_WorldLayer", "wait 0.3",
            "rclick UI_WorldLayer", "wait 0.3", "click UI_WorldLayer", "wait 0.3", "show",
            "key LeftControl+F8", "type Wnd_ConsoleWindow/n119/title world:GetSelectThing():BuildFinish(false)",
            "click Wnd_ConsoleWindow/DO", "key LeftControl+F8", "wait 0.5",
            "click UI_WorldLayer", "wait 0.3", "click Wnd_GameMain/thinginfo/cmdbnts/1", "wait 0.3", "show",
            "click Wnd_BuildingProduce/SelectList/0", "click Wnd_BuildingProduce/SelectList/0", "wait 0.3", "show"))
        {
            string[] screens = run.Output.Split("\n--\n");
            Assert.True(screens.Length >= 4, run.Output);
            Assert.Contains("Wnd_SelectStuff/frame UI_WindowFrame \"木工台的材料\"", screens[0]);
            Assert.Contains("Wnd_SelectStuff/list/0 UI_SelectStuffPopupMenu_item \"任意材料\"", screens[0]);
            Assert.Contains("Wnd_SelectStuff/list/1 UI_SelectStuffPopupMenu_item \"木头\"", screens[0]);
            // The picked stuff closes the window and the table is laid out in wood, waiting for it.
            Assert.DoesNotContain("Wnd_SelectStuff [", screens[1]);
            Assert.Contains("Wnd_GameMain/thinginfo/n12 GRichTextField \"木工台\"", screens[1]);
            Assert.Contains("x10 木头", screens[1]);
            Assert.Contains("Wnd_GameMain/thinginfo/cmdbnts/1 UI_ThingCMDButton \"生产\"", screens[2]);
            Assert.Contains("Wnd_BuildingProduce/frame UI_WindowFrame \"木工台\"", screens[2]);
            Assert.Contains("Wnd_BuildingProduce/SelectList/0 UI_ThingSelectItem \"木料\"", screens[2]);
            Assert.DoesNotContain("Wnd_BuildingProduce/Plist/0 ", screens[2]);
            Assert.Contains("Wnd_BuildingProduce/Plist/0 UI_ThingSelectItem \"木料\"", screens[3]);
            Assert.Contains("Wnd_BuildingProduce/Plist/1 UI_ThingSelectItem \"木料\"", screens[3]);
        }
    }
}
