namespace XiaWorld
{
    /// <summary>
    /// Where NpcMgr.RandomTitle takes a title's suffix from: the lowest of the fighting and craft
    /// skills (SkillPrefix), the cultivation stage (GongStageSuffix), sex and school prestige
    /// (SexPrefix), or the plain list (NormalSuffix). Max bounds the random pick.
    /// </summary>
    public enum TitleType
    {
        Skill = 0,
        GongStage = 1,
        Sex = 2,
        Normal = 3,
        Max,
    }
}
