using System.Text.RegularExpressions;
using Xunit;

/// <summary>Cultivation.</summary>
public class CultivationTests
{
    /// <summary>The Lua console fills the first disciple's foundation; the practice page then offers to take them in.</summary>
    static readonly string[] FoundationFilled =
    {
        "click Wnd_GameMain/lisNpcs/0", "key LeftControl+F8", "type Wnd_ConsoleWindow/n119/title world:GetSelectThing().PropertyMgr.Practice:AddZhuJi(25000)",
        "click Wnd_ConsoleWindow/DO", "key LeftControl+F8", "click Wnd_GameMain/thinginfo/NpcInfoBnts/3", "wait 0.5",
    };

    [Fact]
    public void AnOuterDisciplesFoundationGrowsAndTheirPromoteOrderMakesThemADiscipleWhoEquipsAManual()
    {
        using (var run = new PlayerRun())
        {
            run.IntoTheBeginnerWorld();
            // 筑基 is on for everyone from the start: on the work table, and the first person's foundation grows.
            string table = run.Do("click Wnd_GameMain/MainMenu/0", "wait 0.3");
            Assert.Contains("Wnd_NpcWork/n23/" + Regex.Match(table, "^Wnd_NpcWork/n15/(\\d+) UI_ItemTextOnlyWork \"筑基\"", RegexOptions.Multiline).Groups[1].Value + " UI_Button_Priority selected", table);
            run.Do("click Wnd_NpcWork/frame/n5");
            run.Until(s => Regex.IsMatch(s, "^Wnd_GameMain/thinginfo/zhuji UI_Body_P value=[\\d.]*[1-9]", RegexOptions.Multiline), 120, "click Wnd_GameMain/lisNpcs/0", "wait 1");

            // Once full, the practice page shows it, and the person's commands offer the promote order.
            string page = run.Do(FoundationFilled);
            Assert.Contains("Wnd_NpcInfo/Practice/n125 GTextField \"25000/25000\"", page);
            Assert.Contains("Wnd_NpcInfo/Practice/prank GTextField \"无\"", page);
            string head = Regex.Match(page, "^Wnd_GameMain/lisNpcs/0 UI_Bnt_NpcHead \"([^\"]+)\"", RegexOptions.Multiline).Groups[1].Value;
            const string promote = "^Wnd_GameMain/thinginfo/cmdbnts/(\\d+) UI_ThingCMDButton \"晋升内门\"";
            Assert.Matches(new Regex(promote, RegexOptions.Multiline), page);

            // The promote order opens the school's gongs for the person; the gong picked, they sit and feel heaven and earth.
            string gongs = run.Do("click Wnd_NpcInfo/frame/n5", "click Wnd_GameMain/thinginfo/cmdbnts/" + Regex.Match(page, promote, RegexOptions.Multiline).Groups[1].Value);
            Assert.Contains("Wnd_SelectGongs2/title GTextField \"" + head + "的功法\"", gongs);
            string gong = Regex.Match(gongs, "^Wnd_SelectGongs2/list/0 UI_ThingSelectItem \"([^\"]+)\"", RegexOptions.Multiline).Groups[1].Value;
            Assert.NotEmpty(gong);
            Assert.DoesNotContain("Wnd_SelectGongs2 [", run.Do("click Wnd_SelectGongs2/list/0", "wait 1"));

            run.Until(s => s.Contains("Wnd_GameMain/thinginfo/lvl GRichTextField \"练气期\""), 10, "wait 5");
            string disciple = run.Do("click Wnd_GameMain/thinginfo/NpcInfoBnts/3", "wait 0.5");
            Assert.Contains("Wnd_NpcInfo/Practice/gongname UI_Button \"" + gong + "\"", disciple);
            Assert.Contains("Wnd_NpcInfo/Practice/stagename UI_Button \"练气初期\"", disciple);

            // A manual dropped by the console on the disciple's cell, the camera on it (the game paused meanwhile);
            // their own 装备道具 picks it there, and their equipment page shows it.
            string info = run.Until(s => s.Contains("]manual dropped"), 10, "key Space", "click Wnd_GameMain/lisNpcs/0", "click Wnd_GameMain/lisNpcs/0", "key LeftControl+F8",
                "type Wnd_ConsoleWindow/n119/title local n=world:GetSelectThing(); if n.map.Things:GetThingAtGrid(n.Key, 2) == nil then " +
                "n.LuaHelper:DropEsotericCustomize('清风', 1, 0); print('manual dropped') end", "click Wnd_ConsoleWindow/DO", "show", "key LeftControl+F8", "key Space", "wait 1");
            string equip = run.Do("click Wnd_GameMain/thinginfo/cmdbnts/" + Regex.Match(info, "^Wnd_GameMain/thinginfo/cmdbnts/(\\d+) UI_ThingCMDButton \"装备道具\"", RegexOptions.Multiline).Groups[1].Value,
                "mouse 960 540", "click UI_WorldLayer", "wait 0.3");
            Assert.DoesNotContain("不能装备或者已被锁定", equip);
            run.Do("click Wnd_GameMain/thinginfo/NpcInfoBnts/4");
            run.Until(s => s.Contains("Wnd_NpcInfo/equpt/n87/0 UI_Bnt_EquipItem \"清风"), 30, "wait 1");
            run.End();
        }
    }

    [Fact]
    public void ADiscipleMakesTheFormulasElixirAtTheFurnace()
    {
        using (var run = new PlayerRun())
        {
            run.IntoTheBeginnerWorld();
            // Each start work goes to one person, perhaps the one who becomes the disciple: on the work
            // table (the first main menu button) the second person takes up building (筑工) and the
            // physician's work (郎中), which brings an elixir's makings.
            string table = run.Do("click Wnd_GameMain/MainMenu/0", "wait 0.3");
            int columns = Regex.Matches(table, "^Wnd_NpcWork/n15/\\d+ ", RegexOptions.Multiline).Count;
            foreach (string work in new[] { "筑工", "郎中" })
            {
                string cell = "Wnd_NpcWork/n23/" + (columns + int.Parse(Regex.Match(table, "^Wnd_NpcWork/n15/(\\d+) UI_ItemTextOnlyWork \"" + work + "\"", RegexOptions.Multiline).Groups[1].Value));
                if (!table.Contains(cell + " UI_Button_Priority selected"))
                    Assert.Contains(cell + " UI_Button_Priority selected", run.Do("click " + cell));
            }
            run.Do("click Wnd_NpcWork/frame/n5");

            // The elixir furnace of the build menu placed; then a disciple of the first gong, their ling filled
            // from the console to the 200 the elixir needs once 炼丹 is no longer grayed (the furnace stands).
            run.Do("click Wnd_GameMain/buildbnt", "wait 0.5", "click Wnd_GameMain/MainList/ListType/1", "wait 0.3",
                "click Wnd_GameMain/MainList/List/2", "wait 0.3", "mouse 900 600", "click UI_WorldLayer", "wait 0.3", "rclick UI_WorldLayer", "wait 0.3");
            run.Do(FoundationFilled);
            run.Do("click Wnd_NpcInfo/Practice/n149", "click Wnd_SelectGongs2/list/0", "wait 1");
            const string liandan = "^Wnd_GameMain/thinginfo/cmdbnts/(\\d+) UI_ThingCMDButton \"炼丹\"";
            run.Until(s => Regex.IsMatch(s, liandan, RegexOptions.Multiline), 480, "wait 1");
            string info = run.Do("key LeftControl+F8", "type Wnd_ConsoleWindow/n119/title world:GetSelectThing():AddLing(200)", "click Wnd_ConsoleWindow/DO", "key LeftControl+F8");

            // 炼丹 lists the formula's elixir; picked, the furnace is clicked.
            run.Do("click Wnd_GameMain/thinginfo/cmdbnts/" + Regex.Match(info, liandan, RegexOptions.Multiline).Groups[1].Value, "wait 0.3");
            string picked = run.Do("click Wnd_SelectCommon/n25/0");
            Assert.Contains("Wnd_SelectCommon/n25/0 UI_ThingSelectItem \"聚灵丹\" selected", picked);
            run.Do("click Wnd_SelectCommon/n27", "wait 0.3", "mouse 900 600", "wait 0.2", "click UI_WorldLayer", "wait 0.3");

            // The wood is brought, the disciple leaves their practice to make it, and the elixir is counted.
            run.Until(s => s.Contains("Wnd_GameMain/lisNpcs/0/n11 GTextField \"(制作)制作:聚灵丹"), 240, "wait 0.5");
            run.Until(s => s.Contains("Wnd_GameMain/resfull/n76/6 UI_ResTreeNode \"1\""), 60, "wait 0.5");
            run.End();
        }
    }
}
