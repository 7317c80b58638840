/*
 * Names thing types: None, Npc, Item, Plant, Building, Space or CMD.
 */
namespace XiaWorld
{
    public enum g_emThingType
    {
        None,
        Npc,
        Item,
        Plant,
        Building,
        Space,
        CMD
    }
}
