/// <summary>
/// The steps of a flying FaBao: each has its step function in FaBao.StateActs (None has none).
/// </summary>
public enum emFaBaoState
{
    None,
    Idle,
    WaitAtk,
    Atk,
    KnockBack,
}
