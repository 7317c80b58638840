/*
 * Stores a place name and an optional istary flag from the init arguments, both saved.
 */
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CommandGoMapExplore : Command
    {
        [JsonProperty]
        public string place;
        [JsonProperty]
        public bool istary;
        public CommandGoMapExplore()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            place = (string)objs[0];
            if (objs.Length > 1) {
                istary = (bool)objs[1];
            }
        }
        protected override bool CouldBeFind(Npc npc)
        {
            // A worker in a room that is not connected is rejected. A worker with no room passes.
            if (npc.AtRoom != null && !npc.AtRoom.IsConnected)
                return false;
            return true;
        }
    }
}
