/*
 * Names a fight body type: None, Npc or Building, numbered 0 to 2.
 */
namespace XiaWorld.Fight
{
    public enum g_emFightBodyType
    {
        None,
        Npc,
        Building
    }
}
