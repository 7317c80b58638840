using Xunit;

/// <summary>Issue 10: a build order. A building placed from the build menu gets its wood brought by a disciple and is built.</summary>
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
            // A disciple carries the start's wood to it, then builds it (the head list shows what each one does).
            run.Until(s => s.Contains("/n11 GTextField \"搬运:木头\""), 120, "wait 0.25");
            run.Until(s => s.Contains("/n11 GTextField \"(建造)建造:木工台"), 240, "wait 0.25");
            // The table stands finished: selected again, it waits for nothing and offers its produce command.
            string built = run.Until(s => s.Contains("Wnd_GameMain/thinginfo/cmdbnts/1 UI_ThingCMDButton \"生产\""), 60, "wait 1", "click UI_WorldLayer", "wait 0.3");
            Assert.DoesNotContain("等待物品", built);
            Assert.Equal(0, run.End().ExitCode);
        }
    }

}
