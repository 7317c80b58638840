using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Fells a tree that has a Log order (BehaviourCutoff gives it once an axe is to hand): the
    /// same walk and cut as JobCutoff, but the tree is felled in place (CutRemove) rather than
    /// taken off the map.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobCutoffTree : JobCutoff
    {
        public JobCutoffTree()
        {
        }

        protected override bool RemovePlant
        {
            get
            {
                return false;
            }
        }
    }
}
