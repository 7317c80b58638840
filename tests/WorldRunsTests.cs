using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The world runs; the people's needs are met and their fights land.</summary>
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
            // Food at its worst (from the console) is told in the messages as hunger, not as thirst.
            string name = Regex.Match(after, @"Wnd_GameMain/lisNpcs/" + who + @" UI_Bnt_NpcHead ""([^""]+)""").Groups[1].Value;
            run.Do("key LeftControl+F8", "type Wnd_ConsoleWindow/n119/title world:GetSelectThing().Needs:AddNeedValue(1, -1000)",
                "click Wnd_ConsoleWindow/DO", "key LeftControl+F8");
            run.Until(s => s.Contains("/n6 GTextField \"" + name + "饿坏了\""), 10, "wait 1");
            // A lover set from the console is listed on the info page under the other's name.
            run.Do("key LeftControl+F8", "type Wnd_ConsoleWindow/n119/title local n=world:GetSelectThing(); local l=n.map.Things:GetPlayerActiveNpcs(n.Race.RaceType); " +
                "n.PropertyMgr.RelationData:AddRelationShip(l[0].ID==n.ID and l[1] or l[0], 'Lover')", "click Wnd_ConsoleWindow/DO", "key LeftControl+F8");
            Assert.Matches("Wnd_NpcInfo/NpcInfo/n99/\\d+ UI_FeatureItem \"[^\"]+的恋人\"", run.Do("click Wnd_NpcInfo/NpcInfoBnts/0"));
            // Another disciple, wounded to a coma and starved from the console, dies: his health page names hunger.
            run.Do("click Wnd_GameMain/lisNpcs/" + (who == "0" ? "1" : "0"), "wait 0.3", "click Wnd_GameMain/thinginfo/NpcInfoBnts/2", "key LeftControl+F8",
                "type Wnd_ConsoleWindow/n119/title local n=world:GetSelectThing(); for _,d in ipairs({'Cut','Stab','Contusion','Internal'}) do " +
                "n:AddDamage('TheWholeBody', d) end; n.Needs:AddNeedValue(1, -1000)", "click Wnd_ConsoleWindow/DO", "key LeftControl+F8");
            run.Until(s => s.Contains("Wnd_NpcInfo/Heath/n127 GTextField \"死因：饥饿\""), 10, "wait 1");
            // The console sets the last hour of the year's last day (its 40th): the next day is the new
            // year's first of spring, not a 41st day of winter.
            const string lastDay = "Wnd_GameMain/n99 GTextField \"天苍246年 冬 第12日\"";
            run.Do("click Wnd_GameMain/lisNpcs/" + who, "key LeftControl+F8", "type Wnd_ConsoleWindow/n119/title world:GetSelectThing().map.World:SetDay(39, 23)",
                "click Wnd_ConsoleWindow/DO", "key LeftControl+F8");
            run.Until(s => s.Contains(lastDay), 10, "wait 0.1");
            Assert.Contains("Wnd_GameMain/n99 GTextField \"天苍247年 春 第1日\"", run.Until(s => !s.Contains(lastDay), 60, "wait 1"));
            Assert.Equal(0, run.End().ExitCode);
        }
    }

    [Fact]
    public void AnAnimalAttackedOnTheMapIsHurtByADisciplesBlows()
    {
        using (var run = new PlayerRun())
        {
            run.IntoTheBeginnerWorld();
            // After a while at top speed, paused: the minimap marks ours (Mode 0) and the others (Mode 2).
            string screen = run.Do("click Wnd_GameMain/gameplay/3", "wait 5", "click Wnd_GameMain/gameplay/0");
            var marks = Regex.Matches(screen, @"^Wnd_GameMain/n102/\d+ UI_mini_npc at=(\d+),(\d+) Mode=(\d)", RegexOptions.Multiline)
                .Select(m => (x: int.Parse(m.Groups[1].Value), y: int.Parse(m.Groups[2].Value), mode: m.Groups[3].Value)).ToList();
            var ours = marks.First(m => m.mode == "0");
            // The nearest others first: a click on the minimap brings the camera there, and clicks round
            // the screen's middle pick what lies there until a wild rabbit is picked that the hunting
            // order, clicked on the same point, marks (another standing on its cell may take the click):
            // its panel's button then takes the order back, and does; a right click leaves the order.
            const string rabbit = "Wnd_GameMain/thinginfo/n12 GRichTextField \"野兔\"";
            const string hunted = "Wnd_GameMain/thinginfo/cmdbnts/0 UI_ThingCMDButton \"取消狩猎\"";
            int hitX = 0, hitY = 0;
            foreach (var other in marks.Where(m => m.mode == "2").OrderBy(m => Math.Abs(m.x - ours.x) + Math.Abs(m.y - ours.y)))
            {
                run.Do("mouse " + other.x + " " + (1080 - other.y), "click Wnd_GameMain/n102");
                for (int i = 0; i < 81 && hitX == 0; i++)
                {
                    int x = 960 + (i % 9 - 4) * 30, y = 540 + (i / 9 - 4) * 30;
                    screen = run.Do("mouse " + x + " " + y, "click UI_WorldLayer");
                    // The school's stele opens its window: closed again.
                    if (screen.Contains("Wnd_SelectGongs2 ["))
                        screen = run.Do("click Wnd_SelectGongs2/n59");
                    if (!screen.Contains(rabbit))
                        continue;
                    if (run.Do("click Wnd_GameMain/cmds/4", "click UI_WorldLayer", "wait 0.1").Contains(hunted))
                    {
                        (hitX, hitY) = (x, y);
                        Assert.Contains("Wnd_GameMain/thinginfo/cmdbnts/0 UI_ThingCMDButton \"狩猎\"", run.Do("click Wnd_GameMain/thinginfo/cmdbnts/0"));
                    }
                    run.Do("rclick UI_WorldLayer");
                }
                if (hitX != 0)
                    break;
            }
            Assert.True(hitX != 0, PlayerRun.Tail(screen));
            Assert.Contains("Wnd_GameMain/thinginfo/Hp UI_ProgressBar_Hp value=100/100", screen);
            // The first disciple takes the attack order; the mouse looks for the rabbit from its place
            // outwards (the head message asks for a target while one is under the mouse); the game asks first.
            run.Do("click Wnd_GameMain/lisNpcs/0", "wait 0.1", "click Wnd_GameMain/thinginfo/atk", "mouse " + (hitX + 400) + " " + (hitY + 300), "wait 0.05");
            const string aimed = "Wnd_GameMain/HeadMsg/title GRichTextField \"请选择攻击目标\"";
            // The mouse on the i-th point of a 7 by 7 grid, 20 px apart, round the rabbit's place (24: on it).
            Func<int, string> near = i => "mouse " + (hitX + (i % 7 - 3) * 20) + " " + (hitY + (i / 7 - 3) * 20);
            bool found = false;
            for (int i = 0; i < 49 && !found; i++)
                found = run.Do(near((i + 24) % 49), "wait 0.05").Contains(aimed);
            Assert.True(found);
            Assert.Contains("Wnd_Message/text GTextField \"攻击目标为非敌方单位，确定要发起攻击吗？\"", run.Do("click UI_WorldLayer"));
            // Confirmed; the rabbit is picked again (paused a moment, round its place where the aimed
            // point takes nothing) and watched at top speed: the disciple's blows bring its health down.
            string picked = run.Do("click Wnd_Message/n30", "click Wnd_GameMain/gameplay/0", "click UI_WorldLayer");
            for (int i = 0; i < 49 && !picked.Contains(rabbit); i++)
                picked = run.Do(near(i), "click UI_WorldLayer");
            Assert.Contains(rabbit, picked);
            run.Do("click Wnd_GameMain/gameplay/3");
            string hurt = run.Until(s => !s.Contains("Wnd_GameMain/thinginfo/Hp UI_ProgressBar_Hp value=100/100"), 240, "wait 0.25");
            Assert.Contains(rabbit, hurt);
            Assert.Matches(@"Wnd_GameMain/thinginfo/Hp UI_ProgressBar_Hp value=\d", hurt);
            // The console sets the teacher's fabao on the second disciple: its first blow takes a part
            // of the body (0.85 at most, however many wounds it rolls), not the whole.
            const string teacherFights = "type Wnd_ConsoleWindow/n119/title local n=world:GetSelectThing(); local l=n.map.Things.m_lisNpcs; " +
                "for i=0,l.Count-1 do if l[i].PropertyMgr:FindModifier('SysTeacherModifier') then l[i]:FightWith(n{0}) end end";
            run.Do("click Wnd_GameMain/gameplay/1", "click Wnd_GameMain/lisNpcs/1", "key LeftControl+F8", string.Format(teacherFights, ""),
                "click Wnd_ConsoleWindow/DO", "key LeftControl+F8");
            string struck = run.Until(s => !s.Contains("Wnd_GameMain/lisNpcs/1/n9 UI_HeadProgressBar value=100/100"), 240, "wait 0.25");
            Assert.Matches(@"Wnd_GameMain/lisNpcs/1/n9 UI_HeadProgressBar value=(1[5-9]|[2-9]\d)", struck);
            // Its next blows bring him into a coma (his info tells it), and the teacher stops there; told
            // from the console to kill, his fabao's next hit does: the health page names it as the cause.
            run.Until(s => s.Contains("Wnd_GameMain/thinginfo/count GTextField \"昏迷 \""), 240, "wait 0.25");
            run.Do("click Wnd_GameMain/thinginfo/NpcInfoBnts/2", "key LeftControl+F8", string.Format(teacherFights, ", true"),
                "click Wnd_ConsoleWindow/DO", "key LeftControl+F8");
            string dead = run.Until(s => s.Contains("Wnd_NpcInfo/Heath/n127 GTextField \"死因："), 240, "wait 0.25");
            Assert.Matches("Wnd_NpcInfo/Heath/n127 GTextField \"死因：[^\"]+的[^\"]+\"", dead);
            Assert.Equal(0, run.End().ExitCode);
        }
    }
}
