/*
 * Replays the school's daily schedule: 24 time-planning entries, a food index and an auto-cook
 * flag. Do applies each entry by its index through SetPlan, then sets the clamped food index and
 * AutoCook.
 */
using System.IO;
using UnityEngine;
using XiaWorld;

namespace XiaWorld
{
    public class ReplayCommandSchoolPlan : ReplayData
    {
        /// <summary>
        /// OnRead fills exactly plans.Length entries, which is 24 for an instance built by the
        /// parameterless constructor. An array passed to the other constructor must also hold 24
        /// entries, or the written and read streams will not line up.
        /// </summary>
        private g_emTimePlanning[] plans = new g_emTimePlanning[24];
        int FoodIndex;
        bool AutoCook;

        public ReplayCommandSchoolPlan()
        {
        }

        public ReplayCommandSchoolPlan(g_emTimePlanning[] p, int f, bool a) : base(g_emReplayDataType.SchoolPlan)
        {
            plans = p;
            FoodIndex = f;
            AutoCook = a;
        }

        public override void Do()
        {
            for (int i = 0; i < plans.Length; i++)
            {
                SchoolMgr.Instance.SetPlan(i, plans[i]);
            }
            // Out-of-range values are clamped into 0..2; for example, 5 becomes 2 and -1 becomes
            // 0.
            SchoolMgr.Instance.FoodIndex = Mathf.Clamp(FoodIndex, 0, 2);
            SchoolMgr.Instance.AutoCook = AutoCook;
        }

        /// <summary>
        /// Reads 24 ints, then the food index and the flag, in OnWrite's order.
        /// </summary>
        protected override void OnRead(BinaryReader br)
        {
            for (int i = 0; i < plans.Length; i++)
            {
                plans[i] = (g_emTimePlanning)br.ReadInt32();
            }
            FoodIndex = br.ReadInt32();
            AutoCook = br.ReadBoolean();
        }

        protected override void OnWrite(BinaryWriter bw)
        {
            for (int i = 0; i < plans.Length; i++)
            {
                bw.Write((int)plans[i]);
            }
            bw.Write(FoodIndex);
            bw.Write(AutoCook);
        }
    }
}
