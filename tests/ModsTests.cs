/*
 * Drives the game through PlayerRun scripts of click, type, wait and show commands and asserts on
 * the dumped UI text. The checks cover three areas: mods in the user's Mods folder are listed and
 * their activation persists, the custom editor builds and saves a person, and sharing and
 * subscribing work under both launcher arguments. MakeMod writes the mod folders before the game
 * starts. A second start on the same PlayerRun is expected to read what the first one saved, so
 * each test's later assertions depend on its earlier steps.
 */
using System;
using System.IO;
using Xunit;

/// <summary>The mods (ModsMgr, the mod list of Wnd_WorkShopUIManager) and the custom editor.</summary>
public class ModsTests
{
    /// <summary>
    /// Splits a run's output at each "--\n" marker, and the tests index the pieces in the order of
    /// their "show" commands. Adding or removing a "show" therefore shifts every index after it.
    /// </summary>
    static string[] Screens(string output)
    {
        return output.Split("--\n", StringSplitOptions.None);
    }

    /// <summary>
    /// Creates Mods/&lt;folder&gt; under the user folder with an Info.json whose Name is the
    /// folder, with a fixed author, description, version 1.0 and Function tag. It returns the
    /// folder so callers can overwrite the file or add others. The names are concatenated into the
    /// JSON unescaped, so they must hold no quote or backslash.
    /// </summary>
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
            // Beside it a mod whose Info.json doesn't parse (listed first) and one with no description.
            File.WriteAllText(Path.Combine(MakeMod(run.UserFolder, "Broken", ""), "Info.json"), "{\"Name\":");
            // Plain has a Name and tags but no DisplayName; it is still expected in the list as
            // "Plain".
            File.WriteAllText(Path.Combine(MakeMod(run.UserFolder, "Plain", ""), "Info.json"), "{\"Name\":\"Plain\",\"Tags\":[\"Function\"]}");
            run.Start("-st");
            // Waits until the main menu's n42 image is in the dump before the first click.
            run.Until(s => s.Contains("Wnd_MainMenu/n42 GImage\n"), 60, "wait 0.5");
            run.Do("click Wnd_MainMenu/n38");
            // The unparsable Info.json must raise a message naming Broken in the text that Until
            // hands back once the message window is present.
            Assert.Contains("Wnd_Message/text GTextField \"模组Broken的信息文件有误，未能读取。\"", run.Until(s => s.Contains("Wnd_Message ["), 20, "wait 0.5"));
            // Dismisses the message with n27 before opening the mod list with n46; list holds the
            // text of that step.
            string list = run.Do("click Wnd_Message/n27", "click Wnd_MainMenu/n46");
            // Expected order is Broken at 0, Plain at 1 and Test Mod at 2, so the mod whose file
            // failed still takes a slot.
            string[] names = { "Broken", "Plain", "Test Mod" };
            for (int i = 0; i < 3; i++)
            {
                Assert.Contains("Wnd_WorkShopUIManager/n85/" + i + "/n4 UI_ModBtn \"" + names[i] + "\"", list);
                // Clicking each entry must put that mod's name in the detail frame's title.
                Assert.Contains("Wnd_WorkShopUIManager/frame UI_WindowFrame \"" + names[i] + "\"", run.Do("click Wnd_WorkShopUIManager/n85/" + i + "/n4"));
            }
            // The broken mod's checkbox is grayed.
            Assert.Contains("Wnd_WorkShopUIManager/n85/0/n1 UI_ModCheckbox grayed", list);
            // Test Mod's line ends right after the type, so it is neither grayed nor selected
            // before the clicks below.
            Assert.Contains("Wnd_WorkShopUIManager/n85/2/n1 UI_ModCheckbox\n", list);
            // Ticks Plain and Test Mod, leaves through back and waits a second before ending the
            // run.
            run.Do("click Wnd_WorkShopUIManager/n85/1/n1", "click Wnd_WorkShopUIManager/n85/2/n1", "click Wnd_WorkShopUIManager/back", "wait 1");
            run.End();

            // A second start for the same user; both ticked boxes must come back selected.
            run.Run("-st", "click Wnd_MainMenu/n46", "show");
            Assert.Contains("Wnd_WorkShopUIManager/n85/1/n1 UI_ModCheckbox selected\n", run.Output);
            Assert.Contains("Wnd_WorkShopUIManager/n85/2/n1 UI_ModCheckbox selected\n", run.Output);
        }
    }

    [Fact]
    public void TheCustomEditorOpensFromTheMenuPicksStoriesSavesAPersonFoundAgainAfterARestartAndItsQuitReturnsToTheMenu()
    {
        // Paths shared by the steps: generate is the person generator panel, and story is the
        // event-story slot inside it.
        const string generate = "Wnd_CustomEditorMgr/ReincarnationEditor/ReincarnationGenerate";
        const string story = generate + "/n92/n41";
        const string open = "click Wnd_MainMenu/CustomEditor";
        // One scripted run opens the editor from the menu, picks two stories in turn and ticks the
        // first trait. It then names, describes and saves the person, dismisses the save message
        // and quits. Each "show" adds one screen, indexed 0 to 6 below.
        using (var run = new PlayerRun().Run("-st", open, "click Wnd_OnlineContentUI/make", "wait 1", "show",
            "click Wnd_CustomEditorMgr/ReincarnationFunction", "wait 1",
            "click " + story, "click Wnd_CustomBackStorySelect/storylist/1", "wait 1", "show",
            "click " + story, "click Wnd_CustomBackStorySelect/storylist/5", "wait 1", "show",
            "click " + generate + "/n92/n176/0", "click Wnd_CustomFeatureSelect/list/0/n180", "show", "click Wnd_CustomFeatureSelect/close", "wait 1", "show",
            "click " + generate + "/n92/n76", "type Wnd_InputNpc/F/title 林", "type Wnd_InputNpc/L/title 远山", "click Wnd_InputNpc/ok",
            "click Wnd_CustomEditorMgr/ReincarnationEditor/editdesc", "type " + generate + "/descinput 一位来自远方的修士",
            "click " + generate + "/descOk", "click Wnd_CustomEditorMgr/ReincarnationEditor/save", "wait 2", "show", "click Wnd_Message/n27",
            "click Wnd_CustomEditorMgr/Quit", "wait 1", "show"))
        {
            string[] screens = Screens(run.Output);
            // Screen 0 shows that the editor is up and the main menu's root is no longer in the
            // dump.
            Assert.Contains("Wnd_CustomEditorMgr/Quit UI_CustomEditorFunction", screens[0]);
            Assert.DoesNotContain("Wnd_MainMenu [", screens[0]);
            // The event stories picked in turn (the list starts with "+", the way to write a new one).
            Assert.Contains(story + "/title GTextField \"游历\"", screens[1]);
            Assert.Contains(story + "/title GTextField \"访友\"", screens[2]);
            // After the second pick, the story picker must have closed.
            Assert.DoesNotContain("Wnd_CustomBackStorySelect", screens[2]);
            // The trait picker lists only real traits; the one ticked is handed back to the person.
            Assert.Contains("Wnd_CustomFeatureSelect/list/0/n180 UI_ModCreatCheckbox selected\n", screens[3]);
            Assert.Contains("Wnd_CustomFeatureSelect/list/0/title GTextField \"勤劳\"", screens[3]);
            Assert.DoesNotContain("一个特性", screens[3]);
            // The picker was opened from slot 0 of n176, and the chosen trait appears as slot 1.
            Assert.Contains(generate + "/n92/n176/1/add UI_CSFItemBtn \"勤劳\"", screens[4]);
            // Named and described, the person is saved.
            Assert.Contains("Wnd_Message/text GTextField \"保存成功\"", screens[5]);
            // Quitting returns to the main menu with neither the editor nor a UI_WorldLayer left
            // in the dump.
            Assert.Contains("Wnd_MainMenu [Wnd_MainMenu]", screens[6]);
            Assert.DoesNotContain("Wnd_CustomEditorMgr", screens[6]);
            Assert.DoesNotContain("UI_WorldLayer", screens[6]);

            // After a restart the editor lists the saved person again.
            run.Run("-st", open, "click Wnd_OnlineContentUI/make", "wait 1", "click Wnd_CustomEditorMgr/ReincarnationFunction", "wait 1", "show");
            // The surname 林 and the given name 远山 were typed into separate fields and are listed
            // joined as 林远山.
            Assert.Contains(generate + "/n93/list/0/n0 UI_CSave \"林远山\"", run.Output);
        }
    }

    /// <summary>
    /// Runs once per launcher argument, -st and -wg, so both must share and subscribe alike.
    /// </summary>
    [Theory]
    [InlineData("-st")]
    [InlineData("-wg")]
    public void AModSharedAgainAfterARestartUpdatesItsWorkshopItemAndSubscribingBringsItIntoTheModList(string launcher)
    {
        using (var run = new PlayerRun())
        {
            string mod = MakeMod(run.UserFolder, "Shared", "Shared");
            // A small Preview.png is written beside Info.json before the game starts.
            File.WriteAllBytes(Path.Combine(mod, "Preview.png"), new byte[] { 137, 80, 78, 71 });
            // A new user's browse list is empty; then the mod is shared.
            run.Start(launcher).Until(s => s.Contains("Wnd_MainMenu/n42 GImage\n"), 60, "wait 0.5");
            run.Do("click Wnd_MainMenu/n47");
            // Waits for the browse list to finish loading before checking that it holds no item 0.
            Assert.DoesNotContain("Wnd_OnlineContentUI/modlist/0 ", run.Until(s => s.Contains("Wnd_OnlineContentUI/loading GGroup hidden"), 20, "wait 0.5"));
            // Closes the browse window, opens the mod list, picks the upload button and confirms
            // in the edit window.
            run.Do("click Wnd_OnlineContentUI/confirm", "click Wnd_MainMenu/n46", "click Wnd_WorkShopUIManager/modUp", "click Wnd_WorkShopEdit/n136");
            // Only the success text is waited for; End then stops the game so that the next Run is
            // a fresh start.
            run.Until(s => s.Contains("上传成功"), 20, "wait 0.5");
            run.End();

            // The mod's Info.json keeps the workshop id, so sharing it again updates the one item.
            run.Run(launcher, "click Wnd_MainMenu/n46", "click Wnd_WorkShopUIManager/modUp", "click Wnd_WorkShopEdit/n136", "wait 3",
                "click Wnd_Message/n27", "click Wnd_WorkShopUIManager/back", "wait 1",
                "click Wnd_MainMenu/n47", "wait 1", "show", "click Wnd_OnlineContentUI/modlist/0/sub", "wait 2",
                "click Wnd_OnlineContentUI/confirm", "wait 1", "click Wnd_MainMenu/n46", "wait 1", "show");
            // Screen 0 is the browse list after the re-share, and screen 1 is the mod list after
            // subscribing.
            string[] screens = Screens(run.Output);
            // Browsed under its own title and tags.
            Assert.Contains("Wnd_OnlineContentUI/modlist/0/n101 UI_CreatModBtn \"Shared\"", screens[0]);
            // The Function tag that MakeMod writes appears here as the item's type text.
            Assert.Contains("Wnd_OnlineContentUI/modlist/0/n101/type GTextField \"功能增强\"", screens[0]);
            Assert.DoesNotContain("Wnd_OnlineContentUI/modlist/1 ", screens[0]);
            // The local mod and the subscribed workshop copy.
            Assert.Contains("Wnd_WorkShopUIManager/n85/0/n4 UI_ModBtn \"Shared\"", screens[1]);
            // Two entries are both titled Shared, so subscribing added a second entry rather than
            // merging with the local mod.
            Assert.Contains("Wnd_WorkShopUIManager/n85/1/n4 UI_ModBtn \"Shared\"", screens[1]);
        }
    }
}
