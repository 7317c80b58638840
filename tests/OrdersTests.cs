using System.IO;
using Xunit;

/// <summary>Job 5: orders on the game screen, the map's touch layer and a disciple's commands.</summary>
public class OrdersTests
{
    [Fact]
    public void ADiscipleOrderedToACellOnTheMapWalksThereAndTheOrderEnds()
    {
        using (var run = new PlayerRun())
        {
            // The beginner's start is open once the tutorial has been seen.
            Directory.CreateDirectory(run.UserFolder);
            File.WriteAllText(Path.Combine(run.UserFolder, "PlayerPrefs.txt"), "i\tTeach\t1\n");
            var commands = new System.Collections.Generic.List<string> { "wait 6", "click Wnd_MainMenu/n64", "wait 5", "click Wnd_NpcGentrate/entergame", "wait 8",
                "click Wnd_GameMain/lisNpcs/0", "wait 0.5", "click Wnd_GameMain/thinginfo/moveto",
                "mouse 1176 540", "click UI_WorldLayer", "wait 0.3", "show" };
            // A look every second while the disciple finishes the walk it is on and takes the order.
            for (int i = 0; i < 20; i++)
                commands.AddRange(new[] { "wait 1", "show" });
            commands.AddRange(new[] { "wait 30", "show" });
            run.Run("-st", commands.ToArray());
            string[] screens = run.Output.Split("\n--\n");
            Assert.Contains("Wnd_GameMain/cmds/3 UI_cmd_icon \"采矿\"", screens[0]);
            Assert.Contains("Wnd_GameMain/thinginfo/cmdbnts/0 UI_ThingCMDButton \"跟随\"", screens[0]);
            // The disciple takes the order once the walk it is on ends, walks, and the order ends.
            const string moving = "Wnd_GameMain/thinginfo/count GTextField \"(移动)";
            Assert.True(System.Array.Exists(screens, s => s.Contains(moving)), run.Output.Length > 4000 ? run.Output.Substring(run.Output.Length - 4000) : run.Output);
            string last = screens[screens.Length - 2];
            Assert.Contains("Wnd_GameMain/thinginfo/count GTextField", last);
            Assert.DoesNotContain(moving, last);
            Assert.Equal(0, run.ExitCode);
        }
    }
}
