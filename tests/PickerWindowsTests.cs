using System.Collections.Generic;
using System.IO;
using Xunit;

/// <summary>Issue 11: the picker windows open from the game's own buttons and hand the pick back to their caller.</summary>
public class PickerWindowsTests
{
    [Fact]
    public void TheSchoolSuffixTheEquipGiftAndTheBottleneckPickersActOnThePick()
    {
        var run = new PlayerRun();
        Directory.CreateDirectory(run.UserFolder);
        File.WriteAllText(Path.Combine(run.UserFolder, "PlayerPrefs.txt"), "i\tTeach\t1\n");
        var commands = new List<string> { "wait 6", "click Wnd_MainMenu/n64", "wait 5", "click Wnd_NpcGentrate/entergame", "wait 8",
            // Wnd_SelectCommon: founding the school, the suffix button offers the suffixes; the pick ends the name.
            "click Wnd_GameMain/MainMenu/1", "click Wnd_School/create", "type Wnd_Message/input/title 青云",
            "click Wnd_Message/SuffixBnt", "show", "click Wnd_SelectCommon/n25/4", "click Wnd_SelectCommon/n27",
            "click Wnd_Message/n30", "wait 0.5", "show", "click Wnd_School/frame/n5",
            // Wnd_SelectNpc: an equipment lying two cells left of the disciple (the beginner world has none,
            // so the console drops one there); a second click on the head centres the camera on the disciple.
            "click Wnd_GameMain/lisNpcs/0", "click Wnd_GameMain/lisNpcs/0", "key LeftControl+F8",
            "type Wnd_ConsoleWindow/n119/title local n=world:GetSelectThing(); n.map:DropItems('Item_JYRabbitClaw', nil, 1, n.Key - 2)",
            "click Wnd_ConsoleWindow/DO", "key LeftControl+F8",
            "mouse 754 550", "click UI_WorldLayer", "wait 0.3", "click Wnd_GameMain/thinginfo/cmdbnts/0", "show",
            "click Wnd_SelectNpc/n25/0", "click Wnd_SelectNpc/n27", "click Wnd_GameMain/lisNpcs/0", "key LeftControl+F8",
            "type Wnd_ConsoleWindow/n119/title print('equip order: ' .. tostring(world:GetSelectThing():CheckCommandSingle('EquipItem', false) ~= nil))",
            "click Wnd_ConsoleWindow/DO", "show", "key LeftControl+F8",
            // Wnd_BrokenNeck: the disciple made an inner disciple and brought to the first stage's bottleneck
            // (a long practice in play); its "突破" command opens the window, which sends it to a place.
            "key LeftControl+F8",
            "type Wnd_ConsoleWindow/n119/title local p=world:GetSelectThing().PropertyMgr.Practice; p:Up2Disciple('Gong_1_Shui', 0); p:AddPractice(60)",
            "click Wnd_ConsoleWindow/DO", "key LeftControl+F8", "wait 0.5",
            "click Wnd_GameMain/thinginfo/cmdbnts/2", "show", "click Wnd_BrokenNeck/n145",
            "mouse 754 550", "click UI_WorldLayer", "click Wnd_Message/n30" };
        // A look every second while the disciple turns to the breakthrough.
        for (int i = 0; i < 5; i++)
            commands.AddRange(new[] { "wait 1", "show" });
        run.Run("-st", commands.ToArray());
        using (run)
        {
            string[] screens = run.Output.Split("\n--\n");
            Assert.True(screens.Length >= 10, run.Output.Length > 4000 ? run.Output.Substring(run.Output.Length - 4000) : run.Output);
            Assert.Contains("Wnd_SelectCommon/n25/4 UI_ThingSelectItem \"宗\"", screens[0]);
            Assert.Contains("Wnd_School/frame UI_WindowFrame \"青云宗\"", screens[1]);

            Assert.Contains("Wnd_SelectNpc/frame UI_WindowFrame \"选择角色\"", screens[2]);
            Assert.Contains("Wnd_SelectNpc/n25/0 UI_Bnt_SelectNpcItem", screens[2]);
            Assert.Contains("equip order: true", screens[3]);

            Assert.Contains("Wnd_BrokenNeck/neckname GTextField \"心魔初现\"", screens[4]);
            Assert.Contains("Wnd_BrokenNeck/n145 UI_Button \"突破\"", screens[4]);
            Assert.True(System.Array.Exists(screens, s => s.Contains("Wnd_GameMain/thinginfo/count GTextField \"(突破瓶颈)")), screens[screens.Length - 2]);
        }
    }
}
