/*
 * A slaughter command that a worker can take when CheckTouchPath, called with no explicit thing,
 * returns nonzero and the base check passes. Its init arguments are ignored.
 */
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CommandSlaughter : Command
    {
        public CommandSlaughter()
        {
        }
        protected override bool CouldBeFind(Npc npc)
        {
            int haspath = CheckTouchPath(npc, null, g_emPathEndMode.Touch);
            if (haspath == 0)
                return false;
            bool b = base.CouldBeFind(npc);
            if (!b)
                return false;
            return true;
        }
		protected override void OnInit(params object[] objs)
        {
		}
    }
}
