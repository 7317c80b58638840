/*
 * Starts a game scene and drives it each frame. Start applies the saved graphics quality,
 * registers this component as Instance and with GameWatch, works out the seed, creates the
 * MainManager and launches the Begin coroutine. Begin waits for manager init, picks the random
 * seed from a replay header or from Seed, and runs GameStart, which either loads a save or builds
 * a new world with starting items and characters, resetting the debug flags from the game mode.
 * FixedUpdate then steps the simulation and global events, Update renders, and both skip work
 * while MainManager is null. OnDestroy tears down the managers and render singletons and clears
 * Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using FairyGUI;
using UnityEngine.SceneManagement;
using ToGameModInjector;
using System.IO;
using System;

public class GameMain : MonoBehaviour
{
    /// <summary>
    /// Set in Start and reset to null at the end of OnDestroy, so it is null before Start runs and
    /// after the component is destroyed.
    /// </summary>
    public static GameMain Instance { get; private set; }
    /// <summary>
    /// False from Start onward and true from the first line of OnDestroy, so code that runs during
    /// teardown can tell that it is running then.
    /// </summary>
    public bool Destorying { get; private set; }
    /// <summary>
    /// The value -1 means the seed is worked out in Start from GameWatch.Instance.Seed; any other
    /// value set in the inspector is used as it is.
    /// </summary>
    public int Seed = -1;

    /// <summary>
    /// The inspector fields below keep their inspector values only when GameStart runs with test
    /// true (NormalBegin false); otherwise GameStart overwrites many of them from the game mode.
    /// </summary>
    [Header("Debug")]
    public string ReplayFile;
    public bool TestMap = false;
    public int MapSize = 256;
    public bool NoEvent = false;
    public bool AllGod = false;
    public bool QuickBuild = false;
    public bool QuickWork = false;
    public bool NoDayNight = false;
    public bool ShowDebug = false;
    public int ShowDebugKey = -1;
    /// <summary>
    /// FormerlySerializedAs lets scenes that stored this value under the name NoFog still load it
    /// into _NoFog.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("NoFog")]
    public bool _NoFog = false;
    /// <summary>
    /// Reading returns true when the inspector flag is set; otherwise it falls back to the current
    /// map's NoFog, or false with no world or map. Writing only changes _NoFog, so writing false
    /// still reads true on a map whose NoFog is set.
    /// </summary>
    public bool NoFog
    {
        get
        {
            if (_NoFog)
                return _NoFog;

            if (World.Instance == null)
                return false;

            if (World.Instance.map == null)
                return false;

            return World.Instance.map.NoFog;
        }
        set { _NoFog = value; }
    }

    public bool NoNeed = false;
    public bool ShowAllBuff = false;
    public bool NoMonster = false;
    public bool NoCreateNpc = false;
    public bool TestItem = false;
    public float T = 0.0f;
    public int BeginNpcCount = 3;
    public bool BeginItem = false;
    public bool LoadGame = false;
    public string LoadFile = "TestSaveLoad";
    public bool CloseAutoSave = false;
    public bool TeachMode = false;
    public bool GodFabao = false;
    public bool NoTilemap = false;
    public bool NoBurning = false;
    public string EventDriver = "NormalFate";
    public bool Paint = false;
    public bool DebugMode = false;
    public GameWatch.GMode TestGmod = GameWatch.GMode.Normal;
    [HideInInspector]
    public bool ShowDamageInfo = false;

    /// <summary>
    /// Created in Start and set to null in OnDestroy; the null checks in FixedUpdate and Update
    /// rely on that.
    /// </summary>
    private XiaWorld.MainManager MainManager;

    void Start()
    {
        ToGameModManager.LoadToGameMod();
        // Restores the quality level stored in PlayerPrefs under "UnityGraphicsQuality", with 2
        // used when no key exists, and calls SetQualityLevel only when it differs from the current
        // level.
        int rememberLevel = QualitySettings.GetQualityLevel();
        int savelevel = PlayerPrefs.GetInt("UnityGraphicsQuality", 2);
        if (savelevel != rememberLevel)
        {
            QualitySettings.SetQualityLevel(savelevel);
        }

        RenderSettings.ambientSkyColor = Color.white * 0.35f;
        Destorying = false;
        // FixedUpdate drives MainManager.Step, so this fixes the simulation step length to
        // GameDefine.GAME_DT.
        Time.fixedDeltaTime = GameDefine.GAME_DT;
        Instance = this;
        GameWatch.Instance.GameMain = this;
        GameWatch.Instance.InitUISystem();
         
        // In NewbeeMode the seed text must be a plain integer ("42" gives 42, and int.Parse throws
        // on other text); otherwise any text is turned into a number by StableHash.
        if (Seed == -1)
        {
            if (GameWatch.Instance.NewbeeMode)
            {
                Seed = int.Parse(GameWatch.Instance.Seed);
            }
            else
            {
                Seed = GameUlt.StableHash(GameWatch.Instance.Seed);
            }
        }
        MainManager = new MainManager();
        // Start returns at once and loading runs as a coroutine, so it spreads over several
        // frames.
        StartCoroutine(Begin());
    }

    #region 代理method
    
    public float GetFPS(){
        return PM.GetFPS();
    }
    #endregion

    KPerformanceMessage PM = new KPerformanceMessage();
    IEnumerator Begin()
    {
        GameWatch.Instance.CoroutineTip = TFMgr.Get("初始化..");
        // Every later step waits here until MainManager.Init has finished.
        yield return MainManager.Init();
        // A replay file set in the inspector takes priority; GameWatch's replay file is used only
        // when the inspector field is empty.
        if (string.IsNullOrEmpty(ReplayFile))
        {
            ReplayFile = GameWatch.Instance.ReplayFile; 
        }

        if (!string.IsNullOrEmpty(ReplayFile))
        {
            // When playback starts, the seed comes from the replay header so the random sequence
            // matches the recording, and the header's LoadFile, if any, replaces GameWatch's. When
            // it fails, the error is logged and Seed is used as if no replay had been given.
            if (XiaWorld.ReplayMgr.Instance.StartPlay(ReplayFile))
            {
                World.SetRandomSeed((int)ReplayMgr.Instance.Head.GetParam(ReplayMgr.emHeadData.Seed));
                if (!string.IsNullOrEmpty(ReplayMgr.Instance.Head.LoadFile))
                {
                    GameWatch.Instance.LoadFile = ReplayMgr.Instance.Head.LoadFile;
                }
            }
            else
            {
                KLog.Err("Replay Failed:" + ReplayFile);
                World.SetRandomSeed(Seed);
            }
        }
        else
        {
            World.SetRandomSeed(Seed);
        }

        // The inspector LoadGame/LoadFile pair applies only on the non-normal (test) start path.
        if (LoadGame && !GameWatch.Instance.NormalBegin)
        {
            GameWatch.Instance.LoadFile = LoadFile;
        }
        if (!string.IsNullOrEmpty(GameWatch.Instance.LoadFile))
        {
            // The ".Teach." load name turns TeachMode on here so that the one-second wait and
            // TeachExMgr.Test below run; GameStart sets it again on its load path.
            if(GameWatch.Instance.LoadFile == ".Teach.")
            {
                TeachMode = true;
            }
        }
        // GameStart gets test = !NormalBegin, and with test true it keeps the inspector debug
        // flags.
        yield return GameStart(!GameWatch.Instance.NormalBegin);
        
        // Waits one physics step after world setup before the fog work.
        yield return new WaitForFixedUpdate();        
        // MakeTex runs only when a save was loaded; a fresh world skips it.
        if (!string.IsNullOrEmpty(GameWatch.Instance.LoadFile))
        {
            GameWatch.Instance.CoroutineTip = TFMgr.Get("最后的准备.");
            MapRender.Instance.Fog.MakeTex();
        }
        MapRender.Instance.Fog.Run = true;
        GameWatch.Instance.PlayUnder("UnderWind");
        if (TeachMode)
        {
            yield return new WaitForSeconds(1);            
        }
        // Custom mode does not open the map cameras here.
        if (GameWatch.Instance.Mode != g_emGameMode.Custom)
            MapCamera.Instance.OpenCameras();

        MainManager.Instance.Run();
        if(!string.IsNullOrEmpty(GameWatch.Instance.LoadFile))
        {
            Wnd_GameMain.Instance.ShowOrUpdate();
        }
        // The main menu window is hidden, disposed and its static reference cleared, so later code
        // sees null rather than a disposed window.
        if(Wnd_MainMenu.Instance!=null)
        {
            Wnd_MainMenu.Instance.Hide();
            Wnd_MainMenu.Instance.Dispose();
            Wnd_MainMenu.Instance = null;
        }        
        
        // Forces a full garbage collection once loading is finished and before play begins.
        System.GC.Collect();
        GameWatch.Instance.CoroutineTip = null;
        if (TeachMode)
        {
            TeachExMgr.Instance.Test();
        }
        // Confined keeps the cursor inside the game window.
        UnityEngine.Cursor.lockState = CursorLockMode.Confined;
        KLog.Dbg("UserKey:{0}", GlobleDataMgr.Instance.GetUserKey());
    }

    /// <summary>
    /// The test flag chooses whether the inspector debug flags survive. The method then either
    /// loads GameWatch.LoadFile or creates a new world, and afterwards sets up the fog according to
    /// NoFog.
    /// </summary>
    public IEnumerator GameStart(bool test = false)
    {
        var world = WorldMgr.Instance;
        int mtick = System.Environment.TickCount;
        // On a normal start, MapSize comes from MAPSIZES indexed by GameWatch's SizeLevel, and
        // every flag below is reset from the mode.
        if (!test)
        {
            MapSize = GameDefine.MAPSIZES[GameWatch.Instance.SizeLevel];
            TestMap = false;
            // Build and Custom share one sandbox preset; Custom also shrinks the map to 16 and
            // sets TestMap.
            if (GameWatch.Instance.Mode == g_emGameMode.Build || GameWatch.Instance.Mode == g_emGameMode.Custom)
            {
                QuickBuild = true;
                QuickWork = true;
                NoEvent = true;
                NoDayNight = false;
                NoMonster = true;
                // Goes through the NoFog setter, so only _NoFog changes.
                NoFog = true;
                NoNeed = true;
                NoCreateNpc = true;
                BeginNpcCount = 0;
                TeachMode = false;
                GodFabao = false;
                TestItem = false;
                NoBurning = true;
                AllGod = true;
                CloseAutoSave = true;
                NoTilemap = false;
                BeginItem = false;
                if(GameWatch.Instance.Mode == g_emGameMode.Custom)
                {
                    MapSize = 16;
                    TestMap = true;
                }
            }
            else
            {
                QuickBuild = false;
                QuickWork = false;
                NoEvent = false;
                NoDayNight = false;
                NoMonster = false;
                // This clears only the inspector flag; the NoFog getter can still return true
                // through the map's own setting.
                NoFog = false;
                NoNeed = false;
                NoCreateNpc = false;
                BeginNpcCount = 3;
                TeachMode = false;
                GodFabao = false;
                TestItem = false;
                NoBurning = false;
                AllGod = false;
                CloseAutoSave = false;
                NoTilemap = false;
                BeginItem = true;
            }
            T = 0.0f;
        }

        // The load presets below run after the mode reset above and take precedence over it. A
        // Build-mode load differs from a new Build world: BeginNpcCount is 1 and monsters and NPC
        // creation stay on.
        if (!string.IsNullOrEmpty(GameWatch.Instance.LoadFile))
        {
            if (GameWatch.Instance.LoadFile == ".Teach.")
            {
                NoEvent = true;
                TeachMode = true;
                GodFabao = true;
                CloseAutoSave = true;
                AllGod = true;
                NoTilemap = false;
            }
            if(GameWatch.Instance.Mode == g_emGameMode.Build)
            {
                QuickBuild = true;
                QuickWork = true;
                NoEvent = true;
                NoDayNight = false;
                NoMonster = false;
                NoFog = true;
                NoNeed = true;
                NoCreateNpc = false;
                BeginNpcCount = 1;
                TeachMode = false;
                GodFabao = false;
                TestItem = false;
                NoBurning = true;
                AllGod = true;
                CloseAutoSave = true;
                NoTilemap = false;
                BeginItem = false;
            }
            // Error is cleared before Load so that any value seen afterward comes from this load.
            // On failure the MainMenu scene is loaded and yield break ends GameStart, skipping the
            // fog setup below.
            GameWatch.Instance.Error = g_emGameError.None;
            yield return MainManager.Instance.Load();
            if(GameWatch.Instance.Error != g_emGameError.None)
            {
                SceneManager.LoadScene("MainMenu");
                yield break;
            }
            // TickCount is in milliseconds, so this logs the load time in ms since the method
            // began.
            KLog.Dbg("LoadGameCost:{0}", System.Environment.TickCount - mtick);
        }
        else
        {            
            // The grid must be sized with MapSize before PreRun and before the world is created.
            GridMgr.Inst.Init(MapSize);            
            MainManager.Instance.PreRun();
            yield return WorldMgr.Instance.Create();
            if (BeginItem)
            {
                // A Count of 0 or less in the biome's start items means a full stack; for example,
                // Count 0 with a MaxStack of 30 drops 30 at BornCenter.
                foreach (ItemGroup itemgroup in WorldMgr.Instance.curWorld.map.Biomedef.BeginItem)
                {
                    int count = itemgroup.Count;
                    string name = itemgroup.Name;
                    if (count <= 0)
                    {
                        count = ThingMgr.Instance.GetDef(g_emThingType.Item, name).MaxStack;
                    }
                    world.curWorld.map.DropItems(name, itemgroup.Stuff, count, world.curWorld.map.BornCenter, true, true, 0f, -1f, true, false);
                }

                // When GameWatch holds OldData, one extra letter item is dropped at the birth
                // point.
                if (GameWatch.Instance.OldData != null)
                {
                    world.curWorld.map.DropOriginalItems("Item_OldSchool_Letter", 1, world.curWorld.map.BornCenter, true, true, 0f);
                }
            }
            
            GameWatch.Instance.TrueQuit = true;
            if (GameWatch.Instance.Mode == g_emGameMode.Custom)
            {
                Wnd_CustomEditorMgr.Instance.Show();
            }
            else
            {
                // A positive BeginNpcCount starts character generation. In test mode with
                // NoCreateNpc, the generation window's OK handler is called at once, so no player
                // input is needed.
                if (BeginNpcCount > 0)
                {
                    NpcRandomMechine machine = new NpcRandomMechine(BeginNpcCount, true);
                    if (test && NoCreateNpc)
                    {
                        Wnd_NpcGentrate.Instance.__clickOK();
                    }
                }
                else
                {
                    // With no starting characters, every mode except Build first waits on the
                    // start description window.
                    if (GameWatch.Instance.Mode != g_emGameMode.Build)
                    {
                        yield return Wnd_GameStartDesc.ShowWait(TFMgr.Get("    天苍历245年，腊月。\n    立派于月轮山的正道门派太一门，突遭外敌入侵。太一门掌教虽临阵突破金丹，但却在追击敌人时身陷绝龙阵，最终陨落。\n    是夜，太一门满门尽灭。仅有数名外门弟子在传功长老的帮助下逃出山门……"), 8);
                    }
                    if (BeginNpcCount > 0)
                    {
                        NpcRandomMechine machine = new NpcRandomMechine(BeginNpcCount, true);
                        if (test && NoCreateNpc)
                        {
                            Wnd_NpcGentrate.Instance.__clickOK();
                        }
                    }
                    else
                    {
                        // With zero starting characters there is no generation step, so the world
                        // is told directly that the player is ready.
                        World.Instance.PlayerReady();
                    }
                    // Logs the new-world creation time in milliseconds.
                    KLog.Dbg("CreateGameCost:{0}", System.Environment.TickCount - mtick);
                }
            }
        }

        if (test)
        {
            MainManager.GetManagerByType<TestManager>().GameStart();
        }

        // The fog is configured only when the NoFog getter is false, which takes both the
        // inspector flag and the map setting into account.
        if (!NoFog)
        {
            MapRender.Instance.Fog.multithreaded = true;
            MapRender.Instance.Fog.enabled = true;
            MapRender.Instance.Fog.fogFarPlane = true;
        }
        if(GameWatch.Instance.Mode == g_emGameMode.Custom && MainManager!=null)
            MainManager.Pause(false);
    }

    /// <summary>
    /// KCoroutine is ticked before the simulation step. Inside FixedUpdate, Time.deltaTime returns
    /// the fixed step, so MainManager.Step receives GAME_DT.
    /// </summary>
    void FixedUpdate()
    {
        KCoroutine.Tick();
        if (MainManager != null)
        {
            MainManager.Step(Time.deltaTime);
            GlobleEvent.Instance.Step();
        }
    }

    void Update()
    {
        // Rendering uses the real frame delta, separate from the fixed simulation step.
        if (MainManager != null)
            MainManager.Render(Time.deltaTime);

        PM.UpdateData();
    }

    /// <summary>
    /// Destorying is raised first and Instance is cleared last. MainManager is destroyed and set to
    /// null so Update and FixedUpdate stop using it, and GridMgr.Inst is cleared only when it
    /// exists.
    /// </summary>
    void OnDestroy()
    {
        Destorying = true;
        UIMgr.CloseUI("worldlayer", "worldlayer");
        if (MainManager != null)
        {
            MainManager.Destroy();
            MainManager = null;
        }

        RenderPool.Instance.Destroy();
        MapRender.Instance.Destroy();
        if (GridMgr.Inst != null)
        {
            GridMgr.Inst.Clear();
        }

        KLog.Dbg("GameMain Destroy");
        Instance = null;
        
    }
}
