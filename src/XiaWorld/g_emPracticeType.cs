namespace XiaWorld
{
    /// <summary>
    /// What ToilPracticeSkill trains; its kind parameter is this value as an int.
    /// </summary>
    public enum g_emPracticeType
    {
        None = 0,
        /// <summary>术法</summary>
        Skill = 1,
        /// <summary>护体</summary>
        Shield = 2,
        /// <summary>御物</summary>
        Faba = 3,
    }
}
