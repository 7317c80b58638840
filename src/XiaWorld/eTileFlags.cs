using System;

namespace XiaWorld
{
    /// <summary>
    /// Flip and rotate flags of a map tile (GameDefine.Dir2TileFlag): the tile art faces down, Left is
    /// a horizontal flip (2), Up a vertical flip with a quarter turn (12), Right all three (14).
    /// </summary>
    [Flags]
    public enum eTileFlags
    {
        None = 0,
        FlipH = 2,
        FlipV = 4,
        Rot90 = 8,
    }
}
