using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using DigitalRuby.WeatherMaker;
using FoW;
using UnityEngine;
using XiaWorld;

/// <summary>
/// The map's view: the tile layers (terrain, floors, buildings, areas, obstacles, UI marks), the
/// fog of war, the weather effects, the lights and colours of the day, shadows, the mini map, the
/// painting canvas and the lines drawn between things. In the game it draws all that; here it is
/// a stand-in that holds what is set on it (each layer keeps its tiles and colours) so the
/// game's calls work, and draws nothing. It makes itself on first use.
/// </summary>
public class MapRender : MonoBehaviour
{
    /// <summary>A tile as set on a layer: its tile id, facing and colour.</summary>
    public struct TileData
    {
        public int TileID;
        public g_emThingDir Dir;
        public Color? Color;
    }

    /// <summary>The light a lamp or fire gives (a view object the thing's view carries).</summary>
    public class LightHelper : MonoBehaviour
    {
        public Thing thing;
        public float Range;
        public Color Color;
        public float Value;
    }

    /// <summary>The shadows things cast on grids: per grid, each caster's size.</summary>
    public class ShadowView
    {
        readonly Dictionary<int, Dictionary<int, Vector2>> m_mapShadows = new Dictionary<int, Dictionary<int, Vector2>>();

        public void AddGridShadow(int key, int id, float width, float height)
        {
            Dictionary<int, Vector2> casters;
            if (!m_mapShadows.TryGetValue(key, out casters))
            {
                casters = new Dictionary<int, Vector2>();
                m_mapShadows[key] = casters;
            }
            casters[id] = new Vector2(width, height);
        }

        public void RemoveGridShadow(int key, int id)
        {
            Dictionary<int, Vector2> casters;
            if (m_mapShadows.TryGetValue(key, out casters))
            {
                casters.Remove(id);
                if (casters.Count == 0)
                {
                    m_mapShadows.Remove(key);
                }
            }
        }
    }

    /// <summary>The canvas a charm is painted on (Wnd_FuPatinter).</summary>
    public class PaintCanvas : MonoBehaviour
    {
        readonly Dictionary<string, Texture2D> m_mapTextures = new Dictionary<string, Texture2D>();

        /// <summary>Whether anything has been painted since the last reset.</summary>
        public bool Painted;

        /// <summary>How many times the painting was saved.</summary>
        public int SaveCount { get; private set; }

        public void ResetPaint()
        {
            m_mapTextures.Clear();
            Painted = false;
        }

        public void Save()
        {
            SaveCount++;
        }

        /// <summary>The canvas texture of that name, blank until painted on.</summary>
        public Texture2D GetPaintMainTexture(string name)
        {
            Texture2D tex;
            if (!m_mapTextures.TryGetValue(name, out tex))
            {
                tex = new Texture2D(256, 256);
                m_mapTextures[name] = tex;
            }
            return tex;
        }
    }

    /// <summary>
    /// The mouse brush that paints on the canvas while enabled: while the left button is down, a
    /// dot of the canvas's "Painter" texture under the pointer (the screen laid over the texture).
    /// </summary>
    public class MousePaint : MonoBehaviour
    {
        void Update()
        {
            if (!Input.GetMouseButton(0))
            {
                return;
            }
            PaintCanvas canvas = GetComponent<PaintCanvas>();
            Texture2D tex = canvas.GetPaintMainTexture("Painter");
            Vector3 p = Input.mousePosition;
            int x = (int)(p.x / Screen.width * tex.width);
            int y = (int)(p.y / Screen.height * tex.height);
            for (int i = -2; i <= 2; i++)
            {
                for (int j = -2; j <= 2; j++)
                {
                    tex.SetPixel(x + i, y + j, Color.black);
                }
            }
            canvas.Painted = true;
        }
    }

    static MapRender s_instance;

    public static MapRender Instance
    {
        get
        {
            if (s_instance == null)
            {
                new GameObject("MapRender").AddComponent<MapRender>();
            }
            return s_instance;
        }
    }

    public FogOfWar Fog;
    public WeatherMakerScript WeatherMaker;
    public LineView LineView;
    public MiniMapRender MiniMap;
    public ShadowView Shadow = new ShadowView();
    public PaintCanvas PaintPanel;
    public MousePaint MousePainter;
    public Renderer PainRender;
    public Camera SkyCamera;
    public Light SunLight;
    public Light ShadowLight;
    public Light MouseLight;
    public GameObject Tilemaps;
    public GameObject ThingRoot;

    public Color MorningColor = new Color(1f, 0.85f, 0.7f);
    public Color NoonColor = Color.white;
    public Color NoonColorBak = Color.white;
    public Color NoonTargetColor = Color.white;
    public Color NightColor = new Color(0.35f, 0.4f, 0.6f);

    /// <summary>The biome the map was made with, and its size in grids.</summary>
    public BiomeDef Biome { get; private set; }
    public int Size { get; private set; }

    /// <summary>How many cranes fly over the map (AddXianHe).</summary>
    public int XianHeCount { get; private set; }

    /// <summary>How many lightning strikes were shown.</summary>
    public int StrikeCount { get; private set; }

    readonly Dictionary<g_emTileMapType, Tilemap> m_mapTilemaps = new Dictionary<g_emTileMapType, Tilemap>();
    readonly Dictionary<g_emTileMapType, Dictionary<int, TileData>> m_mapTiles = new Dictionary<g_emTileMapType, Dictionary<int, TileData>>();
    readonly Dictionary<int, TerrainDef> m_mapTerrain = new Dictionary<int, TerrainDef>();
    Texture2D m_texLing;

    void Awake()
    {
        s_instance = this;
        // The fog of war lives on the map's camera.
        Fog = MapCamera.Instance.gameObject.GetComponent<FogOfWar>();
        WeatherMaker = gameObject.AddComponent<WeatherMakerScript>();
        LineView = gameObject.AddComponent<LineView>();
        MiniMap = gameObject.AddComponent<MiniMapRender>();
        PaintPanel = new GameObject("PaintPanel").AddComponent<PaintCanvas>();
        PaintPanel.transform.SetParent(transform);
        MousePainter = PaintPanel.gameObject.AddComponent<MousePaint>();
        MousePainter.enabled = false;
        PainRender = PaintPanel.gameObject.AddComponent<MeshRenderer>();
        SkyCamera = new GameObject("SkyCamera").AddComponent<Camera>();
        SkyCamera.transform.SetParent(transform);
        SunLight = new GameObject("SunLight").AddComponent<Light>();
        SunLight.transform.SetParent(transform);
        ShadowLight = new GameObject("ShadowLight").AddComponent<Light>();
        ShadowLight.transform.SetParent(transform);
        MouseLight = new GameObject("MouseLight").AddComponent<Light>();
        MouseLight.transform.SetParent(transform);
        Tilemaps = new GameObject("Tilemaps");
        Tilemaps.transform.SetParent(transform);
        ThingRoot = new GameObject("ThingRoot");
        ThingRoot.transform.SetParent(transform);
        foreach (g_emTileMapType type in System.Enum.GetValues(typeof(g_emTileMapType)))
        {
            Tilemap map = new GameObject(type.ToString()).AddComponent<Tilemap>();
            map.transform.SetParent(Tilemaps.transform);
            m_mapTilemaps[type] = map;
            m_mapTiles[type] = new Dictionary<int, TileData>();
        }
    }

    void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    /// <summary>Makes the view ready for a map of that biome and size: every layer empty.</summary>
    public void Init(BiomeDef biome, int size)
    {
        Biome = biome;
        Size = size;
        foreach (g_emTileMapType type in m_mapTiles.Keys)
        {
            CleanTileData(type);
        }
        m_mapTerrain.Clear();
        m_texLing = new Texture2D(Mathf.Max(1, size), Mathf.Max(1, size));
        XianHeCount = 0;
    }

    /// <summary>Ends the view with the world.</summary>
    public void Destroy()
    {
        Object.Destroy(gameObject);
        s_instance = null;
    }

    public Tilemap GetTilemap(g_emTileMapType type)
    {
        return m_mapTilemaps[type];
    }

    static void Grid(int key, out int x, out int y)
    {
        x = 0;
        y = 0;
        if (GridMgr.Inst != null)
        {
            GridMgr.Inst.Key2P(key, out x, out y);
        }
    }

    /// <summary>
    /// Puts tile tileID (0 clears it) at key on the layer, after clearing what was drawn at
    /// lastKey when the thing has moved (0: nothing to clear).
    /// </summary>
    public void SetTileData(g_emTileMapType type, int key, int lastKey, int tileID, g_emThingDir dir, Color? color = null)
    {
        Dictionary<int, TileData> tiles = m_mapTiles[type];
        if (lastKey != 0 && lastKey != key)
        {
            tiles.Remove(lastKey);
        }
        if (tileID == 0)
        {
            tiles.Remove(key);
            return;
        }
        tiles[key] = new TileData { TileID = tileID, Dir = dir, Color = color };
        if (color.HasValue)
        {
            SetTileColor(type, key, 0, color.Value);
        }
    }

    public void SetTileColor(g_emTileMapType type, int key, int lastKey, Color color)
    {
        int x, y;
        if (lastKey != 0 && lastKey != key)
        {
            Grid(lastKey, out x, out y);
            m_mapTilemaps[type].SetTileColor(x, y, Color.white);
        }
        Grid(key, out x, out y);
        m_mapTilemaps[type].SetTileColor(x, y, color);
    }

    public void CleanTileData(g_emTileMapType type)
    {
        m_mapTiles[type].Clear();
        m_mapTilemaps[type].ClearMap();
    }

    /// <summary>Draws the whole terrain of the map.</summary>
    public void DrawTerrain(Map map, TerrainData terrain)
    {
        m_mapTerrain.Clear();
        for (int key = 0; key < map.Size * map.Size; key++)
        {
            TerrainDef def = terrain.GetTerrain(key);
            if (def != null)
            {
                m_mapTerrain[key] = def;
            }
        }
    }

    /// <summary>Draws one grid's terrain (with its brush, blending into its neighbours unless sameLayer).</summary>
    public void DrawTerrain(int key, TerrainDef def, bool refresh, int brush, bool sameLayer)
    {
        m_mapTerrain[key] = def;
    }

    public void ClearTerrain(int key, int layer)
    {
        m_mapTerrain.Remove(key);
        SetTileData(layer <= 1 ? g_emTileMapType.TerrainUnder : g_emTileMapType.TerrainTop, key, 0, 0, g_emThingDir.Down);
    }

    public void RemoveFloor(int key)
    {
        SetTileData(g_emTileMapType.Floor, key, 0, 0, g_emThingDir.Down);
        SetTileData(g_emTileMapType.FloorEdge, key, 0, 0, g_emThingDir.Down);
    }

    /// <summary>The texture the spiritual energy layer shows (one pixel a grid).</summary>
    public Texture2D GetLingTex()
    {
        if (m_texLing == null)
        {
            m_texLing = new Texture2D(Mathf.Max(1, Size), Mathf.Max(1, Size));
        }
        return m_texLing;
    }

    public void UpdateLingTex()
    {
        GetLingTex().Apply();
    }

    public LightHelper CreateLight(float range, Color color, float value)
    {
        LightHelper helper = new GameObject("Light").AddComponent<LightHelper>();
        helper.Range = range;
        helper.Color = color;
        helper.Value = value;
        return helper;
    }

    /// <summary>A lightning strike from one point to another.</summary>
    public void Strike(Vector3? from, Vector3 to, float width = 1f, float complex = 0.2f, bool sound = true)
    {
        StrikeCount++;
    }

    /// <summary>A lightning strike from the sky onto grid key.</summary>
    public void Strike(int key, float width = 1f, float complex = 0.2f)
    {
        StrikeCount++;
    }

    public void AddXianHe()
    {
        XianHeCount++;
    }
}
