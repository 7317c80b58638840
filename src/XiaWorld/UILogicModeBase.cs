/*
 * Abstract base for map input modes: subclasses must handle map clicks and destruction, and may
 * override the enter, step, leave, drag, scroll and update hooks. Only subclasses can set Mode.
 */
using UnityEngine;

namespace XiaWorld;

public abstract class UILogicModeBase
{
	public string icon;

	public bool HaveShift;

	/// <summary>
	/// True only while HaveShift is set and Left Shift is held; otherwise false whatever the key
	/// state.
	/// </summary>
	public bool InShift
	{
		get
		{
			if (HaveShift)
			{
				return Input.GetKey(KeyCode.LeftShift);
			}
			return false;
		}
	}

	public g_emUILogicMode Mode { get; protected set; }

	public virtual void OnModeEnter(params object[] objs)
	{
	}

	public virtual void OnModeStep(int key, float dt)
	{
	}

	public virtual void OnModeLeave()
	{
	}

	public abstract void OnClickMap(Vector3 v, int key, int bnt);

	public virtual void OnDragBegin(Vector3 pos, int key, int bnt)
	{
	}

	public virtual void OnDraging(Vector3 pos, int key, int bnt)
	{
	}

	public virtual void OnDragEnd(Vector3 pos, int key, int bnt)
	{
	}

	public virtual void OnScroll(Vector2 offset)
	{
	}

	public abstract void OnDestroy();

	public virtual void OnUpdate(int key, float dt)
	{
	}

	/// <summary>
	/// Returns true unless a subclass overrides it.
	/// </summary>
	public virtual bool TurnBack()
	{
		return true;
	}
}
