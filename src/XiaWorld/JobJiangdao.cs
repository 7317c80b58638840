using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// A forebear called down from a memorial tablet preaches where the player set them down
    /// (UILogicMode_IndividualCommand's JiangDao): while the sermon lasts, a TingJiang action on
    /// the preacher calls the disciples to sit and listen (JobSimpleAction gives them the
    /// insight); the call ends with the sermon.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobJiangdao : JobBase
    {
        /// <summary>How long the sermon lasts, in seconds.</summary>
        private const float PreachTime = 300f;
        /// <summary>How long one listener sits, in seconds.</summary>
        private const float ListenTime = 60f;

        [JsonProperty]
        private int ListenCmdID;

        public JobJiangdao()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            ListenCmdID = 0;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            list.Add(new ToilIdle(PreachTime, false, TFMgr.Get("讲道"), "chuangong1"));
            return list;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            Command listen = Worker.AddSimpleActionCommand(ListenTime, "dazuo", TFMgr.Get("听讲"), "TingJiang", PreachTime);
            ListenCmdID = listen.ID;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            Command listen = CommandMgr.Instance.FindCommandByID(ListenCmdID);
            if (listen != null)
            {
                listen.FinishCommand(!Did);
            }
        }
    }
}
