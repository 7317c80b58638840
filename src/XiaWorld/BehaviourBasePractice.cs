/*
 * Chooses a practice job. Non-disciples get JobBasePractice only while the school has Practice on,
 * its time plan is Practice, and the NPC is healthy. Disciples pick a practice mode from their
 * needs and flags, then make a weighted random choice among meditation, skill practice and a fun
 * job. The weights come from GameDefine.MindState2Job for that mode and the disciple's mind-state
 * level.
 */
namespace XiaWorld
{
    public class BehaviourBasePractice : BehaviourBase
    {
        public BehaviourBasePractice(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority)
            : base(kind, workkind, MPriority)
        {
        }

        public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
        {
            if (npc.Rank != g_emNpcRank.Disciple && !SchoolMgr.Instance.Practice)
            {
                return null;
            }
            if (npc.HealthState != 0)
            {
                return null;
            }
            // Disciples skip the school's time plan. Only other ranks must be inside the Practice
            // period.
            if (npc.Rank != g_emNpcRank.Disciple && SchoolMgr.Instance.GetTimePlanning() != g_emTimePlanning.Practice)
            {
                return null;
            }
            JobBase jobBase = null;
            if (npc.Rank != g_emNpcRank.Disciple)
            {
                jobBase = JobMgr.Instance.CreateJob("JobBasePractice");
            }
            if (npc.Rank == g_emNpcRank.Disciple)
            {
                g_emPracticeBehaviourKind practiceKind = npc.PropertyMgr.Practice.PracticeMode;
                int needLevel = npc.Needs.GetNeedLevel(g_emNeedType.Practice);
                // A disciple who cannot do magic, or whose Practice need level is 2 or more, falls
                // back to Quiet mode.
                if (!npc.CanDoMagic() || needLevel >= 2)
                {
                    practiceKind = g_emPracticeBehaviourKind.Quiet;
                }
                // A disciple with GodCount above 0 at Practice need level 1, or one flagged as a
                // teacher, is forced into Practice mode, and the mode is saved with ChangeMode.
                if ((npc.PropertyMgr.Practice.GodCount > 0 && needLevel == 1) || npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_ISTEACHER))
                {
                    practiceKind = g_emPracticeBehaviourKind.Practice;
                    npc.PropertyMgr.Practice.ChangeMode(g_emPracticeBehaviourKind.Practice);
                }
                // Reads three weights, one per job choice, from the mode's table at the current
                // mind-state level.
                float[] array = new float[3]
                {
                    GameDefine.MindState2Job[(int)practiceKind][0, npc.Needs.GetNeedLevel(g_emNeedType.MindState)],
                    GameDefine.MindState2Job[(int)practiceKind][1, npc.Needs.GetNeedLevel(g_emNeedType.MindState)],
                    GameDefine.MindState2Job[(int)practiceKind][2, npc.Needs.GetNeedLevel(g_emNeedType.MindState)]
                };
                // Example: weights 0.5, 0.3 and 0.2 with a roll of 0.7 give a running sum of 0.5,
                // which is below the roll, then 0.8, which is not, so i = 1 and the job is
                // JobPracticeSkill. If the weights add up to less than the roll, no job is chosen
                // and the assert below fails.
                float num = World.RandomRange(0f, 1f);
                float num2 = 0f;
                for (int i = 0; i < array.Length; i++)
                {
                    num2 += array[i];
                    if (num2 >= num)
                    {
                        switch (i)
                        {
                            case 0:
                                jobBase = JobMgr.Instance.CreateJob("JobPractice");
                                break;
                            case 1:
                                jobBase = JobMgr.Instance.CreateJob("JobPracticeSkill");
                                break;
                            case 2:
                                {
                                    FunBase funBase;
                                    // GetFun also returns the fun it chose, and its ID is copied
                                    // onto look-at-sky and play-with-building jobs.
                                    jobBase = npc.Fun.GetFun(out funBase);
                                    JobLookAtSky jobLookAtSky = jobBase as JobLookAtSky;
                                    if (jobLookAtSky != null)
                                    {
                                        jobLookAtSky.FunID = funBase.ID;
                                    }
                                    else
                                    {
                                        JobPlayWithBuilding jobPlayWithBuilding = jobBase as JobPlayWithBuilding;
                                        if (jobPlayWithBuilding != null)
                                        {
                                            jobPlayWithBuilding.FunID = funBase.ID;
                                        }
                                    }
                                    break;
                                }
                        }
                        break;
                    }
                }
                GException.G_Assert(jobBase != null);
            }
            return jobBase;
        }
    }
}
