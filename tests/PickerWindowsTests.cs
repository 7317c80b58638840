using Xunit;

/// <summary>The picker windows open from the game's own buttons and hand the pick back to their caller.</summary>
public class PickerWindowsTests
{
    [Fact]
    public void TheSchoolSuffixTheEquipGiftAndTheBottleneckPickersActOnThePick()
    {
        using (var run = new PlayerRun())
        {
            run.IntoTheBeginnerWorld();
            // Wnd_SelectCommon: founding the school, the suffix button offers the suffixes; the pick ends the name.
            string suffixes = run.Do("click Wnd_GameMain/MainMenu/1", "click Wnd_School/create", "type Wnd_Message/input/title 青云",
                "click Wnd_Message/SuffixBnt");
            Assert.Contains("Wnd_SelectCommon/n25/4 UI_ThingSelectItem \"宗\"", suffixes);
            string named = run.Do("click Wnd_SelectCommon/n25/4", "click Wnd_SelectCommon/n27", "click Wnd_Message/n30", "wait 0.5");
            Assert.Contains("Wnd_School/frame UI_WindowFrame \"青云宗\"", named);

            // Wnd_SelectNpc: an equipment lying on a disciple's cell (the beginner world has none, so the
            // console drops one on the first disciple whose cell holds no item), the game paused meanwhile
            // (its pause button, until the screen shows it paused: the Space key is read on the game's fixed
            // tick only, every other frame); a second click on the head centres the camera on the disciple's
            // cell. A click there selects what is there first: the disciple, then the equipment.
            run.Do("click Wnd_School/frame/n5");
            run.Until(s => s.Contains("Wnd_GameMain/pauseicon GImage\n"), 10, "click Wnd_GameMain/gameplay/0");
            run.DropOnAFreePersonsCell("Item_JYRabbitClaw");
            run.Do("mouse 960 540");
            run.Until(s => s.Contains("Wnd_GameMain/thinginfo/n12 GRichTextField \"兔爪\""), 10, "click UI_WorldLayer", "wait 0.3");
            string pick = run.Do("click Wnd_GameMain/thinginfo/cmdbnts/0");
            Assert.Contains("Wnd_SelectNpc/frame UI_WindowFrame \"选择角色\"", pick);
            Assert.Contains("Wnd_SelectNpc/n25/0 UI_Bnt_SelectNpcItem", pick);
            string order = run.Do("click Wnd_SelectNpc/n25/0", "click Wnd_SelectNpc/n27", "click Wnd_GameMain/lisNpcs/0", "key LeftControl+F8",
                "type Wnd_ConsoleWindow/n119/title print('equip order: ' .. tostring(world:GetSelectThing():CheckCommandSingle('EquipItem', false) ~= nil))",
                "click Wnd_ConsoleWindow/DO", "show", "key LeftControl+F8", "click Wnd_GameMain/gameplay/1");
            Assert.Contains("equip order: true", order);

            // Wnd_BrokenNeck: the disciple made an inner disciple and brought to the first stage's bottleneck
            // (a long practice in play); its "突破" command opens the window, which sends it to a place
            // (the cell it stood on).
            string neck = run.Do("key LeftControl+F8",
                "type Wnd_ConsoleWindow/n119/title local p=world:GetSelectThing().PropertyMgr.Practice; p:Up2Disciple('Gong_1_Shui', 0); p:AddPractice(60)",
                "click Wnd_ConsoleWindow/DO", "key LeftControl+F8", "wait 0.5", "click Wnd_GameMain/thinginfo/cmdbnts/2");
            Assert.Contains("Wnd_BrokenNeck/neckname GTextField \"心魔初现\"", neck);
            Assert.Contains("Wnd_BrokenNeck/n145 UI_Button \"突破\"", neck);
            run.Do("click Wnd_BrokenNeck/n145", "mouse 960 540", "click UI_WorldLayer", "click Wnd_Message/n30");
            // A look every quarter second while the disciple turns to the breakthrough.
            run.Until(s => s.Contains("Wnd_GameMain/thinginfo/count GTextField \"(突破瓶颈)"), 120, "wait 0.25");
            Assert.Equal(0, run.End().ExitCode);
        }
    }

}
