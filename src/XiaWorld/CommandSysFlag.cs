/*
 * A marker command that no NPC can take, because CouldBeFind returns false. OnInit only sets Icon
 * from an optional first string argument.
 */
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CommandSysFlag : Command
    {
        //系统标记用来给UI做标记
        public CommandSysFlag()
        {
        }
        protected override bool CouldBeFind(Npc npc)
        {
            return false;
        }
        protected override void OnInit(params object[] objs)
        {
            if(objs.Length>0)
                Icon = (string)objs[0];

        }
    }
}
