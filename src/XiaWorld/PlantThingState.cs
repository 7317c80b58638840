namespace XiaWorld
{
    /// <summary>
    /// Names for a plant's states as the selection reads them. None is the state a plant is in
    /// while it shows nothing (hidden, value 0): such a plant cannot be picked.
    /// </summary>
    public static class PlantThingState
    {
        public const g_emPlantState None = g_emPlantState.Hide;
    }
}
