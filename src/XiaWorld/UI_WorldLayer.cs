using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld
{
	/// <summary>
	/// Binds WorldLayer, the touch layer that lies over the map under every window. It knows the
	/// world point and the grid under the mouse, and hands clicks and drags on the map to
	/// UILogicMgr, recording each for replays. The world's code reads it from the XiaWorld
	/// namespace, so it is made by its URL rather than by package and name.
	/// </summary>
	public class UI_WorldLayer : GComponent
	{
		public const string URL = "ui://0xrxw6g7wl0yer";

		/// <summary>The layer of the world being shown; null while no world is.</summary>
		public static UI_WorldLayer Instance { get; private set; }

		bool dragging;

		public static UI_WorldLayer CreateInstance()
		{
			return (UI_WorldLayer)UIPackage.CreateObjectFromURL(URL);
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			Instance = this;
			onClick.Add(context => OnMouse(g_emMouseOnMap.OnMapClick, 0));
			onRightClick.Add(context => OnMouse(g_emMouseOnMap.OnMapClick, 1));
			onDragStart.Add(context =>
			{
				dragging = true;
				OnMouse(g_emMouseOnMap.OnMapDragBegin, context.inputEvent.button);
			});
			onDragMove.Add(context =>
			{
				if (dragging)
					OnMouse(g_emMouseOnMap.OnMapDraging, context.inputEvent.button);
			});
			onDragEnd.Add(context =>
			{
				dragging = false;
				OnMouse(g_emMouseOnMap.OnMapDragEnd, context.inputEvent.button);
			});
		}

		/// <summary>The world point under the mouse, on the map's plane (z 0).</summary>
		public Vector3 MousePostion
		{
			get
			{
				Camera cam = MapCamera.Instance != null ? MapCamera.Instance.MainCamera : Camera.main;
				if (cam == null)
					return Vector3.zero;
				Vector3 pos = cam.ScreenToWorldPoint(Input.mousePosition);
				pos.z = 0f;
				return pos;
			}
		}

		/// <summary>The grid key under the mouse, clamped into the map.</summary>
		public int MouseGridKey
		{
			get
			{
				return GridMgr.Inst.Pos2Grid(MousePostion, true);
			}
		}

		void OnMouse(g_emMouseOnMap act, int bnt)
		{
			Vector3 pos = MousePostion;
			int key = MouseGridKey;
			ReplayMgr.Instance.RecordCMD(new ReplayCommandMouseOnMap(act, pos, key, bnt));
			switch (act)
			{
				case g_emMouseOnMap.OnMapClick: UILogicMgr.Instance.OnMapClick(pos, key, bnt); break;
				case g_emMouseOnMap.OnMapDragBegin: UILogicMgr.Instance.OnMapDragBegin(pos, key, bnt); break;
				case g_emMouseOnMap.OnMapDraging: UILogicMgr.Instance.OnMapDraging(pos, key, bnt); break;
				case g_emMouseOnMap.OnMapDragEnd: UILogicMgr.Instance.OnMapDragEnd(pos, key, bnt); break;
			}
		}

		public override void Dispose()
		{
			if (Instance == this)
				Instance = null;
			base.Dispose();
		}
	}
}
