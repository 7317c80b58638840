using rail;
using UnityEngine;

/// <summary>
/// The game's hold on WeGame (rail): made on first use, kept across scenes, starts the platform
/// once and fires its events every frame; also the player's achievements there.
/// </summary>
public class RailManager : MonoBehaviour
{
    private static RailManager s_instance;

    private bool m_bInitialized;

    private IRailPlayerAchievement m_achievement;

    public static RailManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                new GameObject("RailManager").AddComponent<RailManager>();
            }
            return s_instance;
        }
    }

    /// <summary>Starts the platform on first use; true when it is running.</summary>
    public static bool Initialized
    {
        get { return Instance.m_bInitialized; }
    }

    /// <summary>True when the platform was started in this run; asking does not start it.</summary>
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
        m_bInitialized = rail_api.RailInitialize();
        if (!m_bInitialized)
        {
            Debug.LogError("RailInitialize failed");
            return;
        }
        IRailFactory factory = rail_api.RailFactory();
        m_achievement = factory.RailAchievementHelper().CreatePlayerAchievement(factory.RailPlayer().GetRailID());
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
            rail_api.RailFinalize();
        }
    }

    private void Update()
    {
        if (m_bInitialized)
        {
            rail_api.RailFireEvents();
        }
    }

    public void RegisterCallback(RAILEventID id, RailEventCallBackHandler handler)
    {
        RailCallBackHelper.Instance.RegisterCallback(id, handler);
    }

    public void UnregisterCallback(RAILEventID id, RailEventCallBackHandler handler)
    {
        RailCallBackHelper.Instance.UnregisterCallback(id, handler);
    }

    public void UnlockAchievement(string name)
    {
        if (m_achievement == null || string.IsNullOrEmpty(name))
        {
            return;
        }
        m_achievement.MakeAchievement(name);
        m_achievement.AsyncStoreAchievement(string.Empty);
    }

    /// <summary>The state last received by UpdateAchievement.</summary>
    public bool CheckAchievement(string name)
    {
        bool achieved = false;
        if (m_achievement != null)
        {
            m_achievement.HasAchieved(name, out achieved);
        }
        return achieved;
    }

    /// <summary>Asks for the player's achievements; kRailEventAchievementPlayerAchievementReceived answers.</summary>
    public void UpdateAchievement()
    {
        if (m_achievement != null)
        {
            m_achievement.AsyncRequestAchievement(string.Empty);
        }
    }
}
