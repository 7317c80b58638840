using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

/// <summary>Starts the Player as a user does, feeds it commands on standard input and returns what it printed.</summary>
public sealed class PlayerRun : IDisposable
{
    public readonly string UserFolder = Path.Combine(Path.GetTempPath(), "xiaworld-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>The replay the game world plays (the Player's XIAWORLD_REPLAY), if any.</summary>
    public string ReplayFile;

    public string Output { get; private set; }
    public int ExitCode { get; private set; }

    /// <summary>The Player of a run driven step by step (Start, Do, End), and what it printed so far.</summary>
    private Process player;
    private Task<string> playerErr;
    private readonly StringBuilder printed = new StringBuilder();

    private ProcessStartInfo StartInfo(string launcher)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        start.ArgumentList.Add(typeof(Player.Program).Assembly.Location);
        if (launcher != null)
            start.ArgumentList.Add(launcher);
        start.Environment["XIAWORLD_USER"] = UserFolder;
        if (ReplayFile != null)
            start.Environment["XIAWORLD_REPLAY"] = ReplayFile;
        return start;
    }

    public PlayerRun Run(string launcher, params string[] commands)
    {
        using (Process p = Process.Start(StartInfo(launcher)))
        {
            var err = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEndAsync();
            foreach (string c in commands)
                p.StandardInput.WriteLine(c);
            p.StandardInput.Close();
            if (!p.WaitForExit(300000))
            {
                p.Kill(true);
                throw new TimeoutException("the Player did not quit:\n" + output.Result + err.Result);
            }
            Output = output.Result;
            ExitCode = p.ExitCode;
        }
        return this;
    }

    /// <summary>Starts the Player for a run driven step by step: the test looks at the screen (Do) before it acts again.</summary>
    public PlayerRun Start(string launcher)
    {
        player = Process.Start(StartInfo(launcher));
        playerErr = player.StandardError.ReadToEndAsync();
        return this;
    }

    /// <summary>Sends the commands and a closing `show`, and returns what the Player printed for them (its
    /// last screen at the end). The game's frames only run for commands, so it waits between two calls.</summary>
    public string Do(params string[] commands)
    {
        int shows = 1;
        foreach (string c in commands)
        {
            player.StandardInput.WriteLine(c);
            if (c.Trim() == "show")
                shows++;
        }
        player.StandardInput.WriteLine("show");
        player.StandardInput.Flush();
        var said = new StringBuilder();
        while (shows > 0)
        {
            Task<string> line = player.StandardOutput.ReadLineAsync();
            if (!line.Wait(300000) || line.Result == null)
            {
                printed.Append(said);
                if (!player.HasExited)
                    player.Kill(true);
                throw new TimeoutException("the Player stopped answering:\n" + Tail(printed.ToString()) + playerErr.Result);
            }
            said.Append(line.Result).Append('\n');
            if (line.Result == "--")
                shows--;
        }
        printed.Append(said);
        return said.ToString();
    }

    /// <summary>Ends a run driven step by step: the end of input quits as the game's own quit does.</summary>
    public PlayerRun End()
    {
        player.StandardInput.Close();
        var rest = player.StandardOutput.ReadToEndAsync();
        if (!player.WaitForExit(300000))
        {
            player.Kill(true);
            throw new TimeoutException("the Player did not quit:\n" + Tail(printed.ToString()) + playerErr.Result);
        }
        Output = printed.Append(rest.Result).ToString();
        ExitCode = player.ExitCode;
        return this;
    }

    /// <summary>Does the step until the screen shows what is sought, at most so many times; the last screen.</summary>
    public string Until(Func<string, bool> seen, int tries, params string[] step)
    {
        string screen = Do(step);
        for (int i = 1; i < tries && !seen(screen); i++)
            screen = Do(step);
        Xunit.Assert.True(seen(screen), Tail(screen));
        return screen;
    }

    /// <summary>
    /// A new player starts the tutorial from the menu (which unlocks the other starts) and, once its
    /// world is open, goes back to the menu through the game screen's system menu.
    /// </summary>
    public static readonly string[] TutorialThenBackToTheMenu =
    {
        "wait 6", "click Wnd_MainMenu/n32", "wait 5", "click Wnd_GameMain/MainMenu/4", "click PopupMenu/list/5", "click Wnd_Message/n30", "wait 1",
    };

    /// <summary>A player's first start: the menu's tutorial button, which opens the beginner's start; then the game is left.</summary>
    public PlayerRun TutorialSeen() => Run("-st", "wait 6", "click Wnd_MainMenu/n32", "wait 1");

    /// <summary>
    /// A player who has started the tutorial (which opens the beginner's start) turns the settings'
    /// threading off (the orders are then looked over in step with the frames) and enters the
    /// beginner world; the first day's teacher lands by the start, the camera following him, and his
    /// talk is closed: the camera is free again, looking at him. Returns that screen.
    /// </summary>
    public string IntoTheBeginnerWorld()
    {
        Start("-st");
        Do(TutorialThenBackToTheMenu);
        Do("click Wnd_MainMenu/n12", "click Wnd_Setting/n129", "click Wnd_Setting/frame/n5", "click Wnd_Message/frame/n5",
            "click Wnd_MainMenu/n64", "wait 5", "click Wnd_NpcGentrate/entergame", "wait 11");
        Until(s => s.Contains("Wnd_TalkPanel ["), 120, "wait 0.5");
        return Do("click Wnd_TalkPanel/desc", "wait 2.5");
    }

    /// <summary>
    /// The console drops one of the item on the cell of the first person of the game screen's list whose
    /// cell holds no item (a drop on an item's cell lands beside it); the second click on that person's
    /// head has centred the camera on the cell.
    /// </summary>
    public void DropOnAFreePersonsCell(string item)
    {
        for (int head = 0; !Do("click Wnd_GameMain/lisNpcs/" + head, "click Wnd_GameMain/lisNpcs/" + head, "key LeftControl+F8",
            "type Wnd_ConsoleWindow/n119/title local n=world:GetSelectThing(); if n.map.Things:GetThingAtGrid(n.Key, 2) == nil then " +
            "n.map:DropItems('" + item + "', nil, 1, n.Key); print('item dropped') end",
            "click Wnd_ConsoleWindow/DO", "show", "key LeftControl+F8").Contains("]item dropped"); head++)
            Xunit.Assert.True(head < 3, "every person stands on an item");
    }

    /// <summary>The last few thousand characters of what the Player printed, for a failed check's message.</summary>
    public static string Tail(string output) => output.Length > 4000 ? output.Substring(output.Length - 4000) : output;

    public void Dispose()
    {
        if (player != null)
        {
            if (!player.HasExited)
                player.Kill(true);
            player.Dispose();
        }
        if (Directory.Exists(UserFolder))
            Directory.Delete(UserFolder, true);
    }
}
