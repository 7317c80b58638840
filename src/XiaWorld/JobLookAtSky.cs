/*
 * Runs a leisure activity of one kind for an NPC. OnInit takes the kind from its first argument.
 * GetToilList may first walk a healthy NPC to a random nearby activity cell, then always adds a
 * ToilGetFun toil flagged "Doing". OnToilBegin sets doing when that toil starts, and GetDesc
 * combines doing, the worker's room and the kind to choose the description text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobLookAtSky : JobBase
    {
        /// <summary>
        /// Saved activity kind; it selects the ToilGetFun mode and the description text.
        /// </summary>
        [JsonProperty]
        g_emFunLookSkyType looktype;
        /// <summary>
        /// Saved; it stays false until the "Doing" toil begins, so GetDesc only shows the indoor
        /// text once the activity has started.
        /// </summary>
        [JsonProperty]
        bool doing;
        /// <summary>
        /// Not saved and reset to 0 by OnInit; a positive value overrides CMD.WorkParam1 as the fun
        /// ID in GetToilList.
        /// </summary>
        public int FunID;

        public JobLookAtSky()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            doing = false;
            FunID = 0;
            // OnInit expects the kind as its first argument, and the cast requires it to be a
            // g_emFunLookSkyType.
            looktype = (g_emFunLookSkyType)objs[0];
        }
        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> tlist = new List<ToilBase>();
            // Uses FunID when it is positive, otherwise the command's WorkParam1 cast to int.
            FunBase fb = Worker.Fun.GetFunBase(FunID > 0 ? FunID : (int)CMD.WorkParam1);
            if(Worker.HealthState == g_emNpcHealthState.Normal)
            {
                // Chooses a random cell from the map's activity scope by index.
                List<int> async = Worker.map.GetActivityScope();
                int toKey = async[World.RandomRange(0, async.Count)];
                // A cell where the worker cannot stay is reset to 0, which means the worker does
                // not move.
                if (!Worker.CheckKeyStayOK(toKey))
                {
                    toKey = 0;
                }
                // The worker walks only when the cell is nonzero, its sqrDistance from the worker
                // is at most 400, and a path check returns a positive result.
                if(toKey != 0 && GridMgr.Inst.sqrDistance(toKey, Worker.Key) <= 400 && Worker.map.CheckPath(Worker, toKey, g_emPathEndMode.OnPos, false, true) > 0)
                {
                    tlist.Add(ToilGoto.GotoGrid(toKey, g_emPathEndMode.OnPos));
                }
            }

            // The activity toil is added even when the worker does not move or is not healthy.
            tlist.Add(new ToilGetFun(fb, looktype).SetFlag("Doing"));            
            return tlist;
        }

        public override string GetDesc()
        {
            // Once the activity has started inside a room, a fixed indoor text replaces the kind's
            // text for every kind except ReadBook.
            if(doing && Worker.AtRoom != null && looktype != g_emFunLookSkyType.ReadBook)
            {
                return TFMgr.Get("看天花板");
            }
            switch(looktype)
            {
                case g_emFunLookSkyType.SunRise:
                {
                    return TFMgr.Get("晨观日出");
                }
                case g_emFunLookSkyType.SunDown:
                {
                    return TFMgr.Get("暮观日落");
                }
                case g_emFunLookSkyType.Moon:
                {
                    return TFMgr.Get("赏月");
                }
                case g_emFunLookSkyType.Sky:
                {
                    return TFMgr.Get("凝神望天");
                }
                case g_emFunLookSkyType.Star:
                {
                    return TFMgr.Get("夜观星象");
                }
                case g_emFunLookSkyType.Cloud:
                {
                    return TFMgr.Get("观云卷云舒");
                }
                case g_emFunLookSkyType.Rain:
                {
                    return TFMgr.Get("听雨");
                }
                case g_emFunLookSkyType.Snow:
                {
                    return TFMgr.Get("赏雪");
                }
                case g_emFunLookSkyType.Room:
                {
                    return TFMgr.Get("随便看看");
                }
                case g_emFunLookSkyType.ReadBook:
                {
                    return TFMgr.Get("读书品卷");
                }
                case g_emFunLookSkyType.Dance:
                {
                    return TFMgr.Get("翩然起舞");
                }
            }

            // Fallback text for any kind not matched above.
            return TFMgr.Get("发呆");
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if(Did && CMD != null)
            {
            }
        }

        protected override void OnToilBegin(ToilBase toil)
        {
            // doing is set only when the "Doing" toil begins, not for the walk before it.
            if(toil.Flag == "Doing")
            {
                doing = true;
            }
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
        }
        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }
    };
}
