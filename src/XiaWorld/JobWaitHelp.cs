/*
 * Drives a visitor who waits for the player's help or to be taken in, with behaviour keyed by
 * type. Depending on type, the visitor steps into a gate building, walks to a random spot in the
 * life area, or stays put. Types under 10 then wait in a long toil flagged Idle, and type 11 roams
 * up to five spots as a watcher. OnEnterJob stores the type in the HelperType flag, which
 * JobWalkerHelp reads when the player answers, and OnLeaveJob clears it. Toil begin and finish
 * hooks show and remove the help message and attach the event window to the visitor.
 */
using System.Collections.Generic;
using XiaWorld;

namespace XiaWorld
{
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobWaitHelp : JobBase
    {
        [Newtonsoft.Json.JsonProperty]
        private int type;

        //为自由行走下等待靠近的时候准备
        [Newtonsoft.Json.JsonProperty]
        private bool free = false;
        [Newtonsoft.Json.JsonProperty]
        private string desc;

        /// <summary>
        /// Event ID; a value of 0 or below means no event window is popped.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private int eventid;

        public JobWaitHelp() { }

        protected override void OnInit(params object[] objs)
        {
            free = false;
            // Arguments in order: int type, string desc, int eventid. A mismatched type throws at
            // the cast.
            type = (int)objs[0];
            desc = (string)objs[1];
            eventid = (int)objs[2];
        }

        private ToilBase GetWaitToil()
        {
            // Waits 600 with one label for types 2 and 3 and another for all other types. The
            // "ketou" animation is used for types 2 and 12, and only once a school exists.
            ToilIdle toil = new ToilIdle(600, false, (type == 2 || type == 3) ? TFMgr.Get("等待收留") : TFMgr.Get("等待帮助"), ((type == 2 || type == 12) && SchoolMgr.Instance.Created) ? "ketou" : "Idle");
            toil.SetFlag("Idle");
            return toil;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> retlist = new List<ToilBase>();
            BuildingThing buildingThing = null;
            // Type 2 always searches for TheGate. Other types under 10 search only when
            // RandomRate(0.3f) succeeds, and types 10 and up never search.
            if (type == 2 || (type < 10 && World.RandomRate(0.3f)))
            {
                buildingThing = Worker.map.Things.FindBuilding(Worker, 9999, "TheGate");
            }

            // Type 12 queues only the wait toil, so its visitor stays where it is.
            if (type == 12)
            {
                retlist.Add(GetWaitToil());
            }
            else if (buildingThing != null)
            {
                int workindex = buildingThing.CheckWorkSpace();
                retlist.Add(new ToilLockWorkSpace(buildingThing, workindex));
                ToilGoto gototoil = ToilGoto.GotoThing(buildingThing, g_emPathEndMode.Touch, workindex);
                retlist.Add(gototoil);
                gototoil.SetFogFind(false);
                retlist.Add(new ToilJump2Building(buildingThing, workindex));

                if (type < 10)
                {
                    retlist.Add(GetWaitToil());
                }
            }
            else
            {

                int key = Worker.map.GetRandomWalkAbleKeyinLifeArea();
                // A random walkable key in the life area is moved to a walkable cell within 10. If
                // no path reaches it, this branch queues only a one-second idle.
                key = Worker.world.map.GetWalkableAround(key, 10);
                if (Worker.map.CheckPath(Worker, key) == 0)
                {
                    retlist.Add(new ToilIdle(1f));
                }
                else
                {
                    ToilGoto gototoil = ToilGoto.GotoGrid(key, g_emPathEndMode.OnPos);

                    // The FreeWalk flag makes OnToilBegin subscribe to key changes, so the walk
                    // can be cut short once the visitor reaches the lit life area.
                    gototoil.SetFlag("FreeWalk");

                    retlist.Add(gototoil);
                    gototoil.SetFogFind(false);
                    if (type < 10)
                    {
                        retlist.Add(GetWaitToil());
                    }
                    
                }

            }

            // Type 11 tries five random targets. Each reachable one adds a walk flagged Watcher
            // and a 10-second observing idle, so with 3 reachable keys the job gains 3 pairs.
            if (type == 11)
            {
                for (int i = 0; i < 5; i++)
                {
                    int key = Worker.map.GetRandomWalkAbleKeyinLifeArea();
                    key = Worker.world.map.GetWalkableAround(key, 10);
                    if (Worker.map.CheckPath(Worker, key) != 0)
                    {
                        ToilGoto gototoil = ToilGoto.GotoGrid(key, g_emPathEndMode.OnPos);
                        gototoil.SetFlag("Watcher");
                        retlist.Add(gototoil);
                        gototoil.SetFogFind(false);
                        retlist.Add(new ToilIdle(10f, false, TFMgr.Get("观察")));
                    }
                }

            }

            return retlist;
        }

        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            // Event subscriptions are not part of the save, so a load during the free walk
            // subscribes again from the serialized free flag.
            if (free)
            {
                Worker.EventOnChangeKey += OnWorkerChangeKey;
            }
        }
        protected override void OnEnterJob(KStateQUnit unit)
        {
            if (type == 11)
            {
                Worker.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_FLYGAWALY);
            }
            else
            {
                // JobWalkerHelp reads this value back from the visitor when the player responds.
                Worker.SetSpecialFlag(g_emNpcSpecailFlag.HelperType, type);
            }
            
        }


        protected override void OnLeaveJob(KStateQUnit unit)
        {

            Worker.SetSpecialFlag(g_emNpcSpecailFlag.HelperType, 0);

            // Type 10 turns the visitor into a player disciple when the job ends. Its event window
            // is popped onto its position, and it gets a visitor modifier lasting 300 to 3000 (0.5
            // to 5 times 600). It then joins the player camp with auto-wear on.
            if (type == 10)
            {
                if (eventid > 0)
                {
                    GameEventMgr.Instance.PopEvent(eventid, Worker).SetTarget(Worker.Key);
                }


                Modifier.ModifierBase modifierBase = Worker.AddModifier("SysVistorModifier");
                if (modifierBase != null)
                {
                    modifierBase.Duration = World.RandomRange(0.5f, 5f) * 600;
                }

                Worker.ChangeRank(g_emNpcRank.Disciple, true);
                Worker.SetCamp(Fight.g_emFightCamp.Player);
                Worker.AutoWear = true;

            }
            if (type == 11)
            {
                Worker.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_FLYGAWALY);
            }

            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.RemoveMsg(43, Worker);
            }
            else 
            {

                MessageMgr.Instance.RemoveMessage(9, new List<Thing>() { Worker });
            }

        }

        private void OnWorkerChangeKey(int k)
        {
            //在野外改变key，就退到下一个toil中，用以去建筑
            if (Worker.IsInAreaLife && !Worker.InDark)
            {
                // FinishToil(true) ends the walk early on any key change that lands inside the
                // life area outside the dark. The handler stays subscribed until the walk's finish
                // hook removes it.
                GetCurToil().FinishToil(true);
            }
        }
        protected override void OnToilBegin(ToilBase toil)
        {
            if (toil.Flag == "FreeWalk")
            {
                free = true;
                Worker.EventOnChangeKey += OnWorkerChangeKey;
            }
            else if (toil.Flag == "Idle")
            {
                // Reaching the wait toil attaches the event window to the visitor's key and shows
                // mini help 38 for types 1 and 10. It also posts the waiting message through
                // whichever message system is active.
                if (eventid > 0)
                {
                    var wnd = GameEventMgr.Instance.PopEvent(eventid, Worker);
                    if (wnd != null)
                    {
                        wnd.SetTarget(Worker.Key);
                    }
                }

                if(type == 1 || type == 10)
                {
                    UILogicMgr.Instance.ShowMiniHelp(38, true);
                }

                if (MessageMgr.UseOldMessage)
                {

                    MsgMgr.Instance.AddMsg(43, null, null, Worker.Key, true, true);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(9,  new List<Thing>(){Worker}, null, -1, 0, 0);
                }
            }
        }
        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (toil.Flag == "FreeWalk")
            {
                free = false;
                Worker.EventOnChangeKey -= OnWorkerChangeKey;

                // Type 11 attaches its event window when a FreeWalk toil ends.
                if(type == 11 && eventid > 0)
                {
                    var wnd = GameEventMgr.Instance.PopEvent(eventid, Worker);
                    if(wnd != null)
                    {
                        wnd.SetTarget(Worker.Key);
                    }
                }
            }

            // Every toil end removes the waiting message, so it is visible only while a wait toil
            // runs.
            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.RemoveMsg(43, Worker);
            }
            else
            {
                MessageMgr.Instance.RemoveMessage(9, new List<Thing>() { Worker });
            }
        }

        public override string GetDesc()
        {
            if (string.IsNullOrEmpty(desc))
            {
                return base.GetDesc();
            }
            // Puts the description in parentheses before the current toil's text: desc A and toil
            // text B give "(A)B..".
            return string.Format("({0}){1}..", desc, m_lisToils[curTolisIndex].GetDesc());
        }

    }

}
