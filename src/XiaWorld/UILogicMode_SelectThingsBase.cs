/*
 * Base for modes that apply an action to map cells, or to things on them, by a left click or by
 * dragging out a shape of cells. Subclasses supply the thing type, the per-cell check and the
 * action, and both paths go through DoCheckThing, which adds a darkness rule. While dragging, the
 * shape from the start cell to the current cell is previewed. On release the action runs over the
 * last previewed shape, and OnApplyFinish reports whether anything was applied. OnModeEnter must
 * run first, because it caches the map every later step reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld;

public abstract class UILogicMode_SelectThingsBase : UILogicModeBase
{
	protected bool IsDraging;

	protected int beginkey;

	/// <summary>
	/// Map cached in OnModeEnter, from which cells and things are read.
	/// </summary>
	protected Map bpf;

	protected Vector3 beginpos;

	protected Vector3 CheckPos;

	protected int CheckKey;

	private int lastcount;

	private int lastkey;

	/// <summary>
	/// When false, clicks and drags act on cells without looking up things.
	/// </summary>
	protected bool SelectThing = true;

	protected g_emSelectMode SelectMode = g_emSelectMode.Rect;

	protected bool CheckFog = true;

	protected bool CheckMapVaild = true;

	/// <summary>
	/// Tile painted on previewed cells outside Command mode.
	/// </summary>
	protected int TiledID = -1;

	/// <summary>
	/// The last accepted drag shape, which is also the target set on release. It is kept when a new
	/// shape would reach MaxArea.
	/// </summary>
	protected List<int> LastGrid = new List<int>();

	/// <summary>
	/// Shape size limit; reset to 9999 on leaving the mode.
	/// </summary>
	protected int MaxArea = 9999;

	protected abstract bool CheckThing(int key, Thing t = null);

	protected abstract void Apply2Thing(int key, Thing t = null);

	protected abstract g_emThingType GetThingType();

	public override void OnModeEnter(params object[] objs)
	{
		LastGrid.Clear();
		RenderPool.Instance.RemoveALLUIIcon();
		bpf = WorldMgr.Instance.curWorld.map;
		TiledID = -1;
	}

	public override void OnDestroy()
	{
	}

	public override void OnModeLeave()
	{
		MaxArea = 9999;
		if (Wnd_TipMouse.Instance != null)
		{
			Wnd_TipMouse.Instance.Hide();
		}
		IsDraging = false;
		RenderPool.Instance.RemoveALLUIIcon();
		MapCamera.Instance.DrawRectBegin = null;
		MapRender.Instance.CleanTileData(g_emTileMapType.SelectUI);
	}

	public override void OnClickMap(Vector3 v, int key, int bnt)
	{
		if (IsDraging || bnt != 0 || (CheckMapVaild && !bpf.CheckKeyVaild(key)))
		{
			return;
		}
		bool did = false;
		if (SelectThing)
		{
			g_emThingType thingType = GetThingType();
			// None acts on the bare cell. Npc takes the first selectable NPC under the cursor that
			// passes the check. Other types use the thing at the cell, which must be valid.
			switch (thingType)
			{
			case g_emThingType.None:
				if (DoCheckThing(key))
				{
					did = true;
					Apply2Thing(key);
				}
				break;
			case g_emThingType.Npc:
			{
				Collider2D[] hits = Physics2D.OverlapPointAll((Vector2)v, 1024);
				foreach (Collider2D hit in hits)
				{
					if (hit == null)
					{
						continue;
					}
					Npc npc = hit.GetComponentInParent<NpcView>().npc;
					if (npc.IsSelectAble && DoCheckThing(key, npc))
					{
						did = true;
						Apply2Thing(key, npc);
						break;
					}
				}
				break;
			}
			default:
			{
				Thing thingAtGrid = bpf.Things.GetThingAtGrid(key, thingType);
				if (thingAtGrid != null && thingAtGrid.IsValid && DoCheckThing(key, thingAtGrid))
				{
					did = true;
					Apply2Thing(key, thingAtGrid);
				}
				break;
			}
			}
		}
		else if (DoCheckThing(key))
		{
			did = true;
			Apply2Thing(key);
		}
		OnApplyFinish(did);
	}

	protected bool DoCheckThing(int key, Thing t = null)
	{
		// A cell is refused when both it and the cell above are dark.
		if (CheckFog)
		{
			bool upInDark = false;
			int grid = GridMgr.Inst.GetGrid(key, g_emGridDir.Up, canIterate: false);
			if (GridMgr.Inst.KeyVaild(grid))
			{
				upInDark = bpf.IsInDark(grid, checkvaild: true);
			}
			if (bpf.IsInDark(key, checkvaild: true) && upInDark)
			{
				return false;
			}
		}
		// Cleared before each check so that values from an earlier cell do not carry over into
		// CheckThing.
		CheckPos = Vector3.zero;
		CheckKey = 0;
		return CheckThing(key, t);
	}

	public override void OnDragBegin(Vector3 pos, int key, int bnt)
	{
		if (bnt == 0 && Mode == g_emUILogicMode.Command)
		{
			MapCamera.Instance.DrawRectBegin = Input.mousePosition;
		}
		// Cell dragging needs the left button, a positive key and a SelectMode beyond One.
		// Resetting lastkey makes the first move draw.
		if (bnt == 0 && key > 0 && SelectMode > g_emSelectMode.One)
		{
			IsDraging = true;
			beginpos = pos + new Vector3(0.5f, 0.5f, 0f);
			beginkey = key;
			lastkey = 0;
		}
	}

	public override void OnDraging(Vector3 pos, int key, int bnt)
	{
		if (bnt != 0 || SelectMode <= g_emSelectMode.One)
		{
			return;
		}
		Vector3 pos2 = pos + new Vector3(0.5f, 0.5f, 0f);
		int currentKey = GridMgr.Inst.Pos2Grid(pos2, true);
		// The preview is rebuilt only when the half-cell-offset position lands in a new cell.
		if (currentKey == lastkey)
		{
			return;
		}
		lastkey = currentKey;
		int[] beginPoint = GridMgr.Inst.Key2P(beginkey);
		int[] keyPoint = GridMgr.Inst.Key2P(key);
		int[] currentPoint = GridMgr.Inst.Key2P(currentKey);
		List<int> list = GridMgr.Inst.GetShape(beginPoint[0], beginPoint[1], currentPoint[0], currentPoint[1], SelectMode);
		if (list.Count < MaxArea)
		{
			LastGrid = list;
		}
		else
		{
			list = LastGrid;
		}
		// Size tip in cells: a start at (3,5) with key at (6,5) shows 4x1.
		Wnd_TipMouse.Instance.Show($"{Mathf.Abs(beginPoint[0] - keyPoint[0]) + 1}x{Mathf.Abs(beginPoint[1] - keyPoint[1]) + 1}");
		MapRender.Instance.CleanTileData(g_emTileMapType.SelectUI);
		RenderPool.Instance.RemoveALLUIIcon();
		for (int i = 0; i < list.Count; i++)
		{
			int gridKey = list[i];
			if ((CheckMapVaild && !bpf.CheckKeyVaild(gridKey)) || !DoCheckThing(gridKey, bpf.Things.GetThingAtGrid(gridKey, GetThingType())))
			{
				continue;
			}
			// Command mode marks each passing cell with the mode icon, unless the icon is empty or
			// ends with icon_ban. Other modes paint TiledID.
			if (Mode == g_emUILogicMode.Command)
			{
				if (!string.IsNullOrEmpty(icon) && !icon.EndsWith("icon_ban"))
				{
					RenderPool.Instance.AddUIIcon(gridKey, icon);
				}
			}
			else
			{
				MapRender.Instance.SetTileData(g_emTileMapType.SelectUI, gridKey, 0, TiledID, g_emThingDir.Down);
			}
		}
		lastcount = list.Count;
	}

	protected virtual void OnApplyFinish(bool did)
	{
	}

	public override void OnDragEnd(Vector3 pos, int key, int bnt)
	{
		if (Wnd_TipMouse.Instance != null)
		{
			Wnd_TipMouse.Instance.Hide();
		}
		if (bnt == 0)
		{
			MapCamera.Instance.DrawRectBegin = null;
		}
		if (!IsDraging || SelectMode <= g_emSelectMode.One)
		{
			return;
		}
		RenderPool.Instance.RemoveALLUIIcon();
		MapRender.Instance.CleanTileData(g_emTileMapType.SelectUI);
		Vector3 pos2 = pos + new Vector3(0.5f, 0.5f, 0f);
		int[] beginPoint = GridMgr.Inst.Key2P(beginkey);
		int endKey = GridMgr.Inst.Pos2Grid(pos2, true);
		GridMgr.Inst.Key2P(endKey);
		// Acts on the last previewed shape, not on one recomputed from the release point.
		List<int> lastGrid = LastGrid;
		bool did = false;
		for (int i = 0; i < lastGrid.Count; i++)
		{
			int gridKey = lastGrid[i];
			if (CheckMapVaild && !bpf.CheckKeyVaild(gridKey))
			{
				continue;
			}
			if (SelectThing)
			{
				g_emThingType thingType = GetThingType();
				switch (thingType)
				{
				case g_emThingType.None:
					if (DoCheckThing(gridKey))
					{
						did = true;
						Apply2Thing(gridKey);
					}
					break;
				case g_emThingType.Npc:
				{
					List<Npc> npcByKey = bpf.Things.GetNpcByKey(gridKey);
					if (npcByKey == null)
					{
						break;
					}
					// Unlike a click, every valid NPC on each cell is tried.
					foreach (Npc item in npcByKey)
					{
						if (item != null && item.IsValid && DoCheckThing(gridKey, item))
						{
							did = true;
							Apply2Thing(gridKey, item);
						}
					}
					break;
				}
				default:
				{
					Thing thingAtGrid = bpf.Things.GetThingAtGrid(gridKey, thingType);
					if (thingAtGrid != null && thingAtGrid.IsValid && DoCheckThing(gridKey, thingAtGrid))
					{
						did = true;
						Apply2Thing(gridKey, thingAtGrid);
					}
					break;
				}
				}
			}
			else if (DoCheckThing(gridKey))
			{
				did = true;
				Apply2Thing(gridKey);
			}
		}
		// Only a drag that began in this mode reaches here; otherwise the early return skips
		// OnApplyFinish.
		IsDraging = false;
		OnApplyFinish(did);
	}
}
