using Steamworks;
using UnityEngine;

/// <summary>
/// The game's hold on Steam: made on first use, kept across scenes, starts SteamAPI once and runs
/// its callbacks every frame, so workshop call results arrive on the main loop.
/// </summary>
public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;

    private bool m_bInitialized;

    public static SteamManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                new GameObject("SteamManager").AddComponent<SteamManager>();
            }
            return s_instance;
        }
    }

    /// <summary>Starts Steam on first use; true when it is running.</summary>
    public static bool Initialized
    {
        get { return Instance.m_bInitialized; }
    }

    /// <summary>True when Steam was started in this run; asking does not start it.</summary>
    public static bool IsVaild
    {
        get { return s_instance != null && s_instance.m_bInitialized; }
    }

    private void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed.");
            return;
        }
        SteamUserStats.RequestCurrentStats();
    }

    private void OnDestroy()
    {
        if (s_instance != this)
        {
            return;
        }
        s_instance = null;
        if (m_bInitialized)
        {
            SteamAPI.Shutdown();
        }
    }

    private void Update()
    {
        if (m_bInitialized)
        {
            SteamAPI.RunCallbacks();
        }
    }

    public void UnlockAchievement(string id)
    {
        if (!m_bInitialized || string.IsNullOrEmpty(id))
        {
            return;
        }
        SteamUserStats.SetAchievement(id);
        SteamUserStats.StoreStats();
    }

    public bool GetAchievement(string id)
    {
        bool achieved = false;
        if (m_bInitialized && !string.IsNullOrEmpty(id))
        {
            SteamUserStats.GetAchievement(id, out achieved);
        }
        return achieved;
    }

    /// <summary>Clears every achievement of this user.</summary>
    public void CleanAllAchievement()
    {
        if (m_bInitialized)
        {
            SteamUserStats.ResetAllStats(true);
        }
    }
}
