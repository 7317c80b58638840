/*
 * An idle toil in which the worker hatches a target thing. It sets EggBirthStep.inBirth to true on
 * entering and false on leaving. Only the target's ID is saved, and OnAfterLoad resolves the
 * reference again. The toil ends early when there is no target or the target becomes invalid.
 */
using XiaWorld.SaveLoad;
using XiaWorld.ThingStep;

namespace XiaWorld
{
    //孵化
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ToilBirth : ToilIdle
    {
        /// <summary>
        /// Not saved; rebuilt from BirthTargetId after a load.
        /// </summary>
        public Thing target;

        [Newtonsoft.Json.JsonPropertyAttribute]
        public int BirthTargetId;

        public ToilBirth()
        {
        }

        /// <summary>
        /// The animation defaults to "Sleep"; a null target stores ID 0.
        /// </summary>
        public ToilBirth(float t, Thing target, string ani = null) : base(t, false, TFMgr.Get("孵化中"), ani ?? "Sleep")
        {
            this.target = target;
            BirthTargetId = target == null ? 0: target.ID;
        }

        

        protected override void OnEnterToil(KStateQUnit unit)
        {
            if(BirthTargetId == 0 || target == null)
            {
                // Finishes immediately, without calling base entry and without setting inBirth.
                unit.IsFinished = true;
                return;
            }


            base.OnEnterToil(unit);
            //盖上被子
            target.GetStep<EggBirthStep>().inBirth = true;
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            base.OnStepToil(dt, unit);

            if(target == null || !target.IsValid)
            {
                unit.IsFinished = true;
                // A target that has disappeared counts as a completed toil.
                m_bDid = true;
            }
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            base.OnAfterLoad(data);
            target = ThingMgr.Instance.FindThingByID(BirthTargetId);
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            base.OnLeaveToil(unit);
            EggBirthStep step = null;
            // The guard covers a target that could not be resolved after load or has since gone.
            if(target != null)
            {
                step = target.GetStep<EggBirthStep>();    
            }
            if (step != null)
            {
                step.inBirth = false;
            }
        }
    }

    
}
