/// <summary>
/// Empty virtual show, hide and per-frame update hooks for panel subclasses.
/// </summary>
public abstract class Panel_Base
{
	public virtual void OnShow(object[] objs = null)
	{
	}

	public virtual void OnHide()
	{
	}

	public virtual void OnUpdate(float dt)
	{
	}
}
