using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld.Magic;

namespace XiaWorld
{
	public class UILogicMode_MagicCommand : UILogicMode_SelectThingsBase
	{
		public UILogicMode_MagicCommand()
		{
			Mode = g_emUILogicMode.MagicCommand;
		}

		public override void OnModeEnter(params object[] objs)
		{
			base.OnModeEnter(objs);
			magicname = (string)objs[0];
			bind = (Thing)objs[1];
			magic = PracticeMgr.Instance.GetMagicDef(magicname);
			
			// Magics that target a Point select grids instead of things.
			SelectThing = !magic.CheckTarget(g_emMagicTarget.Point);
			SelectMode = magic.SelectMode;
			CheckFog = magic.CheckTarget(g_emMagicTarget.InLight);
			MagicClass = PracticeMgr.Instance.GetMagicClass(magicname);
			CheckMapVaild = true;
			MaxArea = magic.MaxArea;
			MainManager.Instance.Pause(true);
			Wnd_GameMain.Instance.BeginHeadMsg(magic.TargetDesc);
			// Self magics need no pick: the caster's own position and key are clicked right away.
			if(magic.SelectMode == g_emSelectMode.Self)
				OnClickMap(bind.Pos, bind.Key, 0);
		}

		private void SetHeadMsg(string msg, bool error = true)
		{
			if (error && !string.IsNullOrEmpty(msg))
				msg = "<font color=#FF0000>" + msg + "</font>";
			Wnd_GameMain.Instance.ChangeHeadMsg(msg);
		}

		public override void OnClickMap(Vector3 v, int key, int bnt)
		{
			if (IsDraging || bnt != 0)
				return;
			if (CheckMapVaild && !bpf.CheckKeyVaild(key))
				return;
			bool did = false;
			if (SelectThing)
			{
				// Target type picks the lookup. None checks the bare grid, Npc uses colliders
				// under the clicked point, and other types take the thing stored at the grid.
				var t = GetThingType();
				if (t == g_emThingType.None)
				{
					if (DoCheckThing(key, null))
					{
						did = true;
						Apply2Thing(key, null);
					}
				}
				else if (t == g_emThingType.Npc)
				{
					// Several Npcs can overlap at a point. The first selectable one that passes
					// the check receives the magic.
					Collider2D[] _refNpcCol = Physics2D.OverlapPointAll(v, 1024);
					foreach (var refNpcCol in _refNpcCol)
					{
						if (refNpcCol != null)
						{
							var npcView = refNpcCol.GetComponentInParent<NpcView>();
							var selectNpc = npcView.npc;
							if (selectNpc.IsSelectAble && DoCheckThing(key, selectNpc))
							{
								did = true;
								Apply2Thing(key, selectNpc);
								break;
							}
						}
					}
				}
				else
				{
					Thing tng = bpf.Things.GetThingAtGrid(key, GetThingType());
					if (tng != null && tng.IsValid && DoCheckThing(key, tng))
					{
						did = true;
						Apply2Thing(key, tng);
					}
				}
			}
			else if (DoCheckThing(key, null))
			{
				did = true;
				Apply2Thing(key, null);
			}
		}

		public override void OnModeStep(int key, float dt)
		{
			Thing self = bind;
			Npc actor = self as Npc;
			MapRender.Instance.LineView.SetLineBegin(999, self);
			if (SelectObj == null)
			{
				SelectObj = UnityEngine.Object.Instantiate(Resources.Load("SelectObj")) as GameObject;
			}
			SelectObj.SetActive(false);
			bool canset = false;
			g_emThingType t = GetThingType();
			Thing selectThing = null;
			SetHeadMsg(null);
			// With the InLight rule on, a dark grid selects nothing, so canset stays false.
			if (!CheckFog || !World.Instance.map.IsInDark(key, true))
			{
				if (t == g_emThingType.Npc)
				{
					Collider2D[] _refNpcCol = Physics2D.OverlapPointAll(UI_WorldLayer.Instance.MousePostion, 1024);
					foreach (var refNpcCol in _refNpcCol)
					{
						if (refNpcCol != null)
						{
							var npcView = refNpcCol.GetComponentInParent<NpcView>();
							var selectNpc = npcView.npc;
							if (selectNpc.IsSelectAble)
							{
								selectThing = selectNpc;
								canset = CheckThing(key, selectThing);
								if (canset)
								{
									break;
								}
							}
						}
					}
				}
				else if (GridMgr.Inst.KeyVaild(key))
				{
					selectThing = World.Instance.map.Things.GetThingAtGrid(key, t);
					canset = CheckThing(key, selectThing);
				}
			}

			// Item and Npc targets stay highlighted even when they fail the check, as long as a
			// visible thing is there. The line then still turns red.
			if ((canset || t == g_emThingType.Item || t == g_emThingType.Npc) && selectThing != null && !selectThing.IsHide)
			{
				MapRender.Instance.LineView.LinkTarget(selectThing, 999);
				SelectObj.transform.position = selectThing.Pos;
				SelectObj.SetActive(true);
			}
			else
			{
				MapRender.Instance.LineView.LinkTarget(UI_WorldLayer.Instance.MousePostion, 999);
				// For thing-targeting magics, having no thing under the cursor always counts as a
				// failure. Point magics keep the CheckThing result.
				if (t != g_emThingType.None)
					canset = false;
			}

			MapRender.Instance.LineView.SetColor(canset ? Color.green : Color.red, 999);
			SetHeadMsg(magic.TargetDesc, !canset);
		}

		public override void OnModeLeave()
		{
			Wnd_GameMain.Instance.EndHeadMsg();

			MapRender.Instance.LineView.SetLine(999);
			if (SelectObj != null)
				SelectObj.SetActive(false);

			MainManager.Instance.Play(0, true);
			base.OnModeLeave();
		}

		protected override void Apply2Thing(int key, Thing t)
		{
			// Only modes up to Single apply on click. Area modes apply in OnDragEnd instead.
			if (magic.SelectMode <= g_emSelectMode.Single)
			{
				if (t != null)
					DidApply(new List<int> { t.ID }, true);
				else
					DidApply(new List<int> { key }, false);
				OnApplyFinish(true);
			}
		}

		protected override void OnApplyFinish(bool did)
		{
			if (did)
				UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select);
		}

		public override void OnDragEnd(Vector3 pos, int key, int bnt)
		{
			if (Wnd_TipMouse.Instance != null)
				Wnd_TipMouse.Instance.Hide();
			if (bnt == 0)
			{
				MapCamera.Instance.DrawRectBegin = null;
			}
			// Drag ends matter only for area select modes that were actually dragging.
			if (!IsDraging || SelectMode <= g_emSelectMode.Single)
			{
				return;
			}
			RenderPool.Instance.RemoveALLUIIcon();
			IsDraging = false;
			MapRender.Instance.CleanTileData(g_emTileMapType.SelectUI);

			Vector3 end = pos + new Vector3(0.5f, 0.5f, 0);
			int[] beginXY = GridMgr.Inst.Key2P(beginkey);
			int endkey = GridMgr.Inst.Pos2Grid(end, true);
			int[] endXY = GridMgr.Inst.Key2P(endkey);

			List<int> lastg = LastGrid;
			List<int> can = new List<int>();
			List<int> canid = new List<int>();
			bool did = false;
			for (int i = 0; i < lastg.Count; i++)
			{
				int k = lastg[i];
				if (CheckMapVaild && !bpf.CheckKeyVaild(k))
					continue;
				if (SelectThing)
				{
					var t = GetThingType();
					if (t == g_emThingType.None)
					{
						if (DoCheckThing(k, null))
						{
							did = true;
							can.Add(k);
						}
					}
					else
					{
						Thing tng = bpf.Things.GetThingAtGrid(k, GetThingType());
						if (tng != null && tng.IsValid && DoCheckThing(k, tng))
						{
							did = true;
							can.Add(k);
							canid.Add(tng.ID);
						}
					}
				}
				else if (DoCheckThing(k, null))
				{
					did = true;
					can.Add(k);
				}
			}
			// Thing ids win whenever any were collected. Otherwise the passing grid keys are
			// applied with isthing false.
			if (canid.Count > 0)
			{
				DidApply(canid, true);
			}
			else
			{
				DidApply(can, false);
			}
			OnApplyFinish(did);
		}

		private void DidApply(List<int> keys, bool isthing)
		{
			// An Npc caster receives a queued MagicNormal command carrying the targets. Any other
			// bound thing runs a fresh magic instance at once: enter, leave, then destroy.
			if (bind.ThingType == g_emThingType.Npc)
			{
				bind.AddCommand("MagicNormal", new object[] { keys, isthing, magicname }) .WorkParam3= magicname;
			}
			else
			{
				var magicClass = PracticeMgr.Instance.NewMagicClass(magicname);
				magicClass.Set("bind", bind);
				magicClass.MagicEnter(keys, isthing);
				magicClass.MagicLeave(true);
				magicClass.Destory();
				magicClass = null;
			}
		}

		protected override bool CheckThing(int key, Thing t)
		{
			// Each enabled target rule can reject on its own. The key passes only after all of
			// them and the magic script's TargetCheck.
			Map m = World.Instance.map;
			if (t != null)
			{
				if (t.IsHide || !t.IsSelectAble)
					return false;
			}
			if (magic.CheckTarget(g_emMagicTarget.Walkable) && !m.CheckGridWalkAble(key))
			{
				return false;
			}

			if (magic.CheckTarget(g_emMagicTarget.PlayerThing))
			{
				if (t == null)
					return false;
				if (!t.IsPlayerThing)
				{
					return false;
				}
			}

			if (magic.CheckTarget(g_emMagicTarget.NoBuilding) && m.Things.GetThingAtGrid(key, g_emThingType.Building) != null)
			{
				return false;
			}

			if (magic.CheckTarget(g_emMagicTarget.NoItem) && m.Things.GetThingAtGrid(key, g_emThingType.Item) != null)
			{
				return false;
			}

			if (magic.CheckTarget(g_emMagicTarget.NoPlant) && m.Things.GetThingAtGrid(key, g_emThingType.Plant) != null)
			{
				return false;
			}

			if (magic.CheckTarget(g_emMagicTarget.Npc))
			{
				if (t == null)
					return false;
				if ((t as Npc).HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC))
					return false;
				if ((t as Npc).HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTBEMAGIC))
					return false;
				if ((t as Npc).HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck) || (t as Npc).HasSpecialFlag(g_emNpcSpecailFlag.MapExploring))
					return false;

			}

			if (magic.CheckTarget(g_emMagicTarget.Item))
			{
				if (t == null)
					return false;
				// Only a negative FreeCount rejects an item here.
				if ((t as ItemThing).FreeCount < 0)
					return false;
			}

			if (magic.CheckTarget(g_emMagicTarget.Building))
			{
				if (t == null)
					return false;
				if ((t as BuildingThing).BuildingState <= g_emBuildingState.Invalid)
					return false;
			}

			if (magic.CheckTarget(g_emMagicTarget.PathFind))
			{
				if (m.CheckPath(bind, key, g_emPathEndMode.OnPos) <= 0)
					return false;
			}

			// The shared MagicClass is given bind and magic only for this one TargetCheck. Both
			// are cleared afterwards, so it holds no references between checks.
			MagicClass.Set("bind", bind);
			MagicClass.Set("magic", magic);
			bool canset = MagicClass.TargetCheck(key, t);
			MagicClass.Set<object>("bind", null);
			MagicClass.Set<object>("magic", null);
			return canset;
		}

		protected override g_emThingType GetThingType()
		{
			// When several thing targets are set, the first match wins in the order Npc, Building,
			// Item, Plant. For example, Npc|Item selects Npcs.
			if (magic.CheckTarget(g_emMagicTarget.Npc))
			{
				return g_emThingType.Npc;
			}
			if (magic.CheckTarget(g_emMagicTarget.Building))
			{
				return g_emThingType.Building;
			}
			if (magic.CheckTarget(g_emMagicTarget.Item))
			{
				return g_emThingType.Item;
			}
			if (magic.CheckTarget(g_emMagicTarget.Plant))
			{
				return g_emThingType.Plant;
			}
			return g_emThingType.None;
		}

		string magicname;
		MagicDef magic;
		XiaWorld.Magic.MagicBase MagicClass;
		Thing bind;

		GameObject SelectObj;
	}
}
