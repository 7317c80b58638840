namespace XiaWorld
{
    /// <summary>
    /// Names tile map layers from TerrainUnder through PathObs; since no value is set, they run 0
    /// to 18 by declaration order, and reordering changes them.
    /// </summary>
    public enum g_emTileMapType
    {
        TerrainUnder,
        TerrainTop,
        FloorEdge,
        Floor,
        FloorSnow,
        Area,
        PlantBuildingEdge,
        PlantBuilding,
        PlantBuildingTop,
        PlantBuildingRoof,
        LightObs,
        FogObs,
        MissileObs,
        Ling,
        SelectUI,
        BuildingUI,
        BuildingShowUI,
        BuildingShow,
        PathObs
    }
}
