using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// A disciple's practice of the fighting arts (BehaviourBasePractice, beside JobPractice):
    /// ToilPracticeSkill drills spells, the body shield or the flying fabao. A disciple who wears
    /// a fighting fabao drills it; others drill spells or the shield, one or the other by chance.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobPracticeSkill : JobBase
    {
        private float newjobT = 0;

        public JobPracticeSkill()
        {
        }

        protected override bool OnCheckFaildCondition()
        {
            return !JobPractice.SoonerJobWaits(this, ref newjobT);
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            list.Add(new ToilPracticeSkill((int)PickKind()));
            return list;
        }

        private g_emPracticeType PickKind()
        {
            foreach (var type in GameDefine.AtkFabaoEquipTypes)
            {
                if (Worker.Equip.GetEquip(type) != null)
                {
                    return g_emPracticeType.Faba;
                }
            }
            return World.RandomRate(0.5f) ? g_emPracticeType.Skill : g_emPracticeType.Shield;
        }
    }
}
