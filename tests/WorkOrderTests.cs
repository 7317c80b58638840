using System.Text.RegularExpressions;
using Xunit;

/// <summary>Issue 10: work orders. A harvest ordered on the map is gathered by a disciple and its crop lies on the ground.</summary>
public class WorkOrderTests
{
    [Fact]
    public void AHarvestDraggedOverTheMapIsGatheredAndItsCropLiesOnTheGround()
    {
        using (var run = new PlayerRun())
        {
            string start = run.IntoTheBeginnerWorld();
            Assert.Contains("Wnd_GameMain/cmds/0 UI_cmd_icon \"收获\"", start);
            Assert.Equal(0, FoodOnTheGround(start));
            // Which disciple farms is the start's pick: the work table turns farming (harvest's work) on for all.
            string works = run.Do("click Wnd_GameMain/MainMenu/0", "wait 0.3");
            MatchCollection heads = Regex.Matches(works, @"^Wnd_NpcWork/n15/(\d+) UI_ItemTextOnlyWork ""(.*)""", RegexOptions.Multiline);
            int columns = heads.Count, farming = -1;
            foreach (Match head in heads)
                if (head.Groups[2].Value == "农人")
                    farming = int.Parse(head.Groups[1].Value);
            Assert.True(farming > 0, works);
            for (int cell = farming; works.Contains("Wnd_NpcWork/n23/" + cell + " "); cell += columns)
            {
                if (!works.Contains("Wnd_NpcWork/n23/" + cell + " UI_Button_Priority selected"))
                    Assert.Contains("Wnd_NpcWork/n23/" + cell + " UI_Button_Priority selected", run.Do("click Wnd_NpcWork/n23/" + cell));
            }
            // Wild mushrooms grow here and there: the harvest order takes every one on the screen, dragged
            // over the screen round the start and the eight around it (the mouse at a screen edge pans).
            // A disciple takes the order and gathers a mushroom (the head list shows what each one does):
            // a look every quarter second from the first drag on.
            const string harvesting = "/n11 GTextField \"(收获)收获:野菇";
            bool seen = run.Do("click Wnd_NpcWork/frame/n5", "click Wnd_GameMain/cmds/0", "drag UI_WorldLayer 20 20 1900 1060").Contains(harvesting);
            foreach (string edge in new[] { "1915 540", "960 1075", "5 540", "5 540", "960 5", "960 5", "1915 540", "1915 540" })
            {
                seen |= run.Do("mouse " + edge).Contains(harvesting);
                for (int i = edge.StartsWith("960") ? 4 : 7; i > 0; i--)
                    seen |= run.Do("wait 0.25").Contains(harvesting);
                seen |= run.Do("drag UI_WorldLayer 20 20 1900 1060").Contains(harvesting);
            }
            run.Do("mouse 960 540");
            if (!seen)
                run.Until(s => s.Contains(harvesting), 240, "wait 0.25");
            // The crop lies on the ground: the resource tree's food count goes up from none, by three a
            // mushroom, and stays once the work is done.
            // The work is done when for three looks two seconds apart no one harvests and the count is the same.
            int last = -1, quiet = 0;
            for (int i = 0; i < 90 && quiet < 3; i++)
            {
                string screen = run.Do("wait 2");
                int food = FoodOnTheGround(screen);
                quiet = !screen.Contains("/n11 GTextField \"(收获)") && food == last ? quiet + 1 : 0;
                last = food;
            }
            Assert.Equal(3, quiet);
            Assert.True(last > 0 && last % 3 == 0, "food on the ground: " + last);
            Assert.Equal(last, FoodOnTheGround(run.Do("wait 10")));
            Assert.Equal(0, run.End().ExitCode);
        }
    }


    /// <summary>The count on the resource tree's food group (its icon is the food icon), 0 when it is hidden or not made yet.</summary>
    private static int FoodOnTheGround(string screen)
    {
        Match icon = Regex.Match(screen, @"Wnd_GameMain/resfull/n76/(\d+)/icon GMyLoader url=res\\Sprs\\object\\object_food001");
        if (!icon.Success)
            return 0;
        Match node = Regex.Match(screen, @"Wnd_GameMain/resfull/n76/" + icon.Groups[1].Value + @" UI_ResTreeNode( hidden)? ""(\d+)""");
        Assert.True(node.Success);
        return node.Groups[1].Success ? 0 : int.Parse(node.Groups[2].Value);
    }
}
