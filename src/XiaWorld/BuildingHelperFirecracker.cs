/*
 * Lit firecrackers burn for up to 120 seconds of step time. About 0.4 seconds of render time after
 * lighting, a lit one lights the unlit firecrackers within range 3, so lighting one spreads
 * through a cluster. TurnOn and TurnOff keep the map's firecracker count and hot-free points
 * paired. Runing and ft are saved but keept is not, so after a load OnAfterLoad re-lights a
 * running firecracker with a fresh 120 seconds.
 */
using System;
using UnityEngine;
using XiaWorld;

namespace XiaWorld
{
    public class BuildingHelperFirecracker : BuildingHelperBase
    {
        public bool Runing;
        /// <summary>
        /// Render-time countdown to the spread. Zero means no spread is pending.
        /// </summary>
        private float ft;
        private float cd;
        /// <summary>
        /// Remaining burn time, counted down in OnStep. TurnOn fills it with 120 only when it is
        /// zero.
        /// </summary>
        private float keept;

        public override void OnGetSaveData(SaveLoad.SL_Building data)
        {
            data.nP1 = Runing ? 1 : 0;
            data.fP1 = ft;
            base.OnGetSaveData(data);
        }

        public override void OnLoadSaveData(SaveLoad.SL_Building data)
        {
            Runing = data.nP1 == 1;
            ft = data.fP1;
            base.OnLoadSaveData(data);
        }

        public override void OnStep(float dt)
        {
            if (!Runing) return;
            if (keept > 0)
            {
                keept -= dt;
                if (keept <= 0)
                {
                    TurnOff();
                    return;
                }
            }
            base.OnStep(dt);
        }

        private static Func<BuildingThing, bool> wk;

        public override void OnRender(float dt)
        {
            if (!Runing) return;
            // The spread timer only advances while MainManager.Instance.Runing is set.
            if (!MainManager.Instance.Runing) return;
            if (ft > 0)
            {
                ft -= dt;
                if (ft <= 0)
                {
                    // Spreading needs more than one firecracker in the warehouse count. The
                    // predicate keeps only firecrackers that are not running, and each one lit
                    // here starts its own 0.4-second timer, so the fire chains outward.
                    if (World.Instance.Warehouse.GetBuildingCount("Firecracker") > 1)
                    {
                        var bs = World.Instance.map.Things.FindBuildingsNearly(3, building.Key, building =>
                        {
                            var b = building.Helper as BuildingHelperFirecracker;
                            if (b != null && !b.Runing) return true;
                            return false;
                        }, "Firecracker");
                        if (bs != null)
                        {
                            foreach (var bp in bs)
                            {
                                var h = bp.Helper as BuildingHelperFirecracker;
                                h.TurnOn();
                            }
                        }
                    }
                    // Forcing zero makes the spread happen once per lighting.
                    ft = 0f;
                }
            }
            base.OnRender(dt);
        }

        public override void OnAfterLoad(SaveLoad.SL_Building data)
        {
            base.OnAfterLoad(data);
            // Runing is flipped first so the guards in TurnOn and TurnOff pass. TurnOff(true) is
            // used because an unlit loaded firecracker was never added to the map count or the
            // hot-free points.
            if (Runing)
            {
                Runing = false;
                TurnOn();
            }
            else
            {
                Runing = true;
                TurnOff(true);
            }
        }

        public override void OnPutDown()
        {
            if (WorldMgr.Instance.IsLoading) return;
            // These are the same light, heat and view settings that TurnOff applies, so a newly
            // placed firecracker starts unlit. Loading skips this.
            building.SetLight(true);
            building.SetHeat(true);
            if (building.View != null)
            {
                building.View.TrunOffLight();
            }
        }

        public override void OnInit()
        {
            building.SetLight(true);
            building.SetHeat(true);
            if (building.View != null)
            {
                building.View.TrunOffLight();
            }
        }

        /// <summary>
        /// Picking up a burning firecracker removes it from the map count and the hot-free points
        /// through TurnOff. An unlit one returns early there.
        /// </summary>
        public override void OnPickUp()
        {
            TurnOff();
        }

        public void TurnOn(bool init = false)
        {
            if (Runing) return;
            World.Instance.map.AddFirecrackerCount(1);
            World.Instance.map.AddHotFreePoint(building.Key);
            // Only empty timers are filled, so an ft restored from save data keeps its remaining
            // time.
            if (ft == 0) ft = 0.4f;
            if (keept == 0) keept = 120f;
            Runing = true;
            building.SetLight(false);
            building.SetHeat(false);
            building.View.TrunOnLight();
            building.View.SendViewMessage("TurnFire", true);
        }

        public void TurnOff(bool init = false)
        {
            if (!Runing) return;
            // With init true, the map count and hot-free point are left alone. This is used when
            // the firecracker was never counted.
            if (!init)
            {
                World.Instance.map.AddFirecrackerCount(-1);
                World.Instance.map.RemoveHotFreePoint(building.Key);
            }
            ft = 0f;
            keept = 0f;
            Runing = false;
            building.SetLight(true);
            building.SetHeat(true);
            building.View.TrunOffLight();
            building.View.SendViewMessage("TurnFire", false);
        }
    }
}
