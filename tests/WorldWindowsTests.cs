using Xunit;

/// <summary>The windows the world opens from the map, a thing's commands and the build menu.</summary>
public class WorldWindowsTests
{
    /// <summary>A Player in the beginner world, the first day's teacher come and his talk closed (the camera is free again).</summary>
    static PlayerRun InTheBeginnerWorld()
    {
        var run = new PlayerRun();
        run.IntoTheBeginnerWorld();
        return run;
    }

    [Fact]
    public void DraggedAreasAndWallsShowTheirSizeAtTheMouseAndAStorageAreasFilterWindowKeepsTheKindsTakenOut()
    {
        // The build menu's storage tool, a drag on the map (a look while the button is down), a right
        // click back to selecting, a click on the new area, its filter command; wood taken out, the
        // window closed and opened again; then a wall of the build menu dragged along a line.
        using (var run = InTheBeginnerWorld())
        {
            string held = run.Do("click Wnd_GameMain/buildbnt", "wait 0.5", "click Wnd_GameMain/MainList/List/0", "wait 0.2",
                "drag UI_WorldLayer 900 500 1000 560 hold");
            Assert.Contains("Wnd_TipMouse/title GRichTextField \"2x2\"", held);
            Assert.DoesNotContain("Wnd_TipMouse [", run.Do("drop", "wait 0.5"));
            // A click on a cell selects what lies or walks there first (a disciple, the teacher, a
            // mushroom); the same cell clicked again goes on to the next sort, the storage area at last.
            run.Do("rclick UI_WorldLayer", "wait 0.2", "mouse 950 530");
            run.Until(s => s.Contains("Wnd_GameMain/thinginfo/cmdbnts/2 UI_ThingCMDButton \"仓库筛选\""), 10, "click UI_WorldLayer", "wait 0.3");
            string filter = run.Do("click Wnd_GameMain/thinginfo/cmdbnts/2", "wait 0.3");
            Assert.Contains("Wnd_StorageArea/frame UI_WindowFrame \"仓库的储存类型\"", filter);
            Assert.Contains("Wnd_StorageArea/list/0/title UI_Checkbox \"木材\" selected", filter);
            Assert.Contains("Wnd_StorageArea/list/16/title UI_Checkbox \"食物\" selected", filter);
            string again = run.Do("click Wnd_StorageArea/list/0/title", "click Wnd_StorageArea/frame/n5", "wait 0.3",
                "click Wnd_GameMain/thinginfo/cmdbnts/2", "wait 0.3");
            Assert.Contains("Wnd_StorageArea/list/0/title UI_Checkbox \"木材\"\n", again);
            Assert.Contains("Wnd_StorageArea/all UI_Checkbox \"全部\"\n", again);
            // A wall dragged out along a line in the build menu's build mode: the same tip, gone at the drop.
            string wall = run.Do("click Wnd_StorageArea/frame/n5", "click Wnd_GameMain/buildbnt", "wait 0.3", "click Wnd_GameMain/MainList/ListType/2", "wait 0.3",
                "click Wnd_GameMain/MainList/List/0", "wait 0.3", "drag UI_WorldLayer 900 650 1100 650 hold");
            Assert.Contains("Wnd_GameMain/MainList/List/0 UI_bnt_building \"木墙\" selected", wall);
            Assert.Contains("Wnd_TipMouse/title GRichTextField \"3x1\"", wall);
            Assert.DoesNotContain("Wnd_TipMouse [", run.Do("drop", "wait 0.3"));
        }
    }

    [Fact]
    public void TheBuildMenuPicksABuildingsStuffAndAFinishedTablesProduceWindowQueuesItsRecipe()
    {
        // A right click on the carpenter's table in the build menu opens its stuffs; wood is picked and
        // the table placed. The table is finished through the Lua console (the disciples' building is
        // not this test's), then selected: its produce command opens the window; its recipe is queued twice.
        using (var run = InTheBeginnerWorld())
        {
            string stuffs = run.Do("click Wnd_GameMain/buildbnt", "wait 0.5", "click Wnd_GameMain/MainList/ListType/1", "wait 0.3",
                "rclick Wnd_GameMain/MainList/List/0", "wait 0.3");
            Assert.Contains("Wnd_SelectStuff/frame UI_WindowFrame \"木工台的材料\"", stuffs);
            Assert.Contains("Wnd_SelectStuff/list/0 UI_SelectStuffPopupMenu_item \"任意材料\"", stuffs);
            Assert.Contains("Wnd_SelectStuff/list/1 UI_SelectStuffPopupMenu_item \"木头\"", stuffs);
            // The picked stuff closes the window and the table is laid out in wood, waiting for it (a
            // click on its cell selects what walks or lies there first, the table on a later click).
            run.Do("click Wnd_SelectStuff/list/1", "wait 0.3", "mouse 900 600", "click UI_WorldLayer", "wait 0.3", "rclick UI_WorldLayer", "wait 0.3");
            string laid = run.Until(s => s.Contains("Wnd_GameMain/thinginfo/n12 GRichTextField \"木工台\""), 10, "click UI_WorldLayer", "wait 0.3");
            Assert.DoesNotContain("Wnd_SelectStuff [", laid);
            Assert.Contains("x10 木头", laid);
            run.Do("key LeftControl+F8", "type Wnd_ConsoleWindow/n119/title world:GetSelectThing():BuildFinish(false)",
                "click Wnd_ConsoleWindow/DO", "key LeftControl+F8", "wait 0.5");
            run.Until(s => s.Contains("Wnd_GameMain/thinginfo/cmdbnts/1 UI_ThingCMDButton \"生产\""), 10, "click UI_WorldLayer", "wait 0.3");
            string produce = run.Do("click Wnd_GameMain/thinginfo/cmdbnts/1", "wait 0.3");
            Assert.Contains("Wnd_BuildingProduce/frame UI_WindowFrame \"木工台\"", produce);
            Assert.Contains("Wnd_BuildingProduce/SelectList/0 UI_ThingSelectItem \"木料\"", produce);
            Assert.DoesNotContain("Wnd_BuildingProduce/Plist/0 ", produce);
            string queued = run.Do("click Wnd_BuildingProduce/SelectList/0", "click Wnd_BuildingProduce/SelectList/0", "wait 0.3");
            Assert.Contains("Wnd_BuildingProduce/Plist/0 UI_ThingSelectItem \"木料\"", queued);
            Assert.Contains("Wnd_BuildingProduce/Plist/1 UI_ThingSelectItem \"木料\"", queued);
            Assert.Equal(0, run.End().ExitCode);
        }
    }
}
