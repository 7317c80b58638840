namespace XiaWorld
{
    /// <summary>
    /// The feng shui of the whole school (SchoolMgr.FengShui). The phases 1 to 6 go from best to
    /// worst, as g_emFengshuiRank does, and index GameDefine.SchoolFengShuiEffect; phase_none means
    /// not measured yet.
    /// </summary>
    public enum FengShuiScore
    {
        phase_none = 0,
        phase_best = 1,
        phase_verygood = 2,
        phase_good = 3,
        phase_bad = 4,
        phase_verybad = 5,
        phase_worst = 6,
    }
}
