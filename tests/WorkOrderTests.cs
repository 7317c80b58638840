using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Work orders. A harvest ordered on the map is gathered by a disciple and its crop lies on the ground.
/// Trees ordered felled and rocks ordered mined leave their logs and stone there too, and a farm
/// laid from the build menu's area tab is sown with the crop chosen for it.
/// The farm's ripe wheat is harvested unasked and the farm sown again.
/// </summary>
public class WorkOrderTests
{
    [Fact]
    public void OrdersDraggedOverTheMapAreWorkedAndTheirYieldLiesOnTheGround()
    {
        using (var run = new PlayerRun())
        {
            string start = run.IntoTheBeginnerWorld();
            Assert.Contains("Wnd_GameMain/cmds/0 UI_cmd_icon \"收获\"", start);
            Assert.Contains("Wnd_GameMain/cmds/2 UI_cmd_icon \"伐木\"", start);
            Assert.Contains("Wnd_GameMain/cmds/3 UI_cmd_icon \"采矿\"", start);
            // The start's wood lies on the ground, with the logs and stone of what the teacher cleared round him.
            Assert.Equal(0, OnTheGround(start, "food001"));
            int startWood = OnTheGround(start, "wood"), startStone = OnTheGround(start, "stone");
            Assert.True(startWood >= 50, start);
            // Which disciples farm (harvest and sow), mine and fell is the start's pick: the work table turns those works on for all.
            string works = run.Do("click Wnd_GameMain/MainMenu/0", "wait 0.3");
            MatchCollection heads = Regex.Matches(works, @"^Wnd_NpcWork/n15/(\d+) UI_ItemTextOnlyWork ""(.*)""", RegexOptions.Multiline);
            int columns = heads.Count, turnedOn = 0;
            foreach (Match head in heads)
            {
                if (head.Groups[2].Value != "农人" && head.Groups[2].Value != "石工" && head.Groups[2].Value != "木客")
                    continue;
                turnedOn++;
                for (int cell = int.Parse(head.Groups[1].Value); works.Contains("Wnd_NpcWork/n23/" + cell + " "); cell += columns)
                {
                    if (!works.Contains("Wnd_NpcWork/n23/" + cell + " UI_Button_Priority selected"))
                        Assert.Contains("Wnd_NpcWork/n23/" + cell + " UI_Button_Priority selected", run.Do("click Wnd_NpcWork/n23/" + cell));
                }
            }
            Assert.Equal(3, turnedOn);
            // The build menu's area tab lays a farm of three by two cells by the teacher, in the screen's middle
            // (he cleared the tall plants there); a click on one of its cells selects it (clicked again if someone
            // stood there), its crop button offers the biome's crop, wheat, and a disciple sows it: the tip
            // on a cell names the wheat standing there (each cell is looked at: a wild mushroom cleared for
            // the sowing leaves its pick on its cell, and the tip there names the pick).
            string tab = run.Do("click Wnd_NpcWork/frame/n5", "click Wnd_GameMain/buildbnt");
            Assert.Contains("Wnd_GameMain/MainList/List/1 UI_bnt_building \"农田\"", tab);
            run.Do("click Wnd_GameMain/MainList/List/1", "drag UI_WorldLayer 852 432 1068 540", "rclick UI_WorldLayer");
            string farm = run.Until(s => s.Contains("Wnd_GameMain/thinginfo/n12 GRichTextField \"农田 ("), 5, "mouse 1068 432", "click UI_WorldLayer", "wait 0.3");
            Assert.Contains("Wnd_GameMain/thinginfo/cmdbnts/1 UI_ThingCMDButton \"种植物\"", farm);
            Assert.Contains("Wnd_SelectThing/things/0 UI_ThingSelectItem \"小麦\"", run.Do("click Wnd_GameMain/thinginfo/cmdbnts/1"));
            run.Do("click Wnd_SelectThing/things/0");
            run.Until(s => s.Contains("Wnd_TipPopPanel/n3 GRichTextField \"[color=#FFFFFF]小麦[/color]\""), 120, "wait 0.5", "mouse 852 432", "wait 0.3", "show",
                "mouse 960 432", "wait 0.3", "show", "mouse 1068 432", "wait 0.3", "show", "mouse 852 540", "wait 0.3", "show", "mouse 960 540", "wait 0.3", "show", "mouse 1068 540", "wait 0.3");
            // Wild mushrooms, poplars and rocks stand here and there: the harvest, felling and mining orders
            // take every one on the screen, each dragged over the screen round the start and the eight around
            // it (the mouse at a screen edge pans).
            // A disciple takes the harvest and gathers a mushroom (the head list shows what each one does):
            // a look every quarter second from the first drag on.
            const string harvesting = "/n11 GTextField \"(收获)收获:野菇";
            string[] drag = { "click Wnd_GameMain/cmds/0", "drag UI_WorldLayer 20 20 1900 1060", "click Wnd_GameMain/cmds/2",
                "drag UI_WorldLayer 20 20 1900 1060", "click Wnd_GameMain/cmds/3", "drag UI_WorldLayer 20 20 1900 1060" };
            bool seen = run.Do(drag).Contains(harvesting);
            foreach (string edge in new[] { "1915 540", "960 1075", "5 540", "5 540", "960 5", "960 5", "1915 540", "1915 540" })
            {
                seen |= run.Do("mouse " + edge).Contains(harvesting);
                for (int i = edge.StartsWith("960") ? 4 : 7; i > 0; i--)
                    seen |= run.Do("wait 0.25").Contains(harvesting);
                seen |= run.Do(drag).Contains(harvesting);
            }
            run.Do("mouse 960 540");
            if (!seen)
                run.Until(s => s.Contains(harvesting), 240, "wait 0.25");
            // The yield lies on the ground: the resource tree's food count goes up from none by three a mushroom,
            // its wood count by the logs, its stone count by the stone; each stays once the work is done. The
            // work is done when for three looks two seconds apart no one harvests, fells or mines and the counts
            // are the same.
            string last = null;
            int quiet = 0;
            for (int i = 0; i < 150 && quiet < 3; i++)
            {
                string screen = run.Do("wait 2");
                bool working = screen.Contains("/n11 GTextField \"(收获)") || screen.Contains("/n11 GTextField \"(砍树)") || screen.Contains("/n11 GTextField \"(采矿)");
                quiet = !working && last != null && Counts(screen) == Counts(last) ? quiet + 1 : 0;
                last = screen;
            }
            Assert.Equal(3, quiet);
            int food = OnTheGround(last, "food001"), wood = OnTheGround(last, "wood"), stone = OnTheGround(last, "stone");
            Assert.True(food > 0 && food % 3 == 0, "food on the ground: " + food);
            Assert.True(wood > startWood, "wood on the ground: " + wood);
            Assert.True(stone > startStone, "stone on the ground: " + stone);
            Assert.Equal(Counts(last), Counts(run.Do("wait 10")));
            // The farm's wheat takes days to grow: the console (Ctrl+F8) brings it to its full growth. At the top
            // speed it ripens and a farmer harvests it unasked: its grain shows in the resource tree's food
            // group (opened; the mining tool is left first). A click on the grain there looks at a pile of it,
            // where the wheat stood, and clicks there come to the wheat sown again, growing.
            run.Do("rclick UI_WorldLayer", "click Wnd_GameMain/lisNpcs/0", "key LeftControl+F8", "type Wnd_ConsoleWindow/n119/title local m=world:GetSelectThing().map " +
                "for k=0,m.Size*m.Size-1 do local p=m.Things:GetThingAtGrid(k,3) if p~=nil and p.def.Name=='Wheat' then p.GrowProgress=99.9 end end",
                "click Wnd_ConsoleWindow/DO", "key LeftControl+F8", "click Wnd_GameMain/gameplay/3", "click Wnd_GameMain/resfull/n76/0");
            string grain = run.Until(s => s.Contains("/icon GMyLoader url=thing://2,Item_Grain,"), 600, "wait 2");
            run.Do("click Wnd_GameMain/resfull/n76/" + Regex.Match(grain, @"n76/(\d+)/icon GMyLoader url=thing://2,Item_Grain,").Groups[1].Value, "mouse 960 540");
            run.Until(s => s.Contains("thinginfo/n12 GRichTextField \"小麦\"") && s.Contains("thinginfo/count GTextField \"(成长中)\""), 240, "click UI_WorldLayer", "wait 0.5");
            // The felling and mining orders named what they took (a rock by its name, not its def's).
            string output = run.End().Output;
            Assert.Contains("/n11 GTextField \"(砍树)移除:杨树", output);
            Assert.Contains("/n11 GTextField \"(采矿)采掘:", output);
            Assert.DoesNotMatch("采掘:[A-Za-z]", output);
            Assert.Equal(0, run.ExitCode);
        }
    }

    /// <summary>The resource tree's food, wood and stone counts.</summary>
    private static string Counts(string screen) => OnTheGround(screen, "food001") + "/" + OnTheGround(screen, "wood") + "/" + OnTheGround(screen, "stone");

    /// <summary>The count on the resource tree's group whose icon is res\Sprs\object\object_ICON, 0 when it is hidden or not made yet.</summary>
    private static int OnTheGround(string screen, string icon)
    {
        Match group = Regex.Match(screen, @"Wnd_GameMain/resfull/n76/(\d+)/icon GMyLoader url=res\\Sprs\\object\\object_" + icon + "\n");
        if (!group.Success)
            return 0;
        Match node = Regex.Match(screen, @"Wnd_GameMain/resfull/n76/" + group.Groups[1].Value + @" UI_ResTreeNode( hidden)? ""(\d+)""");
        Assert.True(node.Success);
        return node.Groups[1].Success ? 0 : int.Parse(node.Groups[2].Value);
    }
}
