using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// The last step of a worker who founds their own line (NpcPractice.Up2DiscipleBefore): alone,
    /// they sit and feel heaven and earth for a while, then become a disciple of the gong they
    /// chose. The sitting is not broken off, so the rank change is not lost.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobPracticeFeeling : JobBase
    {
        /// <summary>How long the feeling lasts, in seconds.</summary>
        private const float FeelTime = 30f;

        public JobPracticeFeeling()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            CantInterruptJob = true;
        }

        protected override bool OnCheckFaildCondition()
        {
            return Worker.PropertyMgr.Practice.Gong != null;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            list.Add(new ToilIdle(FeelTime, false, TFMgr.Get("正在感悟天地"), "dazuo"));
            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did)
            {
                // No name: ChangeGong starts the gong PreApprentice set from its first stage (the
                // gong's own name would be taken as no change, leaving it without a stage).
                Worker.PropertyMgr.Practice.Up2Disciple(null);
            }
        }
    }
}
