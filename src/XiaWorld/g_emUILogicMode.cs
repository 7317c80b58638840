/*
 * Names UI logic modes; None is 0, the default value.
 */
namespace XiaWorld
{
    public enum g_emUILogicMode
    {
        None,
        Select,
        Command,
        Build,
        Area,
        IndividualCommand,
        MagicCommand,
        Lua
    }
}
