using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Going out to explore a place of the world (the npc's own GoMapExplore order): the npc walks
    /// off the map's edge, then is away: the world's places manager carries the trip (out, the
    /// stay, back), shows its progress on this job's step and ends the step when the npc is back.
    /// While away the job can't be cut off; removing the order calls the npc back. The order is
    /// done when the npc returns.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobLeave2Explore : JobBase
    {
        [JsonProperty]
        private bool Away;
        [JsonProperty]
        private bool Recalled;

        public JobLeave2Explore()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            Away = false;
            Recalled = false;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            int toKey = FindEdge();
            if (toKey > 0)
            {
                list.Add(ToilGoto.GotoGrid(toKey, g_emPathEndMode.OnPos, TFMgr.Get("出发历练")).SetFogFind(false));
            }
            // The places manager sets this step's progress and ends it on the npc's return.
            list.Add(new ToilIdle(0f, true, TFMgr.Get("历练中"), null).SetFlag("Explore"));
            return list;
        }

        /// <summary>
        /// A reachable cell near the middle of a map edge, the edges tried from a random one; 0
        /// when none can be reached (the npc then sets off from where it stands).
        /// </summary>
        private int FindEdge()
        {
            int size = GridMgr.Inst.Size;
            int mid = World.RandomRange((int)(size * 0.3f), (int)(size * 0.6f));
            int first = World.RandomRange(0, 4);
            for (int i = 0; i < 4; ++i)
            {
                int key = 0;
                switch ((first + i) % 4)
                {
                    case 0:
                        key = GridMgr.Inst.P2Key(0, mid);
                        break;
                    case 1:
                        key = GridMgr.Inst.P2Key(size - 1, mid);
                        break;
                    case 2:
                        key = GridMgr.Inst.P2Key(mid, 0);
                        break;
                    case 3:
                        key = GridMgr.Inst.P2Key(mid, size - 1);
                        break;
                }
                int found = 0;
                GridMgr.Inst.DoAroundKey(key, 3, (int index, int node) =>
                {
                    if (Worker.map.CheckPath(Worker, node, g_emPathEndMode.OnPos, false, false) > 0)
                    {
                        found = node;
                        return false;
                    }
                    return true;
                });
                if (found > 0)
                {
                    return found;
                }
            }
            return 0;
        }

        protected override void OnToilBegin(ToilBase toil)
        {
            if (toil.Flag != "Explore" || Away)
            {
                return;
            }
            CommandGoMapExplore cmd = CMD as CommandGoMapExplore;
            Away = true;
            NeedCMD = false;
            CantInterruptJob = true;
            PlacesMgr.Instance.AddNpcMapExplore(Worker, cmd.place, cmd.istary);
            Worker.AddSpecialFlag(g_emNpcSpecailFlag.MapExploring);
            Worker.EnterMapExplore();
        }

        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            // The order was taken back while away: the npc turns home.
            if (Away && !Recalled && (CMD == null || !CMD.IsValid()))
            {
                Recalled = true;
                PlacesMgr.Instance.CallBackNpc(Worker);
            }
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Away)
            {
                Worker.RemoveSpecialFlag(g_emNpcSpecailFlag.MapExploring);
            }
            if (Did && CMD != null)
            {
                CMD.FinishCommand();
            }
        }

        public override string GetDesc()
        {
            CommandGoMapExplore cmd = CMD as CommandGoMapExplore;
            if (Away && cmd != null && !string.IsNullOrEmpty(cmd.place))
            {
                PlaceDef def = PlacesMgr.Instance.GetPlaceDef(cmd.place);
                if (def != null)
                {
                    return string.Format(TFMgr.Get("历练:{0}"), def.DisplayName);
                }
            }
            return base.GetDesc();
        }
    }
}
