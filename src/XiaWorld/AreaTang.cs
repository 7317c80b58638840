/*
 * Binds an area to a tang by id and periodically buffs player NPCs standing inside it. Membership
 * is held as NPC IDs in Npcs, filled by the enter and leave hooks. Those hooks also run for NPCs
 * already on a tile when the tile is added to or removed from the area. Step adds elapsed time to
 * T, and once T reaches 5 it re-applies the tang's area modifier to members who joined that tang
 * and are alive, if the tang is active with positive master power. SetTang rebinds and fires an
 * AreaUpdate event, and OnRemove passes the bound id to SchoolMgr.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using XiaWorld.Modifier;

namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AreaTang : AreaBase
    {
        /// <summary>
        /// 0 means no tang is bound. Step and OnRemove act only when this is above 0.
        /// </summary>
        [JsonProperty]
        public int BindTang { get; private set; }

        /// <summary>
        /// Seconds since the last buff pass. Starting at 5 makes the first Step run a pass at once.
        /// </summary>
        [JsonProperty]
        public float T = 5f;

        /// <summary>
        /// Not serialized, so after a load it holds only NPCs reported through the enter hooks
        /// since then.
        /// </summary>
        private List<int> Npcs = new List<int>();

        public AreaTang()
            : base(null)
        {
            base.NeedUpdate = true;
        }

        /// <summary>
        /// Rebinding to the tang that is already bound returns early without an event. Passing null
        /// unbinds, setting BindTang to 0 and the default area name.
        /// </summary>
        public void SetTang(SchoolMgr.Tang tang)
        {
            if (tang != null && BindTang == tang.Id)
            {
                return;
            }
            if (tang != null)
            {
                BindTang = tang.Id;
                base.Name = tang.Name;
            }
            else
            {
                BindTang = 0;
                base.Name = TFMgr.Get("分堂区域");
            }
            EventMgr.Instance.EventTrigger(g_emEvent.AreaUpdate, null, this);
        }

        protected override void OnInit(AreaTypeDef def)
        {
            if (string.IsNullOrEmpty(base.Name))
            {
                base.Name = TFMgr.Get("分堂区域");
            }
            base.HasHUD = true;
        }

        protected override void OnAddGird(int key)
        {
            // NPCs already on the new tile are treated as entering, so they join Npcs without
            // having to step onto it.
            List<Npc> npcByKey = World.Instance.map.Things.GetNpcByKey(key);
            if (npcByKey != null)
            {
                foreach (Npc item in npcByKey)
                {
                    OnNpcEnterArea(item, key);
                }
            }
            base.OnAddGird(key);
        }

        protected override void OnRemoveGird(int key)
        {
            List<Npc> npcByKey = World.Instance.map.Things.GetNpcByKey(key);
            if (npcByKey != null)
            {
                foreach (Npc item in npcByKey)
                {
                    OnNpcLeaveArea(item, key);
                }
            }
            base.OnRemoveGird(key);
        }

        public override void Step(float dt)
        {
            base.Step(dt);
            // Example: with dt = 0.1, T reaches 5 after 50 steps. T is reset to 0 whether or not
            // any modifier was applied.
            T += dt;
            if (T >= 5f)
            {
                if (BindTang > 0)
                {
                    SchoolMgr.Tang tang = SchoolMgr.Instance.GetTang(BindTang);
                    if (tang != null && tang.IsActive())
                    {
                        TangMasteryDef tangMasteryDef = SchoolGlobleMgr.Instance.GetTangMasteryDef(tang.Mastery);
                        // The school's master power is added only when the tang's own power is
                        // above 0. For example, 3 plus a school value of 2 gives 5, which is
                        // passed to AddModifier.
                        int num = tang.GetTangMasterPower();
                        if (num > 0)
                        {
                            num += SchoolMgr.Instance.GetMasterPower();
                            foreach (int npc in Npcs)
                            {
                                Npc npc2 = ThingMgr.Instance.FindThingByID(npc) as Npc;
                                if (npc2.TangJoined != BindTang || npc2.IsDeath)
                                {
                                    continue;
                                }
                                // Both variants are removed before one is added, so an NPC whose
                                // disciple status changed does not keep the other one. Disciples
                                // get the Nei modifier and the others get Wai.
                                npc2.RemoveModifier(tangMasteryDef.AreaModifierNei);
                                npc2.RemoveModifier(tangMasteryDef.AreaModifierWai);
                                ModifierBase modifierBase = npc2.AddModifier((npc2.IsDisciple ? tangMasteryDef.AreaModifierNei : tangMasteryDef.AreaModifierWai), 1f, false, num, 0f);
                                if (modifierBase != null)
                                {
                                    // A duration of 5.5 s is longer than the 5 s pass interval, so
                                    // the buff lasts until it is refreshed and runs out soon after
                                    // the NPC leaves.
                                    modifierBase.Duration = 5.5f;
                                }
                            }
                        }
                    }
                }
                T = 0f;
            }
        }

        protected override void OnNpcEnterArea(Npc npc, int key)
        {
            // Only player-owned NPCs that are not visitors are tracked, and each ID is stored
            // once.
            if (npc.IsPlayerThing && !npc.IsVistor && !Npcs.Contains(npc.ID))
            {
                Npcs.Add(npc.ID);
            }
        }

        protected override void OnNpcLeaveArea(Npc npc, int key)
        {
            if (Npcs.Contains(npc.ID))
            {
                Npcs.Remove(npc.ID);
            }
        }

        public override void OnRemove()
        {
            if (BindTang > 0)
            {
                SchoolMgr.Instance.BingTangArea(BindTang);
            }
            base.OnRemove();
        }

        public override void Show(bool show, bool clean = true)
        {
            base.Show(show, clean);
        }
    }
}
