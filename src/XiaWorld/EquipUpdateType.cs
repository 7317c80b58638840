namespace XiaWorld
{
    /// <summary>
    /// What happened to an equipped item, passed with g_emEvent.EquipUpdate (as an int after the
    /// item; 1 is the plain equipping). Its effects begin (AddEquipB), end (CloseEquipB), or it is
    /// taken off (CloseEquip).
    /// </summary>
    public enum EquipUpdateType
    {
        AddEquipB = 2,
        CloseEquipB = 3,
        CloseEquip = 4,
    }
}
