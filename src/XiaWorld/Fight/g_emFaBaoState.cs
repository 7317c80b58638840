/*
 * Names fabao states, from None (0) through Back (6), in declaration order.
 */
namespace XiaWorld.Fight
{
    public enum g_emFaBaoState
    {
        None,
        Idle,
        WaitAtk,
        Atk,
        KnockBack,
        Move2Center,
        Back
    }
}
