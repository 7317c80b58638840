using System.Text.RegularExpressions;
using Xunit;

/// <summary>A fabao refined at the refining table.</summary>
public class RefiningTests
{
    [Fact]
    public void ADiscipleRefinesAPieceOfWoodIntoAFabaoAtTheRefiningTable()
    {
        using (var run = new PlayerRun())
        {
            run.IntoTheBeginnerWorld();
            // The refining table of the build menu placed and built (a click on its cell selects what walks
            // there first, the table on a later click).
            run.Do("click Wnd_GameMain/buildbnt", "wait 0.5", "click Wnd_GameMain/MainList/ListType/1", "wait 0.3",
                "click Wnd_GameMain/MainList/List/1", "wait 0.3", "mouse 900 600", "click UI_WorldLayer", "wait 0.3", "rclick UI_WorldLayer", "wait 0.3");
            run.Until(s => s.Contains("Wnd_GameMain/thinginfo/n12 GRichTextField \"炼宝台\"") && s.Contains("Wnd_GameMain/thinginfo/count GTextField \"(正常工作)\""),
                120, "wait 1", "click UI_WorldLayer", "wait 0.3");
            // The first person made a disciple from the console, the craft skill at its top so that the
            // refining can't fail.
            run.Do("click Wnd_GameMain/lisNpcs/0", "key LeftControl+F8", "type Wnd_ConsoleWindow/n119/title local n=world:GetSelectThing(); " +
                "n.PropertyMgr.Practice:Up2Disciple('Gong_1_Shui', 0); n.PropertyMgr.SkillData:AddSkillBaseLevel(10, 20)",
                "click Wnd_ConsoleWindow/DO", "key LeftControl+F8");

            // The game paused, a piece of wood dropped on the cell of the first person whose cell holds no
            // item, the camera centred there.
            run.Do("click Wnd_GameMain/gameplay/0");
            run.DropOnAFreePersonsCell("Item_Wood");

            // The disciple's ling filled to the 500 the wood needs; 炼宝, then the wood clicked.
            string info = run.Do("click Wnd_GameMain/lisNpcs/0", "key LeftControl+F8", "type Wnd_ConsoleWindow/n119/title world:GetSelectThing():AddLing(500)",
                "click Wnd_ConsoleWindow/DO", "key LeftControl+F8");
            string button = "Wnd_GameMain/thinginfo/cmdbnts/" + Regex.Match(info, "^Wnd_GameMain/thinginfo/cmdbnts/(\\d+) UI_ThingCMDButton \"炼宝\"", RegexOptions.Multiline).Groups[1].Value;
            Assert.Contains("Wnd_GameMain/HeadMsg/title GRichTextField \"成功率:十成 灵气:500", run.Do("click " + button, "mouse 960 540", "wait 0.2"));
            Assert.Contains(button + " UI_ThingCMDButton \"取消炼宝\" selected", run.Do("click UI_WorldLayer"));
            run.Do("click Wnd_GameMain/gameplay/1");

            // The disciple takes the wood to the table and refines it; the message of the fabao made
            // selects the fabao on the map.
            const string made = "^(Wnd_GameMain/msg/\\d+/n2/\\d+)/n6 GTextField \"([^\"]+)炼宝完成\"";
            string done = run.Until(s => Regex.IsMatch(s, made, RegexOptions.Multiline), 240, "wait 0.5");
            Match message = Regex.Match(done, made, RegexOptions.Multiline);
            Assert.EndsWith("法宝", message.Groups[2].Value);
            Assert.Contains("Wnd_GameMain/thinginfo/n12 GRichTextField \"" + message.Groups[2].Value + "\"", run.Do("click " + message.Groups[1].Value));
            Assert.Equal(0, run.End().ExitCode);
        }
    }
}
