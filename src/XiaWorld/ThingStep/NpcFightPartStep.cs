/*
 * Keeps a child Npc pinned to a parent Npc found by the saved ID PID. Each tick it moves the child
 * to the parent's Key. Once both views exist and the parent view is inited, the step reparents the
 * child transform under the parent's bone named L, once. If the parent cannot be found, the step
 * asks for the child to be destroyed. Only PID, L and N are serialized. bind is not saved, so
 * after a load the child is re-attached on the next tick.
 */
using UnityEngine;
using Newtonsoft.Json;
namespace XiaWorld.ThingStep
{
    [JsonObject(MemberSerialization.OptIn)]
    public class NpcFightPartStep: ThingStep<Npc>
    {
        [JsonProperty]
        public int PID;
        [JsonProperty]
        public string L;
        [JsonProperty]
        public string N;

        /// <summary>
        /// Resolved lazily and cached. A PID of 0 or less yields null, and while the lookup fails
        /// it is retried on every access.
        /// </summary>
        public Npc Parent
        {
            get
            {
                if(_Parent == null && PID>0)
                {
                    _Parent = ThingMgr.Instance.FindThingByID(PID) as Npc;
                }

                return _Parent;
            }
        }Npc _Parent;

        bool bind;
        public NpcFightPartStep()
        {

        }
        public override void OnAfterLoad(Npc t)
        {
            base.OnAfterLoad(t);
        }
        public override void OnEnter(Npc t, params object[] objs)
        {
            base.OnEnter(t, objs);
        }

        public override ThingStepRes OnStep(Npc t, float dt)
        {
            if (Parent == null)
                return ThingStepRes.emDestroyThing;
            t.SetPostion(Parent.Key);

            if (!bind && t.view != null && Parent.view != null && Parent.view.inited)
            {
                Transform tran =  Parent.view.GetBip(L);
                t.view.transform.SetParent(tran, false);

                t.view.transform.localPosition = Vector3.zero;
                t.view.transform.localRotation = Quaternion.identity;
                // Local scale of 10 divided by the bone's world x scale gives a world size of
                // about 10; e.g. lossyScale 2 gives local 5.
                t.view.transform.localScale = Vector3.one * (10f / tran.transform.lossyScale.x);

                bind = true;
            }

            return ThingStepRes.emContinue; ;
        }
        public override void OnLeave(Npc t, params object[] objs)
        {
            base.OnLeave(t, objs);
        }
    }
}
