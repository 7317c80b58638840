using System.Text.RegularExpressions;
using Xunit;

/// <summary>Issue 10: the people's orders and steps. A storage area drawn on the map takes the loose start wood.
/// Issue 32: wood and stone carried at once each land in a cell of their own.</summary>
public class CarryTests
{
    [Fact]
    public void ADiscipleCarriesTheLooseWoodIntoAStorageAreaDrawnOnTheMap()
    {
        using (var run = new PlayerRun())
        {
            // The first day's teacher lands by the start and the camera looks at him, so the cell in the
            // screen's middle is one he stands on: once his talk is closed, a click there selects him and the
            // console drops a stone (found, to be carried) three cells to his left. Then the build menu's
            // storage tool lays a storage area of three cells, his and the two to its right.
            run.IntoTheBeginnerWorld();
            run.Do("mouse 960 540", "click UI_WorldLayer", "key LeftControl+F8",
                "type Wnd_ConsoleWindow/n119/title local n=world:GetSelectThing(); n.map:DropItems('Item_Stone', nil, 1, n.Key - 3, true, true)",
                "click Wnd_ConsoleWindow/DO", "key LeftControl+F8");
            string laid = run.Do("click Wnd_GameMain/buildbnt", "click Wnd_GameMain/MainList/List/0",
                "drag UI_WorldLayer 960 540 1176 540", "mouse 960 540", "wait 0.3");
            // The wood lies where the start dropped it, not on the new storage cell.
            Assert.DoesNotContain("Wnd_TipPopPanel/n3 GRichTextField \"[color=#FFFFFF](50)木头[/color]\"", laid);
            // Disciples take the carry orders, mostly two at once (one alone takes them in turn): their heads
            // show the jobs while they walk and carry.
            const string carryingWood = "/n11 GTextField \"搬运:木头\"", carryingStone = "/n11 GTextField \"搬运:石块\"";
            bool woodCarried = false, stoneCarried = false;
            run.Until(s => (woodCarried |= s.Contains(carryingWood)) & (stoneCarried |= s.Contains(carryingStone)), 240, "wait 0.25");
            // Then the wood and the stone lie each on a storage cell of its own (the tips at the mouse on the
            // three cells; one may hold what the teacher's clearing dropped there), and no one carries any more.
            run.Until(s => Regex.IsMatch(s, Tip("木头")) && Regex.IsMatch(s, Tip("石块")) && !s.Contains(carryingWood) && !s.Contains(carryingStone), 60,
                "wait 1", "mouse 900 500", "wait 0.3", "mouse 960 540", "wait 0.3", "show", "mouse 1068 540", "wait 0.3", "show", "mouse 1176 540", "wait 0.3");
            // No stack was poured onto a cell kept for another kind.
            Assert.DoesNotContain("Process error", run.End().Output);
            Assert.Equal(0, run.ExitCode);
        }
    }

    /// <summary>The tip at the mouse on a cell holding the item (its count shown from two on).</summary>
    private static string Tip(string item) => @"Wnd_TipPopPanel/n3 GRichTextField ""\[color=#FFFFFF\](\(\d+\))?" + item + @"\[/color\]""";
}
