/*
 * Names fabao properties, numbered by position, so _FightFabaoEnd is 11 and _FlyFabaoEnd is 13;
 * inserting a member anywhere earlier shifts every later value.
 */
namespace XiaWorld.Fight
{
    public enum g_emFaBaoP
    {
        None,
        AttackPower,
        LingRecover,
        MaxLing,
        FlySpeed,
        RotSpeed,
        KnockBackAddition,
        KnockBackResistance,
        Scale,
        TailLenght,
        AttackRate,
        _FightFabaoEnd,
        MoveSpeed,
        _FlyFabaoEnd,
        MaxRotAngle,
        AccRange,
        MaxSpeed,
        AccTime,
        GroupRadius,
        Height,
        Weight,
        GDHurt,
        JFSpeed,
        HeightMaxA,
        HeightV0,
        VHeight,
    }
}
