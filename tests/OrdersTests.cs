using System;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Orders on the game screen, the map's touch layer and a disciple's commands.</summary>
public class OrdersTests
{
    [Fact]
    public void ADiscipleOrderedToACellOnTheMapWalksThereAndTheOrderEnds()
    {
        using (var run = new PlayerRun())
        {
            // The first day's teacher lands by the start and clears the tall plants and rocks around him;
            // the camera looks at him once his talk is closed. Two cells right of him is open ground.
            run.IntoTheBeginnerWorld();
            string ordered = run.Do("click Wnd_GameMain/lisNpcs/0", "wait 0.5", "click Wnd_GameMain/thinginfo/moveto",
                "mouse 1176 540", "click UI_WorldLayer", "wait 0.3");
            Assert.DoesNotContain("no such object", ordered);
            Assert.Contains("Wnd_GameMain/cmds/3 UI_cmd_icon \"采矿\"", ordered);
            Assert.Contains("Wnd_GameMain/thinginfo/cmdbnts/0 UI_ThingCMDButton \"跟随\"", ordered);
            // The disciple takes the order once the walk it is on ends, walks, and the order ends.
            const string moving = "Wnd_GameMain/thinginfo/count GTextField \"(移动)";
            Until(run, s => s.Contains(moving), 120, "wait 0.25");
            string last = Until(run, s => !s.Contains(moving), 60, "wait 1");
            Assert.Contains("Wnd_GameMain/thinginfo/count GTextField", last);
            // 跟随: the game paused, a right click on the second disciple's head puts the camera on him, and it stays
            // there once the first is selected (that ends the camera's follow, but he stands still), so a click half a
            // cell up and right of the screen's middle is on his cell. Played on, the first follows him once the job
            // he is on ends, until 取消跟随. The click takes the first person listed on that cell: if that is the
            // first disciple no order is given, if another of ours the first follows that one (and stops); the mode
            // left (a right click), the game runs a moment and the second is aimed at again.
            string second = Regex.Match(last, "^Wnd_GameMain/lisNpcs/1 UI_Bnt_NpcHead \"([^\"]+)\"", RegexOptions.Multiline).Groups[1].Value;
            const string follows = "Wnd_GameMain/lisNpcs/0/n11 GTextField \"跟随";
            string clicked = "";
            for (int i = 0; i < 10 && !clicked.Contains(follows + second + "\""); i++)
            {
                if (clicked.Contains(follows))
                    run.Do("click Wnd_GameMain/thinginfo/cmdbnts/0");
                clicked = run.Do("rclick UI_WorldLayer", "click Wnd_GameMain/gameplay/1", "wait 0.5", "click Wnd_GameMain/gameplay/0", "rclick Wnd_GameMain/lisNpcs/1",
                    "click Wnd_GameMain/lisNpcs/0", "click Wnd_GameMain/thinginfo/cmdbnts/0", "mouse 1014 594", "click UI_WorldLayer", "wait 0.3");
                if (clicked.Contains("Wnd_GameMain/thinginfo/cmdbnts/0 UI_ThingCMDButton \"取消跟随\""))
                    clicked = Until(run, s => s.Contains(follows), 30, "click Wnd_GameMain/gameplay/1", "wait 1");
            }
            Assert.True(clicked.Contains(follows + second + "\""), PlayerRun.Tail(clicked));
            run.Do("click Wnd_GameMain/thinginfo/cmdbnts/0");
            Until(run, s => !s.Contains(follows), 20, "wait 0.3");
            Assert.Equal(0, run.End().ExitCode);
        }
    }

    [Fact]
    public void ADiscipleExploresAnOrderedCellAndOneOrderedToAttackFights()
    {
        using (var run = new PlayerRun())
        {
            run.IntoTheBeginnerWorld();
            // The explore order is the hunters' work: the work table turns it on for all.
            string works = run.Do("click Wnd_GameMain/MainMenu/0", "wait 0.3");
            MatchCollection heads = Regex.Matches(works, @"^Wnd_NpcWork/n15/(\d+) UI_ItemTextOnlyWork ""(.*)""", RegexOptions.Multiline);
            int hunting = -1;
            foreach (Match head in heads)
                if (head.Groups[2].Value == "猎户")
                    hunting = int.Parse(head.Groups[1].Value);
            Assert.True(hunting > 0, works);
            for (int cell = hunting; works.Contains("Wnd_NpcWork/n23/" + cell + " "); cell += heads.Count)
            {
                if (!works.Contains("Wnd_NpcWork/n23/" + cell + " UI_Button_Priority selected"))
                    run.Do("click Wnd_NpcWork/n23/" + cell);
            }
            // Explore on a cell off to the right: a disciple takes water along, explores (the head list
            // shows what each one does), and the order ends.
            string ordered = run.Do("click Wnd_NpcWork/frame/n5", "click Wnd_GameMain/cmds/6", "mouse 1800 900", "click UI_WorldLayer", "wait 0.3");
            Assert.Contains("Wnd_GameMain/cmds/6 UI_cmd_icon \"探索\"", ordered);
            const string exploring = "/n11 GTextField \"(探索)";
            run.Until(s => s.Contains(exploring), 120, "wait 1");
            run.Until(s => !s.Contains(exploring), 120, "wait 1");
            // Attack: the camera follows the second disciple (a right click on his head), the first one
            // takes the attack order, and the mouse looks for a target round the screen's middle (the
            // head message asks for one while one is under the mouse): the second or another of ours,
            // so the game asks first. The first disciple fights.
            run.Do("rclick Wnd_GameMain/lisNpcs/1", "wait 0.3", "click Wnd_GameMain/lisNpcs/0", "wait 0.3", "click Wnd_GameMain/thinginfo/atk");
            AimAtATarget(run);
            string asked = run.Do("click UI_WorldLayer", "wait 0.1");
            Assert.Contains("Wnd_Message/text GTextField \"攻击目标为非敌方单位，确定要发起攻击吗？\"", asked);
            run.Do("click Wnd_Message/n30");
            run.Until(s => s.Contains("Wnd_GameMain/lisNpcs/0/n11 GTextField \"(战斗)"), 20, "wait 0.1");
            // The third, wounded to a coma from the console, is attacked the same way by the fourth (an
            // outer disciple, who does not fight one who cannot act but kills him): his health page names the fourth.
            // The camera stays on the third (his cell in the screen's middle, where the mouse is first); the click takes
            // the one listed first there, which may be another standing on his cell (a hare): the fourth then fights
            // that one and the third is aimed at again.
            string fourth = Regex.Match(asked, "^Wnd_GameMain/lisNpcs/3 UI_Bnt_NpcHead \"([^\"]+)\"", RegexOptions.Multiline).Groups[1].Value;
            run.Do("click Wnd_GameMain/lisNpcs/2", "wait 0.3", "key LeftControl+F8", "type Wnd_ConsoleWindow/n119/title local n=world:GetSelectThing(); " +
                "for _,d in ipairs({'Cut','Stab','Contusion','Internal'}) do n:AddDamage('TheWholeBody', d) end", "click Wnd_ConsoleWindow/DO", "key LeftControl+F8");
            string killed = "Wnd_NpcInfo/Heath/n127 GTextField \"死因：" + fourth + "\"", health = "";
            for (int i = 0; i < 3 && !health.Contains(killed); i++)
            {
                run.Do(i > 0 ? "click Wnd_NpcInfo/frame/n5" : "wait 0", "rclick Wnd_GameMain/lisNpcs/2", "wait 0.3", "click Wnd_GameMain/lisNpcs/3", "wait 0.3", "click Wnd_GameMain/thinginfo/atk");
                AimAtATarget(run);
                run.Do("click UI_WorldLayer", "wait 0.1", "click Wnd_Message/n30", "click Wnd_GameMain/lisNpcs/2", "click Wnd_GameMain/thinginfo/NpcInfoBnts/2");
                for (int w = 0; w < 60 && !health.Contains(killed); w++)
                    health = run.Do("wait 0.5");
            }
            Assert.True(health.Contains(killed), PlayerRun.Tail(health));
            Assert.Equal(0, run.End().ExitCode);
        }
    }

    [Fact]
    public void AnInnerDiscipleSentOnATripFromTheWorldMapLeavesTheMapAndComesBack()
    {
        using (var run = new PlayerRun())
        {
            // The first disciple is taken in as an inner disciple (the Lua console fills the foundation, the
            // practice page's n149 offers the gongs); the world map's picker offers inner disciples only.
            run.IntoTheBeginnerWorld();
            run.Do("click Wnd_GameMain/lisNpcs/0", "key LeftControl+F8",
                "type Wnd_ConsoleWindow/n119/title world:GetSelectThing().PropertyMgr.Practice:AddZhuJi(25000)",
                "click Wnd_ConsoleWindow/DO", "key LeftControl+F8", "click Wnd_GameMain/thinginfo/NpcInfoBnts/3", "wait 0.5",
                "click Wnd_NpcInfo/Practice/n149", "click Wnd_SelectGongs2/list/0", "wait 1");
            run.Until(s => s.Contains("Wnd_GameMain/thinginfo/lvl GRichTextField \"练气期\""), 10, "wait 5");
            // The world map's first place, 历练, the disciple picked; the game runs at its top speed.
            string picker = run.Do("click Wnd_GameMain/MainMenu/2", "click Wnd_World/goexp", "wait 0.1");
            Assert.Contains("Wnd_World/name UI_GongNameLableBak \"青竹林\"", picker);
            string name = Regex.Match(picker, "^Wnd_SelectNpc/n25/0 UI_Bnt_SelectNpcItem \"([^\"]+)\"", RegexOptions.Multiline).Groups[1].Value;
            Assert.NotEmpty(name);
            run.Do("click Wnd_SelectNpc/n25/0", "click Wnd_SelectNpc/n27", "click Wnd_GameMain/gameplay/3");
            // Once the practice sitting ends the disciple sets off, walks off the map and is away (its head
            // tells where; the panel of the one selected is gone with it), then comes back onto the map
            // (a right click on its head selects it there).
            const string away = "Wnd_GameMain/lisNpcs/0/n11 GTextField \"历练:青竹林\"";
            Assert.DoesNotContain("Wnd_GameMain/thinginfo/n12 ", run.Until(s => s.Contains(away), 80, "wait 10"));
            run.Until(s => !s.Contains(away), 30, "wait 10");
            Assert.Contains("Wnd_GameMain/thinginfo/n12 GRichTextField \"" + name + "\"", run.Do("rclick Wnd_GameMain/lisNpcs/0", "wait 0.1"));
            Assert.Equal(0, run.End().ExitCode);
        }
    }

    /// <summary>Moves the mouse from the screen's middle round it until the head message asks for a target, one being under the mouse.</summary>
    private static void AimAtATarget(PlayerRun run)
    {
        const string aimed = "Wnd_GameMain/HeadMsg/title GRichTextField \"请选择攻击目标\"";
        bool found = false;
        for (int i = 0; i < 300 && !found; i++)
            found = run.Do("mouse " + (840 + (i + 3) % 7 * 40) + " " + (420 + (i / 7 + 3) % 7 * 40), "wait 0.05").Contains(aimed);
        Assert.True(found);
    }

    /// <summary>Does the step until the screen shows what is sought, at most so many times; a miss tells what the selected one did meanwhile.</summary>
    private static string Until(PlayerRun run, Func<string, bool> seen, int tries, params string[] step)
    {
        var doing = new System.Text.StringBuilder();
        string screen = run.Do(step);
        for (int i = 1; i < tries && !seen(screen); i++)
        {
            doing.Append(Regex.Match(screen, @"Wnd_GameMain/thinginfo/count GTextField ""[^""]*""").Value).Append('\n');
            screen = run.Do(step);
        }
        Assert.True(seen(screen), doing + PlayerRun.Tail(screen));
        return screen;
    }
}
