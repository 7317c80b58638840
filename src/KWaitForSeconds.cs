using System.Collections;
using UnityEngine;

/// <summary>
/// Waits the given seconds of game time. It is an IEnumerator, so KCoroutine and Unity's
/// coroutines both run it as an inner routine that keeps going while time remains.
/// </summary>
public class KWaitForSeconds : IEnumerator
{
    readonly float m_fSeconds;
    float m_fStart = -1f;

    public KWaitForSeconds(float seconds)
    {
        m_fSeconds = seconds;
    }

    public object Current
    {
        get { return null; }
    }

    public bool MoveNext()
    {
        if (m_fStart < 0f)
        {
            m_fStart = Time.time;
        }
        return Time.time - m_fStart < m_fSeconds;
    }

    public void Reset()
    {
        m_fStart = -1f;
    }
}
