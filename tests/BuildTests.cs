using System.Text.RegularExpressions;
using Xunit;

/// <summary>A build order. A building placed from the build menu gets its wood brought by a disciple and is built, also after a save is loaded.</summary>
public class BuildTests
{
    [Fact]
    public void ADiscipleBringsTheWoodToAPlacedCarpentersTableAndBuildsIt()
    {
        using (var run = new PlayerRun())
        {
            run.IntoTheBeginnerWorld();
            // The carpenter's table of the build menu placed with a click, then selected (a click on
            // its cell selects what walks or lies there first, the table on a later click): it waits
            // for ten wood.
            run.Do("click Wnd_GameMain/buildbnt", "wait 0.5", "click Wnd_GameMain/MainList/ListType/1", "wait 0.3",
                "click Wnd_GameMain/MainList/List/0", "wait 0.3", "mouse 900 600", "click UI_WorldLayer", "wait 0.3", "rclick UI_WorldLayer", "wait 0.3");
            string laid = run.Until(s => s.Contains("Wnd_GameMain/thinginfo/n12 GRichTextField \"木工台\""), 10, "click UI_WorldLayer", "wait 0.3");
            Assert.Contains("x10 木头", laid);
            // The table is bound to the hotkey 1 (Ctrl+1; the keys are read on the game's fixed tick, every
            // other frame, so they are pressed in two frames running). A disciple carries the start's wood
            // to it (the head list shows what each one does); meanwhile the game is saved (the system menu's
            // 保存) and ended.
            run.Do("key LeftControl+Alpha1", "key LeftControl+Alpha1");
            run.Until(s => s.Contains("/n11 GTextField \"搬运:木头\""), 120, "wait 0.25");
            run.Do("click Wnd_GameMain/MainMenu/4", "click PopupMenu/list/2", "type Wnd_Save/input 木工台", "click Wnd_Save/n3");
            run.Until(s => s.Contains("Wnd_Message/text GTextField \"存档完毕！\""), 20, "wait 0.5");
            Assert.Equal(0, run.End().ExitCode);
            // A fresh start loads the save (the people's paths open again where they had explored): the
            // carrying goes on, and a disciple builds the table.
            string saves = run.Start("-st").Do("wait 6", "click Wnd_MainMenu/n8");
            string row = Regex.Match(saves, "^Wnd_MainMenu/n22/(\\d+) UI_LoadLable \"木工台\"$", RegexOptions.Multiline).Groups[1].Value;
            run.Do("click Wnd_MainMenu/n22/" + row, "click Wnd_MainMenu/n24");
            run.Until(s => s.Contains("/n11 GTextField \"(建造)建造:木工台"), 240, "wait 0.25");
            // The table stands finished: selected again (the hotkey 1, once the story a build may tell, 动工, is
            // closed), it waits for nothing and offers its produce command.
            string built = run.Until(s => s.Contains("Wnd_GameMain/thinginfo/cmdbnts/1 UI_ThingCMDButton \"生产\""), 60,
                "wait 1", "click Wnd_StorySelect/list/0", "key Alpha1", "key Alpha1");
            Assert.DoesNotContain("等待物品", built);
            Assert.Equal(0, run.End().ExitCode);
        }
    }

}
