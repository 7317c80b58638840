/// <summary>
/// States of the npc state machine (FSMSystem, KFSMState). NullID is 0, so an unset state id reads as
/// no state; a state's Reason answers one of these as an int and FSMSystem casts it back.
/// </summary>
public enum g_emNpc_StateId
{
    NullID = 0,
    Idle,
    Move,
    Work,
    Fight,
    Sleep,
    Dead,
}
