using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// Flight from a fight (FightBody when hurt or told to flee, the thing info's retreat button):
    /// the worker runs off, away from whoever hit it last when the argument says so, and stays
    /// marked as fleeing (FLAG_RUNAWAY) until the run ends.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobRunAway : JobBase
    {
        /// <summary>How far a flight goes, in cells.</summary>
        private const int RunDis = 15;

        [JsonProperty]
        private bool FromEnemy;

        public JobRunAway()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            FromEnemy = objs.Length > 0 && objs[0] is bool && (bool)objs[0];
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            int tokey = FindRunKey();
            if (tokey <= 0)
            {
                list.Add(new ToilIdle(1f, false, TFMgr.Get("逃跑")));
                return list;
            }
            list.Add(ToilGoto.GotoGrid(tokey, g_emPathEndMode.OnPos, TFMgr.Get("逃跑")));
            return list;
        }

        /// <summary>
        /// A walkable cell RunDis away: straight away from the last attacker, or in a random
        /// direction when there is none to flee from.
        /// </summary>
        private int FindRunKey()
        {
            Vector2 dir = Vector2.zero;
            Npc enemy = FromEnemy ? ThingMgr.Instance.FindThingByID(Worker.FightBody.LastHit) as Npc : null;
            if (enemy != null && enemy.Key != Worker.Key)
            {
                dir = new Vector2(Worker.Pos.x - enemy.Pos.x, Worker.Pos.y - enemy.Pos.y).normalized;
            }
            else
            {
                float angle = World.RandomRange(0f, Mathf.PI * 2f);
                dir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            }
            int size = GridMgr.Inst.Size;
            int[] p = GridMgr.Inst.Key2P(Worker.Key);
            int x = Mathf.Clamp(p[0] + Mathf.RoundToInt(dir.x * RunDis), 0, size - 1);
            int y = Mathf.Clamp(p[1] + Mathf.RoundToInt(dir.y * RunDis), 0, size - 1);
            int key = GridMgr.Inst.P2Key(x, y);
            if (Worker.map.CheckGridWalkAble(key) && Worker.map.CheckPath(Worker, key, g_emPathEndMode.OnPos, false, false) > 0)
            {
                return key;
            }
            return Worker.map.GetWalkableAround(key, 5, true, 0, (int node) => Worker.map.CheckPath(Worker, node, g_emPathEndMode.OnPos, false, false) > 0);
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            Worker.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_RUNAWAY, 1);
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            Worker.RemoveSpecialFlag(g_emNpcSpecailFlag.FLAG_RUNAWAY);
        }
    }
}
