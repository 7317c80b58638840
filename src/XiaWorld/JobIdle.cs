using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 发呆: the person stands where he is for a time playing an animation (landing, looking
    /// around, being hit, waking up). Params: the time, the animation, the text.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobIdle : JobBase
    {
        [JsonProperty]
        private float Duration;
        [JsonProperty]
        private string Ani;
        [JsonProperty]
        private string Desc;

        public JobIdle()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            Duration = objs.Length > 0 ? System.Convert.ToSingle(objs[0]) : 1f;
            Ani = objs.Length > 1 ? objs[1] as string : null;
            Desc = objs.Length > 2 ? objs[2] as string : null;
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase> { new ToilIdle(Duration, false, Desc, Ani) };
        }
    }
}
