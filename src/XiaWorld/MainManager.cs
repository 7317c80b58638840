/*
 * Runs the game as one singleton that owns an ordered list of module managers and passes each
 * lifecycle call (pre-init, init, step, render, GUI, save, load, after-load, destroy) to them in
 * list order, with destroy in reverse. Step, Render and OnGui run only after Run has set Inited;
 * while paused, only modules whose PauseUpdate is true keep stepping. Pause and Play share a
 * counter for system pauses and a flag for the player's pause, so the game resumes only when both
 * are cleared. Saving has every module write into one SL_GAME, serializes it to JSON and hands it
 * to SaveMgr; loading feeds the same object back in the same order, then runs the after-load
 * passes and the version fix-ups in VersionCorrect. MapEffectSourceData works out how a map
 * effect's value falls off with grid distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Collections;
using UnityEngine;
using Newtonsoft.Json;
using FairyGUI;
using XiaWorld.Fight;
using XiaWorld.Modifier;
using XiaWorld.SaveLoad;
using XLua;

namespace XiaWorld
{
    /// <summary>
    /// 游戏总管理器
    /// 管理所有的游戏模块，状态。
    /// </summary>
    [LuaCallCSharp(GenFlag.No)]
	public class MainManager
    {
        /// <summary>
        /// 是否执行完成并析构中
        /// </summary>
        public bool Destroying;

        /// <summary>
        /// 是否正确初始化
        /// </summary>
        private bool Inited = false;
        /// <summary>
        /// 是否运行中
        /// </summary>
        public bool Runing { get; private set; }
        /// <summary>
        /// 所有模块的列表
        /// </summary>
        List<IManagerModule> m_lisManagers = new List<IManagerModule>();
        /// <summary>
        /// 用类型名获取对应的模块
        /// </summary>
        Dictionary<string, IManagerModule> m_mapManager = new Dictionary<string, IManagerModule>();
        /// <summary>
        /// 单实例
        /// </summary>
        public static MainManager Instance { get; private set; }

        //游戏暂停标志
        public int syspause;
        /// <summary>
        /// Set only by a non-system Pause and cleared only by a non-system Play. While it is true,
        /// a system Play that brings syspause to zero still leaves the game paused.
        /// </summary>
        bool playerpause;

        /// <summary>
        /// Speed last applied to Time.timeScale by Play. Play and ChangeSpeed keep it when they are
        /// given a speed of zero or less.
        /// </summary>
        float gamespeed = 1;
        /// <summary>
        /// 读取时是否是非法操作过
        /// </summary>
        bool hack;
        //距上一次存档过去多久了
        float savetime = 0;

        bool friststep;

        /// <summary>
        /// Holds the parsed save only for the length of Load, so that AfterLoad and AfterLoad2 can
        /// read it. AfterLoad2 and Load both set it back to null afterwards.
        /// </summary>
        SL_GAME loaddata;
        /// <summary>
        /// 构造函数，把所有必要的管理器实例化并绑定到游戏管理器中。注意添加的管理器的顺序，因为存盘、读取是根据列表中的顺序来的。
        /// </summary>
        public MainManager()
        {
            // The newest instance always replaces the static Instance, so the static GetManager
            // and every Instance call reach the manager built last.
            if (Instance != null)
            {
                Instance = null;
            }
            Instance = this;

            //以下的顺序决定了数据保存和读取使用的顺序
            AddManager(new InputMgr());
            // Save, Load, PreRun and the PreInit passes all walk this list from first to last, and
            // Destroy walks it from last to first. Moving an entry changes which module sees the
            // shared SL_GAME data first.
            AddManager(new DifficultyMgr());
            AddManager(new LuaMgr());
            AddManager(new EventMgr());
            AddManager(new ReplayMgr());

            AddManager(new UiSetting());

            AddManager(new MapStoryMgr());

            AddManager(new SchoolGlobleMgr());//log
            AddManager(new SchoolMgr());
            AddManager(new PropertyMgr());     //log
            AddManager(new ModifierMgr());     //log
            AddManager(new BiomenMgr());
            AddManager(new PlacesMgr());       //log
            AddManager(new PracticeMgr());
            AddManager(new TerrainMgr());
            AddManager(new ThingMgr());        //log
            AddManager(new AreaMgr());
            AddManager(new CommandMgr());      //log
            AddManager(new NpcMgr());          //log
            AddManager(new EsotericaMgr());
            AddManager(new WorldMgr());
            AddManager(new FightDriverMgr());  //log
            AddManager(new FightMgr());        //log
            AddManager(new JobMgr());          //log
            AddManager(new GameEventMgr());

            AddManager(new UILogicMgr());
            AddManager(new MessageMgr());
            AddManager(new TeachExMgr());
            AddManager(new TeachMgr());
            AddManager(new SpNpcMgr());      
            AddManager(new SaveMgr());
            AddManager(new MsgMgr());
            AddManager(new BreedingMgr());
            AddManager(new RepairMgr());
            AddManager(new TestManager());
        }
        /// <summary>
        /// 此函数会在游戏序章阶段调用，用来载入某些必要的资源。目前不需要。
        /// </summary>
		public void PreRun()
        {
            // Every module gets PreRun, whether or not its PreInit flag is set.
            for (int i = 0; i < m_lisManagers.Count; i++)
            {
                m_lisManagers[i].PreRun();
            }
        }
        /// <summary>
        /// 开始游戏，开始正式的游戏！运行所有必要的函数，载入某些UI
        /// </summary>
        public void Run()
        {
            // Makes Run take effect once only, and never in Custom mode. A second call returns
            // before the Lua globals and GameEventMgr are started again.
            if(Inited || GameWatch.Instance.Mode == g_emGameMode.Custom)
            {
                return;
            }
            Inited = true;
            LuaMgr.Instance.InitGloble();
            GameEventMgr.Instance.Start();

            // This is a player-level Play with speed 0, so it keeps the current gamespeed. It only
            // resumes if no system pause is outstanding.
            Play(0);
            //初始化主界面
            UIMgr.OpenDynmicWnd("worldlayer", "worldlayer");
        }
        /// <summary>
        /// 加载必要的资源
        /// </summary>
        public void ResPreInit()
        {
            for (int i = 0; i < m_lisManagers.Count; i++)
            {
                if (m_lisManagers[i].PreInit)
                {
                    // Each PreInit module's Init is wrapped on its own, so one failure does not
                    // stop the modules after it. The player is asked whether to go on, and any
                    // answer other than "1" quits the application.
                    try
                    {
                        m_lisManagers[i].Init();
                    }
                    catch(Exception e)
                    {
                        #region 载入日志
                        KLog.Err(e.ToString());
                        Wnd_Message.Show(TFMgr.Get("初始化游戏数据失败，游戏将不能正常运行。请检查数据完整性和确认模组数据正确。\n依然要进入吗？"), 2, (rs)=> {
                            if (rs != "1")
                            {
                                GameWatch.QuitApplication();
                            }
                        }, false);
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Fails with a NullReferenceException when no MainManager exists, for example after
        /// Destroy has set Instance to null.
        /// </summary>
        static public T GetManager<T>()
        {
            return Instance.GetManagerByType<T>();
        }

        /// <summary>
        /// 增加一个模块管理器到游戏管理器中 前期的时候 方便
        /// </summary>
        /// <param name="manager"></param>
        void AddManager(IManagerModule manager)
        {
           // The assert only rejects the same instance added twice. A second module of the same
           // type passes it, but then makes Dictionary.Add throw because the type-name key already
           // exists.
           GException.G_Assert(!m_lisManagers.Contains(manager));
            m_lisManagers.Add(manager);
            // The key is the full type name from ToString, and GetManagerByType looks it up the
            // same way.
            string s = manager.GetType().ToString ();
            m_mapManager.Add(s , manager);
        }

        /// <summary>
        /// Unlike ResPreInit, this has no try/catch, so an exception from any PreInit module's Init
        /// leaves the loop and reaches the caller.
        /// </summary>
        public void DoPreInit()
        {
            for (int i = 0; i < m_lisManagers.Count; i++)
            {
                IManagerModule mgr = m_lisManagers[i];
                if (m_lisManagers[i].PreInit)
                {
                    m_lisManagers[i].Init();
                }
            }
        }
        /// <summary>
        /// 加载必要的资源 只在游戏开始前
        /// </summary>
        /// <returns></returns>
        [NoToLua]
        public IEnumerator PreInit(GTextField text)
        {
            text.text = string.Format(TFMgr.Get("资源加载(1/2).."));
            // The yields before each load let the progress text draw before the load starts.
            yield return new WaitForFixedUpdate();
            yield return Resources.LoadAsync("PreLoad/PreloadObj");
            text.text = string.Format(TFMgr.Get("资源加载(2/2).."));
            yield return new WaitForFixedUpdate();
            yield return Resources.LoadAsync("PreLoad/PreloadObj2");
            // Every module gets a progress line and a 0.1-second wait, even when its PreInit flag
            // is false and it does no work.
            for (int i = 0; i < m_lisManagers.Count; i++)
            {
                IManagerModule m = m_lisManagers[i];
                text.text = string.Format(TFMgr.Get("初始化{0}..({1}/{2})"), m.Desc, i + 1, m_lisManagers.Count);
                yield return new WaitForSeconds(0.1f);
                if (m_lisManagers[i].PreInit)
                {
                    // The predicate runs Init once and then returns true. The coroutine stays
                    // suspended until the predicate has run, so the captured i still points at
                    // this module when Init is called.
                    yield return new WaitUntil(() =>
                    {
                        try
                        {
                            m_lisManagers[i].Init();
                        }
                        catch (Exception e)
                        {
                            #region 载入日志
                            Wnd_Message.Show(TFMgr.Get("初始化游戏数据失败，游戏将不能正常运行。请检查数据完整性和确认模组数据正确。\n依然要进入吗？"), 2, (rs) => {
                                if (rs != "1")
                                {
                                    GameWatch.QuitApplication();
                                }
                            }, false);
                            KLog.Err(e.ToString());
                            #endregion
                        }
                        return true;
                    });
                }
            }
        }

        /// <summary>
        /// 初始化所有管理器
        /// </summary>
        /// <returns></returns>
        public IEnumerator Init()
        {
            // Runs Init on every module, whatever its PreInit flag, all within the first step of
            // the coroutine. This differs from DoPreInit, which only covers the PreInit ones.
            for (int i = 0; i < m_lisManagers.Count; i++)
            {
                IManagerModule mgr = m_lisManagers[i];
                mgr.Init();
            }
            yield break;
        }
        /// <summary>
        /// 逻辑步进
        /// </summary>
        /// <param name="dt"></param>
        public void Step(float dt)
        {
            // Before Run has been called, UILogicMgr is the only module that steps, so menus stay
            // responsive while the rest of the game logic sits idle.
            if (!Inited)
            {
                UILogicMgr mgr = GetManager<UILogicMgr>();
                if (mgr != null)
                {
                    mgr.Step(dt);
                }
                return;
            }

            for (int i = 0; i < m_lisManagers.Count; i++)
            {
                // A paused game still steps the modules that set PauseUpdate.
                if (Runing || m_lisManagers[i].PauseUpdate)
                {
                    m_lisManagers[i].Step(dt);
                }
            }

            if (Runing)
            {
                // Divides by Time.timeScale so the timer counts unscaled seconds: at speed 3, a dt
                // of 0.3 adds 0.1.
                savetime += dt / Time.timeScale;
                
                // The setting is multiplied by 60, so a value of 5 triggers an autosave once
                // savetime reaches 300. A value of 0 or less, or CloseAutoSave, turns autosave
                // off.
                if (GameWatch.Instance.GetAutoSaveTime() > 0 && savetime >= GameWatch.Instance.GetAutoSaveTime() * 60 && !GameMain.Instance.CloseAutoSave)
                {
                    // If a save is already being written, the timer only restarts, so no second
                    // save is queued.
                    if (GameWatch.Instance.Saving)
                    {
                        savetime = 0;
                    }
                    else
                    {
                        DoAutoSave();
                    }
                }
                // Set by Load when a HardCore save fails its validity check. While the game runs,
                // each step then has a RandomRate(0.1f) chance of striking random walkable points
                // in the life area.
                if (hack)
                {
                    if (World.RandomRate(0.1f))
                    {
                        for(int i = 0;i< World.RandomRange(1, 4); i++)
                        {
                            int ri = World.Instance.map.GetRandomWalkAbleKeyinLifeArea();
                            World.Instance.map.StrikePoint(ri, 100, 0.3f);
                        }
                        
                    }
                }
            }
        }

        public void NeedSave()
        {
            // Any value above the autosave threshold makes the next running Step call DoAutoSave,
            // as long as autosave is enabled.
            savetime = 999999;//等待到下一次进行自动存档
        }
        #region 保存相关函数

        /// <summary>
        /// q is passed on to DoSave as the quit code: 0 resumes play, 1 goes back to the menu, 2
        /// quits. must skips the check for a save already being written.
        /// </summary>
        public void DoAutoSave(int q = 0, bool must = false)
        {
            if (GameWatch.Instance.Saving && !must)
            {
                Wnd_Message.Show(TFMgr.Get("上个存档正在写入，目前还不能再次存档。"), 1);
                return;
            }
            savetime = 0;
            // This system pause is released by the Play(0, true) that DoSave runs after the save
            // when quit is 0. Save adds and releases a pause of its own inside it.
            Pause(true);
            GameWatch.Instance.StartMonoCoroutine(DoSave(q));
        }


        /// <summary>
        /// 保存游戏
        /// </summary>
        /// <param name="name"></param>
        public void DoSave(string name)
        {
            if (GameWatch.Instance.Saving)
            {
                Wnd_Message.Show(TFMgr.Get("上个存档正在写入，目前还不能再次存档。"), 1);
                return;
            }
            savetime = 0;
            Pause(true);
            GameWatch.Instance.StartMonoCoroutine(DoSave(0, name));
        }

        /// <summary>
        /// A named save shows "saving" text, while a null or empty name shows the autosave text.
        /// </summary>
        IEnumerator DoSave(int quit = 0, string name = null)
        {
            Wnd_Message wnd = Wnd_Message.Show(string.IsNullOrEmpty(name) ? TFMgr.Get("自动存档..") : TFMgr.Get("存档中..."), 0, null, true,TFMgr.Get("存档"));
            yield return new WaitForSecondsRealtime(0.5f);
            // Trace of the pause count: DoAutoSave or DoSave(string) raises syspause to 1, and
            // Save raises it to 2. Save's ENDSAVE Play lowers it to 1, and the Play below lowers
            // it to 0, so play resumes unless the player had paused.
            yield return Save(true, name, false, false, quit);
            wnd.Close();
            if (quit == 0)
            {
                Play(0, true);
                if (!string.IsNullOrEmpty(name))
                {
                    Wnd_Message.Show(TFMgr.Get("存档完毕！"), 1);
                }
            }
            else if (quit == 1)
            {
                GameWatch.Instance.Back2Menu();
            }
            else if (quit == 2)
            {
                GameWatch.Instance.TrueQuit = true;
                GameWatch.QuitApplication();
            }
        }


        /// <summary>
        /// Re-entry guard for Save. It is set after the pause and cleared on both the success path
        /// and the failure path.
        /// </summary>
        bool doing;
        
        /// <summary>
        /// 新版保存方式
        /// </summary>
        /// <param name="auto"></param>
        /// <returns></returns>
        public IEnumerator Save(bool auto = false, string filename = null, bool bug = false, bool txt = false, int quit = 0)
        {
            // A Save that starts while another is running ends at once, without pausing and
            // without writing anything.
            if (doing)
            {
                yield break;
            }
            Instance.Pause(true);
            doing = true;
            int tick = Environment.TickCount;
            SL_GAME data = new SL_GAME();
            data.MapSize = World.Instance.map.Size;
            data.Seed = GameWatch.Instance.Seed;
            data.Version = Application.version;
            string js = null;
            bool ok = true;
            GameWatch.Instance.TipTitle = TFMgr.Get("记录世界");
            GameWatch.Instance.CoroutineTip = TFMgr.Get("准备数据");
            yield return new WaitForFixedUpdate();
            // The try/catch runs inside a WaitUntil predicate that always returns true. The work
            // happens when Unity first checks the predicate, and a failure only sets ok to false.
            yield return new WaitUntil(() =>
            {
                try
                {
                    // Every module writes into the same SL_GAME in list order, and Load reads it
                    // back in that same order.
                    for (int i = 0; i < m_lisManagers.Count; i++)
                    {
                        m_lisManagers[i].Save(data);
                    }
                    js = JsonConvert.SerializeObject(data, GameWatch.JsonSetting);
                 
                }
                catch (Exception e)
                {
                    KLog.Log(KLogLevel.Error, e.ToString());
                    ok = false;
                }
                return true;

            });
            if (!ok)
            {
                goto ENDSAVE;
            }
            GameWatch.Instance.CoroutineTip = TFMgr.Get("写入数据");
            yield return new WaitForFixedUpdate();
            yield return new WaitUntil(() =>
            {
                try
                {
                    // A game that did not start normally, saved by hand, always goes to the fixed
                    // "TestSaveLoad" slot in Normal mode.
                    if (!GameWatch.Instance.NormalBegin && !auto ) 
                    {
                        SaveMgr.Instance.Save(js, "TestSaveLoad", 0, g_emGameMode.Normal, txt, quit == 0 && !bug && string.IsNullOrEmpty(filename));
                    }
                    else if(auto && World.Instance.GameMode == g_emGameMode.HardCore)
                    {
                        if (string.IsNullOrEmpty(GameWatch.Instance.LoadFile))
                        {
                            GameWatch.Instance.LoadFile = DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss");
                        }

                        SaveMgr.Instance.Save(js, GameWatch.Instance.LoadFile, 0, World.Instance.GameMode, txt, quit == 0 && !bug && string.IsNullOrEmpty(filename));
                    }
                    else
                    {
                        // A manual save uses slot 0 with the given name, and an autosave takes its
                        // slot from GetAutoSaveIndex. The last argument is true only for a plain
                        // autosave that does not quit, is not a bug save and has no file name.
                        SaveMgr.Instance.Save(js, filename, auto ? GlobleDataMgr.Instance.GetAutoSaveIndex() : 0, World.Instance.GameMode, txt, quit == 0 && !bug && string.IsNullOrEmpty(filename));
                    }
                }
                catch (Exception e)
                {
                    KLog.Log(KLogLevel.Error, e.ToString());
                    ok = false;
                }               
                return true;
            });
            if (!ok)
            {
                goto ENDSAVE;
            }
            GameWatch.Instance.CoroutineTip = TFMgr.Get("即将完成");
            yield return new WaitForFixedUpdate();
            // Records how long the world has run for this HardCore save ID. Load later calls
            // CheckSaveVaild on the global data, and a failed check sets the hack flag.
            if (!bug && World.Instance.GameMode == g_emGameMode.HardCore)
            {
                GlobleDataMgr.Instance.SetSaveTime(World.Instance.SaveID, World.Instance.TolSecond);
            }
            GlobleDataMgr.SaveData();
            KLog.Dbg("SaveGameCost:{0}", Environment.TickCount - tick);
            Resources.UnloadUnusedAssets();
            GC.Collect();

            GameWatch.Instance.CoroutineTip = null;
            // Both the success path and the failure path reach this label, so the Pause(true) at
            // the start is always matched by this system Play.
            ENDSAVE:
            Instance.Play(0, true);
            if (!ok)
            {
                doing = false;
                GameWatch.Instance.CoroutineTip = null;
                #region 载入日志
                Wnd_Message.Show(TFMgr.Get("非常抱歉！存档失败。\n愤怒的您可能会责怪开发团队，您的确有理由这样做，这本不应该发生。\n我们非常抱歉！请尝试读取旧的存档。\n如果需要支持或者报告问题，请发送邮件至:QA@support.example。"), 1, null, false);
                #endregion
                yield break;
            }
            doing = false;
        }

        /// <summary>
        /// 读取存档
        /// </summary>
        /// <returns></returns>
        public IEnumerator Load()
        {
		    GameWatch.Instance.TipTitle = TFMgr.Get("读取存档");
		    GameWatch.Instance.CoroutineTip = TFMgr.Get("读取存档文件");
            yield return new WaitForFixedUpdate();
            WorldMgr.Instance.IsLoading = true;
            GameWatch.Instance.TempMods = null;
            try
            {
                // ".Teach." is a marker that loads the tutorial save from a bundled TextAsset
                // instead of a file. A null LoadFile falls back to "TestSave".
                if (GameWatch.Instance.LoadFile == ".Teach.")
                {
                    loaddata = SaveMgr.Instance.LoadFromTxt<SL_GAME>(Resources.Load<TextAsset>("TeachSave").text);
                }
                else
                {
                    loaddata = SaveMgr.Load<SL_GAME>(GameWatch.Instance.LoadFile == null ? "TestSave" : GameWatch.Instance.LoadFile, false, 2000);
                }
            }
            catch (Exception e)
            {
                KLog.Err(e.ToString());
                loaddata = null;
            }
            // A file that fails to parse, or that parses to null, sets LoadFail and stops the load
            // before any module has changed.
            if (loaddata == null)
            {
                GameWatch.Instance.Error = g_emGameError.LoadFail;
                yield break;
            }
            for (int i = 0; i < m_lisManagers.Count; i++)
            {
                GameWatch.Instance.CoroutineTip = string.Format(TFMgr.Get("载入数据:{0}/{1}"), i + 1, m_lisManagers.Count);
                // Each module's Load is yielded, so it can spread its work over frames. If it sets
                // an error in GameWatch, the load stops before later modules or the after-load
                // passes run.
                yield return m_lisManagers[i].Load(loaddata);
                if(GameWatch.Instance.Error != g_emGameError.None)
                {
                    yield break;
                }

            }
            if (World.Instance.GameMode == g_emGameMode.HardCore && !GlobleDataMgr.Instance.CheckSaveVaild())
            {
                hack = true;
            }
            // AfterLoad has to run before AfterLoad2, and both before loaddata is cleared, because
            // both passes read it.
            AfterLoad();
            AfterLoad2();
            loaddata = null;
            if (hack)
            {
                // A HardCore save that fails validation is turned into a Normal game, both in
                // GameWatch and in the World. The lightning storm weather starts from the
                // message's callback.
                GameWatch.Instance.Mode = g_emGameMode.Normal;
                World.Instance.GameMode = g_emGameMode.Normal;
                GameWatch.Instance.BuryingPoint(BuryingPointType.GodHit, 1);
                #region 载入日志
                Wnd_Message.Show(TFMgr.Get("逆转因果，有干天和。已无法在真仙模式下使用。\n(你已经离开真仙模式)"), 1, (evt) =>
                {
                    World.Instance.Weather.BeginWeather("LightningStorm_Hack", true, 0, false);
                }, true);
                #endregion
            }
            // Saves from version 0.9512 or earlier get the YaoShou fix-up. VersionCorrect then
            // runs every marked fix whose maximum version is at or above the loaded version.
            if (GameWatch.Instance.LoadVersion <= 0.9512f)
            {
                CorrectBornYaoShou();
            }
            new VersionCorrect().Correct();
        }

        /// <summary>
        /// 修正妖兽提言生成问题
        /// </summary>        
        private void CorrectBornYaoShou()
        {
            // Example: a random factor of 45 gives 27000 seconds. With TolSecond at 20000, guards
            // sleep for 7000 more seconds, and if the world is already past that point nothing
            // changes.
            float waitsec = 600 * World.RandomRange(40f, 50f);                
            waitsec = waitsec - World.Instance.TolSecond;
            if (waitsec <= 0)
                return;
            // The callback always returns false. It is used only for its effect on each AreaGuard
            // it is given.
            AreaMgr.Instance.CheckArea((AreaBase area) =>
            {
                if(!(area is AreaGuard))
                {
                    return false;
                }
                List<string> lisdid = null;
                AreaGuard ag = area as AreaGuard;
                foreach (int guardid in ag.GuardIds)
                {                    
                    Npc n = ThingMgr.Instance.FindThingByID(guardid) as Npc;
                    if (n == null)
                        continue;
                    ModifierBase mod = n.PropertyMgr.FindModifier("MakeMapYaoShou");
                    if (mod == null)
                        continue;
                    // Guards that are fighting are left alone. They get no sleep job and no Lua
                    // cleanup.
                    if (n.FightBody.IsFighting)//战斗中
                    {
                        continue;
                    }
                    n.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobYSSleep", null, waitsec, 10070));
                    // The box list is built at most once per area and shared by all of that area's
                    // qualifying guards. Only Box_Cargo and Box_Corpse things found on the area's
                    // grids under the Plant thing type are collected.
                    if (lisdid == null)
                    {
                        lisdid = new List<string>();
                        foreach (int id in ag.m_lisGrids)
                        {
                            Thing thi = area.map.Things.GetThingAtGrid(id, g_emThingType.Plant);
                            if (thi == null)
                                continue;
                            switch (thi.def.Name)
                            {
                                case "Box_Cargo":
                                case "Box_Corpse":
                                    lisdid.Add(thi.ID + "");
                                    break;
                            }
                        }
                    }
                    if (lisdid.Count > 0)
                    {                        
                        // The braces are passed as format arguments so that the format string
                        // needs no escaping. For example, IDs 12 and 40 give
                        // "m.helper:GetTable():ListenRemove({12,40})", with m bound to the guard's
                        // modifier.
                        string luadel = string.Format("m.helper:GetTable():ListenRemove({0}{1}{2})", '{', string.Join(",", lisdid.ToArray()), '}');
                        LuaMgr.Instance.NpcDoLua(n, luadel, new Dictionary < string, object> ()
                        {
                            {"m",mod}
                        });
                    }
                }
                return false;            
            });
        }

        /// <summary>
        /// 系列读取的载入后函数，用来调整引用关系。
        /// </summary>
        public void AfterLoad()
        {
            try
            {
                for (int i = 0; i < m_lisManagers.Count; i++)
                {
                    m_lisManagers[i].AfterLoad(loaddata);
                }
            }
            catch(Exception e)
            {
                // The rethrow sends any module's failure up to the caller, and the modules after
                // it are skipped.
                throw e;
            }
        }
        /// <summary>
        /// 系列读取的第二次载入后函数，用来调整引用关系。
        /// </summary>
        public void AfterLoad2()
        {
            try
            {
                for (int i = 0; i < m_lisManagers.Count; i++)
                {
                    m_lisManagers[i].AfterLoad2(loaddata);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            loaddata = null;
        }
        #endregion

        /// <summary>
        /// 渲染步进
        /// </summary>
        /// <param name="dt"></param>
        public void Render(float dt)
        {  
            // Like Step, the module loop runs only after Run, and only the PauseUpdate modules
            // render while paused. The Lua render runs on every call when LuaMgr exists.
            if (Inited)
            {
                for (int i = 0; i < m_lisManagers.Count; i++)
                {
                    if (Runing || m_lisManagers[i].PauseUpdate)
                    {
                        m_lisManagers[i].Render(dt);
                    }
                }
            }
            if (LuaMgr.Instance != null)
            {
                LuaMgr.Instance.Render(dt);
            }
            if (!Runing)
            {
                return;
            }
        
            // These three render only while the game is running, in addition to the module loop
            // above.
            ThingMgr.Instance.Render(dt);
            WorldMgr.Instance.Render(dt);
            MsgMgr.Instance.Render(dt);
        }

        /// <summary>
        /// 暂停游戏
        /// </summary>
        public void Pause(bool sys = false)
        {
            if (sys)
            {
                // System pauses are counted. Only the first one does the actual pausing work;
                // later calls just raise the count, and each needs its own matching Play(…, true).
                syspause++;
                if (syspause > 1)
                {
                    //如果系统暂停过了
                    return;
                }
            }
            else
            {
                playerpause = true;
            }
            // The time scale goes back to 1 rather than 0. Game logic stops because Runing is
            // false, which gates Step, and the event reports the speed as -1.
            Time.timeScale = 1;
            EventMgr.Instance.EventTrigger(g_emEvent.GameSpeedChange, null, -1f);
            if (Runing)
            {
                List<Thing> npcs = ThingMgr.Instance.GetThingList(g_emThingType.Npc);
                if (npcs != null)
                {
                    foreach (Npc npc in npcs)
                    {
                        if (npc.view == null || !npc.AtG || npc.IsHide) continue;
                        npc.view.PauseAni();
                    }
                }
                GameWatch.Instance.PlayOrPauseBossVoice(false);
            }
            
            Runing = false;
        }

        /// <summary>
        /// 继续游戏
        /// </summary>
        public void Play(float speed = 0, bool sys = false)
        {
            if (Destroying)
            {
                return;
            }
            // A player Play does nothing while any system pause is outstanding, so a save in
            // progress cannot be resumed early from the UI.
            if (syspause > 0 && !sys)
            {
                return;
            }
            if (sys)
            {
                // Each system Play takes one off the count. Play resumes only when the count
                // reaches zero and the player has not paused; a non-system Play clears the
                // player's pause flag instead.
                syspause--;
                if (syspause > 0)
                {
                    return;
                }
                if (playerpause)
                {
                    return;
                }
            }
            else
            {
                playerpause = false;
            }
            
            // A speed of zero or less keeps the previous gamespeed, which is why Run and the save
            // paths pass 0.
            if (speed > 0 && gamespeed != speed)
            {
                gamespeed = speed;
            }
            EventMgr.Instance.EventTrigger(g_emEvent.GameSpeedChange, null, gamespeed );
            Time.timeScale = gamespeed;
            Runing = true;
            GameWatch.Instance.PlayOrPauseBossVoice(true);
            List<Thing> npcs = ThingMgr.Instance.GetThingList(g_emThingType.Npc);
            if (npcs != null)
            {
                foreach (Npc npc in npcs)
                {
                    if (npc.view == null || !npc.AtG || npc.IsHide) continue;
                    npc.view.ContinueAni();
                }
            }
        }

        public void ChangeSpeed(float speed)
        {
            if (Runing)
            {
                Play(speed);
            }
            else
            {
                // While paused, the new speed is only stored, and the next Play applies it. A
                // speed of zero or less is ignored.
                gamespeed = speed > 0 ? speed : gamespeed;
            }
        }
        /// <summary>
        /// 退出=核弹逐出所有实例 调用此函数之前，其他管理器（例如Chara）的实体全部必须是空的。
        /// </summary>
        public void Destroy()
        {
            Runing = false;
            Destroying = true;
            //同样销毁主界面
            UIMgr.CloseUI("worldlayer", "worldlayer");
            //从最后一个开始销毁。
            for (int i = m_lisManagers.Count - 1; i >= 0; i--)
            {
                try
                {
                    m_lisManagers[i].Destroy();
                    KLog.Dbg("{0} Destory!",m_lisManagers[i].GetType().Name);
                }
                catch(Exception e)
                {
                    KLog.Err(e.ToString());
                }
            }
            // Only the list is cleared, and Instance is then set to null, so the static GetManager
            // no longer works after this.
            m_lisManagers.Clear();
            Destroying = false;
            Instance = null;
        }
        /// <summary>
        /// 获取特定类型的管理器
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetManagerByType<T>()
        {
            IManagerModule mod;
            // Matches the exact runtime type name given to AddManager. Asking by a base class or
            // interface type returns default(T).
            if (m_mapManager.TryGetValue(typeof(T).ToString(), out mod))
            {
                return (T)(object)mod;
            }
            return default(T);
        }

        public void OnGui()
        {
            if (Inited)
            {
                for (int i = 0; i < m_lisManagers.Count; i++)
                {
                    // Uses the same gating as Render: nothing before Run, and only the PauseUpdate
                    // modules while paused.
                    if (Runing || m_lisManagers[i].PauseUpdate)
                    {
                        m_lisManagers[i].OnGui();
                    }
                }
            }
        }
    }
	/// <summary>
	/// Runs save-compatibility fixes after a load. Its static constructor uses reflection to
	/// collect every instance method marked with CorrectMaxVersion, and Correct invokes each one
	/// whose maximum version is at or above the loaded save's version.
	/// </summary>
	public class VersionCorrect
    {
        /// <summary>
        /// A parallel list to methodVersions: index i of one matches index i of the other.
        /// </summary>
        static List<System.Reflection.MethodInfo> methods = null;
        static List<float> methodVersions = null;
        static VersionCorrect()
        {
            methods = new List<System.Reflection.MethodInfo>();
            methodVersions = new List<float>();
            var ms = typeof(VersionCorrect).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var m in ms)
            {
                CorrectMaxVersion cmv = Attribute.GetCustomAttribute(m, typeof(CorrectMaxVersion)
                ) as CorrectMaxVersion;
                if (cmv == null)
                    continue;
                methodVersions.Add(cmv.maxVersion);
                methods.Add(m);
            }
        }
        /// <summary>
        /// 调用属性为CorrectMaxVersion在需要纠正的方法
        /// </summary>
        public void Correct()
        {
            float loadversion = GameWatch.Instance.LoadVersion;
            for (int i = 0; i < methodVersions.Count; i++)
            {
                // Example: a save of version 0.9513 runs LongHoleDisapper (maximum 0.9514), while
                // a save of 0.952 skips it.
                if (loadversion > methodVersions[i])
                    continue;
                methods[i].Invoke(this, null);
            }
        }
        /// <summary>
        /// 长虫孔洞丢失修复
        /// </summary>
        [CorrectMaxVersion(0.9514f)]
        public void LongHoleDisapper()
        {
            // Nothing is done in teach mode, when the dragon boss is present, when its finish flag
            // is set, when Lua reports the prelude already done, or when a Dragon Hole building
            // already exists.
            if (GameMain.Instance.TeachMode)
                return;
            if (World.Instance.map.Things.FindBoss("Boss_Long") != null)
                return;
            var flag = World.Instance.GetFlag(g_emWorldFlag.Boss_FinishJiaoLong);
            if (flag > 0)
                return;
            object rstObj = LuaMgr.Instance.NpcDoLuaWithResult(null, "GameUlt.HasPrelude(\"jiaolong\", \"jiaolong1\")");
            if (rstObj != null && Convert.ToBoolean(rstObj))
                return;

            if (World.Instance.Warehouse.GetBuildingCount("Building_Dragon_Hole") > 0)
                return;

            int waitDay = 300;
            // Worlds at or past day 300 get the hole scheduled through the time script, with 0.1
            // passed as the wait. Younger worlds get a boss warning, given the value 300, instead.
            if (World.Instance.DayCount >= waitDay)
            {
                string sc = "GameMain:GetMod(\"_TimeScript\"):AddWaitScript(0.1, \"GameUlt.CreateDragonHole()\")";
                LuaMgr.Instance.NpcDoLua(null, sc);
            }
            else
            {
                string sc = string.Format("GameMain:GetMod(\"_BossWarning\"):AddBossWarning(\"jiaolong\", {0})", waitDay);
                LuaMgr.Instance.NpcDoLua(null, sc);
            }
                
        }
        /// <summary>
        /// 不希望使用方法名字数字等来判断版本 所以定义一种属性 如果需要调用，用它来包裹。
        /// </summary>
        class CorrectMaxVersion : Attribute
        {
            public float maxVersion;
            public CorrectMaxVersion(float version) { maxVersion = version ; }
        }
    }
    /// <summary>
    /// Map effect source centred on grid key. GetValue gives the full value up to the falloff
    /// radius failr, lets it decay geometrically by failing beyond that, and returns zero past the
    /// radius r.
    /// </summary>
    public class MapEffectSourceData
    {
        public int key;
        public g_emMapEffectKind kind;
        public float value;
        public float failing;
        public int r;
        public int failr = 1;
        public int realR;
        public float GetValue(int tkey) {
            // dis is compared with squared radii, so no square root is needed for the two
            // cut-offs. The square root is taken only to get the decay exponent.
            int dis = GridMgr.Inst.sqrDistance(key , tkey);
            // Example with value 10, failing 0.5, failr 1 and r 5: dis 0 gives 10, dis 9 gives 10
            // × 0.5² = 2.5, and dis 30 gives 0 because it is more than 25.
            if (dis > r * r) return 0;
            else if (dis >= failr * failr) return value * Mathf.Pow(failing, Mathf.Sqrt(dis) - failr);
            else return value;
        }
    }
}
