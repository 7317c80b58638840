using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld;
using Xunit;

/// <summary>Saving a world, the main menu's load list, loading the save back into the world.</summary>
public class SaveLoadTests
{
    static readonly Regex Clock = new Regex("^Wnd_GameMain/n43 GTextField \"第(\\d+)天 (\\d+):(\\d+)", RegexOptions.Multiline);
    static readonly Regex Disciples = new Regex("^Wnd_GameMain/lisNpcs/\\d+ UI_Bnt_NpcHead \"([^\"]*)\"", RegexOptions.Multiline);

    static int Minutes(string screen)
    {
        Match m = Clock.Match(screen);
        Assert.True(m.Success, screen);
        return (int.Parse(m.Groups[1].Value) * 24 + int.Parse(m.Groups[2].Value)) * 60 + int.Parse(m.Groups[3].Value);
    }

    static string[] Names(string screen)
    {
        return Disciples.Matches(screen).Select(m => m.Groups[1].Value).ToArray();
    }

    /// <summary>
    /// A new game saved under a typed name through the game menu's Wnd_Save, the Player started
    /// again on the same user folder: the main menu's load list has the save, and loading it brings
    /// back the world with the same disciples at the same time of day. Renamed in Wnd_Save to its own
    /// name, the overwrite confirmed, the save is still there.
    /// </summary>
    [Fact]
    public void ASaveIsListedAfterARestartAndLoadsBackTheSameWorld()
    {
        using (var run = new PlayerRun())
        {
            run.TutorialSeen();
            // The game menu's System button, its save item, a name, save.
            run.Run("-st", "wait 6", "click Wnd_MainMenu/n64", "wait 3", "click Wnd_NpcGentrate/entergame", "wait 10",
                "show", "click Wnd_GameMain/MainMenu/4", "click PopupMenu/list/2", "type Wnd_Save/input 太一门",
                "click Wnd_Save/n3", "wait 2", "show",
                "click Wnd_Message/n27", "click Wnd_Save/frame/n5", "click Wnd_GameMain/MainMenu/4", "click PopupMenu/list/2",
                "click Wnd_Save/n2/0/n116", "click Wnd_Message/n30", "click Wnd_Message/n30", "wait 1");
            string saved = run.Output.Split("\n--\n")[0];
            Assert.Contains("Wnd_Message/text GTextField \"存档完毕！\"", run.Output);
            string[] names = Names(saved);
            Assert.True(names.Length >= 3, saved);

            run.Run("-st", "wait 6", "click Wnd_MainMenu/n8", "show");
            Match row = Regex.Match(run.Output, "^Wnd_MainMenu/n22/(\\d+) UI_LoadLable \"太一门\"$", RegexOptions.Multiline);
            Assert.True(row.Success, run.Output);

            run.Run("-st", "wait 6", "click Wnd_MainMenu/n8", "click Wnd_MainMenu/n22/" + row.Groups[1].Value,
                "click Wnd_MainMenu/n24", "wait 3", "show");
            string loaded = run.Output.Split("\n--\n")[0];
            Assert.Contains("Wnd_GameMain [Wnd_GameMain]", loaded);
            Assert.DoesNotContain("Wnd_MainMenu [", loaded);
            Assert.Equal(names, Names(loaded));
            // The clock goes on from the save: 3 seconds at speed 1 are about 7 minutes of the day.
            Assert.InRange(Minutes(loaded) - Minutes(saved), 0, 12);
        }
    }

    /// <summary>
    /// The load lists read only a save's head (GameUlt.GetFileHead) and loading reads the body after
    /// it: both must find what SaveMgr wrote.
    /// </summary>
    [Fact]
    public void TheHeadAndTheBodyOfASaveReadBackAsWritten()
    {
        string folder = Path.Combine(Path.GetTempPath(), "xiaworld-test-" + Guid.NewGuid().ToString("N"));
        string before = UnityPlayer.UserFolder;
        UnityPlayer.UserFolder = folder;
        try
        {
            GameWatch.AppVersion = 1.5f;
            if (GameWatch.JsonSetting == null)
                GameWatch.JsonSetting = new JsonSerializerSettings();
            new SaveMgr().Save("{\"Seed\":\"种子 ] 1\",\"MapSize\":64}", "我的 存档", 0, g_emGameMode.HardCore, false, false);

            int len;
            SaveMgr.SaveHead head = GameUlt.GetFileHead(SaveMgr.GetSavePath("我的 存档"), out len);
            Assert.Equal(1.5f, head.V);
            Assert.Equal(g_emGameMode.HardCore, head.M);
            Assert.True(DateTime.Now - DateTime.Parse(head.U) < TimeSpan.FromMinutes(1), head.U);

            XiaWorld.SaveLoad.SL_GAME game = SaveMgr.Load<XiaWorld.SaveLoad.SL_GAME>("我的 存档", false, 2000);
            Assert.Equal("种子 ] 1", game.Seed);
            Assert.Equal(64, game.MapSize);
        }
        finally
        {
            UnityPlayer.UserFolder = before;
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }
}
