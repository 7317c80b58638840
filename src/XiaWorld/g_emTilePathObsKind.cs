namespace XiaWorld
{
    /// <summary>
    /// The tile Map draws on the PathObs tile layer (MapRender.SetTileData), as an int.
    /// </summary>
    public enum g_emTilePathObsKind
    {
        None = 0,
        Stone = 1,
    }
}
