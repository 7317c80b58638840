/// <summary>
/// A manager whose work runs once every LoopInterval seconds of stepped time instead of every
/// step: OnStep gets the time gathered since its last run.
/// </summary>
public abstract class IManagerModule_LoopInterval : IManagerModule
{
    float m_fWait;

    public abstract float LoopInterval { get; }

    public abstract void OnStep(float dt);

    public override void Step(float dt)
    {
        m_fWait += dt;
        if (m_fWait < LoopInterval)
        {
            return;
        }
        float passed = m_fWait;
        m_fWait = 0f;
        OnStep(passed);
    }
}
