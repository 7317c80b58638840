/*
 * Handles plain map selection. A left click picks one thing or area at the cell, a left drag
 * box-selects player NPCs, and Left Control toggles compatible player NPCs in a group. SelectObj
 * does the click work by cycling through selection sorts, so repeated clicks on one cell step
 * through overlapping things, and it remembers where to resume in LastSort. SelectThings,
 * CurSelectType and CurSelectArea hold the result, and ClearSelect resets them together before
 * Wnd_GameMain shows them. The static Instance points at the newest instance until OnDestroy
 * clears it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld;

public class UILogicMode_Select : UILogicModeBase
{
	/// <summary>
	/// The sort SelectObj tries first on the next click. It is set one past the last sort found and
	/// reset to Npc when the clicked cell changes.
	/// </summary>
	private g_emSelectThingSort LastSort = g_emSelectThingSort.Npc;

	/// <summary>
	/// When nonzero, a click may select only the thing with this ID, and any area is discarded. At
	/// -1, OnClickMap ignores clicks.
	/// </summary>
	public int JustThing;

	/// <summary>
	/// The current selection. CurSelectThing is its first entry, and ClearSelect unmarks every
	/// entry before emptying it.
	/// </summary>
	public List<Thing> SelectThings = new List<Thing>();

	private Vector3 dragbegin;

	private bool isdraging;

	private Vector2 beginpos;

	private int beginkey;

	public g_emSelectThingSort CurSelectType { get; private set; }

	public static UILogicMode_Select Instance { get; private set; }

	public Thing CurSelectThing
	{
		get
		{
			if (SelectThings.Count > 0)
			{
				return SelectThings[0];
			}
			return null;
		}
	}

	public AreaBase CurSelectArea { get; private set; }

	/// <summary>
	/// Grid key of the last clicked or directly selected thing. SelectObj compares against it to
	/// decide whether to restart the sort cycle.
	/// </summary>
	public int CurSelectKey { get; private set; }

	public UILogicMode_Select()
	{
		base.Mode = g_emUILogicMode.Select;
		// Each construction replaces the static Instance.
		Instance = this;
	}

	public override void OnModeEnter(params object[] objs)
	{
	}

	public override void OnDestroy()
	{
		Instance = null;
	}

	/// <summary>
	/// Classifies an NPC for group selection: 0 when it fails CheckSelectPlayerNpc, 1 for a
	/// visitor, and 2 for any other selectable player NPC.
	/// </summary>
	private int GetSelectPlayerType(Npc npc)
	{
		if (!CheckSelectPlayerNpc(npc))
		{
			return 0;
		}
		if (npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_ISVISTOR))
		{
			return 1;
		}
		return 2;
	}

	/// <summary>
	/// True only when both NPCs are type 2. Visitors, or a null or rejected first NPC, never form a
	/// Control-click group.
	/// </summary>
	private bool CheckSelectPlayerNpc(Npc a, Npc b)
	{
		bool result = false;
		int firstType = GetSelectPlayerType(a);
		if (firstType == 2)
		{
			int secondType = GetSelectPlayerType(b);
			result = firstType == secondType;
		}
		return result;
	}

	/// <summary>
	/// Rejects null, non-player, puppet, corpse and zombie NPCs, and those flagged as not
	/// selectable.
	/// </summary>
	private bool CheckSelectPlayerNpc(Npc npc)
	{
		if (npc == null)
		{
			return false;
		}
		if (!npc.IsPlayerThing)
		{
			return false;
		}
		if (npc.IsPuppet)
		{
			return false;
		}
		if (npc.IsCorpse)
		{
			return false;
		}
		if (npc.IsZombie)
		{
			return false;
		}
		if (npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTSELECT))
		{
			return false;
		}
		return true;
	}

	private void SelectPlayerNpc(Npc npc)
	{
	}

	/// <summary>
	/// Replaces the selection with what lies at cell k and point pos. Returns false only when a
	/// Control-click toggled an NPC in the group, which has already been shown. Otherwise it
	/// returns true, with CurSelectType None when nothing qualified.
	/// </summary>
	private bool SelectObj(Vector3 pos, int k)
	{
		bool keyValid = GridMgr.Inst.KeyVaild(k);
		bool upInDark = false;
		bool inDark = World.Instance.map.IsInDark(k, checkvaild: true);
		// The cell counts as hidden only when both it and the cell above are dark.
		int upKey = GridMgr.Inst.GetGrid(k, g_emGridDir.Up, canIterate: false);
		if (GridMgr.Inst.KeyVaild(upKey))
		{
			upInDark = World.Instance.map.IsInDark(upKey, checkvaild: true);
		}
		// Copied before ClearSelect so that a Control-click can rebuild the previous group.
		List<Thing> lastSelected = new List<Thing>();
		lastSelected.AddRange(SelectThings);
		ClearSelect();
		// Under full darkness, only an attacking, selectable NPC under the point can be picked
		// directly. Failing that, the cycle below still runs, but Item, Building and Plant are
		// skipped while the cell is dark.
		if (inDark && upInDark)
		{
			Collider2D hit = Physics2D.OverlapPoint((Vector2)pos, 1024);
			if (hit != null)
			{
				Npc npc = hit.GetComponentInParent<NpcView>().npc;
				if (npc.FightBody.IsAttacker && npc.IsSelectAble)
				{
					SelectThings.Add(npc);
					CurSelectType = g_emSelectThingSort.Npc;
					return true;
				}
			}
		}
		if (k != CurSelectKey)
		{
			LastSort = g_emSelectThingSort.Npc;
		}
		Map map = WorldMgr.Instance.curWorld.map;
		CurSelectKey = k;
		g_emSelectThingSort foundSort = g_emSelectThingSort.None;
		bool found = false;
		// Tries up to 11 sorts from LastSort, wrapping 11 back to 1. With LastSort at 4 it tries 4
		// to 10, then 11 to 14 become 1 to 4. The first sort that yields something ends the loop.
		for (int i = 0; i < 11 && !found; i++)
		{
			int sort = (int)LastSort + i;
			if (sort >= 11)
			{
				sort = sort - 11 + 1;
			}
			switch ((g_emSelectThingSort)sort)
			{
			case g_emSelectThingSort.Npc:
			{
				Collider2D[] hits = Physics2D.OverlapPointAll((Vector2)pos, 1024);
				if (hits == null)
				{
					break;
				}
				// Stays true when every hit was null, hidden or unselectable, so the cycle moves
				// on.
				bool nothingAdded = true;
				foreach (Collider2D npcHit in hits)
				{
					if (npcHit == null)
					{
						continue;
					}
					Npc clicked = npcHit.GetComponentInParent<NpcView>().npc;
					if (clicked == null || clicked.IsHide || !clicked.IsSelectAble)
					{
						continue;
					}
					// A Control-click on an NPC that is compatible with the previous first
					// selection toggles it in the restored group.
					if (Input.GetKey(KeyCode.LeftControl) && lastSelected.Count > 0 && CheckSelectPlayerNpc(lastSelected[0] as Npc, clicked))
					{
						SelectThings.AddRange(lastSelected);
						if (!SelectThings.Contains(clicked))
						{
							SelectThings.Add(clicked);
						}
						else
						{
							clicked.Selected(false);
							SelectThings.Remove(clicked);
						}
						foreach (Thing selectThing in SelectThings)
						{
							if (selectThing != null)
							{
								selectThing.Selected(true);
							}
						}
						Wnd_GameMain.Instance.ShowThings(SelectThings);
						return false;
					}
					// A part NPC is replaced by the NPC found through its ParentID.
					if (clicked.IsPart)
					{
						clicked = ThingMgr.Instance.FindThingByID(clicked.ParentID) as Npc;
					}
					// A dead boss with a body building selects that building instead.
					if (clicked.IsBoss && clicked.IsDeath && clicked.BodyBuildingID > 0)
					{
						SelectThings.Clear();
						SelectThings.Add(ThingMgr.Instance.FindThingByID(clicked.BodyBuildingID));
						foundSort = g_emSelectThingSort.Building;
						CurSelectType = g_emSelectThingSort.Building;
						found = true;
						break;
					}
					SelectThings.Add(clicked);
					nothingAdded = false;
					// Only the first usable hit is taken.
					break;
				}
				if (found || nothingAdded)
				{
					break;
				}
				foundSort = g_emSelectThingSort.Npc;
				CurSelectType = g_emSelectThingSort.Npc;
				found = true;
				break;
			}
			case g_emSelectThingSort.Item:
				if (keyValid && !inDark)
				{
					// The lookup result is added, then checked through CurSelectThing. The list is
					// cleared when that result is null, unselectable or hidden.
					SelectThings.Add(map.Things.GetThingAtGrid(k, g_emThingType.Item));
					if (CurSelectThing == null || !CurSelectThing.IsSelectAble || CurSelectThing.IsHide)
					{
						SelectThings.Clear();
						break;
					}
					foundSort = g_emSelectThingSort.Item;
					CurSelectType = g_emSelectThingSort.Item;
					found = true;
				}
				break;
			case g_emSelectThingSort.Building:
				if (keyValid && !inDark)
				{
					SelectThings.Add(map.Things.GetThingAtGrid(k, g_emThingType.Building));
					if (CurSelectThing == null || !CurSelectThing.IsSelectAble || CurSelectThing.IsHide)
					{
						SelectThings.Clear();
						break;
					}
					foundSort = g_emSelectThingSort.Building;
					CurSelectType = g_emSelectThingSort.Building;
					found = true;
				}
				break;
			case g_emSelectThingSort.Plant:
				if (keyValid && !inDark)
				{
					SelectThings.Add(map.Things.GetThingAtGrid(k, g_emThingType.Plant));
					// Plants also need a PlantState other than None.
					if (CurSelectThing == null || !CurSelectThing.IsSelectAble || (CurSelectThing as PlantThing).PlantState == PlantThingState.None || CurSelectThing.IsHide)
					{
						SelectThings.Clear();
						break;
					}
					foundSort = g_emSelectThingSort.Plant;
					CurSelectType = g_emSelectThingSort.Plant;
					found = true;
				}
				break;
			case g_emSelectThingSort.PlantSpace:
				if (keyValid)
				{
					// Looks for a Plant area first, then a DisciplePlant area.
					CurSelectArea = AreaMgr.Instance.CheckArea(k, "Plant");
					if (CurSelectArea == null)
					{
						CurSelectArea = AreaMgr.Instance.CheckArea(k, "DisciplePlant");
					}
					if (CurSelectArea != null)
					{
						CurSelectType = g_emSelectThingSort.PlantSpace;
						foundSort = CurSelectType;
						found = true;
					}
				}
				break;
			case g_emSelectThingSort.RoomSpace:
				if (keyValid)
				{
					CurSelectArea = AreaMgr.Instance.CheckArea(k, "Room");
					if (CurSelectArea != null)
					{
						CurSelectType = g_emSelectThingSort.RoomSpace;
						foundSort = CurSelectType;
						found = true;
					}
				}
				break;
			case g_emSelectThingSort.TangSpace:
				if (keyValid)
				{
					CurSelectArea = AreaMgr.Instance.CheckArea(k, "Tang");
					if (CurSelectArea != null)
					{
						CurSelectType = g_emSelectThingSort.TangSpace;
						foundSort = CurSelectType;
						found = true;
					}
				}
				break;
			case g_emSelectThingSort.BreedingSpace:
				if (keyValid)
				{
					CurSelectArea = AreaMgr.Instance.CheckArea(k, "Breeding");
					if (CurSelectArea != null)
					{
						CurSelectType = g_emSelectThingSort.BreedingSpace;
						foundSort = CurSelectType;
						found = true;
					}
				}
				break;
			case g_emSelectThingSort.StorageSpace:
				if (keyValid)
				{
					CurSelectArea = AreaMgr.Instance.CheckArea(k, "Storage");
					if (CurSelectArea != null)
					{
						CurSelectType = g_emSelectThingSort.StorageSpace;
						foundSort = CurSelectType;
						found = true;
					}
				}
				break;
			case g_emSelectThingSort.VBuilding:
			{
				if (!keyValid)
				{
					break;
				}
				List<BuildingThing> virtualBuildings = map.Things.GetVirtualBuildings(k);
				if (virtualBuildings == null || virtualBuildings.Count <= 0)
				{
					break;
				}
				foreach (BuildingThing item in virtualBuildings)
				{
					if (item.IsSelectAble)
					{
						SelectThings.Add(virtualBuildings[0]);
						// Shown to callers as a Building, while foundSort stays VBuilding so that
						// LastSort advances past this slot.
						CurSelectType = g_emSelectThingSort.Building;
						foundSort = g_emSelectThingSort.VBuilding;
						found = true;
						break;
					}
				}
				break;
			}
			}
		}
		// The next click on this cell starts one sort later; 11 or more wraps back to Npc.
		LastSort = foundSort + 1;
		if ((int)LastSort >= 11)
		{
			LastSort = g_emSelectThingSort.Npc;
		}
		// With JustThing set, finding a different thing or any area counts as finding nothing.
		if (JustThing != 0 && ((CurSelectThing != null && CurSelectThing.ID != JustThing) || CurSelectArea != null))
		{
			foundSort = g_emSelectThingSort.None;
		}
		if (foundSort == g_emSelectThingSort.None)
		{
			CurSelectArea = null;
			SelectThings.Clear();
			CurSelectType = g_emSelectThingSort.None;
		}
		return true;
	}

	/// <summary>
	/// Selects only the player NPCs in the list. The old selection is cleared just before the first
	/// one is added, so a list with none leaves it untouched.
	/// </summary>
	public void SelectNpcs(List<Thing> npcs)
	{
		bool cleared = false;
		foreach (Npc npc in npcs)
		{
			if (npc.IsPlayerThing)
			{
				if (!cleared)
				{
					ClearSelect();
					cleared = true;
				}
				npc.Selected(true);
				SelectThings.Add(npc);
			}
		}
		if (cleared && SelectThings.Count > 0)
		{
			Wnd_GameMain.Instance.ShowThings(SelectThings);
		}
	}

	/// <summary>
	/// Control-click toggle for an NPC passed in directly. Returns false and changes nothing when
	/// Control is up, the selection is empty or the NPCs are incompatible.
	/// </summary>
	public bool SelectNpc(Npc npc)
	{
		if (Input.GetKey(KeyCode.LeftControl) && SelectThings.Count > 0 && CheckSelectPlayerNpc(SelectThings[0] as Npc, npc))
		{
			if (!SelectThings.Contains(npc))
			{
				SelectThings.Add(npc);
			}
			else
			{
				npc.Selected(false);
				SelectThings.Remove(npc);
			}
			foreach (Thing selectThing in SelectThings)
			{
				if (selectThing != null)
				{
					// Each entry is unmarked and then marked again, which refreshes its selected
					// state.
					selectThing.Selected(false);
					selectThing.Selected(true);
				}
			}
			Wnd_GameMain.Instance.ShowThings(SelectThings);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Selects t alone. For thing types other than building, item, NPC or plant, CurSelectType
	/// stays None as ClearSelect left it.
	/// </summary>
	public void SelectThing(Thing t)
	{
		ClearSelect();
		CurSelectKey = t.Key;
		switch (t.ThingType)
		{
		case g_emThingType.Building:
			CurSelectType = g_emSelectThingSort.Building;
			break;
		case g_emThingType.Item:
			CurSelectType = g_emSelectThingSort.Item;
			break;
		case g_emThingType.Npc:
			CurSelectType = g_emSelectThingSort.Npc;
			break;
		case g_emThingType.Plant:
			CurSelectType = g_emSelectThingSort.Plant;
			break;
		}
		if (CurSelectType == g_emSelectThingSort.Npc)
		{
			SelectThings.Add(t);
			EventMgr.Instance.EventTrigger(g_emEvent.SelectNpc, (Npc)CurSelectThing);
		}
		else
		{
			SelectThings.Add(t);
		}
		Wnd_GameMain.Instance.ShowThingInfo(t);
	}

	/// <summary>
	/// Unmarks and drops every selected thing, clears the area and type, releases the camera lock,
	/// and clears both displays.
	/// </summary>
	public void ClearSelect()
	{
		foreach (Thing selectThing in SelectThings)
		{
			if (selectThing != null)
			{
				selectThing.Selected(false);
			}
		}
		SelectThings.Clear();
		CurSelectArea = null;
		CurSelectType = g_emSelectThingSort.None;
		if (MapCamera.Instance != null)
		{
			MapCamera.Instance.LockAtThing(null);
		}
		Wnd_GameMain.Instance.ShowThingInfo(null);
		Wnd_GameMain.Instance.CancelSelect();
	}

	public override void OnClickMap(Vector3 v, int k, int bnt)
	{
		// Only left clicks (bnt 0) are handled.
		if (isdraging || bnt != 0)
		{
			return;
		}
		if (JustThing == -1)
		{
			return;
		}
		if (!SelectObj(v, k))
		{
			return;
		}
		if (CurSelectType == g_emSelectThingSort.None)
		{
			// When nothing is at the clicked cell, tries the cell below once. If that key is
			// invalid, the empty result is shown.
			k = GridMgr.Inst.GetGrid(k, g_emGridDir.Down, canIterate: false);
			if (GridMgr.Inst.KeyVaild(k) && !SelectObj(v, k))
			{
				return;
			}
		}
		if (CurSelectType == g_emSelectThingSort.Npc)
		{
			EventMgr.Instance.EventTrigger(g_emEvent.SelectNpc, (Npc)CurSelectThing);
		}
		Wnd_GameMain.Instance.ShowThingInfo(CurSelectThing, CurSelectArea);
	}

	public override void OnDragBegin(Vector3 pos, int key, int bnt)
	{
		if (bnt == 0)
		{
			// A left drag starts the on-screen selection rectangle at the mouse position.
			MapCamera.Instance.DrawRectBegin = Input.mousePosition;
		}
		beginkey = key;
		// Stored as a Vector2, dropping z, for the box query at drag end.
		beginpos = pos;
		base.OnDragBegin(pos, key, bnt);
	}

	public override void OnDraging(Vector3 pos, int key, int bnt)
	{
		base.OnDraging(pos, key, bnt);
	}

	public override void OnDragEnd(Vector3 pos, int key, int bnt)
	{
		MapCamera.Instance.DrawRectBegin = null;
		if (!GameMain.Instance.TeachMode)
		{
			SelectNpcs(beginpos, pos);
		}
		base.OnDragEnd(pos, key, bnt);
	}

	private void SelectNpcs(Vector2 pos1, Vector2 pos2)
	{
		bool cleared = false;
		Collider2D[] hits = Physics2D.OverlapAreaAll(pos1, pos2, 1024);
		if (hits != null)
		{
			// A lone hit may be a visitor. With two or more hits, only type 2 NPCs qualify, so a
			// box over a visitor and a non-visitor player NPC selects just the latter.
			int minType = ((hits.Length > 1) ? 2 : 1);
			foreach (Collider2D hit in hits)
			{
				Npc npc = hit.GetComponentInParent<NpcView>().npc;
				int selectPlayerType = GetSelectPlayerType(npc);
				if (selectPlayerType >= minType)
				{
					// The old selection is cleared only once a qualifying NPC is found, so an
					// empty box keeps it.
					if (!cleared)
					{
						ClearSelect();
						cleared = true;
					}
					npc.Selected(true);
					SelectThings.Add(npc);
				}
			}
		}
		if (cleared && SelectThings.Count > 0)
		{
			Wnd_GameMain.Instance.ShowThings(SelectThings);
		}
	}

	/// <summary>
	/// Removes t and refreshes the group display. If one entry remains it is treated as an NPC
	/// selection; if none remain the display is cleared.
	/// </summary>
	public void CancelSelect(Thing t)
	{
		if (SelectThings != null)
		{
			t.Selected(false);
			SelectThings.Remove(t);
		}
		if (SelectThings.Count > 0)
		{
			if (SelectThings.Count == 1)
			{
				CurSelectType = g_emSelectThingSort.Npc;
			}
			Wnd_GameMain.Instance.ShowThings(SelectThings);
		}
		else
		{
			Wnd_GameMain.Instance.ShowThings(null);
		}
	}
}
