namespace XiaWorld
{
    /// <summary>
    /// Names UI commands, 26 members numbered 0 to 25 by position; with no None member,
    /// default(g_emUICommandType) is Log, so an unset value reads as a real command.
    /// </summary>
    public enum g_emUICommandType
    {
        Log,
        Mine,
        Cutoff,
        Harvest,
        Dismantle,
        AreaStorage,
        AreaPlant,
        DiscipleAreaPlant,
        RemoveFloor,
        RemoveStorageArea,
        RemovePlantArea,
        RemoveDiscipleAreaPlant,
        CancelCMD,
        Explore,
        OutFire,
        Hunting,
        Melting,
        AreaTang,
        RemoveTangArea,
        ClearPlant,
        ClearBuilding,
        ClearItem,
        ClearMine,
        ClearFloor,
        AreaBreeding,
        RemoveAreaBreeding
    }
}
