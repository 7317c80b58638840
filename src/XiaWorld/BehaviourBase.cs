/*
 * Holds the shared state of every NPC behaviour: ban and enable flags, and a single Priority built
 * from the behaviour kind, work kind and two adjustable priorities. The constructor and both
 * Change methods recompute Priority through UpdatePriority. Subclasses override Check to return a
 * job, or null when nothing applies.
 */
namespace XiaWorld
{
    public abstract class BehaviourBase
    {
        /// <summary>
        /// Set by subclasses such as BehaviourCarryToBed. It is not read in this class.
        /// </summary>
        public bool NotChangeP;

        public bool IsBan { get; set; }

        public bool IsEnable { get; set; }

        public int Priority { get; protected set; }

        public int MainPriority { get; protected set; }

        public int ChildPriority { get; protected set; }

        public g_emBehaviourKind BehaviourKind { get; protected set; }

        public g_emBehaviourWorkKind BehaviourWorkKind { get; protected set; }

        public BehaviourBase(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority = 3)
        {
            IsEnable = true;
            BehaviourKind = kind;
            BehaviourWorkKind = workkind;
            MainPriority = MPriority;
            UpdatePriority();
        }

        public void ChangeMainPriority(int p)
        {
            MainPriority = p;
            UpdatePriority();
        }

        public void ChangeChildPriority(int p)
        {
            ChildPriority = p;
            UpdatePriority();
        }

        /// <summary>
        /// Example: kind 2, main 3, a work kind value of 4 (not OutFire, so it becomes 5) and child
        /// 1 give 200000 + 30000 + 500 + 1 = 230501. The bands stay apart only while ChildPriority
        /// and the adjusted work kind stay under 100 and MainPriority under 10.
        /// </summary>
        public void UpdatePriority()
        {
            int num = (int)BehaviourWorkKind;
            if (BehaviourWorkKind != g_emBehaviourWorkKind.OutFire)
            {
                num++;
            }
            Priority = (int)BehaviourKind * 100000 + MainPriority * 10000 + num * 100 + ChildPriority;
        }

        /// <summary>
        /// By default the behaviour offers no job.
        /// </summary>
        public virtual JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
        {
            return null;
        }
    }
}
