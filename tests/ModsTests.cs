using System;
using System.IO;
using Xunit;

/// <summary>Job 9: the mods (ModsMgr, the mod list of Wnd_WorkShopUIManager); job 10: the custom editor.</summary>
public class ModsTests
{
    static string[] Screens(string output)
    {
        return output.Split("--\n", StringSplitOptions.None);
    }

    static string MakeMod(string userFolder, string folder, string displayName)
    {
        string mod = Path.Combine(userFolder, "Mods", folder);
        Directory.CreateDirectory(mod);
        File.WriteAllText(Path.Combine(mod, "Info.json"), "{\"Name\":\"" + folder + "\",\"DisplayName\":\"" + displayName + "\",\"Author\":\"me\",\"Desc\":\"A mod for the test\",\"Version\":1.0,\"Tags\":[\"Function\"]}");
        return mod;
    }

    [Fact]
    public void AModInTheModsFolderIsListedAndItsActivationIsKeptAcrossStarts()
    {
        using (var run = new PlayerRun())
        {
            MakeMod(run.UserFolder, "TestMod", "Test Mod");
            run.Run("-st", "click Wnd_MainMenu/n46", "show", "click Wnd_WorkShopUIManager/n85/0/n1", "click Wnd_WorkShopUIManager/back", "wait 1");
            Assert.Contains("Wnd_WorkShopUIManager/n85/0/n4 UI_ModBtn \"Test Mod\"", run.Output);
            Assert.Contains("Wnd_WorkShopUIManager/n85/0/n1 UI_ModCheckbox\n", run.Output);

            run.Run("-st", "click Wnd_MainMenu/n46", "show");
            Assert.Contains("Wnd_WorkShopUIManager/n85/0/n1 UI_ModCheckbox selected\n", run.Output);
        }
    }

    [Fact]
    public void TheCustomEditorOpensFromTheMenuPicksStoriesSavesAPersonFoundAgainAfterARestartAndItsQuitReturnsToTheMenu()
    {
        const string generate = "Wnd_CustomEditorMgr/ReincarnationEditor/ReincarnationGenerate";
        const string story = generate + "/n92/n41";
        const string open = "click Wnd_MainMenu/CustomEditor";
        using (var run = new PlayerRun().Run("-st", open, "click Wnd_OnlineContentUI/make", "wait 1", "show",
            "click Wnd_CustomEditorMgr/ReincarnationFunction", "wait 1",
            "click " + story, "click Wnd_CustomBackStorySelect/storylist/1", "wait 1", "show",
            "click " + story, "click Wnd_CustomBackStorySelect/storylist/5", "wait 1", "show",
            "click " + generate + "/n92/n76", "type Wnd_InputNpc/F/title 林", "type Wnd_InputNpc/L/title 远山", "click Wnd_InputNpc/ok",
            "click Wnd_CustomEditorMgr/ReincarnationEditor/editdesc", "type " + generate + "/descinput 一位来自远方的修士",
            "click " + generate + "/descOk", "click Wnd_CustomEditorMgr/ReincarnationEditor/save", "wait 2", "show", "click Wnd_Message/n27",
            "click Wnd_CustomEditorMgr/Quit", "wait 1", "show"))
        {
            string[] screens = Screens(run.Output);
            Assert.Contains("Wnd_CustomEditorMgr/Quit UI_CustomEditorFunction", screens[0]);
            Assert.DoesNotContain("Wnd_MainMenu [", screens[0]);
            // The event stories picked in turn (the list starts with "+", the way to write a new one).
            Assert.Contains(story + "/title GTextField \"游历\"", screens[1]);
            Assert.Contains(story + "/title GTextField \"访友\"", screens[2]);
            Assert.DoesNotContain("Wnd_CustomBackStorySelect", screens[2]);
            // Named and described, the person is saved.
            Assert.Contains("Wnd_Message/text GTextField \"保存成功\"", screens[3]);
            Assert.Contains("Wnd_MainMenu [Wnd_MainMenu]", screens[4]);
            Assert.DoesNotContain("Wnd_CustomEditorMgr", screens[4]);
            Assert.DoesNotContain("UI_WorldLayer", screens[4]);

            // After a restart the editor lists the saved person again.
            run.Run("-st", open, "click Wnd_OnlineContentUI/make", "wait 1", "click Wnd_CustomEditorMgr/ReincarnationFunction", "wait 1", "show");
            Assert.Contains(generate + "/n93/list/0/n0 UI_CSave \"林远山\"", run.Output);
        }
    }

    [Theory]
    [InlineData("-st")]
    [InlineData("-wg")]
    public void AModSharedAgainAfterARestartUpdatesItsWorkshopItemAndSubscribingBringsItIntoTheModList(string launcher)
    {
        using (var run = new PlayerRun())
        {
            string mod = MakeMod(run.UserFolder, "Shared", "Shared");
            File.WriteAllBytes(Path.Combine(mod, "Preview.png"), new byte[] { 137, 80, 78, 71 });
            run.Run(launcher, "click Wnd_MainMenu/n46", "click Wnd_WorkShopUIManager/modUp", "click Wnd_WorkShopEdit/n136", "wait 3", "show");
            Assert.Contains("上传成功", run.Output);

            // The mod's Info.json keeps the workshop id, so sharing it again updates the one item.
            run.Run(launcher, "click Wnd_MainMenu/n46", "click Wnd_WorkShopUIManager/modUp", "click Wnd_WorkShopEdit/n136", "wait 3",
                "click Wnd_Message/n27", "click Wnd_WorkShopUIManager/back", "wait 1",
                "click Wnd_MainMenu/n47", "wait 1", "show", "click Wnd_OnlineContentUI/modlist/0/sub", "wait 2",
                "click Wnd_OnlineContentUI/confirm", "wait 1", "click Wnd_MainMenu/n46", "wait 1", "show");
            string[] screens = Screens(run.Output);
            Assert.Contains("Wnd_OnlineContentUI/modlist/0/n101 UI_CreatModBtn \"Shared\"", screens[0]);
            Assert.DoesNotContain("Wnd_OnlineContentUI/modlist/1 ", screens[0]);
            // The local mod and the subscribed workshop copy.
            Assert.Contains("Wnd_WorkShopUIManager/n85/0/n4 UI_ModBtn \"Shared\"", screens[1]);
            Assert.Contains("Wnd_WorkShopUIManager/n85/1/n4 UI_ModBtn \"Shared\"", screens[1]);
        }
    }
}
