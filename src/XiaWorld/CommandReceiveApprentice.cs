/*
 * Ties a command to one Npc by ID and looks that Npc up fresh on every call, so only NpcID needs
 * saving. The command is dropped once the Npc is missing, dead or invalid. It can be found only
 * while the Npc's job can be interrupted and a path reaches it. On finish it clears WaitReceive
 * and, if the work was not done, cancels the apprenticeship.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandReceiveApprentice : Command
    {

        [JsonProperty]
        public int NpcID;


        public CommandReceiveApprentice()
        {
        }

  
        protected override void OnInit(params object[] objs)
        {
            // objs[0] must be an Npc; any other value makes the as cast null and the ID read
            // throws.
            NpcID = (objs[0] as Npc).ID;

        }
        protected override bool CheckRemoveAble()
        {

            var perfomer = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
            if (perfomer == null || perfomer.IsDeath || !perfomer.IsValid)
                return true;

            return false;
        }


        protected override bool CouldBeFind(Npc npc)
        {

            var perfomer = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
            if (perfomer == null || perfomer.IsDeath || !perfomer.IsValid)
                return false;

            //不可打断
            if(!perfomer.JobEngine.CanInterruptJob())
                return false;

            // A positive CheckPath result means the seeker can reach the Npc's cell.
            return npc.map.CheckPath(npc, perfomer.Key, g_emPathEndMode.Touch, false, true) > 0;
        }


        protected override void OnFinished(bool did)
        {
            var perfomer = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
            if (perfomer != null)
            {
                perfomer.SubSpecialFlag(g_emNpcSpecailFlag.WaitReceive);

                // CancelApprentice runs only when the work was not done; WaitReceive is cleared in
                // both cases.
                if(!did)
                {
                    perfomer.PropertyMgr.Practice.CancelApprentice();
                }
            }
        }
    }
}
