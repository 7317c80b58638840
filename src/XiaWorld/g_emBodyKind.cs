namespace XiaWorld
{
    /// <summary>
    /// The kind of a fabao's body; the cast value keys its entry in FabaoData.PS
    /// (ItemRandomMachine.CreateJieCloud sets the Orb entry).
    /// </summary>
    public enum g_emBodyKind
    {
        Orb,
    }
}
