using System;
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
            run.Start("-st");
            // The settings' threading off (the orders are then looked over in step with the frames).
            run.Do("wait 6", "click Wnd_MainMenu/n12", "click Wnd_Setting/n129", "click Wnd_Setting/frame/n5", "click Wnd_Message/frame/n5",
                "click Wnd_MainMenu/n64", "wait 5", "click Wnd_NpcGentrate/entergame", "wait 11");
            // The first day's teacher lands by the start and the camera looks at him, so the cell in the
            // screen's middle is one he stands on: once his talk is closed, the build menu's storage
            // tool lays a one-cell storage area there.
            Until(run, s => s.Contains("Wnd_TalkPanel ["), 20, "wait 0.5");
            string laid = run.Do("click Wnd_TalkPanel/desc", "wait 2.5", "click Wnd_GameMain/buildbnt", "click Wnd_GameMain/MainList/List/0",
                "drag UI_WorldLayer 960 540 960 540", "mouse 960 540", "wait 0.3");
            const string wood = "Wnd_TipPopPanel/n3 GRichTextField \"[color=#FFFFFF](50)木头[/color]\"";
            // The wood lies where the start dropped it, not on the new storage cell.
            Assert.DoesNotContain(wood, laid);
            // A disciple takes the carry order: his head shows the job while he walks and carries.
            const string carrying = "/n11 GTextField \"搬运:木头\"";
            Until(run, s => s.Contains(carrying), 240, "wait 0.25");
            // Then the whole stack lies on the storage cell (the tip at the mouse), and no one carries any more.
            Until(run, s => s.Contains(wood) && !s.Contains(carrying), 60, "wait 1", "mouse 900 500", "wait 0.3", "mouse 960 540", "wait 0.3");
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
