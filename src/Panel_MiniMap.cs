using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// The minimap in the corner of the game screen: a marker per npc on the map (the player's, the
/// enemies and the others told apart by the marker's Mode) and the camera's place; a click on the
/// map moves the camera there.
/// </summary>
public class Panel_MiniMap : Panel_Base
{
    /// <summary>Seconds between two updates of the markers.</summary>
    const float UpdateTime = 0.5f;

    private UI_MiniMap Panel;

    private readonly Dictionary<int, UI_mini_npc> Markers = new Dictionary<int, UI_mini_npc>();

    private float wait;

    public Panel_MiniMap(UI_MiniMap p)
    {
        Panel = p;
        Panel.onClick.Add(OnClickMap);
    }

    /// <summary>Takes the marker of npc id off the map (it died, left or was removed).</summary>
    public void RemoveNpc(int id)
    {
        UI_mini_npc marker;
        if (Markers.TryGetValue(id, out marker))
        {
            Markers.Remove(id);
            Panel.RemoveChild(marker, true);
        }
    }

    public override void OnUpdate(float dt)
    {
        wait -= dt;
        if (wait > 0f)
            return;
        wait = UpdateTime;
        if (World.Instance == null || World.Instance.map == null || GridMgr.Inst.Size <= 0)
            return;
        var seen = new HashSet<int>();
        foreach (Npc npc in World.Instance.map.Things.m_lisNpcs)
        {
            if (npc == null || npc.IsDeath)
                continue;
            seen.Add(npc.ID);
            UI_mini_npc marker;
            if (!Markers.TryGetValue(npc.ID, out marker))
            {
                marker = UI_mini_npc.CreateInstance();
                marker.touchable = false;
                Panel.AddChild(marker);
                Markers[npc.ID] = marker;
            }
            marker.m_Mode.selectedIndex = npc.IsPlayerThing ? 0 : (npc.IsEnemyThing ? 1 : 2);
            Vector2 p = Map2Panel(npc.Pos);
            marker.SetXY(p.x, p.y);
        }
        var gone = new List<int>();
        foreach (int id in Markers.Keys)
        {
            if (!seen.Contains(id))
                gone.Add(id);
        }
        foreach (int id in gone)
            RemoveNpc(id);
        if (MapCamera.Instance != null)
        {
            Vector2 c = Map2Panel(MapCamera.Instance.transform.position);
            Panel.m_camera.SetXY(c.x - Panel.m_camera.width / 2f, c.y - Panel.m_camera.height / 2f);
        }
    }

    /// <summary>A world point as a point on the minimap; the map's y grows upwards, the panel's downwards.</summary>
    Vector2 Map2Panel(Vector3 pos)
    {
        float size = GridMgr.Inst.Size;
        return new Vector2(pos.x / size * Panel.width, (1f - pos.y / size) * Panel.height);
    }

    void OnClickMap(EventContext context)
    {
        if (MapCamera.Instance == null || GridMgr.Inst.Size <= 0)
            return;
        // The click is in screen coordinates; the panel's place on screen is the sum of its and
        // its parents' places.
        Vector2 local = new Vector2(context.inputEvent.x, context.inputEvent.y);
        for (GObject o = Panel; o != null; o = o.parent)
            local -= new Vector2(o.x, o.y);
        float size = GridMgr.Inst.Size;
        MapCamera.Instance.LookPos(new Vector3(local.x / Panel.width * size, (1f - local.y / Panel.height) * size, 0f));
    }
}
