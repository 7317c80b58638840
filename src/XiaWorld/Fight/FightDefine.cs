/*
 * Holds the fight tuning tables and helpers that turn skill definitions into target scores,
 * relation checks, hit sounds and description text. SelectHelpers maps a skill's SelectType string
 * to a target kind, a localized label and, for the automatic kinds, a Con function that scores
 * target t for caster m; GetSkillDesc reads the label by the same key. WeaponHitSound lists clip
 * paths per weapon kind, and GetHitSound picks one at random. The FaBao base tables give default
 * property values, and TxtFabaoP gives their display formats, so AttackPower 20 prints through
 * "{0:N0}" as 20 and KnockBackResistance 0.5 through "{0:P0}" as a percentage of 50.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DG.Tweening;
using UnityEngine;
using XiaWorld;
using XiaWorld.Modifier;
using XiaWorld.ThingStep;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 战斗定义类
    /// </summary>
    public class FightDefine
    {
        /// <summary>
        /// 法宝武器最大存在时间
        /// </summary>
        public const float MISSILE_KEEPTIME = 60f;

        /// <summary>
        /// 法宝搜敌范围
        /// </summary>
        public const float FABAO_ATTACKRANGE = 50.0f;

        /// <summary>
        /// 法术搜敌范围
        /// </summary>
        public const float FIGHTSKILL_ATTACKRANGE = 50.0f;

        /// <summary>
        /// 法宝的被攻击次数,超过这个临时改变飞行轨迹
        /// </summary>
        public const int FABAO_BEATTCKCOUNT = 2;

        /// <summary>
        /// 选择辅助类
        /// </summary>
        public class SelectHelper
        {
            /// <summary>
            /// 描述
            /// </summary>
            public string Desc;
            
            /// <summary>
            /// 选择类型
            /// </summary>
            public g_emFightSkillTargetType Type;
            
            /// <summary>
            /// 条件函数
            /// </summary>
            public Func<FightBody, FightBody, float> Con;
        }

        /// <summary>
        /// 选择辅助字典
        /// </summary>
        public static Dictionary<string, SelectHelper> SelectHelpers = new Dictionary<string, SelectHelper>
        {
            {
                "Self",
                new SelectHelper
                {
                    Type = g_emFightSkillTargetType.Self,
                    Desc = TFMgr.Get("自己")
                }
            },
            {
                "Target",
                new SelectHelper
                {
                    Type = g_emFightSkillTargetType.Target,
                    Desc = TFMgr.Get("默认目标")
                }
            },
            {
                "SelectThing",
                new SelectHelper
                {
                    Type = g_emFightSkillTargetType.Thing,
                    Desc = TFMgr.Get("手选单位")
                }
            },
            {
                "SelectPoint",
                new SelectHelper
                {
                    Type = g_emFightSkillTargetType.Point,
                    Desc = TFMgr.Get("手选目标点")
                }
            },
            {
                "SelectArea",
                new SelectHelper
                {
                    Type = g_emFightSkillTargetType.Area,
                    Desc = TFMgr.Get("手选目标范围")
                }
            },
            {
                "AllNpc",
                new SelectHelper
                {
                    Type = g_emFightSkillTargetType.AllNpc,
                    Desc = TFMgr.Get("所有可见目标"),
                    Con = (FightBody m, FightBody t) => {
                        // A target scores 0 when FB_IsVaild fails for the caster's Npc, or when it
                        // is not fighting and is not an Npc of the Wisdom race; a fighting target
                        // passes whatever its race.
                        if (!t.FB_IsVaild(m.Npc, true) || 
                            (!t.IsFighting && (t.Npc == null || t.Npc.Race.RaceType != g_emNpcRaceType.Wisdom)))
                        {
                            return 0f;
                        }
                        // Every passing target scores the same 1, so this helper only separates
                        // allowed targets from excluded ones.
                        return 1f;
                    }
                }
            },
            {
                "LowLing",
                new SelectHelper
                {
                    Type = g_emFightSkillTargetType.AutoThing,
                    Desc = TFMgr.Get("灵气最低的目标"),
                    Con = (FightBody m, FightBody t) => {
                        // As in AllNpc, a non-fighting target without an Npc scores 0.
                        if (!t.IsFighting && (t.Npc == null || t.Npc.Race.RaceType != g_emNpcRaceType.Wisdom))
                        {
                            return 0f;
                        }
                        // Less Ling gives a larger score: LingV 100 scores 999899 and LingV 300
                        // scores 999699, so the emptiest target ranks highest. Unlike AllNpc, no
                        // FB_IsVaild check is made here.
                        return 999999f - t.BindThing.LingV;
                    }
                }
            },
            {
                "Nearest",
                new SelectHelper
                {
                    Type = g_emFightSkillTargetType.AutoThing,
                    Desc = TFMgr.Get("距离最近的目标"),
                    Con = (FightBody m, FightBody t) => {
                        // Same fighting-or-Wisdom filter as LowLing, again without FB_IsVaild.
                        if (!t.IsFighting && (t.Npc == null || t.Npc.Race.RaceType != g_emNpcRaceType.Wisdom))
                        {
                            return 0f;
                        }
                        // The score falls as the squared grid distance between the two things'
                        // keys grows: a squared distance of 9 scores 999990 and one of 100 scores
                        // 999899, so the closest target ranks highest.
                        return 999999f - GridMgr.Inst.sqrDistance(m.BindThing.Key, t.BindThing.Key);
                    }
                }
            },
            {
                "Random",
                new SelectHelper
                {
                    Type = g_emFightSkillTargetType.AutoThing,
                    Desc = TFMgr.Get("随机目标"),
                    Con = (FightBody m, FightBody t) => {
                        // Every target scores 1 with no filter, not even the fighting-or-Wisdom
                        // test the other automatic helpers apply.
                        return 1f;
                    }
                }
            }
        };

        /// <summary>
        /// 检查战斗关系是否匹配
        /// </summary>
        /// <param name="c">当前单位</param>
        /// <param name="t">目标单位</param>
        /// <param name="skill">技能定义</param>
        /// <returns>是否匹配</returns>
        public static bool FitFightRelation(Thing c, Thing t, FightSkillDef skill)
        {
            // Dead or invalid targets fail before any camp rule is checked.
            if (t.IsDeath || !t.IsValid)
                return false;

            // Enemy skills reject targets in the caster's own camp.
            if (skill.TargetCamp == g_emFightSkillTargetTeam.Enemy && c.Camp == t.Camp)
            {
                return false;
            }
            
            // Friendly skills need the same camp and, in the next check, a target whose FightBody
            // is fighting; any other TargetCamp value passes once the target is alive and valid.
            if (skill.TargetCamp == g_emFightSkillTargetTeam.Friendly && (c.Camp != t.Camp))
            {
                return false;
            }
            
            if (skill.TargetCamp == g_emFightSkillTargetTeam.Friendly && !t.FightBody.IsFighting)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 命中声音映射
        /// </summary>
        public static Dictionary<g_emWeaponKind, string[]> WeaponHitSound = new Dictionary<g_emWeaponKind, string[]>
        {
            {
                g_emWeaponKind.None,
                new string[]
                {
                    "Sound/Fight/ks1",
                    "Sound/Fight/ks2",
                    "Sound/Fight/ks3"
                }
            },
            {
                g_emWeaponKind.Sword,
                new string[]
                {
                    "Sound/Fight/dao1",
                    "Sound/Fight/dao2",
                    "Sound/Fight/dao3"
                }
            },
            {
                g_emWeaponKind.Spear,
                new string[]
                {
                    "Sound/Fight/qiang1",
                    "Sound/Fight/qiang2",
                    "Sound/Fight/qiang3"
                }
            },
            {
                g_emWeaponKind.Glove,
                new string[]
                {
                    "Sound/Fight/ks1",
                    "Sound/Fight/ks2",
                    "Sound/Fight/ks3",
                    "Sound/Fight/shoutao1"
                }
            },
            {
                g_emWeaponKind.Double,
                new string[]
                {
                    "Sound/Fight/chui1",
                    "Sound/Fight/chui2",
                    "Sound/Fight/chui3"
                }
            }
        };

        /// <summary>
        /// 战斗法宝基础属性
        /// </summary>
        public static Dictionary<g_emFaBaoP, float> FightFaBaoBaseP = new Dictionary<g_emFaBaoP, float>
        {
            {
                g_emFaBaoP.AttackPower,
                20f
            },
            {
                g_emFaBaoP.LingRecover,
                60f
            },
            {
                g_emFaBaoP.MaxLing,
                260f
            },
            {
                g_emFaBaoP.FlySpeed,
                8f
            },
            {
                g_emFaBaoP.RotSpeed,
                120f
            },
            {
                g_emFaBaoP.KnockBackResistance,
                0.5f
            },
            {
                g_emFaBaoP.KnockBackAddition,
                0.5f
            },
            {
                g_emFaBaoP.TailLenght,
                5f
            },
            {
                g_emFaBaoP.Scale,
                1.0f
            },
            { g_emFaBaoP.AttackRate,   0.5f }
        };

        /// <summary>
        /// 飞剑基础属性
        /// </summary>
        public static Dictionary<g_emFaBaoP, float> FlyFaBaoBaseP = new Dictionary<g_emFaBaoP, float>
        {
            {
                g_emFaBaoP.Scale,
                1.0f
            },
            { g_emFaBaoP.MoveSpeed,    1.0f }
        };

        /// <summary>
        /// 法宝基础属性
        /// </summary>
        public static Dictionary<g_emFaBaoP, float> TreasureFabaoBaseP = new Dictionary<g_emFaBaoP, float>
        {
            {
                g_emFaBaoP.Scale,
                1.0f
            }
        };

        /// <summary>
        /// 法宝属性文本映射
        /// </summary>
        public static Dictionary<g_emFaBaoP, string> TxtFabaoP = new Dictionary<g_emFaBaoP, string>
        {
            {
                g_emFaBaoP.AttackPower,
                TFMgr.Get("法宝威力 : {0:N0}")
            },
            {
                g_emFaBaoP.MaxLing,
                TFMgr.Get("灵气容量 : {0:N0}")
            },
            {
                g_emFaBaoP.LingRecover,
                TFMgr.Get("回灵速度 : {0:N1}/秒")
            },
            {
                g_emFaBaoP.FlySpeed,
                TFMgr.Get("飞行速度 : {0:N1}米/秒")
            },
            {
                g_emFaBaoP.RotSpeed,
                TFMgr.Get("转弯速度 : {0:N0}度/秒")
            },
            {
                g_emFaBaoP.AttackRate,
                TFMgr.Get("攻击间隔 : {0:N1}秒")
            },
            {
                g_emFaBaoP.KnockBackResistance,
                TFMgr.Get("击退抵抗 : {0:P0}")
            },
            {
                g_emFaBaoP.KnockBackAddition,
                TFMgr.Get("击退强度 : {0:P0}")
            },
            {
                g_emFaBaoP.Scale,
                TFMgr.Get("体积 : {0:P0}")
            },
            {
                g_emFaBaoP.TailLenght,
                TFMgr.Get("拖尾长度 : {0:N1}米")
            },
            {
                g_emFaBaoP.MoveSpeed,
                TFMgr.Get("飞行速度 : {0:P1}")
            }
        };

        /// <summary>
        /// 获取命中声音
        /// </summary>
        public static string GetHitSound(g_emWeaponKind kind)
        {
            string[] array = null;
            // Weapon kinds without an entry yield null rather than a path.
            if (!FightDefine.WeaponHitSound.TryGetValue(kind, out array))
            {
                return null;
            }
            // UnityEngine.Random.Range with int bounds excludes the upper bound, so each index
            // from 0 to Length-1 can come up; the Glove list has four entries and the others
            // three.
            return array[UnityEngine.Random.Range(0, array.Length)];
        }

        /// <summary>
        /// 获取技能描述
        /// </summary>
        public static string GetSkillDesc(string name, Npc npc = null)
        {
            string text = string.Empty;
            FightSkillDef def = FightMgr.Instance.SkillTemplate.GetDef(name);
            // SelectType must be a key of SelectHelpers, or this indexer throws
            // KeyNotFoundException.
            FightDefine.SelectHelper selectHelper = FightDefine.SelectHelpers[def.SelectType];
            
            // Format slots are 0 name, 1 Ling cost, 2 cooldown, 3 target-type label and 4 camp
            // label. With an npc, cost and cooldown scale by one plus the npc's add-percent
            // properties: LingCost 50 with NpcFight_SpellLingCostAddP 0.2 shows 60, and CD 10 with
            // NpcFight_SpellCoolDownAddP -0.3 shows 7.0. Any camp other than Friendly is labeled
            // as the enemy side.
            text = string.Format(TFMgr.Get("{0}\n目标阵营：{4}\n目标类型：{3}\n消耗灵气：{1:N0}点\n施法间隔：{2:F1}秒\n"), 
                new object[]
                {
                    def.DisplayName,
                    npc != null ? def.LingCost * (1f + npc.GetProperty("NpcFight_SpellLingCostAddP")) : def.LingCost,
                    npc != null ? def.CD * (1f + npc.GetProperty("NpcFight_SpellCoolDownAddP")) : def.CD,
                    selectHelper.Desc,
                    def.TargetCamp == g_emFightSkillTargetTeam.Friendly ? TFMgr.Get("友方") : TFMgr.Get("敌方")
                });
                
            // Radius and duration lines are appended only for positive values, so zero or negative
            // values leave them out.
            if (def.Radius > 0f)
            {
                text += string.Format(TFMgr.Get("作用半径：{0:F1}米\n"), def.Radius);
            }
            
            if (def.Value2 > 0f)
            {
                text += string.Format(TFMgr.Get("持续时间：{0:F1}秒\n"), def.Value2);
            }
            
            // Kinds not listed here add no effect line, so the text ends with the last appended
            // newline.
            switch (def.Kind)
            {
                case g_emFightSkillKind.Damage:
                    // Damage and Health values scale by one plus NpcFight_SpellPowerAddP when an
                    // npc is given: Value 100 with 0.5 shows 150.
                    text += string.Format(TFMgr.Get("对目标造成{0:F0}点灵气伤害"), 
                        def.Value * (npc != null ? 1f + npc.GetProperty("NpcFight_SpellPowerAddP") : 1f));
                    break;
                case g_emFightSkillKind.Fabao:
                    // Fabao, Sheild and Skill print Value as an unscaled percentage, so 0.3 shows
                    // as 30 percent.
                    text += string.Format(TFMgr.Get("增强法宝威力{0:P0}"), def.Value);
                    break;
                case g_emFightSkillKind.Health:
                    text += string.Format(TFMgr.Get("回复目标{0:F0}点灵气"), 
                        def.Value * (npc != null ? 1f + npc.GetProperty("NpcFight_SpellPowerAddP") : 1f));
                    break;
                case g_emFightSkillKind.Sheild:
                    text += string.Format(TFMgr.Get("提高护体金光强度{0:P0}"), def.Value);
                    break;
                case g_emFightSkillKind.Skill:
                    text += string.Format(TFMgr.Get("强化术法伤害{0:P0}"), def.Value);
                    break;
            }
            return text;
        }
    }
}
