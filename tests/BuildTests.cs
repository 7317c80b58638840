using System;
using System.IO;
using Xunit;

/// <summary>Issue 10: a build order. A building placed from the build menu gets its wood brought by a disciple and is built.</summary>
public class BuildTests
{
    [Fact]
    public void ADiscipleBringsTheWoodToAPlacedCarpentersTableAndBuildsIt()
    {
        using (var run = new PlayerRun())
        {
            // The beginner's start is open once the tutorial has been seen.
            Directory.CreateDirectory(run.UserFolder);
            File.WriteAllText(Path.Combine(run.UserFolder, "PlayerPrefs.txt"), "i\tTeach\t1\n");
            run.Start("-st");
            // The settings' threading off (the orders are then looked over in step with the frames).
            run.Do("wait 6", "click Wnd_MainMenu/n12", "click Wnd_Setting/n129", "click Wnd_Setting/frame/n5", "click Wnd_Message/frame/n5",
                "click Wnd_MainMenu/n64", "wait 5", "click Wnd_NpcGentrate/entergame", "wait 11");
            Until(run, s => s.Contains("Wnd_TalkPanel ["), 20, "wait 0.5");
            // The carpenter's table of the build menu placed with a click, then selected (a click on
            // its cell selects what walks or lies there first, the table on a later click): it waits
            // for ten wood.
            run.Do("click Wnd_TalkPanel/desc", "wait 2.5", "click Wnd_GameMain/buildbnt", "wait 0.5", "click Wnd_GameMain/MainList/ListType/1", "wait 0.3",
                "click Wnd_GameMain/MainList/List/0", "wait 0.3", "mouse 900 600", "click UI_WorldLayer", "wait 0.3", "rclick UI_WorldLayer", "wait 0.3");
            string laid = Until(run, s => s.Contains("Wnd_GameMain/thinginfo/n12 GRichTextField \"木工台\""), 10, "click UI_WorldLayer", "wait 0.3");
            Assert.Contains("x10 木头", laid);
            // A disciple carries the start's wood to it, then builds it (the head list shows what each one does).
            Until(run, s => s.Contains("/n11 GTextField \"搬运:木头\""), 120, "wait 0.25");
            Until(run, s => s.Contains("/n11 GTextField \"(建造)建造:木工台"), 240, "wait 0.25");
            // The table stands finished: selected again, it waits for nothing and offers its produce command.
            string built = Until(run, s => s.Contains("Wnd_GameMain/thinginfo/cmdbnts/1 UI_ThingCMDButton \"生产\""), 60, "wait 1", "click UI_WorldLayer", "wait 0.3");
            Assert.DoesNotContain("等待物品", built);
            Assert.Equal(0, run.End().ExitCode);
        }
    }

    /// <summary>Does the step until the screen shows what is sought, at most so many times.</summary>
    private static string Until(PlayerRun run, Func<string, bool> seen, int tries, params string[] step)
    {
        string screen = run.Do(step);
        for (int i = 1; i < tries && !seen(screen); i++)
            screen = run.Do(step);
        Assert.True(seen(screen), PlayerRun.Tail(screen));
        return screen;
    }
}
