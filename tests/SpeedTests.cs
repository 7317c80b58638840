using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The game's speed: the speed keys and the speed buttons on the game screen, up to the max speed set in the settings.</summary>
public class SpeedTests
{
    [Fact]
    public void TheSpeedKeyRunsTheClockFasterUpToTheMaxSpeedSetAndThePauseButtonStopsIt()
    {
        using (var run = new PlayerRun())
        {
            // The beginner's start is open once the tutorial has been seen.
            run.TutorialSeen();
            var commands = new List<string> { "wait 6", "click Wnd_MainMenu/n12", "type Wnd_Setting/n119 5倍速", "click Wnd_Setting/frame/n5",
                "click Wnd_MainMenu/n64", "wait 5", "click Wnd_NpcGentrate/entergame", "wait 13",
                "click Wnd_TalkPanel/desc", "click Wnd_SelectGongs2/n59", "wait 1", "show", "wait 2", "show" };
            // The game reads its keys on its fixed step (30 a second, frames run at 60), so the
            // player presses the speed-up key on a few frames in a row, up to the top speed.
            for (int i = 0; i < 8; i++)
                commands.Add("key Equals");
            commands.AddRange(new[] { "show", "wait 2", "show", "click Wnd_GameMain/gameplay/0", "show", "wait 2", "show" });
            run.Run("-st", commands.ToArray());
            string[] screens = run.Output.Split("\n--\n");
            int normal = Clock(screens[1]) - Clock(screens[0]);
            Assert.Contains("Wnd_GameMain/gameplay GList selectedIndex=1", screens[0]);
            // The top speed is the one set (5 times): the clock goes on about five times as far in the same wait.
            Assert.Contains("Wnd_GameMain/gameplay GList selectedIndex=3", screens[2]);
            int fast = Clock(screens[3]) - Clock(screens[2]);
            Assert.True(normal > 0 && fast >= 3 * normal, "minutes in 2 s at speed 1: " + normal + ", at the top speed: " + fast);
            // The pause button stops the clock and shows the pause sign.
            Assert.Contains("Wnd_GameMain/gameplay GList selectedIndex=0", screens[4]);
            Assert.Contains("Wnd_GameMain/pauseicon GImage\n", screens[4]);
            Assert.Equal(Clock(screens[4]), Clock(screens[5]));
            Assert.Equal(0, run.ExitCode);
        }
    }

    /// <summary>The game clock on the screen ("第1天 07:44") in minutes.</summary>
    static int Clock(string screen)
    {
        Match m = Regex.Match(screen, "Wnd_GameMain/n43 GTextField \"第(\\d+)天 (\\d+):(\\d+)");
        Assert.True(m.Success, screen.Length > 2000 ? screen.Substring(0, 2000) : screen);
        return (int.Parse(m.Groups[1].Value) * 24 + int.Parse(m.Groups[2].Value)) * 60 + int.Parse(m.Groups[3].Value);
    }
}
