/// <summary>
/// Transitions between the npc states of FSMSystem. Null is 0 and is refused by AddTransition,
/// DeleteTransition and PerformTransition.
/// </summary>
public enum g_emNpc_Transtion
{
    Null = 0,
    ToIdle,
    ToMove,
    ToWork,
    ToFight,
    ToSleep,
    ToDead,
}
