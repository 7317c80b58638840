using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

/// <summary>Issue 10: the people's orders and steps. A storage area drawn on the map takes the loose start wood.</summary>
public class CarryTests
{
    [Fact]
    public void ADiscipleCarriesTheLooseWoodIntoAStorageAreaDrawnOnTheMap()
    {
        using (var run = new PlayerRun())
        {
            // The beginner's start is open once the tutorial has been seen.
            Directory.CreateDirectory(run.UserFolder);
            File.WriteAllText(Path.Combine(run.UserFolder, "PlayerPrefs.txt"), "i\tTeach\t1\n");
            // Once the start's look around is over the camera looks at a disciple, so the cell in
            // the screen's middle is one he stands on: the build menu's storage tool lays a
            // one-cell storage area there.
            var commands = new List<string> { "wait 6", "click Wnd_MainMenu/n64", "wait 5", "click Wnd_NpcGentrate/entergame", "wait 13",
                "click Wnd_GameMain/buildbnt", "click Wnd_GameMain/MainList/List/0", "drag UI_WorldLayer 960 540 960 540", "mouse 960 540", "wait 0.3", "show" };
            for (int i = 0; i < 20; i++)
                commands.AddRange(new[] { "wait 1", "show" });
            commands.AddRange(new[] { "wait 40", "mouse 900 500", "wait 0.3", "mouse 960 540", "wait 0.3", "show" });
            run.Run("-st", commands.ToArray());
            string[] screens = run.Output.Split("\n--\n");
            string tail = run.Output.Length > 4000 ? run.Output.Substring(run.Output.Length - 4000) : run.Output;
            const string wood = "Wnd_TipPopPanel/n3 GRichTextField \"[color=#FFFFFF](50)木头[/color]\"";
            // The wood lies where the start dropped it, not on the new storage cell.
            Assert.DoesNotContain(wood, screens[0]);
            // A disciple takes the carry order: his head shows the job while he walks and carries.
            const string carrying = "/n11 GTextField \"搬运:木头\"";
            Assert.True(Array.Exists(screens, s => s.Contains(carrying)), tail);
            // Then the whole stack lies on the storage cell, and no one carries any more.
            string last = screens[screens.Length - 2];
            Assert.Contains(wood, last);
            Assert.DoesNotContain(carrying, last);
            Assert.Equal(0, run.ExitCode);
        }
    }
}
