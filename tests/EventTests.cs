using System.IO;
using Xunit;

/// <summary>The world runs: the fate driver's daily roll brings the world's events (Settings/World/Events) by themselves.</summary>
public class EventTests
{
    [Fact]
    public void AnEventHappensByItselfAsDaysGoByItsStoryPopsAndTheMessageTellsWhatFell()
    {
        using (var run = new PlayerRun())
        {
            // The beginner's start is open once the tutorial has been seen; the top speed is 5 times.
            run.TutorialSeen();
            run.Start("-st");
            run.Do("wait 6", "click Wnd_MainMenu/n12", "type Wnd_Setting/n119 5倍速", "click Wnd_Setting/frame/n5",
                "click Wnd_MainMenu/n64", "wait 5", "click Wnd_NpcGentrate/entergame", "wait 13",
                "click Wnd_TalkPanel/desc", "click Wnd_SelectGongs2/n59", "wait 1");
            // The game reads its keys on its fixed step, so the speed-up key is pressed on a few frames in a row.
            run.Do("key Equals", "key Equals", "key Equals", "key Equals", "key Equals", "key Equals", "key Equals", "key Equals");
            // The driver rolls each day from the second on and the event comes two to three days after
            // its roll: within the fifth day (10 s at the top speed is some two hours).
            const string message = "GTextField \"天上掉下了蘑菇\"";
            string before = "", screen = run.Do("wait 10");
            for (int i = 0; i < 60 && !screen.Contains("Wnd_StorySelect ["); i++)
            {
                before = screen;
                screen = run.Do("wait 10");
            }
            // The event's story pops with its text and its one choice; nothing had fallen before.
            Assert.DoesNotContain(message, before);
            Assert.Contains("Wnd_StorySelect/frame/title GTextField \"天降野菇\"", screen);
            Assert.Contains("Wnd_StorySelect/desc GRichTextField \"一阵怪风卷过山林，几捧野菇从天上掉了下来", screen);
            Assert.Contains("Wnd_StorySelect/list/0 UI_NormlSelectItem \"确定\"", screen);
            // The choice closes the story; the mushrooms the event's data names (Item_Mushroom, 3 to 5)
            // have fallen, and the game's messages tell so.
            screen = run.Do("click Wnd_StorySelect/list/0", "wait 0.5");
            Assert.DoesNotContain("Wnd_StorySelect [", screen);
            Assert.Matches(@"Wnd_GameMain/msg/\d+/n2/\d+/n6 " + message, screen);
            Assert.Equal(0, run.End().ExitCode);
        }
    }
}
