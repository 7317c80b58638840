using System;

/// <summary>
/// One state of a KStateQ. EnterState runs when the queue reaches it, StateStep each step until
/// the unit sets IsFinished, then LeaveState runs and the queue moves on. keeptime is the time
/// spent in the state so far, counted before each StateStep.
/// </summary>
public class KStateQUnit
{
    public Action<KStateQUnit> EnterState;
    public Action<float, KStateQUnit> StateStep;
    public Action<KStateQUnit> LeaveState;

    public bool IsFinished;
    public float keeptime;

    public void Reset()
    {
        IsFinished = false;
        keeptime = 0f;
    }
}
