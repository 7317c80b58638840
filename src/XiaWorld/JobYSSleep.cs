/*
 * A sleep job whose single idle toil plays "Sleep" for a set time. objs[0] gives the duration and
 * objs[1] an event ID, and both are saved. FLAG_NONEED is set on entering and cleared on leaving,
 * and the event fires only after a completed sleep.
 */
using System.Collections.Generic;

namespace XiaWorld
{

    //新年装饰期睡眠
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobYSSleep : JobBase
    {
        [Newtonsoft.Json.JsonPropertyAttribute]
        public float keep;
        [Newtonsoft.Json.JsonPropertyAttribute]
        public int finishevent;

        protected override void OnInit(params object[] objs)
        {
            base.OnInit(objs);
            // Expects at least two entries in objs, each convertible to the target type.
            keep = System.Convert.ToSingle(objs[0]);
            finishevent = System.Convert.ToInt32(objs[1]);
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            base.OnEnterJob(unit);
            Worker.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED, 1);
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>
            {
                new ToilIdle(keep,false,null,"Sleep",true)
            };
        }

        public override string GetDesc()
        {
            return TFMgr.Get("沉睡");
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            base.OnLeaveJob(unit);
            Worker.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED, 0);
            // An event ID of zero or below means no event; an interrupted sleep fires nothing.
            if (Did && finishevent > 0)
            {
                GameEventMgr.Instance.TriggerEvent(finishevent);
            }
        }
    }
}
