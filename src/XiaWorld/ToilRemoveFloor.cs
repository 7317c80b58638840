/*
 * A job step in which the NPC removes the floor at a saved cell key, playing the wakeng animation
 * while a timer runs and taking the terrain away only after the timer completes.
 */
using Newtonsoft.Json;
using XiaWorld.UI;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilRemoveFloor : ToilBase
    {
        [JsonProperty]
        int key = 0;
        public ToilRemoveFloor()
        { }
        public ToilRemoveFloor(int k)
        {
            key = k;
        }
        public override string ToilAnimation
        {
            get
            {
                return "wakeng";
            }
        }

        protected override void OnEnterToil(KStateQUnit unit)
        { }
        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // Duration scales inversely with work efficiency: at efficiency 2 the toil needs 12
            // units of keeptime, and at 0.5 it needs 48.
            float s = 24f / npc.GetWorkEfficiency(Job);
            SetProgress(unit.keeptime / s);
            if (unit.keeptime >= s)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }
        protected override void OnLeaveToil(KStateQUnit unit)
        {
            // The terrain is removed on leave only when m_bDid is set, so an interrupted toil
            // leaves the floor in place.
            if (m_bDid)
                npc.map.Terrain.RemoveTerrain(key, true);
        }

        public override string GetDesc()
        {
            return string.Format(TFMgr.Get("移除地板"));
        }

        public override string GetToilKey()
        {
            return "removefloor";
        }
    }
}
