/*
 * Runs a map-targeting mode whose rules come from a Lua table fetched from the '_LogicMode' mod.
 * OnModeEnter pauses the game and hands this object and the current map to Lua through SetUserData
 * and EnterMode. Its public setters then configure the mode: target flags, preview definition and
 * collider footprint, head messages and link lines. Each OnModeStep validates the hovered grid key
 * and updates the preview view, selection marker, footprint tiles, line colours and head message.
 * A left click on a passing key calls Lua Apply and switches to Select mode. OnModeLeave tells Lua
 * LeaveMode, resumes play and clears all per-use state.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XLua;

namespace XiaWorld
{
	/// <summary>
	/// lua脚本逻辑？交给lua层控制大部分？
	/// </summary>
	[LuaCallCSharp(GenFlag.No)]
	public class UILogicMode_Lua : UILogicModeBase
	{
		public UILogicMode_Lua()
		{
			Mode = g_emUILogicMode.Lua;
		}

		/// <summary>
		/// Returns every per-use field to its neutral state; it runs both on enter and on leave, so
		/// no setting from one Lua mode carries into the next. The lazily created view cache, the
		/// selection marker and the static Lua table are kept.
		/// </summary>
		private void ResetValue()
		{
			headMsg = null;
			curThingView = null;
			def = null;
			lastkey = -1;
			luaModeName = null;
			targetFlag = g_emMagicTarget.None;
			checkThingInLua = false;
			col = null;
			CheckFog = false;
			headMsgState = 0;
			checkMsg = null;
			if (linkLineIds != null)
				linkLineIds.Clear();
		}

		public override void OnModeEnter(params object[] objs)
		{
			base.OnModeEnter(objs);
			MainManager.Instance.Pause(true);
			ResetValue();
			// The first argument must be the Lua mode name. The whole argument array is also
			// forwarded to Lua EnterMode.
			luaModeName = objs[0] as string;
			
			// The Lua table is a static shared by all instances. It is built on the first enter
			// and reused after that until OnDestroy clears it.
			luaMode = luaMode ?? new GLuaTable(LuaMgr.Instance.Env.DoString("return GameMain:GetMod('_LogicMode')")[0] as LuaTable);
			
			// SetUserData must come before EnterMode so that the Lua side already holds this
			// object when it starts configuring the mode.
			luaMode.CallFunctionNoRs("SetUserData", this, WorldMgr.Instance.curWorld.map);
			luaMode.CallFunctionNoRs("EnterMode", luaModeName, objs);
			Wnd_GameMain.Instance.BeginHeadMsg(string.Empty);
		}

		public override void OnModeStep(int key, float dt)
		{
			base.OnModeStep(key, dt);
			if (SelectObj == null)
			{
				SelectObj = UnityEngine.Object.Instantiate(Resources.Load("SelectObj")) as GameObject;
			}
			if (Stage.isTouchOnUI)
				return;
			if (key == lastkey)
				return;
			// This guard runs before any other work, so hovering over UI leaves the previous
			// preview state as it was.
			MapCamera.Instance.SetGridMaskPos(GridMgr.Inst.Grid2Pos(key));

			Vector3 CheckPos = Vector3.zero;
			// CheckPos stays zero unless a single-key check passed with a thing on the grid.
			// Footprint checks never update it, so the marker then stays hidden.
			bool canset = CheckAllCollider(key, ref CheckPos);
			if (canset && CheckPos != Vector3.zero)
			{
				SelectObj.SetActive(true);
				SelectObj.transform.position = CheckPos;
			}
			else
			{
				SelectObj.SetActive(false);
			}
			UpdateDefView(def, key, canset);
			UpdateLineView(key, canset);

			// A check message from SetCheckMsg wins for this one step only and is cleared right
			// after. Lua must set it again each step to keep it shown.
			if (checkMsg != null)
				_SetHeadMsg(checkMsg, !canset);
			else
				SetHeadMsg(headMsg, !canset);
			checkMsg = null;
		}

		public override void OnModeLeave()
		{
			if (SelectObj != null)
				SelectObj.SetActive(false);
			if (curThingView != null)
				curThingView.gameObject.SetActive(false);
			MapRender.Instance.CleanTileData(g_emTileMapType.BuildingShowUI);
			MainManager.Instance.Play(0, true);
			base.OnModeLeave();
			// LeaveMode is called before ResetValue, so luaModeName is still set when Lua receives
			// it.
			luaMode.CallFunctionNoRs("LeaveMode", luaModeName);
			if (linkLineIds != null)
			{
				// Each line registered through SetLineStartThing is passed back to
				// LineView.SetLine by id before ResetValue empties the list.
				foreach (int id in linkLineIds)
				{
					MapRender.Instance.LineView.SetLine(id);
				}
			}
			ResetValue();
			Wnd_GameMain.Instance.EndHeadMsg();
		}

		public override void OnClickMap(Vector3 v, int key, int bnt)
		{
			// Only the left button (0) applies. The key must be valid and must pass the same
			// collider check used while hovering.
			if (bnt != 0)
				return;
			Map m = WorldMgr.Instance.curWorld.map;
			if (!m.CheckKeyVaild(key))
				return;

			if (CheckAllCollider(key))
			{
				luaMode.CallFunctionNoRs("Apply", luaModeName, key);
				UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select);
			}
		}

		public override void OnDestroy()
		{
			// The table is static, so destroying it here affects every instance. The next
			// OnModeEnter builds a new one.
			if (luaMode != null)
			{
				luaMode.Destory();
				luaMode = null;
			}
		}

		public void OpenThingCheck()
		{
			checkThingInLua = true;
		}

		/// <summary>
		/// Maps a target flag to the grid lookup for that thing type. CheckKey uses it to find the
		/// thing that the matching check in dicCheck receives.
		/// </summary>
		private static Dictionary<int, System.Func<Map, int, Thing>> dicGet = new Dictionary<int, System.Func<Map, int, Thing>>
		{
			[(int)g_emMagicTarget.Npc] = (m, k) => m.Things.GetThingAtGrid(k, g_emThingType.Npc),
			[(int)g_emMagicTarget.Building] = (m, k) => m.Things.GetThingAtGrid(k, g_emThingType.Building),
			[(int)g_emMagicTarget.Item] = (m, k) => m.Things.GetThingAtGrid(k, g_emThingType.Item),
			[(int)g_emMagicTarget.Plant] = (m, k) => m.Things.GetThingAtGrid(k, g_emThingType.Plant),
		};

		/// <summary>
		/// Each check returns 1 to pass, -1 to reject the key, or 0 to stay out of the decision.
		/// For example, Npc returns 0 on a grid with no Npc. PathFind always returns -1, so setting
		/// that flag rejects every key.
		/// </summary>
		private static Dictionary<int, System.Func<int, Thing, Map, int>> dicCheck = new Dictionary<int, System.Func<int, Thing, Map, int>>
		{
			[(int)g_emMagicTarget.InLight] = (k, t, m) => m.IsInDark(k, true) ? -1 : 1,
			[(int)g_emMagicTarget.Walkable] = (k, t, m) => m.CheckGridWalkAble(k) ? 1 : -1,
			[(int)g_emMagicTarget.PlayerThing] = (k, t, m) => t != null && t.IsPlayerThing ? 1 : -1,
			[(int)g_emMagicTarget.NoBuilding] = (k, t, m) => m.Things.GetThingAtGrid(k, g_emThingType.Building) == null ? 1 : -1,
			[(int)g_emMagicTarget.NoItem] = (k, t, m) => m.Things.GetThingAtGrid(k, g_emThingType.Item) == null ? 1 : -1,
			[(int)g_emMagicTarget.NoPlant] = (k, t, m) => m.Things.GetThingAtGrid(k, g_emThingType.Plant) == null ? 1 : -1,
			[(int)g_emMagicTarget.Npc] = (k, t, m) =>
			{
				if (t == null)
					return 0;
				if (!(t as Npc).HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC) && !(t as Npc).HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck) && !(t as Npc).HasSpecialFlag(g_emNpcSpecailFlag.MapExploring))
					return 1;
				return -1;
			},
			[(int)g_emMagicTarget.Item] = (k, t, m) =>
			{
				if (t == null)
					return 0;
				if ((t as ItemThing).FreeCount > 0)
					return 1;
				return -1;
			},
			[(int)g_emMagicTarget.Building] = (k, t, m) => t != null && (t as BuildingThing).BuildingState > g_emBuildingState.Invalid ? 1 : -1,
			[(int)g_emMagicTarget.PathFind] = (k, t, m) => -1,
		};

		/// <summary>
		/// Tests whether any bit of t is set in targetFlag, which SetKeyCondition fills.
		/// </summary>
		private bool CheckFlag(g_emMagicTarget t)
		{
			return (targetFlag & t) != g_emMagicTarget.None;
		}

		/// <summary>
		/// A key passes only when at least one enabled check returns 1 and none returns -1. With no
		/// flags set, result stays false. Example: for Walkable|NoBuilding on a walkable grid with
		/// a building, Walkable gives 1 and NoBuilding gives -1, so the key fails. A passing key is
		/// then also put to Lua CheckThing if OpenThingCheck was called.
		/// </summary>
		private bool CheckKey(int k, ref Vector3 CheckPos)
		{
			Map m = WorldMgr.Instance.curWorld.map;
			if (!m.CheckKeyVaild(k))
				return false;
			bool result = false;
			foreach (var pair in dicCheck)
			{
				if (!CheckFlag((g_emMagicTarget)pair.Key))
					continue;
				Thing t = null;
				if (dicGet.ContainsKey(pair.Key))
				{
					t = dicGet[pair.Key](m, k);
				}
				int i = pair.Value(k, t, m);
				if (i == 0)
					continue;
				if (i == 1)
				{
					result = true;
					// CheckPos follows the thing from the latest passing check, which places the
					// selection marker on it.
					if(t != null)
						CheckPos = t.Pos;
				}
				else if (i == -1)
				{
					result = false;
					break;
				}
			}
			if (result)
			{
				if (checkThingInLua)
				{
					if (!luaMode.CallFunction<string, int, bool>("CheckThing", luaModeName, k))
						return false;
				}
				return true;
			}
			return false;
		}

		public void AddColliderToShow(ThingColliderData colliderData, g_emThingDir dir)
		{
			// A null collider clears the footprint, so CheckAllCollider falls back to checking the
			// single key.
			if (colliderData == null)
			{
				col = null;
				return;
			}
			else
			{
				col = new CollierData();
				col.Init(colliderData.GetGridsData(dir), colliderData.GetOffset(dir));
			}
		}

		public void SetLineStartThing(Thing startThing, int lineid)
		{
			MapRender.Instance.LineView.SetLineBegin(lineid, startThing);
			// The list is created on first use. Ids are appended without a duplicate check.
			linkLineIds = linkLineIds ?? new List<int>();
			linkLineIds.Add(lineid);
		}

		private void _SetHeadMsg(string msg, bool error = true)
		{
			// FairyGUI rich text: non-empty error messages are wrapped in a red font tag.
			if (error && !string.IsNullOrEmpty(msg))
				msg = "<font color=#FF0000>" + msg + "</font>";
			Wnd_GameMain.Instance.ChangeHeadMsg(msg);
		}

		private void SetHeadMsg(string msg, bool error = true)
		{
			// A positive headMsgState forces normal colour and a negative one forces red. Zero
			// leaves the colour to the hover result passed in.
			if (headMsgState > 0)
				error = false;
			else if (headMsgState < 0)
				error = true;
			_SetHeadMsg(msg, error);
		}

		public void SetHeadMsg(string msg, int nState = 0)
		{
			headMsg = msg;
			headMsgState = nState;
		}

		public void SetCheckMsg(string msg)
		{
			checkMsg = msg;
		}

		public void SetKeyCondition(string SelectTarget)
		{
			targetFlag = g_emMagicTarget.None;
			// Tags are '|'-separated enum names that are ORed together. For example, "Npc|InLight"
			// sets both bits and turns on CheckFog.
			string[] tags = SelectTarget.Split('|');
			foreach (string item in tags)
			{
				targetFlag |= GameUlt.String2Enum<g_emMagicTarget>(item);
			}
			CheckFog = (targetFlag & g_emMagicTarget.InLight) != g_emMagicTarget.None;
		}

		private void UpdateLineView(int key, bool canset)
		{
			if (linkLineIds == null)
				return;
			foreach (int id in linkLineIds)
			{
				MapRender.Instance.LineView.LinkTarget(UI_WorldLayer.Instance.MousePostion, id);
				MapRender.Instance.LineView.SetColor(canset ? Color.green : Color.red, id);
			}
		}

		public void ShowThingByName(g_emThingType type, string defName)
		{
			ShowThing(ThingMgr.Instance.GetDef(type, defName));
		}

		public void ShowThing(ThingDef def)
		{
			// The footprint always uses the Down direction. Only Item and Plant definitions get a
			// preview view; other types set the collider alone.
			this.def = def;
			if (def == null)
			{
				AddColliderToShow(null, g_emThingDir.Down);
				return;
			}
			AddColliderToShow(def.Collider, g_emThingDir.Down);
			switch (def.Type)
			{
				case g_emThingType.Item:
					var itemview = SwitchItemView<ItemView>();
					ThingViewInfo.SetMainSpr(itemview, def);
					break;
				case g_emThingType.Plant:
					var plantview = SwitchItemView<PlantView>();
					ThingViewInfo.SetMainSpr(plantview, def);
					break;
			}
		}

		public ThingDef GetDef()
		{
			return def;
		}

		private void UpdateDefView(ThingDef def, int key, bool canset)
		{
			if (def == null)
				return;
			switch (def.Type)
			{
				case g_emThingType.Item:
					UpdateView<ItemView>(def, key, canset);
					break;
				case g_emThingType.Plant:
					UpdateView<PlantView>(def, key, canset);
					break;
			}
		}

		/// <summary>
		/// Views are cached by prefab path, so each view type is created once per mode instance and
		/// then reused.
		/// </summary>
		T CreateIfNotExist<T>() where T : ThingViewBase
		{
			string path = ThingViewInfo.GetPath<T>();
			if (dicView.ContainsKey(path))
				return dicView[path] as T;
			GameObject go = ResourceLoader.Inst.NewGameObject(path);
			T item = go.GetComponent<T>();
			dicView[path] = item;
			return item;
		}

		T SwitchItemView<T>() where T : ThingViewBase
		{
			// Switching to a different view type hides the old view instead of destroying it.
			if (curThingView == null || !(curThingView is T))
			{
				if (curThingView != null)
				{
					curThingView.gameObject.SetActive(false);
				}
				curThingView = CreateIfNotExist<T>();
				curThingView.gameObject.SetActive(true);
			}
			return curThingView as T;
		}

		private void UpdateView<T>(ThingDef def, int key, bool canset) where T : ThingViewBase
		{
			if (curThingView == null)
				return;
			T v = curThingView as T;
			Map m = WorldMgr.Instance.curWorld.map;
			SpriteRenderer sr = ThingViewInfo.GetMainSpr(v);
			// Moves the preview view onto the hovered grid and tints its main sprite white when
			// placement passes or red when it fails.
			v.transform.position = m.World.Key2Position(key);
			if (canset)
				sr.color = Color.white;
			else
				sr.color = Color.red;
		}

		private bool CheckAllCollider(int key)
		{
			Vector3 comp = Vector3.zero;
			return CheckAllCollider(key, ref comp);
		}

		private bool CheckAllCollider(int key, ref Vector3 CheckPos)
		{
			// The preview tile layer is cleared on every call, so only the latest footprint stays
			// drawn.
			MapRender.Instance.CleanTileData(g_emTileMapType.BuildingShowUI);
			bool canset = true;
			if (col == null)
			{
				canset &= CheckKey(key, ref CheckPos);
			}
			else
			{
				List<int> l = col.GetObstacle(key);
				if (l == null)
				{
					canset &= CheckKey(key, ref CheckPos);
				}
				else
				{
					Color colTile = new Color(0, 1, 0, 0.8f);
					Color colTileException = Color.red;
					Vector3 findPos = Vector3.zero;
					// Every obstacle grid must pass (canset is ANDed). Each grid is painted green
					// or red with style 2.
					for (int i = 0; i < l.Count; i++)
					{
						int k = l[i];
						bool check = CheckKey(k, ref findPos);
						canset &= check;

						MapRender.Instance.SetTileData(g_emTileMapType.BuildingShowUI, k, 0, 2, g_emThingDir.Down, check ? colTile : colTileException);
					}
					// Workspace grids are painted with style 3 but do not affect the result.
					// findPos is local, so these checks never move the marker.
					foreach (Vector2 offset in col.Workspaces)
					{
						int k = col.GetKey(key, offset);
						bool check = CheckKey(k, ref findPos);

						MapRender.Instance.SetTileData(g_emTileMapType.BuildingShowUI, k, 0, 3, g_emThingDir.Down, check ? colTile : colTileException);
					}
				}
			}
			return canset;
		}

		/// <summary>
		/// Clears plants under the same grids that CheckAllCollider uses: the whole footprint and
		/// workspaces when a collider is set, otherwise just key k.
		/// </summary>
		public void RemoveAllColLowPlant(int k)
		{
			if (col == null)
			{
				RemovePlantToPlantLz(k);
				return;
			}
			List<int> n = col.GetObstacle(k);
			if (n == null)
			{
				RemovePlantToPlantLz(k);
				return;
			}
			for (int i = 0; i < n.Count; i++)
			{
				int b = n[i];
				RemovePlantToPlantLz(b);
			}
			foreach (Vector2 offset in col.Workspaces)
			{
				int b = col.GetKey(k, offset);
				RemovePlantToPlantLz(b);
			}
		}

		private void RemovePlantToPlantLz(int k)
		{
			Map m = WorldMgr.Instance.curWorld.map;
			PlantThing p = m.Things.GetThingAtGrid(k, g_emThingType.Plant) as PlantThing;
			if (p == null)
				return;
			// Mine and HighPlant kinds, and plants with bLingPlant set, are left in place.
			switch (p.def.Plant.Kind)
			{
				case g_emPlantKind.Mine:
				case g_emPlantKind.HighPlant:
					return;
			}
			if (p.bLingPlant)
				return;
			ThingMgr.Instance.RemoveThing(p, false, false);
		}
		private static GLuaTable luaMode;

		class ThingViewInfo
		{
			/// <summary>
			/// The generic holders are filled only when this non-generic class is first used. That
			/// happens through its static helpers, so the per-type data is ready before any of them
			/// reads it. View types other than these three keep null path and delegates.
			/// </summary>
			static ThingViewInfo()
			{
				ThingViewInfo<BuildingView>.path = "Building/BuildingTemplate";
				ThingViewInfo<BuildingView>.v2ms = (v) => v.Spr;
				ThingViewInfo<BuildingView>.setTex = (v, def) => { };

				ThingViewInfo<ItemView>.path = "Item/ItemTemplate";
				ThingViewInfo<ItemView>.v2ms = (v) => v.MainSpr;
				ThingViewInfo<ItemView>.setTex = (v, def) =>
				{
					v.MainSpr.sprite = RenderPool.Instance.GetSprite(def.TexPath);
				};

				ThingViewInfo<PlantView>.path = "Plant/PlantTemplate";
				ThingViewInfo<PlantView>.v2ms = (v) => v.MainSpr;
				ThingViewInfo<PlantView>.setTex = (v, def) =>
				{
					SpriteRenderer sr = v.MainSpr;
					sr.sprite = RenderPool.Instance.GetSprite(def.TexPath);
					sr.sharedMaterial = RenderPool.Instance.GetPlantMat(def.TexPath, def.Name);
					var area = sr.sprite.rect;
					// Only HighPlant sprites are raised. For example, a sprite 128 high gives off
					// = 57.6, so the local y is 57.6/64/2 = 0.45.
					float off = area.height * 0.45f;
					if (def.Plant.Kind != g_emPlantKind.HighPlant)
					{
						off = 0;
					}
					sr.transform.localPosition = new Vector3(0f, off / 64 / 2, -0.5f);
					v.SetScale(def.Plant.VisualSizeMin);
				};
			}

			public static string GetPath<T>() where T : ThingViewBase
			{
				return ThingViewInfo<T>.path;
			}

			public static SpriteRenderer GetMainSpr<T>(T t) where T : ThingViewBase
			{
				return ThingViewInfo<T>.v2ms(t);
			}

			public static void SetMainSpr<T>(T t, ThingDef def) where T : ThingViewBase
			{
				ThingViewInfo<T>.setTex(t, def);
			}
		}
		/// <summary>
		/// Holds per view type T its prefab path, its main-sprite accessor and its texture setter.
		/// </summary>
		class ThingViewInfo<T> where T : ThingViewBase
		{
			public static string path;
			public static Func<T, SpriteRenderer> v2ms;
			public static Action<T, ThingDef> setTex;
		}

		private int lastkey;
		private string luaModeName;
		private g_emMagicTarget targetFlag;
		private bool CheckFog;
		private bool checkThingInLua;
		private Dictionary<string, ThingViewBase> dicView = new Dictionary<string, ThingViewBase>();
		private CollierData col;
		List<int> linkLineIds;

		ThingDef def;
		ThingViewBase curThingView;
		string headMsg;
		int headMsgState;
		string checkMsg;
		GameObject SelectObj;
	}
}
