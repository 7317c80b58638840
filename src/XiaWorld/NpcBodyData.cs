using System.Collections.Generic;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// A character's body: the tree of parts built from its BodyDef, the damages on them, the parts
    /// it has lost, and whether it lives. A damage grows or heals by its Progress (0..1) at its
    /// TreatValue per second; it heals away at 0 (or becomes its Previous damage) and turns into its
    /// Next damage at 1. A part's Integrity is what its damages leave of it; a deadly part at 0
    /// kills.
    /// </summary>
    public class NpcBodyData
    {
        public class NpcBodyPart
        {
            public BodyPartDef def;
            public NpcBodyPart Parent;
            public List<NpcBodyPart> Children = new List<NpcBodyPart>();
            public List<NpcDamage> Damages = new List<NpcDamage>();
            public NpcBodyData Body;
            public bool Removed;

            public Npc Owner
            {
                get { return Body.Mgr != null ? Body.Mgr.me : null; }
            }

            /// <summary>1 for a whole part, less by the value of each damage on it, 0 when lost.</summary>
            public float Integrity
            {
                get
                {
                    if (Removed)
                    {
                        return 0f;
                    }
                    float v = 1f;
                    foreach (NpcDamage d in Damages)
                    {
                        v -= d.GetValue();
                    }
                    return Mathf.Clamp01(v);
                }
            }
        }

        public class NpcDamage
        {
            public int ID;
            public NpcDamageDef def;
            public NpcBodyPart Part;
            /// <summary>How far the damage has gone, 0 (healed) to 1 (at its worst).</summary>
            public float Progress;
            /// <summary>Who or what caused it, for the tooltip.</summary>
            public string From;
            /// <summary>How strong the treatment on it is, while TreatDuration lasts.</summary>
            public float Treat;
            /// <summary>Seconds of treatment left.</summary>
            public float TreatDuration;

            /// <summary>
            /// The change of Progress per second: the damage's own trend, less the treatment and
            /// the elixirs for its label (positive worsens, negative heals).
            /// </summary>
            public float TreatValue
            {
                get
                {
                    float v = def.Trend;
                    if (TreatDuration > 0f)
                    {
                        v -= Treat * def.TreatConstant / 600f;
                    }
                    if (Part != null)
                    {
                        v -= Part.Body.GetDamageLableTreat(def.Lable) * def.TreatConstant / 600f;
                    }
                    return v;
                }
            }

            /// <summary>How much of its part the damage takes: between the def's ValueMin and ValueMax by Progress.</summary>
            public float GetValue()
            {
                return Mathf.Lerp(def.ValueMin, def.ValueMax, Progress);
            }
        }

        class ElixirTreat
        {
            public float Value;
            public float Duration;
        }

        public NpcPropertyMgr Mgr;

        /// <summary>Every part of the body, lost ones too, in tree order.</summary>
        public List<NpcBodyPart> Parts = new List<NpcBodyPart>();

        /// <summary>The parts with damages on them (not lost).</summary>
        public List<NpcBodyPart> DamageParts = new List<NpcBodyPart>();

        /// <summary>The parts the body has lost.</summary>
        public List<NpcBodyPart> RemovedParts = new List<NpcBodyPart>();

        public bool Dead { get; private set; }

        string m_sBodyName;
        int m_nMaxID;
        Dictionary<g_emDamageLable, ElixirTreat> m_mapElixir = new Dictionary<g_emDamageLable, ElixirTreat>();

        public NpcBodyData(NpcPropertyMgr mgr, string bodyName)
        {
            Mgr = mgr;
            m_sBodyName = bodyName;
            Build();
        }

        void Build()
        {
            Parts.Clear();
            DamageParts.Clear();
            RemovedParts.Clear();
            BodyDef def = string.IsNullOrEmpty(m_sBodyName) ? null : NpcMgr.Instance.GetBodyDef(m_sBodyName);
            if (def != null && def.Part != null)
            {
                AddPart(def.Part, null);
            }
        }

        void AddPart(BodyPartDef def, NpcBodyPart parent)
        {
            NpcBodyPart part = new NpcBodyPart { def = def, Parent = parent, Body = this };
            Parts.Add(part);
            if (parent != null)
            {
                parent.Children.Add(part);
            }
            if (def.Parts != null)
            {
                foreach (BodyPartDef child in def.Parts)
                {
                    AddPart(child, part);
                }
            }
        }

        /// <summary>The least Integrity of the deadly parts (1 when there is none); 0 once dead.</summary>
        public float HealthValue
        {
            get
            {
                if (Dead)
                {
                    return 0f;
                }
                float v = 1f;
                foreach (NpcBodyPart part in Parts)
                {
                    if (part.def.Deadly > 0)
                    {
                        v = Mathf.Min(v, part.Integrity);
                    }
                }
                return v;
            }
        }

        /// <summary>Alive with a deadly part nearly gone.</summary>
        public bool Dying
        {
            get { return !Dead && HealthValue <= 0.1f; }
        }

        public NpcBodyPart GetPart(string name)
        {
            foreach (NpcBodyPart part in Parts)
            {
                if (part.def.Name == name)
                {
                    return part;
                }
            }
            return null;
        }

        public bool PartIsBroken(string name)
        {
            NpcBodyPart part = GetPart(name);
            return part == null || part.Integrity <= 0f;
        }

        /// <summary>A part that is still there, of that kind (Any: of every kind), picked by its Rate.</summary>
        public NpcBodyPart RandomPart(g_emBodyPartKind kind = g_emBodyPartKind.Any)
        {
            List<NpcBodyPart> parts = new List<NpcBodyPart>();
            float total = 0f;
            foreach (NpcBodyPart part in Parts)
            {
                if (part.Removed || (kind != g_emBodyPartKind.Any && part.def.Kind != kind) || part.def.Rate <= 0f)
                {
                    continue;
                }
                parts.Add(part);
                total += part.def.Rate;
            }
            if (parts.Count == 0)
            {
                return null;
            }
            float r = World.RandomRange(0f, total);
            foreach (NpcBodyPart part in parts)
            {
                r -= part.def.Rate;
                if (r <= 0f)
                {
                    return part;
                }
            }
            return parts[parts.Count - 1];
        }

        public NpcDamage AddDamage(string partName, string name, float p = 1f, bool makemood = false, bool fight = false, float treat = 0f, float treatDuration = 0f, string from = null)
        {
            NpcBodyPart part = GetPart(partName);
            if (part == null)
            {
                KLog.Warn("cant find body part:{0}", partName);
                return null;
            }
            return AddDamage(part, name, p, makemood, fight, treat, treatDuration, from);
        }

        /// <summary>
        /// Puts the damage on the part at Progress p (a damage of that name already there goes up by
        /// p). makemood gives the character a bad mood for it, outside fights. from, when given,
        /// is its cause, written before the death check reads it.
        /// </summary>
        public NpcDamage AddDamage(NpcBodyPart part, string name, float p = 1f, bool makemood = false, bool fight = false, float treat = 0f, float treatDuration = 0f, string from = null)
        {
            if (Dead || part == null || part.Removed)
            {
                return null;
            }
            NpcDamageDef def = NpcMgr.Instance.GetDamageDef(name);
            if (def == null)
            {
                return null;
            }
            NpcDamage damage = part.Damages.Find(d => d.def.Name == def.Name);
            if (damage != null)
            {
                damage.Progress = Mathf.Clamp01(damage.Progress + p);
            }
            else
            {
                damage = new NpcDamage { ID = ++m_nMaxID, def = def, Part = part, Progress = Mathf.Clamp01(p) };
                part.Damages.Add(damage);
                if (!DamageParts.Contains(part))
                {
                    DamageParts.Add(part);
                }
            }
            if (from != null)
            {
                damage.From = from;
            }
            if (treatDuration > 0f)
            {
                damage.Treat = treat;
                damage.TreatDuration = treatDuration;
            }
            if (makemood && !fight && Mgr != null && Mgr.me != null)
            {
                Mgr.me.AddMood("TerribleThing1", def.DisplayName);
            }
            Changed();
            CheckDeath(damage.From ?? damage.def.DisplayName);
            return damage;
        }

        /// <summary>Damage of that name on a random part of that kind (from: its cause, as AddDamage).</summary>
        public NpcDamage RandomDamage(float p, string name, g_emBodyPartKind kind, string from = null)
        {
            NpcBodyPart part = RandomPart(kind);
            return part == null ? null : AddDamage(part, name, p, true, false, 0f, 0f, from);
        }

        public NpcDamage GetDamage(int id)
        {
            foreach (NpcBodyPart part in Parts)
            {
                foreach (NpcDamage d in part.Damages)
                {
                    if (d.ID == id)
                    {
                        return d;
                    }
                }
            }
            return null;
        }

        public void UpdateDamageP(NpcDamage damage, float p)
        {
            if (damage == null)
            {
                return;
            }
            damage.Progress = Mathf.Clamp01(p);
            CheckDeath(damage.From ?? damage.def.DisplayName);
        }

        public void RemoveDamage(int id)
        {
            RemoveDamage(GetDamage(id));
        }

        public void RemoveDamage(NpcDamage damage)
        {
            if (damage == null || damage.Part == null)
            {
                return;
            }
            damage.Part.Damages.Remove(damage);
            if (damage.Part.Damages.Count == 0)
            {
                DamageParts.Remove(damage.Part);
            }
            Changed();
        }

        public void RemoveAllDamange()
        {
            foreach (NpcBodyPart part in Parts)
            {
                part.Damages.Clear();
            }
            DamageParts.Clear();
            m_mapElixir.Clear();
            Changed();
        }

        /// <summary>The strength of the elixirs working on that label now (0 when none).</summary>
        public float GetDamageLableTreat(g_emDamageLable lable)
        {
            ElixirTreat t;
            return m_mapElixir.TryGetValue(lable, out t) && t.Duration > 0f ? t.Value : 0f;
        }

        /// <summary>An elixir eaten: it treats the damages of its RecoveryLable for its RecoveryDuration.</summary>
        public void AddElixir(ThingDef def, float rate)
        {
            ElixirData elixir = def.Item != null ? def.Item.Elixir : null;
            if (elixir == null || elixir.RecoveryLable == null)
            {
                return;
            }
            foreach (g_emDamageLable lable in elixir.RecoveryLable)
            {
                ElixirTreat t;
                if (!m_mapElixir.TryGetValue(lable, out t))
                {
                    t = new ElixirTreat();
                    m_mapElixir[lable] = t;
                }
                t.Value = Mathf.Max(t.Duration > 0f ? t.Value : 0f, elixir.RecoveryValue * rate);
                t.Duration = Mathf.Max(t.Duration, elixir.RecoveryDuration * 600f);
            }
        }

        /// <summary>
        /// The part (and what hangs on it) is lost. With checkDeath, losing a deadly part kills,
        /// with from as the cause.
        /// </summary>
        public void CutPart(string name, bool checkDeath = true, string from = null)
        {
            NpcBodyPart part = GetPart(name);
            if (part == null || part.Removed)
            {
                return;
            }
            bool deadly = false;
            Remove(part, ref deadly);
            Changed();
            if (checkDeath && deadly)
            {
                Kill(from);
            }
        }

        void Remove(NpcBodyPart part, ref bool deadly)
        {
            if (part.Removed)
            {
                return;
            }
            part.Removed = true;
            deadly |= part.def.Deadly > 0;
            DamageParts.Remove(part);
            RemovedParts.Add(part);
            foreach (NpcBodyPart child in part.Children)
            {
                Remove(child, ref deadly);
            }
        }

        public void RevivePart(string name)
        {
            RevivePart(GetPart(name));
        }

        /// <summary>A lost part grows back whole, with the parts above it that were lost too.</summary>
        public void RevivePart(NpcBodyPart part)
        {
            if (part == null || !part.Removed)
            {
                return;
            }
            if (part.Parent != null)
            {
                RevivePart(part.Parent);
            }
            part.Removed = false;
            part.Damages.Clear();
            RemovedParts.Remove(part);
            Changed();
        }

        /// <summary>Every lost part grows back.</summary>
        public void BuildBody()
        {
            foreach (NpcBodyPart part in RemovedParts.ToArray())
            {
                RevivePart(part);
            }
        }

        /// <summary>The body made whole again for a puppet: no damages, no lost parts, alive.</summary>
        public void Revive2PuppetBody()
        {
            Dead = false;
            RemoveAllDamange();
            BuildBody();
        }

        /// <summary>
        /// The character dies of cause (none given: the worst damage on its deadly parts, by its
        /// source, else its name). message logs it; god is passed on to the death (a god leaves no
        /// corpse count).
        /// </summary>
        public void Kill(string cause = null, bool message = true, bool god = false)
        {
            if (Dead)
            {
                return;
            }
            cause = cause ?? DeadlyDamage();
            Dead = true;
            Npc npc = Mgr != null ? Mgr.me : null;
            if (npc == null)
            {
                return;
            }
            npc.DieCause = cause;
            if (message)
            {
                KLog.Log(KLogLevel.Die, "{0} {1}", npc.GetName(), cause ?? string.Empty);
            }
            npc.DoDeath(god);
            EventMgr.Instance.EventTrigger(g_emEvent.NpcHealthChanged, npc);
        }

        void CheckDeath(string from)
        {
            if (Dead)
            {
                return;
            }
            foreach (NpcBodyPart part in Parts)
            {
                if (part.def.Deadly > 0 && part.Integrity <= 0f)
                {
                    Kill(from ?? DeadlyDamage() ?? part.def.DisplayName);
                    return;
                }
            }
        }

        /// <summary>The worst damage on the deadly parts: its source, else its name (null when none).</summary>
        string DeadlyDamage()
        {
            NpcDamage worst = null;
            foreach (NpcBodyPart part in Parts)
            {
                if (part.def.Deadly <= 0)
                {
                    continue;
                }
                foreach (NpcDamage d in part.Damages)
                {
                    if (worst == null || d.GetValue() > worst.GetValue())
                    {
                        worst = d;
                    }
                }
            }
            return worst == null ? null : worst.From ?? worst.def.DisplayName;
        }

        void Changed()
        {
            if (Mgr != null && Mgr.me != null && EventMgr.Instance != null)
            {
                EventMgr.Instance.EventTrigger(g_emEvent.NpcHealthChanged, Mgr.me);
            }
        }

        public void Step(float dt)
        {
            if (Dead)
            {
                return;
            }
            foreach (KeyValuePair<g_emDamageLable, ElixirTreat> pair in m_mapElixir)
            {
                pair.Value.Duration -= dt;
            }
            bool changed = false;
            foreach (NpcBodyPart part in DamageParts.ToArray())
            {
                foreach (NpcDamage d in part.Damages.ToArray())
                {
                    float rate = d.TreatValue;
                    if (d.TreatDuration > 0f)
                    {
                        d.TreatDuration -= dt;
                        if (d.TreatDuration <= 0f)
                        {
                            d.TreatDuration = 0f;
                            d.Treat = 0f;
                        }
                    }
                    if (rate == 0f)
                    {
                        continue;
                    }
                    d.Progress += rate * dt;
                    if (d.Progress <= 0f)
                    {
                        changed = true;
                        if (!string.IsNullOrEmpty(d.def.Previous))
                        {
                            Replace(d, d.def.Previous, 1f);
                        }
                        else
                        {
                            part.Damages.Remove(d);
                        }
                    }
                    else if (d.Progress >= 1f)
                    {
                        d.Progress = 1f;
                        if (!string.IsNullOrEmpty(d.def.Next))
                        {
                            changed = true;
                            Replace(d, d.def.Next, 0f);
                        }
                    }
                }
                if (part.Damages.Count == 0)
                {
                    DamageParts.Remove(part);
                }
            }
            if (changed)
            {
                Changed();
            }
            CheckDeath(null);
        }

        /// <summary>The damage becomes the named one (worse or milder), at progress p.</summary>
        void Replace(NpcDamage d, string name, float p)
        {
            NpcDamageDef def = NpcMgr.Instance.GetDamageDef(name);
            if (def == null)
            {
                d.Part.Damages.Remove(d);
                return;
            }
            d.def = def;
            d.Progress = p;
        }

        public void GetSaveData(SL_NpcPropertyMgr data)
        {
            SL_NpcBodyData sl = new SL_NpcBodyData();
            sl.Dead = Dead;
            sl.MaxID = m_nMaxID;
            foreach (NpcBodyPart part in RemovedParts)
            {
                sl.RemovedParts.Add(part.def.Name);
            }
            foreach (NpcBodyPart part in Parts)
            {
                foreach (NpcDamage d in part.Damages)
                {
                    sl.Damages.Add(new SL_NpcBodyData.Damage
                    {
                        ID = d.ID,
                        Part = part.def.Name,
                        Name = d.def.Name,
                        Progress = d.Progress,
                        From = d.From,
                        Treat = d.Treat,
                        TreatDuration = d.TreatDuration,
                    });
                }
            }
            foreach (KeyValuePair<g_emDamageLable, ElixirTreat> pair in m_mapElixir)
            {
                if (pair.Value.Duration > 0f)
                {
                    sl.Elixirs.Add(new SL_NpcBodyData.Elixir { Lable = pair.Key, Value = pair.Value.Value, Duration = pair.Value.Duration });
                }
            }
            data.BodyData = sl;
        }

        public void AfterLoad(SL_NpcPropertyMgr data)
        {
            SL_NpcBodyData sl = data != null ? data.BodyData : null;
            if (sl == null)
            {
                return;
            }
            Build();
            m_mapElixir.Clear();
            foreach (string name in sl.RemovedParts)
            {
                NpcBodyPart part = GetPart(name);
                bool deadly = false;
                if (part != null)
                {
                    Remove(part, ref deadly);
                }
            }
            foreach (SL_NpcBodyData.Damage d in sl.Damages)
            {
                NpcBodyPart part = GetPart(d.Part);
                NpcDamageDef def = NpcMgr.Instance.GetDamageDef(d.Name);
                if (part == null || def == null)
                {
                    continue;
                }
                part.Damages.Add(new NpcDamage { ID = d.ID, def = def, Part = part, Progress = d.Progress, From = d.From, Treat = d.Treat, TreatDuration = d.TreatDuration });
                if (!part.Removed && !DamageParts.Contains(part))
                {
                    DamageParts.Add(part);
                }
            }
            foreach (SL_NpcBodyData.Elixir e in sl.Elixirs)
            {
                m_mapElixir[e.Lable] = new ElixirTreat { Value = e.Value, Duration = e.Duration };
            }
            m_nMaxID = sl.MaxID;
            Dead = sl.Dead;
        }
    }
}
