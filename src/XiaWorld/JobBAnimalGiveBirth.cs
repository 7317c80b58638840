/*
 * Holds an animal idle for 5 and, if the job completed, asks BreedingMgr to produce offspring from
 * it. The saved birthType only selects which localized idle label is shown.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObjectAttribute(MemberSerialization.OptIn)]
    public class JobBAnimalGiveBirth : JobBase
    {
        [JsonProperty]
        public int birthType = 0;

        public JobBAnimalGiveBirth()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            base.OnInit(objs);
            // Any non-null first init argument sets birthType to 1. No arguments, or a null first
            // argument, gives 0.
            if (objs.Length > 0 && objs[0] != null)
            {
                birthType = 1;
            }
            else
            {
                birthType = 0;
            }
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>
            {
               new ToilIdle(5, false, birthType == 1 ? TFMgr.Get("孵蛋") : TFMgr.Get("生育")),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did)
            {
                BreedingMgr.Instance.GiveBirth(Worker);
            }
        }
    }
}
