using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

/// <summary>
/// A queue of states run in order (see KStateQUnit). Run enters the first state; with autoRun
/// the first Step does that instead, and also re-enters a state restored by LoadFrom. When the
/// last state is left the queue ends and CurState stays on it, finished. Only the position and
/// the current state's progress are saved; the owner rebuilds the units and calls LoadFrom.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class KStateQ
{
    readonly List<KStateQUnit> m_lisUnits = new List<KStateQUnit>();
    readonly bool m_bAutoRun;
    bool m_bEntered;

    [JsonProperty]
    int m_nIndex = -1;
    [JsonProperty]
    bool m_bEnd;
    [JsonProperty]
    bool m_bCurFinished;
    [JsonProperty]
    float m_fKeepTime;

    public KStateQ()
    {
    }

    public KStateQ(List<KStateQUnit> units, bool autoRun)
    {
        if (units != null)
        {
            m_lisUnits.AddRange(units);
        }
        m_bAutoRun = autoRun;
    }

    /// <summary>The state being run, null before the queue starts.</summary>
    public KStateQUnit CurState
    {
        get
        {
            if (m_nIndex < 0 || m_nIndex >= m_lisUnits.Count)
            {
                return null;
            }
            return m_lisUnits[m_nIndex];
        }
    }

    public bool IsEnd
    {
        get { return m_bEnd; }
    }

    public void Run()
    {
        if (m_nIndex >= 0 || m_lisUnits.Count == 0)
        {
            return;
        }
        m_nIndex = 0;
        m_bEnd = false;
        Enter(m_lisUnits[0]);
    }

    public void Step(float dt)
    {
        if (m_nIndex < 0)
        {
            if (!m_bAutoRun)
            {
                return;
            }
            Run();
        }
        else if (!m_bEntered && m_bAutoRun && !m_bEnd)
        {
            Enter(CurState);
        }
        KStateQUnit unit = CurState;
        if (unit == null || m_bEnd)
        {
            return;
        }
        if (!unit.IsFinished)
        {
            unit.keeptime += dt;
            if (unit.StateStep != null)
            {
                unit.StateStep(dt, unit);
            }
        }
        // The step may have ended the queue itself (Jump2End).
        if (m_bEnd || unit != CurState || !unit.IsFinished)
        {
            return;
        }
        Leave(unit);
        if (m_nIndex + 1 < m_lisUnits.Count)
        {
            m_nIndex++;
            Enter(m_lisUnits[m_nIndex]);
        }
        else
        {
            m_bEnd = true;
        }
    }

    /// <summary>Ends the queue now: the current state is finished and left.</summary>
    public void Jump2End()
    {
        if (m_bEnd || m_lisUnits.Count == 0)
        {
            return;
        }
        KStateQUnit unit = CurState;
        bool entered = unit != null && m_bEntered;
        m_bEnd = true;
        if (unit == null)
        {
            m_nIndex = m_lisUnits.Count - 1;
            unit = m_lisUnits[m_nIndex];
        }
        unit.IsFinished = true;
        if (entered)
        {
            Leave(unit);
        }
    }

    /// <summary>Back to before Run, every state unfinished.</summary>
    public void Restart()
    {
        m_nIndex = -1;
        m_bEnd = false;
        m_bEntered = false;
        foreach (var unit in m_lisUnits)
        {
            unit.Reset();
        }
    }

    /// <summary>Takes the position and progress saved in data (a queue read from a save).</summary>
    public void LoadFrom(KStateQ data)
    {
        if (data == null)
        {
            return;
        }
        Restart();
        if (data.m_nIndex < 0 || m_lisUnits.Count == 0)
        {
            return;
        }
        m_nIndex = data.m_nIndex < m_lisUnits.Count ? data.m_nIndex : m_lisUnits.Count - 1;
        m_bEnd = data.m_bEnd;
        KStateQUnit unit = m_lisUnits[m_nIndex];
        unit.IsFinished = data.m_bCurFinished;
        unit.keeptime = data.m_fKeepTime;
        // Without autoRun nobody enters the state again, so it counts as entered and is left
        // as usual.
        m_bEntered = !m_bAutoRun && !m_bEnd;
    }

    [OnSerializing]
    void OnSerializing(StreamingContext context)
    {
        KStateQUnit unit = CurState;
        m_bCurFinished = unit != null && unit.IsFinished;
        m_fKeepTime = unit != null ? unit.keeptime : 0f;
    }

    void Enter(KStateQUnit unit)
    {
        m_bEntered = true;
        if (unit.EnterState != null)
        {
            unit.EnterState(unit);
        }
    }

    void Leave(KStateQUnit unit)
    {
        m_bEntered = false;
        if (unit.LeaveState != null)
        {
            unit.LeaveState(unit);
        }
    }
}
