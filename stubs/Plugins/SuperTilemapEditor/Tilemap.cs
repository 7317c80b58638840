// Stands in for CreativeSpore's SuperTilemapEditor: a tilemap that holds each tile's colour and
// flags (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    /// <summary>Flip and rotate flags of a tile.</summary>
    [Flags]
    public enum eTileFlags
    {
        None = 0,
        Updated = 1,
        FlipH = 2,
        FlipV = 4,
        Rot90 = 8,
    }

    public class Tilemap : MonoBehaviour
    {
        private readonly Dictionary<long, Color> colors = new Dictionary<long, Color>();

        public bool IsVisible = true;
        public int SortMapY;

        private static long Key(int x, int y)
        {
            return ((long)x << 32) | (uint)y;
        }

        public void SetTileColor(int gridX, int gridY, Color color)
        {
            colors[Key(gridX, gridY)] = color;
        }

        /// <summary>The colour set on a tile; white where none was set.</summary>
        public Color GetTileColor(int gridX, int gridY)
        {
            return colors.TryGetValue(Key(gridX, gridY), out Color c) ? c : Color.white;
        }

        public void ClearMap()
        {
            colors.Clear();
        }
    }
}
