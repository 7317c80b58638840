namespace XiaWorld
{
    /// <summary>The names of the area types the map makes itself (AreaTypeDef names).</summary>
    public static class AreaDef
    {
        /// <summary>The school's living area.</summary>
        public const string g_staArea_Life = "Life";

        /// <summary>A room closed in by walls.</summary>
        public const string g_staArea_room = "Room";
    }
}
