using UnityEngine;

/// <summary>
/// Frame-rate meter: UpdateData counts frames each Update, GetFPS gives the rate over the last
/// half second of real time.
/// </summary>
public class KPerformanceMessage
{
    const float Interval = 0.5f;
    int m_nFrames;
    float m_fStart = -1f;
    float m_fFPS;

    public void UpdateData()
    {
        float now = Time.realtimeSinceStartup;
        if (m_fStart < 0f)
        {
            m_fStart = now;
        }
        m_nFrames++;
        float span = now - m_fStart;
        if (span >= Interval)
        {
            m_fFPS = m_nFrames / span;
            m_nFrames = 0;
            m_fStart = now;
        }
    }

    public float GetFPS()
    {
        return m_fFPS;
    }
}
