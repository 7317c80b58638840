/*
 * Owns the current World and moves it through creation, saving, loading and the per-frame calls.
 * Save gathers the world, things, areas, commands, fog and render data into one SL_World. Load
 * rebuilds areas, things and commands, then constructs the World and draws the map. AfterLoad and
 * AfterLoad2 finish the load in later passes. Step and Render forward to curWorld, which must
 * already have been set by Create or Load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FoW;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.Modifier;
using XLua;

namespace XiaWorld
{
    [LuaCallCSharp]
    public class WorldMgr:IManagerModule
    {
        public World curWorld;
        public static WorldMgr Instance { get; private set; }

        /// <summary>
        /// Cleared at the end of AfterLoad2.
        /// </summary>
        public bool IsLoading;

       
        public override void Init()
        {
            Instance = this;
        }

        void SaveFog()
        {
        }


        public override void Save(SaveLoad.SL_GAME gamedata)
        {
            var data = new SaveLoad.SL_World();
            gamedata.World = data;
            data.world = World.Instance;
            data.thing = ThingMgr.Instance.GetSaveData();
            data.areas = AreaMgr.Instance.GetSaveData();
            data.cmds = CommandMgr.Instance.GetSaveData();
            data.fog = FogOfWar.current.Drawer.GetSaveData();
            // RenderPool writes its own part into the same SL_World.
            RenderPool.Instance.Save(data);
        }


        public override IEnumerator Load(SaveLoad.SL_GAME gamedata)
        {
            try
            {
                var data = gamedata.World;
                // Areas, things and commands are restored before the World object is built from
                // data.world.
                AreaMgr.Instance.LoadSaveData(data.areas);
                ThingMgr.Instance.LoadSaveData(data.thing);
                CommandMgr.Instance.LoadSaveData(data.cmds);
                this.curWorld = new World(data.world);
                this.curWorld.map.World = this.curWorld;
                // Both tilemaps get the map size as SortMapY, as in Create.
                MapRender.Instance.GetTilemap(g_emTileMapType.PlantBuildingTop).SortMapY = this.curWorld.map.Size;
                MapRender.Instance.GetTilemap(g_emTileMapType.PlantBuildingRoof).SortMapY = this.curWorld.map.Size;

                this.curWorld.map.Draw();
                FogOfWar.current.Drawer.Load(gamedata.World.fog);
                RenderPool.Instance.Load(data);
            } catch (Exception ex)
            {
                KLog.Err(ex.ToString());
                GameWatch.Instance.Error = g_emGameError.LoadFail;
                if (GameWatch.Instance.TempMods != null)
                {
                    GameWatch.Instance.FaildMsg += GameWatch.Instance.TempMods + "\n";
                }
                yield break;
            }

            yield break;
        }

        public override void AfterLoad(SaveLoad.SL_GAME data)
        {
            // Fog is applied a second time through LoadSaveData after the Load pass, before the
            // world and the other managers run their after-load steps.
            FogOfWar.current.Drawer.LoadSaveData(data.World.fog);
            this.curWorld.LoadStart();
            ThingMgr.Instance.AfterLoad();
            AreaMgr.Instance.AfterLoad();
            CommandMgr.Instance.AfterLoad();
            RenderPool.Instance.AfterLoad(data.World);
        }


        public override void AfterLoad2(SaveLoad.SL_GAME data)
        {
            CommandMgr.Instance.AfterLoad2();
            IsLoading = false;
        }


        /// <summary>
        /// Builds a new World from GameWatch and GlobleDataMgr settings, then generates and draws
        /// the map. An empty UserID quits the application.
        /// </summary>
        public IEnumerator Create()
        {
            GameWatch.Instance.TipTitle = TFMgr.Get("生成世界");
            this.curWorld = new World();
            this.curWorld.GameMode = GameWatch.Instance.Mode;
            this.curWorld.NewBee = GameWatch.Instance.NewbeeMode;
            this.curWorld.SaveID = GlobleDataMgr.Instance.GetSaveID();
            this.curWorld.UserID = GlobleDataMgr.Instance.GetUserKey();
            if (string.IsNullOrEmpty(this.curWorld.UserID))
            {
                GameWatch.QuitApplication();
                yield break;
            }
                
            this.curWorld.RealMode = GameWatch.Instance.RealMode;
            //初始化地图  
            MapRender.Instance.GetTilemap(g_emTileMapType.PlantBuildingTop).SortMapY  = GameMain.Instance.MapSize ;
            MapRender.Instance.GetTilemap(g_emTileMapType.PlantBuildingRoof).SortMapY = GameMain.Instance.MapSize ;
            PlacesMgr.Instance.MakeRandomPlaces();
            yield return this.curWorld.MakeMap(GameMain.Instance.MapSize);

            GameWatch.Instance.CoroutineTip = TFMgr.Get("开天辟地");
            // The WaitUntil predicate draws the map and returns true on its first check, so Draw
            // runs once.
            yield return new WaitUntil(() => {
                this.curWorld.map.Draw();
                return true;
            });

            //初始化世界
            this.curWorld.Start(8, GameMain.Instance.QuickBuild?11:7);
            GameWatch.Instance.CoroutineTip = string.Empty;
        }


        public override void  Step(float dt)
        {
            this.curWorld.Step(dt);
        }

        /// <summary>
        /// Works even when no world exists, and always clears Instance.
        /// </summary>
        public override void Destroy()
        {
            if (curWorld != null)
                curWorld.Destroy();
            Instance = null;
        }

        public  void Render(float dt)
        {
            this.curWorld.Render(dt);
        }
    }


}
