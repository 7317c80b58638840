using Xunit;

/// <summary>Issue 10: the people's orders and steps. A storage area drawn on the map takes the loose start wood.</summary>
public class CarryTests
{
    [Fact]
    public void ADiscipleCarriesTheLooseWoodIntoAStorageAreaDrawnOnTheMap()
    {
        using (var run = new PlayerRun())
        {
            // The first day's teacher lands by the start and the camera looks at him, so the cell in the
            // screen's middle is one he stands on: once his talk is closed, the build menu's storage
            // tool lays a one-cell storage area there.
            run.IntoTheBeginnerWorld();
            string laid = run.Do("click Wnd_GameMain/buildbnt", "click Wnd_GameMain/MainList/List/0",
                "drag UI_WorldLayer 960 540 960 540", "mouse 960 540", "wait 0.3");
            const string wood = "Wnd_TipPopPanel/n3 GRichTextField \"[color=#FFFFFF](50)木头[/color]\"";
            // The wood lies where the start dropped it, not on the new storage cell.
            Assert.DoesNotContain(wood, laid);
            // A disciple takes the carry order: his head shows the job while he walks and carries.
            const string carrying = "/n11 GTextField \"搬运:木头\"";
            run.Until(s => s.Contains(carrying), 240, "wait 0.25");
            // Then the whole stack lies on the storage cell (the tip at the mouse), and no one carries any more.
            run.Until(s => s.Contains(wood) && !s.Contains(carrying), 60, "wait 1", "mouse 900 500", "wait 0.3", "mouse 960 540", "wait 0.3");
            Assert.Equal(0, run.End().ExitCode);
        }
    }

}
