using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// The label over a thing or an area on the map (its name, a progress bar, its needs). In the game
/// it follows the thing on screen; here it is a stand-in that keeps its UI_ThingHUD component with
/// the name and position of what it marks, shown or hidden, and draws nothing itself.
/// </summary>
public class ThingHUD
{
    public Thing thing { get; private set; }
    public AreaBase area { get; private set; }
    public UI_ThingHUD UI { get; private set; }

    /// <summary>Where on the map the label sits.</summary>
    public Vector3 Pos { get; private set; }

    public ThingHUD(Thing t, AreaBase a)
    {
        thing = t;
        area = a;
        UI = UI_ThingHUD.CreateInstance();
        Update();
    }

    /// <summary>Whether what it marks is there to be labelled.</summary>
    public bool CheckShow()
    {
        if (thing != null)
        {
            return thing.IsValid && thing.AtG && !thing.IsHide;
        }
        return area != null && area.m_lisGrids.Count > 0;
    }

    public void Show()
    {
        if (UI != null)
        {
            UI.visible = true;
        }
    }

    public void Hide()
    {
        if (UI != null)
        {
            UI.visible = false;
        }
    }

    /// <summary>Takes the name and place of what it marks again.</summary>
    public void Update()
    {
        if (thing != null)
        {
            Pos = thing.ViewPos;
            if (UI != null)
            {
                UI.title = thing.GetName();
            }
        }
        else if (area != null)
        {
            if (area.m_lisGrids.Count > 0)
            {
                Pos = GridMgr.Inst.Grid2Pos(area.m_lisGrids[0]);
            }
            if (UI != null)
            {
                UI.title = area.Name;
            }
        }
    }

    public void Dispose()
    {
        if (UI != null)
        {
            UI.Dispose();
            UI = null;
        }
    }
}
