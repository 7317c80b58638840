using System.Text.RegularExpressions;
using Xunit;

/// <summary>Job 4: the world runs; the people's needs are met and their fights land.</summary>
public class WorldRunsTests
{
    [Fact]
    public void AThirstyDiscipleDrinksAndIsNoLongerThirsty()
    {
        using (var run = new PlayerRun())
        {
            run.IntoTheBeginnerWorld();
            run.Do("click Wnd_GameMain/gameplay/3");
            // Thirst falls a point every ten game seconds; at 30 the disciple is thirsty and takes the
            // drink order (on the second day). Whoever is seen drinking first is picked.
            string drinking = run.Until(s => s.Contains("GTextField \"(喝水)"), 300, "wait 1");
            string who = Regex.Match(drinking, @"Wnd_GameMain/lisNpcs/(\d+)/n11 GTextField ""\(喝水\)").Groups[1].Value;
            run.Do("click Wnd_GameMain/lisNpcs/" + who, "wait 0.3", "click Wnd_GameMain/thinginfo/NpcInfoBnts/0",
                "click Wnd_NpcInfo/NpcInfoBnts/1");
            // The drink ends and the thirst is gone from the disciple's mood.
            string after = run.Until(s => !s.Contains("Wnd_GameMain/lisNpcs/" + who + "/n11 GTextField \"(喝水)"), 60, "wait 1");
            Assert.Contains("Wnd_NpcInfo/NpcInfoBnts/1 GButton \"心情\" selected", after);
            Assert.DoesNotContain("UI_InfoListItem \"口渴", after);
            Assert.Equal(0, run.End().ExitCode);
        }
    }
}
