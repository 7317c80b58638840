/*
 * A help command on an NPC owner, optionally limited to BindNpc. With def.Param 1 it counts toward
 * the school's WaitAccept data: OnInit adds one and OnFinished subtracts one, keeping the count
 * paired. It becomes removable once the owner NPC can no longer act. An able worker with a touch
 * path can take it.
 */
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CommandWalkerHelp : Command
    {
        [JsonProperty]
        public int BindNpc = 0;  //绑定某些人只能干
        public CommandWalkerHelp()
        {
        }
        protected override bool CheckRemoveAble()
        {
            //检测谁死了，就删除
            var targetNpc = this.OwnerThing as Npc;
            if (!targetNpc.CanDoAction)
            {
                return true;
            }
            return false;
        }
        protected override bool CouldBeFind(Npc npc)
        {
            if (this.BindNpc > 0 && npc.ID != BindNpc)
                return false;
            if (!npc.CanDoAction)
                return false;
            int haspath = npc.world.map.CheckPath(npc, this.OwnerThing.Key, g_emPathEndMode.Touch);
            if (haspath == 0)
                return false;
			bool b = base.CouldBeFind(npc);
			if (!b)
				return false;
            return true;
        }
        protected override void OnFinished(bool did)
        {
            if( def.Param == 1 )  //等待数量
            {
                SchoolMgr.Instance.AddSchoolData(g_emSchoolData.WaitAccept, -1);
            }
            base.OnFinished(did);
        }
        protected override void OnInit(params object[] objs)
        {
            if (def.Param == 1)  //等待数量
            {
                SchoolMgr.Instance.AddSchoolData(g_emSchoolData.WaitAccept, 1);
            }
        }
    }
}
