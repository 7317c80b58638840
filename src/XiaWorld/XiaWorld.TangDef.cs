/*
 * Definitions of hall mastery (Tang) read from XML and the scoring of an Npc against one
 * definition. GetLevel adds up capped contributions from the listed skills, base properties, realm
 * rank table, DaoHang ratio and a required Gong skill, then truncates to an int. GetPowerDesc
 * builds the matching text, using GetLevel for its header line and recomputing each term for the
 * lines that follow. GetGRank parses the GRank text once and caches it in GRankA.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld {
    [XmlRoot("TangDefs")]
    public class TangMasteryDefs {
        [XmlArray("List"), XmlArrayItem("Tang")]
        public List<TangMasteryDef> Defs = new List<TangMasteryDef>();
    }

    public class TangMasteryDef {
        [XmlIgnore]
        public bool _Init;
        /// <summary>
        /// DaoHang is 0 here, which turns the DaoHang term off; the field's own MinValue default
        /// also fails the DaoHang &gt; 0 test.
        /// </summary>
        public static TangMasteryDef _Base = new TangMasteryDef() { _Init = true, DaoHang = 0 };

        [XmlAttribute]
        public string Parent;

        [XmlAttribute]
        public string Name;

        public string Desc;

        public string Icon;
        public string DisplayName;

        [XmlArray("Skills"), XmlArrayItem("li")]
        public List<g_emNpcSkillType> Skills;

        [XmlArray("FiveBases"), XmlArrayItem("li")]
        public List<g_emNpcBasePropertyType> FiveBases;

        public float DaoHang = float.MinValue;
        /// <summary>
        /// Comma-separated integers, one per realm level; see GetGRank.
        /// </summary>
        public string GRank;
        public string GongSkill;

        public string AreaModifierWai;
        public string AreaModifierNei;

        public string Modifier;

        /// <summary>
        /// Fills a five-slot array from GRank, leaving unlisted slots at 0: "1,2,3" gives
        /// [1,2,3,0,0]. GRank must hold at most five numeric values; a sixth would index past the
        /// array and a non-number makes int.Parse throw. An empty GRank yields all zeros, and that
        /// array is also cached.
        /// </summary>
        public int[] GetGRank(){
            if (GRankA != null){
                return GRankA;
            }
            GRankA = new int[5];
            if (!string.IsNullOrEmpty(GRank)){
                var ss = GRank.Split(',');
                for (int i = 0; i < ss.Length; i++)
                {
                    GRankA[i] = int.Parse(ss[i]);
                }
            }
            return GRankA;
        }

        /// <summary>
        /// Each skill and property line shows the same clamped value that GetLevel adds. The
        /// DaoHang line clamps to -5..5, while GetLevel adds the raw ratio, so the shown value and
        /// the summed value can differ.
        /// </summary>
        public string GetPowerDesc(Npc npc){
            string desc = string.Format(TFMgr.Get("[color=#bf642f]分堂掌管能力：{0}[/color]\n"), 
                                GameDefine.GetValueByMap(GameDefine.TangMasterPowerDesc, GetLevel(npc))
                            );
            if (Skills != null){
                foreach (var e in Skills)
                {
                    desc += string.Format(TFMgr.Get("{0}加成：{1}\n"), 
                        GameDefine.GetSkillName(e, npc.IsDisciple), 
                        GameUlt.GetPlusFlagString(Mathf.Clamp(npc.PropertyMgr.SkillData.GetSkillLevel(e) - 15, -5, 5), 0, 1)
                    );
                }
            }
            if (FiveBases != null){
                foreach (var e in FiveBases)
                {
                    desc += string.Format(TFMgr.Get("{0}加成：{1}\n"), 
                        GameDefine.GetBasePropertyName(e), 
                        GameUlt.GetPlusFlagString(Mathf.Clamp(npc.PropertyMgr.BaseData.GetValue(e) - 5, -5, 5), 0, 1)
                    );
                }
            }
            if (!string.IsNullOrEmpty(GRank)){
                // Realm level 0 adds nothing; level n reads slot n-1 of the rank table.
                int gl = (int)npc.PropertyMgr.Practice.GongStateLevel;
                if (gl > 0){
                    desc += string.Format(TFMgr.Get("境界加成：{0}\n"), GameUlt.GetPlusFlagString(GetGRank()[gl -1], 0, 1));
                }
            }
            if (DaoHang > 0) {
                desc += string.Format(TFMgr.Get("道行加成：{0}\n"), GameUlt.GetPlusFlagString(Mathf.Clamp(npc.PropertyMgr.Practice.DaoHang / DaoHang, -5, 5), 0, 1));
            }
            if (!string.IsNullOrEmpty(GongSkill)) {
                int l = 0;
                if (npc.PropertyMgr.Practice.Gong != null && npc.PropertyMgr.Practice.Gong.CheckSkill(GongSkill)){
                    l = 5;
                }
                desc += string.Format(TFMgr.Get("功法加成：{0}\n"), GameUlt.GetPlusFlagString(l, 0, 1));
            }
            return desc;
        }

        /// <summary>
        /// Skill terms are level minus 15 and property terms are value minus 5, each clamped to
        /// -5..5; skill 18 adds 3, skill 25 adds 5, property 2 adds -3. The DaoHang term is the
        /// Npc's DaoHang divided by this def's DaoHang, without a clamp. A learned Gong containing
        /// GongSkill adds 5.
        /// </summary>
        public int GetLevel (Npc npc) {
            float l = 0;
            if (Skills != null) {
                foreach (var e in Skills) {
                    l += Mathf.Clamp(npc.PropertyMgr.SkillData.GetSkillLevel(e) - 15, -5, 5);
                }
            }
            if (FiveBases != null) {
                foreach (var e in FiveBases) {
                    l += Mathf.Clamp(npc.PropertyMgr.BaseData.GetValue(e) - 5, -5, 5);
                }
            }
            if (!string.IsNullOrEmpty(GRank)) {
                int gl = (int)npc.PropertyMgr.Practice.GongStateLevel;
                if (gl > 0) {
                    l += GetGRank()[gl - 1];
                }
            }
            if (DaoHang > 0) {
                l += (npc.PropertyMgr.Practice.DaoHang / DaoHang);
            }
            if (!string.IsNullOrEmpty(GongSkill)) {
                if (npc.PropertyMgr.Practice.Gong != null && npc.PropertyMgr.Practice.Gong.CheckSkill(GongSkill)) {
                    l += 5;
                }
            }
            // The cast truncates toward zero: a sum of 3.7 gives 3 and -2.5 gives -2.
            return (int)(l);
        }

        [XmlIgnore]
        private int[] GRankA;
    }
}
