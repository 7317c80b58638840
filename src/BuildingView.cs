/*
 * Draws a building thing on the map, either as a sprite on Spr or, when its definition has a tile
 * ID, as tiles painted into MapRender layers at the building's map key. OnInit binds the Building
 * and clears the sprites, Enter picks the tile layer and base color and paints the first look, and
 * ChangeState repaints for each construction state while creating build animations, ruins, light
 * and fog vision. The fields maincolor, colorfix and layer are set by Enter and ChangeState and
 * read by the room, fire, fengshui, alpha and ResetColor recolors. OnUpdate advances build
 * progress and eases alpha, and Leave clears the tiles before destroying the object.
 */
using System.Collections.Generic;
using UnityEngine;
using FoW;
using XiaWorld;

public class BuildingView : ThingViewBase
{
    /// <summary>
    /// May be null, so most members check it first; when it has no sprite, the building is drawn
    /// only through map tiles.
    /// </summary>
    public SpriteRenderer Spr;
    public SpriteRenderer Door;

    /// <summary>
    /// Created on the first TrunOnFogVision call; TrunOffFogVision disables it but keeps it, so it
    /// can be re-enabled later.
    /// </summary>
    private FogOfWarUnit fogUnit;

    public BuildingThing Building;
    public int ID;
    /// <summary>
    /// Holds one animator per occupied map cell from CreateBuildAni; DestoruAni destroys them and
    /// empties the list.
    /// </summary>
    private List<Animator> BuildAnis = new List<Animator>();
    /// <summary>
    /// Holds one ruin object per occupied cell from CreateRuins; RemoveRuins destroys them and
    /// empties the list.
    /// </summary>
    private List<GameObject> Ruins = new List<GameObject>();

    Color oldcolor;
    /// <summary>
    /// White counts as "no tint": Enter and SetAphla skip tile coloring when this is white.
    /// </summary>
    Color maincolor = Color.white;
    /// <summary>
    /// Chosen in Enter (PlantBuilding, roof or floor layer); every later tile recolor targets this
    /// layer.
    /// </summary>
    g_emTileMapType layer;
    /// <summary>
    /// Multiplies maincolor; EnterRoom sets it to 0.8, LeaveRoom to 1. Because the whole Color is
    /// scaled, alpha is scaled too, e.g. alpha 1 becomes 0.8.
    /// </summary>
    float colorfix = 1;
    /// <summary>
    /// Only the two-argument ChangeSpr sets this; RefushSpr rebuilds the material from it and does
    /// nothing while it is null.
    /// </summary>
    string lasttexname;

    public ElementAreaShow ElementArea;
    /// <summary>
    /// AvTarget is the wanted alpha set by ChangeAphla; AvCur is the value last applied and moves
    /// toward it in OnUpdate.
    /// </summary>
    float AvTarget;
    float AvCur;

    /// <summary>
    /// Resets sprites, texture name and colorfix, so nothing set before this call leaks into
    /// Enter's first paint.
    /// </summary>
    protected override void OnInit(Thing t)
    {
        Building = t as BuildingThing;
        ID = t.ID;
        maincolor = Color.white;
        if (Spr != null) Spr.sprite = null;
        if (Door != null) Door.sprite = null;
        lasttexname = null;
        colorfix = 1;
    }

    protected override void OnUpdate(float dt)
    {
        if (Building == null) return;
        // BuildPercentage is passed on as the animators' normalized time, so the build animation
        // tracks progress rather than playing freely.
        if (Building.BuildingState == g_emBuildingState.Building)
        {
            this.UpdateBuildAnis(Building.BuildPercentage);
        }
        // Fades a little each frame: Lerp covers dt*3 of the remaining gap, e.g. dt 0.02 moves 6%
        // of it. The gap shrinks but only closes exactly once dt*3 reaches 1 and Lerp clamps, so
        // SetAphla keeps running every frame until then.
        if (AvTarget != AvCur)
        {
            AvCur = Mathf.Lerp(AvCur, AvTarget, dt * 3);
            SetAphla(AvCur);
        }
    }

    /// <summary>
    /// Only records the target; OnUpdate fades toward it over frames, whereas SetAphla applies a
    /// value at once.
    /// </summary>
    public void ChangeAphla(float v)
    {
        AvTarget = v;
    }

    /// <summary>
    /// Sets alpha on Door and Spr when they show sprites. A building with no Spr sprite is
    /// tile-drawn, so alpha goes to the top and roof tiles instead, but only for room-making
    /// buildings with a tile ID and a non-white maincolor; the base layer is never touched here.
    /// </summary>
    public override void SetAphla(float v)
    {
        if (Door != null && Door.sprite != null)
        {
            var c0 = Door.color;
            c0.a = v;
            Door.color = c0;
        }
        if (Spr != null && Spr.sprite != null)
        {
            var c0 = Spr.color;
            c0.a = v;
            Spr.color = c0;
        }
        else
        {
            if (Building.def.TileID != 0 && maincolor != Color.white)
            {
                var c0 = maincolor * colorfix;
                c0.a = v;
                if (Building.def.Building.CanMakeRoom > 0)
                {
                    MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, 0, c0);
                    // The roof tile uses the stuff's roof color rather than maincolor, and its
                    // alpha is replaced by v.
                    var c1 = Building.StuffDef.Item.BeMaterial.ColorWhenBeRoof;
                    c1.a = v;
                    MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingRoof, Building.Key, 0, c1);
                }
            }
        }
    }

    public override void OnSelected(bool select)
    {
        if (Building.MoveFrom > 0)
        {
            if (select)
            {
                var t = ThingMgr.Instance.FindThingByID(Building.MoveFrom);
                if (t != null && t.AtG)
                {
                    var v = MapRender.Instance.LineView;
                    v.SetLine(new List<Vector3> { t.ViewPos, Building.ViewPos }, 995);
                }
            }
            else
            {
                MapRender.Instance.LineView.SetLine(995);
            }
        }
    }

    /// <summary>
    /// f is the normalized time for state "Building" on layer 0, e.g. 0.5 shows the midpoint of the
    /// animation.
    /// </summary>
    public void UpdateBuildAnis(float f)
    {
        // 填地 没建造动画
        if (!string.IsNullOrEmpty(Building.def.Building.FillTarrain)) return;

        foreach (var at in BuildAnis)
        {
            at.Play("Building", 0, f);
        }
    }

    /// <summary>
    /// Works in two modes. With an element source, it uses the source's realR and the building's
    /// ElementKind, returns if the kind is None, and places the area in world space at the
    /// building. Otherwise it previews from the arguments, parented to this view, with alpha 0.3
    /// and 0.7 of r, e.g. r 10 shows radius 7. Each call overwrites ElementArea, so pair it with
    /// CloseElementArea.
    /// </summary>
    public void ShowElementArea(float r = 0, g_emElementKind kind = g_emElementKind.None)
    {
        if (Building != null && Building.ElementSource != null)
        {
            r = Building.ElementSource.realR;
            kind = Building.ElementKind;
            if (kind == g_emElementKind.None) return;

            ElementArea = ResourceLoader.Inst.NewGameObject("ElementArea").GetComponent<ElementAreaShow>();
            ElementArea.transform.position = Building.ViewPos;
            ElementArea.Show(Building);
        }
        else
        {
            Color c1 = GameDefine.GetElementColor(kind);
            c1.a = 0.3f;

            ElementArea = ResourceLoader.Inst.NewGameObject("ElementArea").GetComponent<ElementAreaShow>();
            ElementArea.transform.SetParent(this.transform);
            ElementArea.transform.localPosition = Vector3.zero;
            ElementArea.Show(r * 0.7f, c1);
        }
    }

    /// <summary>
    /// Recycles the shown area and clears the reference, so calling this twice is harmless.
    /// </summary>
    public void CloseElementArea()
    {
        if (ElementArea != null)
        {
            ResourceLoader.Inst.Recycle(ElementArea.gameObject);
            ElementArea = null;
        }
    }

    /// <summary>
    /// True while the fengshui tint is shown; OnFire does nothing while it is set.
    /// </summary>
    bool bShowFengshui;
    public void ShowFengshui()
    {
        // Only player buildings at Working or a later state, compared by enum order, show
        // fengshui.
        if (!Building.IsPlayerThing || Building.BuildingState < g_emBuildingState.Working) return;
        if (Building.def.Building.NoFengshui > 0) return;
        bShowFengshui = true;
        // The FengShui value, cast to int, must be a valid index into FengshuiColors.
        var c1 = GameDefine.FengshuiColors[(int)Building.FengShui];
        if (Spr != null)
            Spr.color = c1;
        // Tile-drawn buildings get the tint on their base layer and, if room-making, on the top
        // layer too.
        if (Building.def.TileID != 0)
        {
            MapRender.Instance.SetTileColor(layer, Building.Key, 0, c1);
            if (Building.def.Building.CanMakeRoom > 0)
                MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, 0, c1);
        }
        if (ViewHelper != null)
        {
            ViewHelper.ShowFengshui();
        }
    }

    /// <summary>
    /// Restores maincolor without colorfix. bShowFengshui is cleared here, so OnFire tints again
    /// after this.
    /// </summary>
    public void CloseShowFengshui()
    {
        // Without this guard, a call without an earlier ShowFengshui would repaint maincolor over
        // any fire tint.
        if (!bShowFengshui) return;
        bShowFengshui = false;

        var c1 = maincolor;
        if (Spr != null)
            Spr.color = c1;
        if (Building.def.TileID != 0)
        {
            MapRender.Instance.SetTileColor(layer, Building.Key, 0, c1);
            if (Building.def.Building.CanMakeRoom > 0)
                MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, 0, c1);
        }
        if (ViewHelper != null)
        {
            ViewHelper.CloseShowFengshui();
        }
    }

    /// <summary>
    /// Tries the wood variant first. If either the given stuff or the building's stuff is Wood or
    /// WoodBlock (&amp;&amp; binds before ||) and RenderPool has a sprite named name+"_Wood", that
    /// name is returned with no direction suffix. Otherwise it appends a direction suffix, e.g. "x"
    /// with Left or Right gives "x_R", and None gives "x".
    /// </summary>
    public string GetBaseSprPath(string name, ThingDef stuff = null,
        g_emThingDir dir = g_emThingDir.None)
    {
        if (stuff != null && (stuff.Item.Lable == g_emItemLable.Wood || stuff.Item.Lable == g_emItemLable.WoodBlock)
            || (Building != null && Building.StuffDef != null &&
            (Building.StuffDef.Item.Lable == g_emItemLable.Wood
            || Building.StuffDef.Item.Lable == g_emItemLable.WoodBlock)))
        {
            string woodName = name + "_Wood";
            var sp = RenderPool.Instance.GetSprite(woodName);
            if (sp != null)
                return woodName;
        }
        string subix = string.Empty;
        switch (dir)
        {
            case g_emThingDir.Down:
                subix = "_F";
                break;
            case g_emThingDir.Up:
                subix = "_B";
                break;
            case g_emThingDir.Left:
            // Left and Right share the "_R" texture; ChangeSpr mirrors Right with flipX.
            case g_emThingDir.Right:
                subix = "_R";
                break;
            case g_emThingDir.None:
            default:
                break;
        }
        return name + subix;
    }

    public void SetPostion(Vector3 pos)
    {
        // z is the truncated y minus map size, e.g. y 5.3 and Size 100 give (int)(-94.8) = -94, so
        // rows further up get a larger z.
        pos.z = (int)(pos.y - Building.map.Size - 0.1);  //兼容气泡

        this.transform.position = pos;

        if (Spr != null)
        {
            // Shifts only the sprite child by the collider's render offset, so the view's root
            // position stays on the map key.
            Spr.transform.localPosition = Building.ColliderData.RenderOffset;
        }
    }
    /// <summary>
    /// Rebuilds the material for lasttexname with the room flag set when the building is in a room
    /// or its drive machine is driving.
    /// </summary>
    public void RefushSpr()
    {
        bool room = Building.AtRoom != null;
        if (Building.DriveMachine != null && Building.DriveMachine.Driving)
            room = true;
        if (Spr != null && !string.IsNullOrEmpty(lasttexname))
        {
            Spr.sharedMaterial = RenderPool.Instance.GetBuildingMat(lasttexname,
                Building.def.Name, Building.StuffDef != null ? Building.StuffDef.Name : null, room);
        }
        if (ViewHelper != null)
        {
            ViewHelper.RefushSpr();
        }
    }
    /// <summary>
    /// Takes the facing from the definition's orientation, or None if it has none, and resolves the
    /// path when fix is set. Right is drawn as the "_R" texture mirrored. lasttexname is stored
    /// even when Spr is null, so RefushSpr can use it later.
    /// </summary>
    public void ChangeSpr(string name, bool fix = true)
    {
        var dir = g_emThingDir.None;
        if (Building.def.Building.Orientation != null)
        {
            dir = Building.def.Building.GetViewDir(Building.Dir);
        }
        if (fix)
            name = GetBaseSprPath(name, null, dir);
        if (Spr != null)
        {
            Spr.sprite = RenderPool.Instance.GetSprite(name);
            Spr.sharedMaterial = RenderPool.Instance.GetBuildingMat(name,
                Building.def.Name, Building.StuffDef != null ? Building.StuffDef.Name : string.Empty, Building.AtRoom != null);
            Spr.flipX = (dir == g_emThingDir.Right);
        }

        lasttexname = name;
    }

    /// <summary>
    /// Takes the stuff, def name and room flag explicitly and works without a bound Building. The
    /// path is resolved with dir as passed, so None adds no suffix, while flipping falls back to
    /// Building.Dir. lasttexname is not updated.
    /// </summary>
    public void ChangeSpr(string name, ThingDef stuff, string defname, bool fix = true,
        bool room = false, g_emThingDir dir = g_emThingDir.None)
    {
        if (fix)
            name = GetBaseSprPath(name, stuff, dir);
        dir = (dir == g_emThingDir.None) ? (Building != null ? Building.Dir : g_emThingDir.None) : dir;
        if (Spr != null)
        {
            Spr.sprite = RenderPool.Instance.GetSprite(name);
            Spr.sharedMaterial = RenderPool.Instance.GetBuildingMat(name,
                defname, stuff != null ? stuff.Name : null, room);
            Spr.flipX = (dir == g_emThingDir.Right);
        }
    }

    /// <summary>
    /// false hides the Door overlay. true shows the door-roof overlay for door buildings; for other
    /// buildings it writes an edge tile, -44 or -37 chosen by the roof def's SpringFlag.
    /// </summary>
    public void OnShowRoof(bool v)
    {
        if (!v)
        {
            Door.gameObject.SetActive(false);
        }
        else
        {
            var def = ThingMgr.Instance.GetDef(g_emThingType.Building, Building.RoofDef);
            if (Building.def.Building.IsDoor > 0)
            {
                Door.gameObject.SetActive(true);
                // Without a RoofStuff the Door keeps whatever color it had.
                if (!string.IsNullOrEmpty(Building.RoofStuff))
                {
                    Door.color = (def != null && def.Building.SpringFlag > 0) ? GameUlt.HtmlString2Color("#FF7563FF") : ThingMgr.Instance.GetDef(g_emThingType.Item, Building.RoofStuff).Item.BeMaterial.ColorWhenBeRoof;
                }
                // Facing Right picks sprite "a" at y 0.6; every other facing picks "b" at y 0.74.
                if (Building.Dir == g_emThingDir.Right)
                {
                    Door.sprite = RenderPool.Instance.GetSprite("res/Sprs/buildingnew/building_wa1a");
                    Door.transform.localPosition = new Vector3(0, 0.6f, -1.3f);
                }
                else
                {
                    Door.sprite = RenderPool.Instance.GetSprite("res/Sprs/buildingnew/building_wa1b");
                    Door.transform.localPosition = new Vector3(0, 0.74f, -1.3f);
                }
            }
            else
            {
                MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingEdge, Building.Key, 0,
                  (def != null && def.Building.SpringFlag > 0) ? -44 : -37, g_emThingDir.Down);
            }
          
        }
    }
    /// <summary>
    /// Only doors change sorting: facing Right they sort on "PlantHigh", otherwise on "Building".
    /// </summary>
    public void Rot(g_emThingDir dir)
    {
        if (Building.def.Building.IsDoor > 0 && Spr != null)
        {
            if (dir == g_emThingDir.Right)
                Spr.sortingLayerName = "PlantHigh";
            else
                Spr.sortingLayerName = "Building";
        }
    }

    /// <summary>
    /// First loads the definition's texture, tint and scale into Spr. Then it picks the layer:
    /// PlantBuilding by default, the roof layer for roofs, and Floor for floors, which wins if both
    /// flags are set. A definition that inherits its stuff's tile can swap in the stuff's tile ID
    /// and main color.
    /// </summary>
    public void Enter()
    {
        if (!string.IsNullOrEmpty(Building.def.TexPath))
        {
            ChangeSpr(Building.def.TexPath, true);

            if (Building.def.Color != Color.white && Spr != null)
                Spr.color = Building.def.Color * colorfix;
            if (Spr != null)
                Spr.transform.localScale = Vector3.one * Building.def.TexScale;
        }
        layer = g_emTileMapType.PlantBuilding;
        if (Building.def.Building.IsRoof > 0)
            layer = g_emTileMapType.PlantBuildingRoof;
        if (Building.def.Building.IsFloor > 0)
            layer = g_emTileMapType.Floor;
        int tileid = Building.def.TileID;
        maincolor = Building.def.Color;
        if (tileid != 0 && Building.def.Building.BeMade.InheritStuffTileID != 0 && Building.StuffDef != null)
        {
            if (Building.StuffDef.Item.BeMaterial.BuildingTileIDWhenBeMain != 0)
            {
                tileid = Building.StuffDef.Item.BeMaterial.BuildingTileIDWhenBeMain;
                maincolor = Building.StuffDef.Item.BeMaterial.ColorWhenBeMain;
            }
        }
        // Tile drawing replaces the sprite, so Spr is cleared; destroyed buildings skip tiles
        // because ChangeState shows ruins for them.
        if (tileid != 0 && Building.BuildingState != g_emBuildingState.Destroied)
        {
            if (Spr != null) Spr.sprite = null;
            MapRender.Instance.SetTileData(layer, Building.Key, 0, tileid, g_emThingDir.Down);
            if (Building.def.Building.CanMakeRoom > 0)
            {
                MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingTop, Building.Key, 0, tileid, g_emThingDir.Down);
                var def = ThingMgr.Instance.GetDef(g_emThingType.Building, Building.RoofDef);
                MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingEdge, Building.Key, 0,
                     (def != null && def.Building.SpringFlag > 0) ? -44 : -37, g_emThingDir.Down);
            }
            // Tiles are left at their default color when maincolor is white.
            if (maincolor != Color.white)
            {
                MapRender.Instance.SetTileColor(layer, Building.Key, 0, maincolor * colorfix);
                if (Building.def.Building.CanMakeRoom > 0)
                    MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, 0, maincolor * colorfix);
            }
        }
        // Set after painting, so these only affect later recolors; roof wins over floor, and
        // StuffDef must be set for either.
        if (Building.def.Building.IsFloor > 0)
            maincolor = Building.StuffDef.Item.BeMaterial.ColorWhenBeFloor;
        if (Building.def.Building.IsRoof > 0)
            maincolor = Building.StuffDef.Item.BeMaterial.ColorWhenBeRoof;
    }

    /// <summary>
    /// Clears the tiles at LastRenderKey; the base layer of roof and floor buildings is left as it
    /// is. Building is read by every step above, so it is nulled only afterwards, which also makes
    /// OnUpdate return early.
    /// </summary>
    public void Leave()
    {
        if (Building.def.TileID != 0)
        {
            if (Building.def.Building.CanMakeRoom > 0)
            {
                MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingTop, Building.Key, Building.LastRenderKey, 0, g_emThingDir.Down);
                MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, Building.LastRenderKey, Color.white);
                MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingEdge, Building.Key, 0, 0, g_emThingDir.Down);
            }
            if (Building.def.Building.IsRoof == 0 && Building.def.Building.IsFloor == 0)
            {
                MapRender.Instance.SetTileData(layer, Building.Key, Building.LastRenderKey, 0, g_emThingDir.Down);
                MapRender.Instance.SetTileColor(layer, Building.Key, Building.LastRenderKey, Color.white);
            }
        }
        Building = null;
        ResourceLoader.Destroy(this.gameObject);
        // With wait 0 the animators are destroyed without playing "Finish".
        DestoruAni(0);
        RemoveRuins();
    }
    /// <summary>
    /// With a positive wait, each animator plays "Finish" and the wait goes to
    /// ResourceLoader.Destroy, so the state has time to show; ChangeState uses 0.5.
    /// </summary>
    public void DestoruAni(float wait = 0)
    {
        foreach (var at in BuildAnis)
        {
            if (wait > 0)
                at.Play("Finish");
            ResourceLoader.Destroy(at.gameObject, wait);
        }
        BuildAnis.Clear();
    }

    /// <summary>
    /// With a positive VisionRadius, it creates the FogUnit prefab once with Once set, that radius
    /// and this view as parent. Later calls re-enable it and set Drawed to 1 but keep the first
    /// radius. With no radius, an existing unit is destroyed.
    /// </summary>
    public void TrunOnFogVision()
    {
        if (Building.def.VisionRadius > 0)
        {
            if (fogUnit == null)
            {
                fogUnit = ((GameObject)GameObject.Instantiate(Resources.Load("FogUnit"))).GetComponent<FogOfWarUnit>();
                fogUnit.Once = true;
                fogUnit.radius = Building.def.VisionRadius;
                fogUnit.transform.SetParent(this.transform);
                fogUnit.transform.localPosition = Vector3.zero;
            }
            else
            {
                fogUnit.enabled = true;
                fogUnit.Drawed = 1;
            }
        }
        else if (fogUnit != null)
        {
            GameObject.Destroy(fogUnit.gameObject);
            fogUnit = null;
        }
    }

    public void TrunOffFogVision()
    {
        // Clears the unit's light shape before disabling it.
        if (fogUnit != null)
        {
            FogOfWar.current.CleanLightSharp(fogUnit);
            fogUnit.enabled = false;
        }
    }

    /// <summary>
    /// While the building is picked up, it gives no fog vision and has no move line.
    /// </summary>
    protected override void OnPickUp()
    {
        TrunOffFogVision();
        if (Building.MoveFrom > 0 && Building.IsSelected)
        {
            MapRender.Instance.LineView.SetLine(995);
        }
    }
    /// <summary>
    /// ChangeSpr sets lasttexname first, so the RefushSpr that follows builds the driving material;
    /// with Driving true it uses the room material.
    /// </summary>
    public void OnDriveBegin()
    {
        if (Building.def.Building.Drive != null && !string.IsNullOrEmpty(Building.def.Building.Drive.DrivingTexPath))
        {
            ChangeSpr(Building.def.Building.Drive.DrivingTexPath, true);
        }

        RefushSpr();
    }
    public void OnDriveEnd()
    {
        // Restores TexPath only when a driving texture was swapped in; RefushSpr still runs either
        // way.
        if (Building.def.Building.Drive != null && !string.IsNullOrEmpty(Building.def.Building.Drive.DrivingTexPath))
        {
            ChangeSpr(Building.def.TexPath, true);
        }

        RefushSpr();
    }
    public void OnWorkFinished(bool b)
    {
        if (ViewHelper != null)
        {
            ViewHelper.OnWorkFinished(b);
        }
    }
    public void OnWorkBegin()
    {
        if (!string.IsNullOrEmpty(Building.def.Building.WorkTexPath))
        {
            ChangeSpr(Building.def.Building.WorkTexPath, true);
        }

        if (ViewHelper != null)
        {
            ViewHelper.OnWorkBegin();
        }

    }
    /// <summary>
    /// Switches back only if a work texture was used, taking the path from GetTexPath(-1).
    /// </summary>
    public void OnWorkEnd()
    {
        if (!string.IsNullOrEmpty(Building.def.Building.WorkTexPath))
        {
            ChangeSpr(Building.def.GetTexPath(-1), true);
        }

        if (ViewHelper != null)
        {
            ViewHelper.OnWorkEnd();
        }
    }

    /// <summary>
    /// Alpha is forced back to 1 because colorfix would scale it too, e.g. white becomes (0.8, 0.8,
    /// 0.8, 1). Only Spr is recolored here; tiles keep their color until a later recolor.
    /// </summary>
    public void EnterRoom()
    {
        colorfix = 0.8f;
        Color c = maincolor * colorfix;
        c.a = 1;
        if (Spr != null)
            Spr.color = c;
    }
    /// <summary>
    /// maincolor*1 keeps maincolor's own alpha.
    /// </summary>
    public void LeaveRoom()
    {
        colorfix = 1.0f;
        if (Spr != null)
            Spr.color = maincolor * colorfix;
    }
    public void RemoveRuins()
    {
        if (Ruins.Count > 0)
        {
            foreach (var obj in Ruins)
            {
                GameObject.Destroy(obj);
            }
            Ruins.Clear();
        }
    }
    /// <summary>
    /// Places one ruin on each occupied cell, or on the building key when there are none. Seeding
    /// with the building ID gives the same sprite choice every time this building becomes ruins. A
    /// building that died by fire shows the fire color; otherwise it shows its stuff's main color.
    /// Ruins take the view's z.
    /// </summary>
    public void CreateRuins()
    {
        var ob = Building.ColliderData.GetObstacle(Building.Key);
        if (ob.Count == 0) ob.Add(Building.Key);
        World.SetRandomSeed(Building.ID);
        foreach (var k in ob)
        {
            var t = Object.Instantiate(Resources.Load("BuildingRuins")) as GameObject;
            var sp = t.GetComponent<SpriteRenderer>();
            bool wood = false;
            if (Building.StuffDef.Item.Lable == g_emItemLable.Wood
                || Building.StuffDef.Item.Lable == g_emItemLable.WoodBlock)
                wood = true;
            // 根据Wood状态决定随机纹理5-8或1-5
            sp.sprite = RenderPool.Instance.GetSprite(string.Format("res/Sprs/building_broken/building_posunjianzhu0{0}",
                World.RandomRange(wood ? 5 : 1, wood ? 8 : 5)));
            if (Building.DieSource == g_emDamageSource.Fire)
                sp.color = GameDefine.FireColor;
            else
                sp.color = Building.StuffDef.Item.BeMaterial.ColorWhenBeMain;

            var pos = World.Instance.Key2Position(k);
            pos.z = this.transform.position.z;
            t.transform.position = pos;

            Ruins.Add(t);
        }
    }
    /// <summary>
    /// Creates the animators only once; if they already exist, they are replayed from "idle".
    /// </summary>
    public void CreateBuildAni()
    {
        // 填地 没建造动画
        if (!string.IsNullOrEmpty(Building.def.Building.FillTarrain)) return;

        if (BuildAnis.Count == 0)
        {
            var ob = Building.ColliderData.GetObstacle(Building.Key);
            // 占用区为0时 强制将该key加入占用区
            if (ob.Count == 0) ob.Add(Building.Key);
            foreach (var k in ob)
            {
                var t = Object.Instantiate(Resources.Load("BuildAni")) as GameObject;

                // Raised 0.4 above the cell, and z uses +0.1, e.g. y 5.4 with Size 100 gives
                // (int)(-94.5) = -94.
                var pos = World.Instance.Key2Position(k) + new Vector3(0, 0.4f, 0);
                pos.z = (int)(pos.y - Building.map.Size + 0.1f);
                t.transform.position = pos;

                Animator at = t.GetComponent<Animator>();
                BuildAnis.Add(at);
            }
        }
        else
        {
            foreach (var at in BuildAnis)
            {
                at.Play("idle");
            }
        }
    }
    /// <summary>
    /// Existing animators are set back to "idle", or created if there are none.
    /// </summary>
    public void BuildFailed()
    {
        CreateBuildAni();
    }
    /// <summary>
    /// Recolors Spr and the tiles with maincolor*colorfix, leaving out the fire and fengshui tints.
    /// </summary>
    public void ResetColor()
    {
        if (Spr != null)
            Spr.color = maincolor * colorfix;
        if (Building.def.TileID > 0)
        {
            var c1 = maincolor * colorfix;
            MapRender.Instance.SetTileColor(layer, Building.Key, 0, c1);
            if (Building.def.Building.CanMakeRoom > 0)
                MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, 0, c1);
        }
    }
    /// <summary>
    /// Blends from the fire color toward the base color by Hp/MaxHp, e.g. a ratio of 0.25 gives 75%
    /// fire color. It is skipped while fengshui is shown.
    /// </summary>
    public void OnFire()
    {
        if (bShowFengshui) return;

        if (Spr != null)
            Spr.color = Color.Lerp(GameDefine.FireColor, maincolor * colorfix, (Building.Hp / Building.MaxHp));
        if (Building.def.TileID != 0)
        {
            var c1 = Color.Lerp(GameDefine.FireColor, maincolor * colorfix, (Building.Hp / Building.MaxHp));
            MapRender.Instance.SetTileColor(layer, Building.Key, 0, c1);
            if (Building.def.Building.CanMakeRoom > 0)
                MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, 0, c1);
        }

        if (ViewHelper != null)
        {
            ViewHelper.OnFire();
        }
    }
    /// <summary>
    /// Drops the HUD from finished buildings that have no products and no produce kind.
    /// </summary>
    public void ChangeState(g_emBuildingState state)
    {
        // 修改删除已经建造完成的建筑刷新界面产品状态标识
        if (state >= g_emBuildingState.Working)
        {
            if (Building.def.Building.Produces == null
                || Building.def.Building.Produces.Count == 0)
            {
                if (Building.def.Building.ProduceKind == g_emProduceKind.None)
                {
                    if (hud != null)
                    {
                        Wnd_GameMain.Instance.RemoveHUD(hud);
                        hud = null;
                    }
                }
            }
        }
        // Sets the state alpha: 0.4 for WaitMats and 0.2 for others, until Working or None below
        // restores maincolor, or white when NoColour is set.
        var c1 = maincolor;
        if (state == g_emBuildingState.WaitMats)
        {
            RemoveRuins();
            c1.a = 0.4f;
        }
        else
            c1.a = 0.2f;
        if (state == g_emBuildingState.WaitingMats)
        {
            RemoveRuins();
            CreateBuildAni();
        }
        else if (state == g_emBuildingState.Working || state == g_emBuildingState.None)
        {
            DestoruAni(0.5f);
            c1 = maincolor;
            if (Building.def.Building.NoColour > 0)
                c1 = Color.white;
            TrunOnLight();
            TrunOnFogVision();
        }
        // Returns before tiles and ViewHelper, so a destroyed building shows only its ruins.
        if (state == g_emBuildingState.Destroied)
        {
            DestoruAni();
            CreateRuins();
            if (Spr != null) Spr.sprite = null;
            return;
        }
        if (Building.def.TileID != 0 || Building.def.Building.IsFloor > 0)
        {
            int tileid = Building.def.TileID;
            // Floors take their tile from the terrain definition named by FloorDefName.
            if (Building.def.Building.IsFloor > 0) tileid = TerrainMgr.Instance.GetTerraniDef(Building.def.Building.FloorDefName).TiledID;
            MapRender.Instance.SetTileColor(layer, Building.Key, 0, c1);
            // Reached only in Working or None with a maincolor of alpha 0, and then this
            // building's tiles are removed.
            if (c1.a == 0)
            {
                MapRender.Instance.SetTileData(layer, Building.Key, 0, 0, g_emThingDir.Down);
                if (Building.def.Building.CanMakeRoom > 0)
                {
                    MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingTop, Building.Key, 0, 0, g_emThingDir.Down);
                    MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingEdge, Building.Key, 0, 0, g_emThingDir.Down);
                }
            }
            else
            {
                if (tileid != 0 && Building.def.Building.BeMade.InheritStuffTileID > 0
                    && Building.StuffDef != null && Building.StuffDef.Item.BeMaterial.BuildingTileIDWhenBeMain != 0)
                {
                    tileid = Building.StuffDef.Item.BeMaterial.BuildingTileIDWhenBeMain;
                    // Changes maincolor after c1 was already taken, so only later recolors use the
                    // stuff color.
                    maincolor = Building.StuffDef.Item.BeMaterial.ColorWhenBeMain;
                }
                // Unlike Enter, this writes the base tile with the building's own facing.
                MapRender.Instance.SetTileData(layer, Building.Key, 0, tileid, Building.Dir);
                if (Building.def.Building.CanMakeRoom > 0)
                {
                    MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingTop, Building.Key, 0, tileid, g_emThingDir.Down);
                    var def = ThingMgr.Instance.GetDef(g_emThingType.Building, Building.RoofDef);
                    MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingEdge, Building.Key, 0,
                        (def != null && def.Building.SpringFlag > 0) ? -44 : -37, g_emThingDir.Down);
                }
            }
            if (Building.def.Building.CanMakeRoom > 0)
                MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, 0, c1);
        }
        else if (Spr != null && Spr.sprite == null && !string.IsNullOrEmpty(Building.def.TexPath))
        {
            ChangeSpr(Building.def.TexPath, true);
            Rot(Building.Dir);
            if (Building.def.Color != Color.white)
                Spr.color = Building.def.Color * colorfix;

            Spr.transform.localScale = Vector3.one * Building.def.TexScale;
        }
        // Scales the whole color, alpha included, e.g. 0.2 becomes 0.16 inside a room.
        if (Spr != null && Spr.sprite != null)
            Spr.color = c1 * colorfix;

        if (ViewHelper != null)
        {
            ViewHelper.ChangeState(state);
        }
    }
}
