using System.IO;
using Xunit;

/// <summary>The game's log while a world runs: the faults a player's run wrote there and that are mended.</summary>
public class WorldLogTests
{
    [Fact]
    public void ABeginnersWorldRunsPastItsFirstDayWithoutTheMendedFaultsInItsLog()
    {
        using (var run = new PlayerRun())
        {
            run.TutorialSeen();
            // The school starts at about eight in the morning; the day changes some 400 seconds later.
            run.Run("-st", "wait 6", "click Wnd_MainMenu/n64", "wait 5", "click Wnd_NpcGentrate/entergame", "wait 430", "show");
            Assert.Equal(0, run.ExitCode);
            Assert.Contains("Wnd_GameMain/n43 GTextField \"第2天", run.Output);
            string log = File.ReadAllText(Path.Combine(run.UserFolder, "Player.log"));
            // The people's body models are put together from their parts.
            Assert.Contains("拼装耗时", log);
            string[] sites =
            {
                "at NpcView.AddTalk(",                          // the talk bubble, from the effect pool
                "at ResourceLoader.GetBodyPartAsync(",          // a body part's model
                "at XiaWorld.PracticeMgr.RandomSpellItem(",     // a talisman's random labels
                "at XiaWorld.NpcPractice.RandomTree(",          // the method's tree
                "at XiaWorld.EsotericaMgr.RandomTemplate(",     // an esoterica's template
                "at XiaWorld.ThingMgr.RandomFabaoName(",        // a fabao's name
                "at XiaWorld.PropertyMgr.GetDef(",              // a property by name
                "at XiaWorld.Fight.FabaoBase.Init(",            // the teacher's flying fabao
                "at XiaWorld.MessageMgr.AddMessage(",           // the heat warning at the change of day
                "at XiaWorld.AchievementMgr.UnLockAchievement(", // an achievement the code unlocks by number
                "at XiaWorld.ToilTakeRest.OnStepToil(",         // the night's sleep reads the school's feng shui
                "at XiaWorld.GameEventMgr.GeWeatherDef(",       // the first school's long rain
                "at XiaWorld.JobFeedHim.",                      // food or water brought to a hungry one
                "at XiaWorld.BehaviourBasePractice.Check(",     // a disciple's leisure instead of practice
                "cant find modifier ",
                "cant find relation:",
                "cant find feature:",
                "CantFind NpcStory :Social_",
                "cant find mooddef:",
            };
            foreach (string site in sites)
            {
                int at = log.IndexOf(site);
                Assert.True(at < 0, site + "\n" + (at < 0 ? "" : log.Substring(System.Math.Max(0, at - 300), System.Math.Min(900, log.Length - System.Math.Max(0, at - 300)))));
            }
        }
    }
}
