/*
 * Names the cast centre, Caster or Target; with no None member, the default is Caster.
 */
namespace XiaWorld.Fight
{
    public enum g_emCastCenter
    {
        Caster,
        Target
    }
}
