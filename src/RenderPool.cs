using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XiaWorld.SaveLoad;

/// <summary>
/// The shared art of the map's views: sprites and textures by path, the materials of buildings
/// and plants, the shadow, flying-object and fabao-trail materials, the texture character
/// portraits are rendered into, the command icons over grids, and the look of the weather on
/// them (snow on buildings, plants and roofs, wind and falling leaves). In the game these feed
/// the renderers; here it is a stand-in that loads and caches them and holds those values, and
/// draws nothing. It makes itself on first use.
/// </summary>
public class RenderPool : MonoBehaviour
{
    static RenderPool s_instance;

    public static RenderPool Instance
    {
        get
        {
            if (s_instance == null)
            {
                new GameObject("RenderPool").AddComponent<RenderPool>();
            }
            return s_instance;
        }
    }

    public Material ShadowMat;
    public Material FlyObjMat;
    public Material[] FabaoTrailMats;
    public RenderTexture NpcViewTex;

    /// <summary>How much snow lies on buildings, plants and roofs (0..1).</summary>
    public float BuildingSnow { get; private set; }
    public float PlantSnow { get; private set; }
    public float RoofSnow { get; private set; }
    public float PlantWind { get; private set; }
    public float PlantLeaf { get; private set; }

    readonly Dictionary<string, Sprite> m_mapSprites = new Dictionary<string, Sprite>();
    readonly Dictionary<string, Texture2D> m_mapTextures = new Dictionary<string, Texture2D>();
    readonly Dictionary<string, Material> m_mapMaterials = new Dictionary<string, Material>();
    readonly Dictionary<int, string> m_mapUIIcons = new Dictionary<int, string>();

    void Awake()
    {
        s_instance = this;
        ShadowMat = new Material(Shader.Find("Sprites/Shadow"));
        FlyObjMat = new Material(Shader.Find("Sprites/FlyObj"));
        FabaoTrailMats = new Material[6];
        for (int i = 0; i < FabaoTrailMats.Length; i++)
        {
            FabaoTrailMats[i] = new Material(Shader.Find("Trail/Fabao"));
        }
        NpcViewTex = new RenderTexture(256, 256, 16);
    }

    void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    public Sprite GetSprite(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        Sprite spr;
        if (!m_mapSprites.TryGetValue(path, out spr))
        {
            spr = Resources.Load<Sprite>(path);
            m_mapSprites[path] = spr;
        }
        return spr;
    }

    /// <summary>The texture at path, or null when there is none.</summary>
    public Texture2D GetTexture2D(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        Texture2D tex;
        if (!m_mapTextures.TryGetValue(path, out tex))
        {
            tex = Resources.Load<Texture2D>(path);
            m_mapTextures[path] = tex;
        }
        return tex;
    }

    Material GetMaterial(string key, string texPath)
    {
        Material mat;
        if (!m_mapMaterials.TryGetValue(key, out mat))
        {
            mat = new Material(Shader.Find("Sprites/Default"));
            mat.mainTexture = GetTexture2D(texPath);
            m_mapMaterials[key] = mat;
        }
        return mat;
    }

    /// <summary>The material of a building's sprite, one per texture, building, stuff and indoors or not.</summary>
    public Material GetBuildingMat(string texName, string defName, string stuffName, bool room)
    {
        return GetMaterial(string.Format("B|{0}|{1}|{2}|{3}", texName, defName, stuffName, room), texName);
    }

    public Material GetPlantMat(string texPath, string defName)
    {
        return GetMaterial(string.Format("P|{0}|{1}", texPath, defName), texPath);
    }

    /// <summary>Shows the command icon over the grid.</summary>
    public void AddUIIcon(int key, string icon)
    {
        m_mapUIIcons[key] = icon;
    }

    public void RemoveALLUIIcon()
    {
        m_mapUIIcons.Clear();
    }

    public void AddBuildingSnow(float v)
    {
        BuildingSnow = Mathf.Clamp01(BuildingSnow + v);
    }

    public void AddPlantSnow(float v)
    {
        PlantSnow = Mathf.Clamp01(PlantSnow + v);
    }

    public void AddRoofSnow(float v)
    {
        RoofSnow = Mathf.Clamp01(RoofSnow + v);
    }

    public void SetPlantWind(float v)
    {
        PlantWind = v;
    }

    /// <summary>How much of the plants' leaves show (0..1); now skips any fading.</summary>
    public void SetPlantLeaf(float v, bool now = false)
    {
        PlantLeaf = Mathf.Clamp01(v);
    }

    /// <summary>The weather's look on the views is not part of the save here.</summary>
    public void Save(SL_World data)
    {
    }

    public void Load(SL_World data)
    {
    }

    public void AfterLoad(SL_World data)
    {
        m_mapUIIcons.Clear();
    }

    /// <summary>Lets go of the cached art with the world.</summary>
    public void Destroy()
    {
        m_mapSprites.Clear();
        m_mapTextures.Clear();
        m_mapMaterials.Clear();
        m_mapUIIcons.Clear();
        BuildingSnow = 0f;
        PlantSnow = 0f;
        RoofSnow = 0f;
    }
}
