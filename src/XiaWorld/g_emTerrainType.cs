namespace XiaWorld
{
    /// <summary>
    /// Terrain bit flags: Water 12 is DepthWater|ShallowWater (4|8), GroundShallowWater 10 is
    /// Ground|ShallowWater (2|8).
    /// </summary>
    [System.Flags]
    public enum g_emTerrainType
    {
        None = 0,
        Ground = 2,
        DepthWater = 4,
        ShallowWater = 8,
        Floor = 16,
        Water = 12,
        GroundShallowWater = 10
    }
}
