/*
 * Resolves skill definitions from two sources. Static XML templates are loaded once with mod and
 * language overlays and lazily merged with their parent chain. Per-game random skills are stored
 * under generated names and carried through the save. GetDef prefers a generated skill over the
 * template of the same name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XLua;

namespace XiaWorld.Fight
{
    public class FightSkilTemplate
    {
        /// <summary>
        /// Static, so templates persist across games and reload only on the first Init or a
        /// settings reload.
        /// </summary>
        static Dictionary<string, FightSkillDef> m_mapTemplates = null;
        public void Init()
        {
            if (m_mapTemplates == null || GameWatch.Instance.ReloadSettings )
            {
                m_mapTemplates = new Dictionary<string, FightSkillDef>();
            KLog.Log(KLogLevel.game, "Load SkillTemplate");

            // Both branches end with i stored under its Name, so a definition loaded later
            // replaces an earlier one with the same Name.
            ModsMgr.Instance.LoadXmlDefs<FightSkillTemplateDefs>("Settings/Fight/FightSkillTemplate", (funs, flag) =>
            {
                foreach (var i in funs.Skills)
                {
                    if (!m_mapTemplates.ContainsKey(i.Name))
                    {
                        m_mapTemplates.Add(i.Name, i);
                    }
                    else
                    {
                        m_mapTemplates[i.Name] = i;
                    }
                }
            });
            ModsMgr.Instance.DoXmlDefsLanguage<FightSkillDef>("Settings/Fight/FightSkillTemplate", m_mapTemplates);
            KLog.Log(KLogLevel.game, "Load SkillTemplate Count:" + m_mapTemplates.Count);
            }
        }
        /// <summary>
        /// Holds the generated skills by name and, for each parent template, the counter used to
        /// number them. Save hands both dictionaries to the save data and Load replaces them.
        /// </summary>
        Dictionary<string, FightSkillDef> m_mapSkillDefs = new Dictionary<string, FightSkillDef>();
        Dictionary<string, int> m_mapSkillDefIndex = new Dictionary<string, int>();

        public void Save(SaveLoad.SL_GAME data)
        {
            data.Skill = new SaveLoad.SL_SKILL();
            data.Skill.SkillDefs = m_mapSkillDefs;
            data.Skill.SkillDefIndex = m_mapSkillDefIndex;
        }
        public IEnumerator Load(SaveLoad.SL_GAME data)
        {
            m_mapSkillDefs = data.Skill.SkillDefs;
            m_mapSkillDefIndex = data.Skill.SkillDefIndex;
            yield break;
        }
        public void AfterLoad(SaveLoad.SL_GAME data)
        {
            
        }
        /// <summary>
        /// An unknown name logs a warning and resolves to SYS_LOST instead. On first use a template
        /// inherits from its Parent, itself resolved recursively, or else from FightSkillDef._Base,
        /// and _Init prevents a repeat.
        /// </summary>
        public FightSkillDef GetBaseDef(string name)
        {
            FightSkillDef back = null;
            if (!m_mapTemplates.TryGetValue(name, out back))
            {
                KLog.Warn("cant find fightskill:{0}", name);
                return GetBaseDef("SYS_LOST");
            }
            if (!back._Init)
            {
                FightSkillDef baseparent = FightSkillDef._Base;
                if (!string.IsNullOrEmpty(back.Parent))
                {
                    baseparent = GetBaseDef(back.Parent);
                }
                back = GameUlt.InheritClass<FightSkillDef>(back, baseparent);

                back._Init = true;
            }
            return back;
        }

        public FightSkillDef RandomNewDef(int Glevel = 1)
        {
            FightSkillDef back = SkillRandomMechine.RandomSkill(Glevel);
            int index = 0;
            // Each parent is numbered separately from 1, so the first skill from TDamageSkill is
            // TDamageSkill-1 and the next is TDamageSkill-2. After the increment, index equals the
            // stored counter.
            if (!m_mapSkillDefIndex.TryGetValue(back.Parent, out index))
            {
                m_mapSkillDefIndex[back.Parent] = 0;
            }
            m_mapSkillDefIndex[back.Parent]++;
            index++;

            back.Name = string.Format("{0}-{1}", back.Parent, index);
            m_mapSkillDefs[back.Name] = back;
            return back;
        }
        public FightSkillDef GetDef(string name)
        {
            FightSkillDef back = null;
            if (m_mapSkillDefs.TryGetValue(name, out back))
            {
                return back;
            }
            return GetBaseDef(name);
        }
        public void RemoveDef(string name)
        {
            m_mapSkillDefs.Remove(name);
        }
        public void Destroy()
        {

        }
    }
}
