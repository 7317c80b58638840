using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The people's orders and steps. A storage area drawn on the map takes the loose start wood.
/// Wood and stone carried at once each land in a cell of their own. Wood carried into a partly
/// filled cell fills it to a stack at most, and each cell stays reserved for what it holds.</summary>
public class CarryTests
{
    [Fact]
    public void ADiscipleCarriesTheLooseWoodIntoAStorageAreaDrawnOnTheMap()
    {
        using (var run = new PlayerRun())
        {
            // The first day's teacher lands by the start and the camera looks at him, so the cell in the
            // screen's middle is one he stands on: once his talk is closed, a click there selects him and the
            // console keeps his map and cell (M, K) and the first (A) of four cells for a storage area: his and the
            // three to its right, or the four ending in his if a cell up to six to his right is still in the fog (the
            // storage tool lays no area there and no one walks in). It drops 70 wood on A and a stone and 40 wood
            // (found, to be carried) six cells from him on the area's side. Then the build menu's storage tool lays
            // the area: the 70 lie in its first cell, filled first, the 40 and the start's 50 are carried; the fourth
            // cell has room for a piece a dropped stack may give off as a feng-shui item, which stacks with nothing.
            run.IntoTheBeginnerWorld();
            int x = run.Do("mouse 960 540", "click UI_WorldLayer", "key LeftControl+F8",
                "type Wnd_ConsoleWindow/n119/title local n=world:GetSelectThing(); M=n.map; K=n.Key; A=K; S=K+6; for i = 1, 6 do if M:IsInDark(K + i, true) then A=K-3; S=K-6 end end; " +
                "M:DropItems('Item_Wood', nil, 70, A, true, true); M:DropItems('Item_Stone', nil, 1, S, true, true); M:DropItems('Item_Wood', nil, 40, S, true, true); print('left ' .. K - A)",
                "click Wnd_ConsoleWindow/DO", "show", "key LeftControl+F8").Contains("]left 3[") ? 636 : 960;
            string At(int cell) => "mouse " + (x + 108 * cell) + " 540";
            string laid = run.Do("click Wnd_GameMain/buildbnt", "click Wnd_GameMain/MainList/List/0",
                "drag UI_WorldLayer " + x + " 540 " + (x + 324) + " 540", At(0), "wait 0.3");
            // The wood lies where the start dropped it, not on the new storage cell.
            Assert.DoesNotContain("Wnd_TipPopPanel/n3 GRichTextField \"[color=#FFFFFF](50)木头[/color]\"", laid);
            // Disciples take the carry orders, mostly two at once (one alone takes them in turn): their heads
            // show the jobs while they walk and carry.
            const string carryingWood = "/n11 GTextField \"搬运:木头\"", carryingStone = "/n11 GTextField \"搬运:石块\"";
            bool woodCarried = false, stoneCarried = false;
            run.Until(s => (woodCarried |= s.Contains(carryingWood)) & (stoneCarried |= s.Contains(carryingStone)), 240, "wait 0.25");
            // Then the wood and the stone lie each on a storage cell of its own (the tips at the mouse on the
            // four cells; one may hold what the teacher's clearing dropped there), and no one carries any more.
            run.Until(s => Regex.IsMatch(s, Tip("木头")) && Regex.IsMatch(s, Tip("石块")) && !s.Contains(carryingWood) && !s.Contains(carryingStone), 60,
                "wait 1", "mouse 900 500", "wait 0.3", At(0), "wait 0.3", "show", At(1), "wait 0.3", "show", At(2), "wait 0.3", "show", At(3), "wait 0.3");
            // The console prints each storage cell's item, stack and reserved count: all 160 wood are stored (with
            // what the teacher's clearing may have dropped on a cell), a stack of 100 at most, and each cell is
            // reserved for just what it holds.
            string read = run.Do("key LeftControl+F8", "type Wnd_ConsoleWindow/n119/title for i = 0, 3 do local s = M.Things:GetThingAtGrid(A + i, 5); " +
                "local t = s.CurThing; print('cell ' .. (t and t.def.Name or '-') .. ' ' .. (t and t.Count or 0) .. ' ' .. s.Lock.LockCount) end",
                "click Wnd_ConsoleWindow/DO", "show", "key LeftControl+F8");
            var cells = Regex.Matches(Regex.Match(read, "Wnd_ConsoleWindow/context/title .*").Value, @"\]cell (\S+) (\d+) (\d+)\[")
                .Select(m => (item: m.Groups[1].Value, count: int.Parse(m.Groups[2].Value), locked: int.Parse(m.Groups[3].Value))).ToList();
            string seen = string.Join(", ", cells);
            Assert.True(cells.Count == 4, seen);
            Assert.True(cells.Where(c => c.item == "Item_Wood").Sum(c => c.count) >= 160, seen);
            Assert.True(cells.All(c => c.count <= 100 && c.locked == c.count), seen);
            // No stack was poured onto a cell kept for another kind, and no reservation went wrong (the game's log).
            Assert.Equal(0, run.End().ExitCode);
            Assert.DoesNotContain("Process error", run.Output + File.ReadAllText(Path.Combine(run.UserFolder, "Player.log")));
        }
    }

    /// <summary>The tip at the mouse on a cell holding the item (its count shown from two on).</summary>
    private static string Tip(string item) => @"Wnd_TipPopPanel/n3 GRichTextField ""\[color=#FFFFFF\](\(\d+\))?" + item + @"\[/color\]""";
}
