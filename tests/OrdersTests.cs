using System;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Job 5: orders on the game screen, the map's touch layer and a disciple's commands.</summary>
public class OrdersTests
{
    [Fact]
    public void ADiscipleOrderedToACellOnTheMapWalksThereAndTheOrderEnds()
    {
        using (var run = new PlayerRun())
        {
            // The first day's teacher lands by the start and clears the tall plants and rocks around him;
            // the camera looks at him once his talk is closed. Two cells right of him is open ground.
            run.IntoTheBeginnerWorld();
            string ordered = run.Do("click Wnd_GameMain/lisNpcs/0", "wait 0.5", "click Wnd_GameMain/thinginfo/moveto",
                "mouse 1176 540", "click UI_WorldLayer", "wait 0.3");
            Assert.DoesNotContain("no such object", ordered);
            Assert.Contains("Wnd_GameMain/cmds/3 UI_cmd_icon \"采矿\"", ordered);
            Assert.Contains("Wnd_GameMain/thinginfo/cmdbnts/0 UI_ThingCMDButton \"跟随\"", ordered);
            // The disciple takes the order once the walk it is on ends, walks, and the order ends.
            const string moving = "Wnd_GameMain/thinginfo/count GTextField \"(移动)";
            Until(run, s => s.Contains(moving), 120, "wait 0.25");
            string last = Until(run, s => !s.Contains(moving), 60, "wait 1");
            Assert.Contains("Wnd_GameMain/thinginfo/count GTextField", last);
            Assert.Equal(0, run.End().ExitCode);
        }
    }

    /// <summary>Does the step until the screen shows what is sought, at most so many times; a miss tells what the selected one did meanwhile.</summary>
    private static string Until(PlayerRun run, Func<string, bool> seen, int tries, params string[] step)
    {
        var doing = new System.Text.StringBuilder();
        string screen = run.Do(step);
        for (int i = 1; i < tries && !seen(screen); i++)
        {
            doing.Append(Regex.Match(screen, @"Wnd_GameMain/thinginfo/count GTextField ""[^""]*""").Value).Append('\n');
            screen = run.Do(step);
        }
        Assert.True(seen(screen), doing + PlayerRun.Tail(screen));
        return screen;
    }
}
