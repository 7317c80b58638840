using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld;
using Xunit;

/// <summary>Job 8: saving a world, the main menu's load list, loading the save back into the world.</summary>
public class SaveLoadTests
{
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
