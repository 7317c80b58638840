using FoW;
using UnityEngine;
using XiaWorld;

/// <summary>
/// The camera over the map: where it looks, the thing it follows, the selection rectangle being
/// dragged, the grid mask, the screen effect and shakes. In the game it moves the cameras; here it
/// is a stand-in that holds all that (moving its own transform and main camera, so screen
/// positions work) and draws nothing. It carries the fog of war and makes itself on first use.
/// </summary>
public class MapCamera : MonoBehaviour
{
    static MapCamera s_instance;

    public static MapCamera Instance
    {
        get
        {
            if (s_instance == null)
            {
                new GameObject("MapCamera").AddComponent<MapCamera>();
            }
            return s_instance;
        }
    }

    public Camera MainCamera;

    /// <summary>Where the mouse went down for a selection rectangle, null when none is being dragged.</summary>
    public Vector3? DrawRectBegin;

    /// <summary>Set while the camera must not be moved by the player.</summary>
    public bool NoFix;

    /// <summary>The thing the camera follows, or null.</summary>
    public Thing LockThing { get; private set; }

    public bool GridMaskShown { get; private set; }
    public Vector3 GridMaskPos { get; private set; }
    public int CameraEffect { get; private set; }
    public bool CamerasOpen { get; private set; }

    /// <summary>The shake going on: seconds left and strength.</summary>
    public float ShakeTime { get; private set; }
    public float ShakePower { get; private set; }

    void Awake()
    {
        s_instance = this;
        MainCamera = gameObject.AddComponent<Camera>();
        gameObject.AddComponent<FogOfWar>();
    }

    void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    void Update()
    {
        if (LockThing != null)
        {
            if (!LockThing.IsValid)
            {
                LockThing = null;
            }
            else
            {
                LookPos(LockThing.Pos);
            }
        }
        if (ShakeTime > 0f)
        {
            ShakeTime = Mathf.Max(0f, ShakeTime - Time.deltaTime);
        }
    }

    /// <summary>Looks at the point (keeping the camera's own depth).</summary>
    public void LookPos(Vector3 pos)
    {
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
    }

    public void LookKey(int key)
    {
        LookPos(GridMgr.Inst.Grid2Pos(key));
    }

    /// <summary>Follows the thing (null: stops following).</summary>
    public void LockAtThing(Thing thing)
    {
        LockThing = thing;
        if (thing != null)
        {
            LookPos(thing.Pos);
        }
    }

    /// <summary>Whether the point is on the screen.</summary>
    public bool InScreen(Vector3 pos)
    {
        Vector3 s = MainCamera.WorldToScreenPoint(pos);
        return s.x >= 0f && s.y >= 0f && s.x <= Screen.width && s.y <= Screen.height;
    }

    public void ShowGridMask(bool show)
    {
        GridMaskShown = show;
    }

    public void SetGridMaskPos(Vector3 pos)
    {
        GridMaskPos = pos;
    }

    /// <summary>The screen effect by its index in the settings (0: none).</summary>
    public void ChangeCameraEffect(int index)
    {
        CameraEffect = index;
    }

    public void OpenCameras()
    {
        CamerasOpen = true;
        MainCamera.enabled = true;
    }

    public void CloseCamaeras()
    {
        CamerasOpen = false;
        MainCamera.enabled = false;
    }

    public void ShakeCamera(float time, float power)
    {
        ShakeTime = time;
        ShakePower = power;
    }
}
