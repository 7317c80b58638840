namespace XiaWorld
{
    /// <summary>
    /// The icons a modifier's def may name that the buff bar treats specially: the default one
    /// (tinted from the modifier's name) and the armour and weapon ones (tinted with the
    /// character's armour and weapon colours).
    /// </summary>
    public static class ModifierDefine
    {
        public const string DEFAULT_ICON = "res/Sprs/ui/icon_buff";
        public const string ARMIR_ICON = "res/Sprs/ui/icon_armor";
        public const string WEAPON_ICON = "res/Sprs/ui/icon_weapon";
    }
}
