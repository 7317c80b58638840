// Stands in for the WeGame mods server's list of works (https://mods.example/repair/WegameMods.txt):
// asked, it answers the table of the public works in the WeGame space (the Rail stand-in's,
// workshop/rail in the user folder), each work's id, title, subscriptions, update time and tags under
// the table's two header rows (the column names, then their notes), as WeGameDataDeal reads it.
using System.Linq;
using System.Text;
using UnityEngine;

namespace rail
{
    internal static class WegameModsServer
    {
        /// <summary>Set up with the platform (rail_api): from then on the web stand-ins ask it for the table.</summary>
        internal static void Start()
        {
            UnityPlayer.WebPages["mods.example/repair/WegameMods.txt"] = Table;
        }

        static string Table()
        {
            var text = new StringBuilder("ID\tDisplayName\tSubNum\tUpdatetime\tTags\n编号\t名称\t订阅数\t更新时间\t标签\n");
            foreach (var item in RailStore.Store.All().Where(i => i.Visibility == (int)EnumRailSpaceWorkShareLevel.kPublic))
            {
                text.Append(item.Id).Append('\t').Append(Cell(item.Title)).Append('\t').Append(item.Subscriptions).Append('\t')
                    .Append(item.Updated).Append('\t').Append(Cell(string.Join(",", item.Tags))).Append('\n');
            }
            return text.ToString();
        }

        /// <summary>A title or tag kept to its row and column.</summary>
        static string Cell(string text)
        {
            return (text ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }
    }
}
