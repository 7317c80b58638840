using System.Collections;

/// <summary>
/// Waits the given number of fixed ticks (at least one).
/// </summary>
public class KWaitForFixedUpdate : IEnumerator
{
    readonly int m_nCount;
    int m_nDone;

    public KWaitForFixedUpdate(int count = 1)
    {
        m_nCount = count < 1 ? 1 : count;
    }

    public object Current
    {
        get { return null; }
    }

    public bool MoveNext()
    {
        // The first call is the yield's own tick, so count ticks pass before the routine goes on.
        m_nDone++;
        return m_nDone < m_nCount;
    }

    public void Reset()
    {
        m_nDone = 0;
    }
}
