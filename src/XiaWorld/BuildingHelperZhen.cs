/*
 * Runs a formation building through a closed/open cycle. OpenCMD and CloseCMD either queue a timed
 * simple action and enter WaitOpen or WaitClose, or, during the opposite wait, cancel the pending
 * command and set the final state directly. Open() and Close() apply the final state and send
 * messages to the view. While Open, OnStep casts fabao items from the bag about once per second
 * and fills their ling. It calls Close after 60 seconds in which no fight is found. State, FireDt
 * and CMDID are saved; BackDt is not.
 */
using UnityEngine;
using XiaWorld;

namespace XiaWorld
{
    public class BuildingHelperZhen:BuildingHelperBase
    {
        public ZhenState State { get; private set; }
        /// <summary>
        /// FireDt accumulates time toward the next casts. BackDt accumulates time in which
        /// FightingCheck found nothing, and only Close resets it.
        /// </summary>
        private float FireDt = 0;
        private float BackDt = 0;
        /// <summary>
        /// ID of the pending simple-action command. Zero means none.
        /// </summary>
        private int CMDID = 0;

        /// <summary>
        /// The declaration order is relied on. OpenCMD returns for values at or above Open (Open,
        /// WaitOpen, WaitNpc), and CloseCMD returns for values at or below WaitClose (Close,
        /// WaitClose), so reordering changes both.
        /// </summary>
        public enum ZhenState
        {
            Close,  
            WaitClose,
            Open,
            WaitOpen,
            WaitNpc
        }

        public override void OnGetSaveData(SaveLoad.SL_Building data)
        {
            data.nP1 = (int)State;
            data.fP1 = FireDt;
            data.nP2 = CMDID;
        }

        public override void OnLoadSaveData(SaveLoad.SL_Building data)
        {
            FireDt = data.fP1;
            State = (ZhenState)data.nP1;
            CMDID = data.nP2;
        }

        public override void OnAfterLoad(SaveLoad.SL_Building data)
        {
        }

        public void OpenCMD()
        {
            if (State >= ZhenState.Open)
            {
                return;
            }
            if (State==ZhenState.Close)
            {
                CommandSimpleAction action = building.AddSimpleActionCommand(4f,
                    "assemble", TFMgr.Get("开启阵法"), "ZhenOpen", 0f,null,1,null,"ZhenAction");
                CMDID = action.ID;
                State = ZhenState.WaitOpen;
            }
            else
            {
                if (CMDID>0)
                {
                    var cmd = CommandMgr.Instance.FindCommandByID(CMDID) as CommandSimpleAction;
                    cmd?.FinishCommand(true);
                }
                State = ZhenState.Open;
            }
        }

        public void CloseCMD()
        {
            if (State <= ZhenState.WaitClose)
            {
                return;
            }
            if (State == ZhenState.Open)
            {
                CommandSimpleAction action = building.AddSimpleActionCommand(2f,
                    "assemble", TFMgr.Get("关闭阵法"), "ZhenClose", 0f,null,1,null,"ZhenAction");
                CMDID = action.ID;
                State = ZhenState.WaitClose;
            }
            else
            {
                if (CMDID > 0)
                {
                    var cmd = CommandMgr.Instance.FindCommandByID(CMDID) as CommandSimpleAction;
                    cmd?.FinishCommand(true);
                }
                State = ZhenState.Close;
            }
        }

        public void Open()
        {
            State = ZhenState.Open;
            CMDID = 0;
            building.View.SendViewMessage("OpenZhen", null);
            // Stepping with 5 seconds right away gives FireDt at least 5, so ceil(5) = 5 casting
            // attempts happen at once. If no fight is found, BackDt also grows by 5.
            OnStep(5f);
        }

        public void Close()
        {
            // Deployed fabao are recalled before the state changes.
            building.FightBody.RecallFaBao(false, Fight.g_emFaBaoMode.Zhen);
            State = ZhenState.Close;
            BackDt = 0f;
            if (CMDID>0)
            {
                var cmd = CommandMgr.Instance.FindCommandByID(CMDID) as CommandSimpleAction;
                cmd?.FinishCommand(true);
                CMDID = 0;
            }
            building.View.SendViewMessage("CloseZhen", null);
        }

        public override void OnStep(float dt)
        {
            if (State == ZhenState.Open)
            {
                // BackDt is not reset when a fight is found, so the 60 seconds add up over all
                // quiet steps since the last Close.
                bool check = FightingCheck();
                if (!check)
                {
                    BackDt+=dt;
                    if (BackDt>=60)
                    {
                        Close();
                    }
                }
                // Rechecked because Close() above may have just ended the Open state.
                if (State == ZhenState.Open)
                {
                    FireDt += dt;
                    if (FireDt >= 1.0f)
                    {
                        // Each whole or part second owed gives one attempt, and then the remainder
                        // is dropped. For example, FireDt 2.3 gives 3 attempts and then resets to
                        // 0.
                        int c = Mathf.CeilToInt(FireDt / 1f);
                        for (int i = 0; i < c; i++)
                        {
                            var fb = CheckFabao();
                            if (fb != null)
                            {
                                var f = building.FightBody.CastFaboFromBag(fb, Fight.g_emFaBaoMode.Zhen);
                                // The cast fabao's ling is topped up by the shortfall of the bag
                                // item, fb.MaxLing minus fb.LingV.
                                if (fb.LingV<fb.MaxLing)
                                {
                                    f.AddLing(fb.MaxLing - fb.LingV);
                                }
                            }
                        }
                        FireDt = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first fabao in the bag that is not fighting. It returns null when there is
        /// none, or when 15 fighting fabao are counted, even if an idle one appeared earlier in the
        /// list.
        /// </summary>
        ItemThing CheckFabao()
        {
            int c = 0;
            ItemThing item = null;
            foreach (var t in building.Bag.m_lisItems)
            {
                if (!t.IsFaBao)
                {
                    continue;
                }

                if (t.Fabao.IsFighting)
                {
                    c++;
                    if (c >= 15)
                    {
                        return null;
                    }
                }
                else if(item == null)
                {
                    item = t;
                }
            }
            return item;
        }

        /// <summary>
        /// True as soon as any enemy-camp fight body passes every filter: its NPC has normal
        /// health, its bound thing is selectable, alive and valid, the NPC has a fight body, is a
        /// disciple, and is currently fighting.
        /// </summary>
        bool FightingCheck()
        {
            var e = Fight.FightMgr.Instance.GetFightBodys(Fight.g_emFightCamp.Enemy);
            if (e!=null)
            {
                foreach (var zp in e)
                {
                    if (zp == null) continue;
                    if (zp.Npc == null) continue;
                    if (zp.Npc.HealthState != g_emNpcHealthState.Normal) continue;
                    if (!zp.BindThing.IsSelectAble) continue;
                    if (zp.BindThing.IsDeath) continue;
                    if (!zp.BindThing.IsValid) continue;
                    if (zp.Npc.FightBody == null) continue;
                    var ss = zp.Npc.IsDisciple;
                    var xz = zp.Npc.FightBody.IsFighting;
                    if (!ss) continue;
                    if (!xz) continue;
                    return true;
                }
            }
            return false;
        }
    }
}
