using System.Collections.Generic;
using XiaWorld;
using Xunit;

public class ListFixTests
{
    [Fact]
    public void RepeatedEntriesShowAsOneLineWithCountAndSum()
    {
        var fix = new ListFix();
        fix.AddItem("Sword", 1f, "sharp");
        fix.AddItem("Sword", 2f, "sharp");
        fix.AddItem("Sword", 3f, "");
        fix.AddItem("Herb", 0.5f, "green");
        var lines = new List<string>();
        fix.ItemDid((name, value, desc, datas) => lines.Add(name + "|" + value + "|" + desc + "|" + datas.Count));
        Assert.Equal(new[] { "Herb|0.5|green\n\n|1", "[3]Sword|6|sharp\n\n|3" }, lines);
    }
}
