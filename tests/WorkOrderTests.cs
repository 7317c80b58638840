using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Issue 10: work orders. A harvest ordered on the map is gathered by a disciple and its crop lies on the ground.</summary>
public class WorkOrderTests
{
    [Fact]
    public void AHarvestDraggedOverTheMapIsGatheredAndItsCropLiesOnTheGround()
    {
        using (var run = new PlayerRun())
        {
            // The beginner's start is open once the tutorial has been seen.
            Directory.CreateDirectory(run.UserFolder);
            File.WriteAllText(Path.Combine(run.UserFolder, "PlayerPrefs.txt"), "i\tTeach\t1\n");
            var commands = new System.Collections.Generic.List<string> { "wait 6", "click Wnd_MainMenu/n64", "wait 5", "click Wnd_NpcGentrate/entergame", "wait 8",
                "show", "click Wnd_GameMain/cmds/0", "drag UI_WorldLayer 0 0 1919 1079" };
            // Wild mushrooms grow around the start: the harvest order takes every one on the screen.
            for (int i = 0; i < 12; i++)
                commands.AddRange(new[] { "wait 5", "show" });
            commands.AddRange(new[] { "wait 60", "show", "wait 30", "show" });
            run.Run("-st", commands.ToArray());
            string[] screens = run.Output.Split("\n--\n");
            string tail = run.Output.Length > 4000 ? run.Output.Substring(run.Output.Length - 4000) : run.Output;
            Assert.Contains("Wnd_GameMain/cmds/0 UI_cmd_icon \"收获\"", screens[0]);
            // A disciple takes the order and gathers a mushroom (the head list shows what each one does).
            Assert.True(screens.Any(s => s.Contains("/n11 GTextField \"(收获)收获:野菇")), tail);
            // The crop lies on the ground: the resource tree's food count goes up from none, by three a
            // mushroom, and stays once the work is done.
            int before = FoodOnTheGround(screens[0]);
            int late = FoodOnTheGround(screens[screens.Length - 3]);
            int last = FoodOnTheGround(screens[screens.Length - 2]);
            Assert.Equal(0, before);
            Assert.True(last > 0 && last % 3 == 0, "food on the ground: " + last);
            Assert.Equal(late, last);
            Assert.Equal(0, run.ExitCode);
        }
    }

    /// <summary>The count on the resource tree's food group (its icon is the food icon), 0 when it is hidden or not made yet.</summary>
    private static int FoodOnTheGround(string screen)
    {
        Match icon = Regex.Match(screen, @"Wnd_GameMain/resfull/n76/(\d+)/icon GMyLoader url=res\\Sprs\\object\\object_food001");
        if (!icon.Success)
            return 0;
        Match node = Regex.Match(screen, @"Wnd_GameMain/resfull/n76/" + icon.Groups[1].Value + @" UI_ResTreeNode( hidden)? ""(\d+)""");
        Assert.True(node.Success);
        return node.Groups[1].Success ? 0 : int.Parse(node.Groups[2].Value);
    }
}
