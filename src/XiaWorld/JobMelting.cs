/*
 * Destroys an item owned by a melting command and drops spirit stones in its place. The worker
 * locks the item's whole free count, walks to it and idles. When the job leaves after being done,
 * OnLeaveJob removes the item and drops stones computed from its LingV and, for a fabao, its Rate,
 * then finishes the command.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;


namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMelting : JobBase
    {

        
        public JobMelting()
        {
        }

        protected override void OnInit(params object[] objs)
        {
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
			List<ToilBase> tlist = new List<ToilBase>();

            ItemThing it = CMD.OwnerThing as ItemThing;
            // Locks the item's entire free count so no other job can take part of it during the
            // walk.
            tlist.Add(new ToilLockThing(it, it.FreeCount));

            tlist.Add(ToilGoto.GotoThing(it));
            tlist.Add(new ToilIdle(3, false, TFMgr.Get("熔炼中"), "chuangong1"));
            return tlist;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if(Did && CMD != null)
            {
                // Shows help entry 34 and unlocks achievement 2003 for a FightFabao item with Rate
                // of at least 12.
                UILogicMgr.Instance.ShowMiniHelp(34, true);
                ItemThing it = CMD.OwnerThing as ItemThing;
                if(it.def.Item.Lable == g_emItemLable.FightFabao && it.Rate >= 12)
                {
                    GameWatch.Instance.Achievement.UnLockAchievement(2003);
                }
                // The key is captured before PickUp, so the stones drop where the item lay.
                int key = it.Key;
                it.PickUp();
                int domeval = 0;
                // The stone count is floor(LingV / 500), plus Rate squared for a fabao; for
                // example, LingV 1200 and a fabao with Rate 3 give 2 + 9 = 11.
                domeval = Mathf.FloorToInt(it.LingV / 500f);
                if(it.IsFaBao)
                {
                    domeval += it.Rate * it.Rate;
                }
                ThingMgr.Instance.RemoveThing(it);
                // Nothing is dropped when the count is 0.
                if(domeval > 0)
                {
                    Worker.map.DropItems("Item_LingStone", null, domeval, key, true, true, 0, -1, false, false);
                }
                if (CMD != null)
                {
                    CMD.FinishCommand();
                }
            }
        }
        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }
    };
}
