/*
 * Builds one random FightSkillDef. It picks a kind, inherits that kind's T*Skill template, then
 * rolls element, target selection, shape, missile curve, radius and effects, and scales the
 * numbers by generation level. It reads templates through FightMgr.Instance, so FightMgr must be
 * initialised first, and FightSkilTemplate.RandomNewDef names and stores the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XiaWorld;
namespace XiaWorld.Fight
{
    public class SkillRandomMechine
    {
        /// <summary>
        /// The select types allowed for each kind. Every string must be a key of
        /// FightDefine.SelectHelpers, whose helper Type steers shape and radius below.
        /// </summary>
        static Dictionary<g_emFightSkillKind, List<string>> Kind2SelectType = new Dictionary<g_emFightSkillKind, List<string>>()
        {
            {g_emFightSkillKind.Damage,new List<string>()
                {
                    "AllNpc","LowLing","Nearest",
                } },
            {g_emFightSkillKind.Health,new List<string>()
                {
                    "Self","SelectThing","AllNpc","LowLing","Nearest",
                } },
            {g_emFightSkillKind.Fabao,new List<string>()
                {
                    "Self","AllNpc"
                } },
            {g_emFightSkillKind.Skill,new List<string>()
                {
                    "Self","AllNpc"
                } },
            {g_emFightSkillKind.Sheild,new List<string>()
                {
                    "Self","AllNpc"
                } },
        };
        public static FightSkillDef RandomSkill(int Glevel = 1)
        {
            // A 50% roll replaces the rolled kind with Damage, so Damage is chosen at least half
            // the time.
            g_emFightSkillKind kindtype = ( g_emFightSkillKind ) World.RandomRange( 1 , 6 );
            if( World.RandomRate(0.5f))
            {
                kindtype = g_emFightSkillKind.Damage;
            }
            string basefunc = string.Empty;
            System.Action<FightSkillDef,float> func = null;
            switch (kindtype)
            {
                case g_emFightSkillKind.Damage:
                    basefunc = "TDamageSkill";
                    func = RandomDamageSkill;
                    break;
                case g_emFightSkillKind.Health:
                    basefunc = "THealthSkill";
                    func = RandomHealthSkill;
                    break;
                case g_emFightSkillKind.Fabao:
                    basefunc = "TFabaoSkill";
                    func = RandomFabaoSkill;
                    break;
                case g_emFightSkillKind.Skill:
                    basefunc = "TSkillSkill";
                    func = RandomSkillSkill;
                    break;
                case g_emFightSkillKind.Sheild:
                    basefunc = "TSheildSkill";
                    func = RandomSheildSkill;
                    break;
                default:
                    GException.G_Assert(false, kindtype.ToString());
                    break;
            }

            // The new def copies the template's fields and records the template as Parent, which
            // RandomNewDef uses for the name. IsTemplate is cleared.
            FightSkillDef from = FightMgr.Instance.SkillTemplate.GetBaseDef(basefunc);
            FightSkillDef back = new FightSkillDef();
            back = GameUlt.InheritClass<FightSkillDef>(back, from);
            back.Parent = basefunc;
            back.IsTemplate = 0;

            back.Element = (g_emElementKind)World.RandomRange(1, 6);
            List<string> ls = Kind2SelectType[kindtype];
            string selecttype = ls[World.RandomRange(0, ls.Count)];
            back.SelectType = selecttype;
            var helper = FightDefine.SelectHelpers [selecttype];

            // Self helpers never become Missile and start the shape range one step higher, while
            // Area helpers widen its upper bound by one.
            bool Bareable = true;
            if (helper.Type == g_emFightSkillTargetType.Area)
            {
                Bareable = false;
            }
            bool SelectSelf = false;
            if (helper.Type == g_emFightSkillTargetType.Self)
            {
                SelectSelf = true;
            }
            // Non-self skills become missiles 40% of the time; otherwise the shape comes from the
            // range above.
            if(!SelectSelf && World.RandomRate(0.4f))
            {
                back.Shape = g_emSkillShape.Missile;
            }
            else
            {
                back.Shape = (g_emSkillShape)World.RandomRange(SelectSelf ? 2 : 1, Bareable ? 3 : 4);
            }
      
            //Bomb
            if (back.Shape == g_emSkillShape.Missile || back.Shape == g_emSkillShape.Link)
            {
                // Each of p1-p4 is rolled on its own 50% chance and otherwise keeps the
                // MissileData default.
                back.Missile = new MissileData();
                if (World.RandomRate(0.5f))
                {
                    back.Missile.p1 = World.RandomRange(-5f, 5f);
                }
                if (World.RandomRate(0.5f))
                {
                    back.Missile.p2 = World.RandomRange(5f, 10f);
                }
                if (World.RandomRate(0.5f))
                {
                    back.Missile.p3 = World.RandomRange(-5f, 5f);
                }
                if (World.RandomRate(0.5f))
                {
                    back.Missile.p4 = World.RandomRange(-5f, 5f);
                }
            }
            // Point and Area skills and Aoe shapes always get a base radius, and other Thing
            // skills get one on a 30% roll. A further 20% roll adds to it, and a missile's
            // BombRadius copies the final value. Self skills skip this block.
            if (helper.Type == g_emFightSkillTargetType.Point ||
                helper.Type == g_emFightSkillTargetType.Thing ||
                helper.Type == g_emFightSkillTargetType.Area)
            {
                if (back.Shape == g_emSkillShape.Aoe ||
                 helper.Type == g_emFightSkillTargetType.Area ||
                  helper.Type == g_emFightSkillTargetType.Point ||
                  World.RandomRate(0.3f))
                {
                    back.Radius = (int)World.RandomRange(1, 3);
                }
                if (World.RandomRate(0.2f))
                {
                    back.Radius += (int)World.RandomRange(0f, 2f);
                }
                if (back.Missile != null)
                {
                    back.Missile.BombRadius = back.Radius;
                }
            }

            // team comes from the Kind the def inherited from its template and only chooses which
            // effect variants are drawn. A Skill-kind def keeps None.
            g_emFightSkillTargetTeam team = g_emFightSkillTargetTeam.None;
            if (back.Kind == g_emFightSkillKind.Damage)
            {
                team = g_emFightSkillTargetTeam.Enemy;
            }
            if (back.Kind == g_emFightSkillKind.Health || back.Kind == g_emFightSkillKind.Sheild || back.Kind == g_emFightSkillKind.Fabao)
            {
                team = g_emFightSkillTargetTeam.Friendly;
            }

            // Missiles get flight and hit effects, plus a bomb effect only when they have a
            // radius. Single gets only a hit effect, Aoe only a bomb effect and Link only a
            // Link-type MissileEffect.
            switch (back.Shape)
            {
                case g_emSkillShape.Missile:
                    back.MissileEffect = EffectPool.Instance.RandomEffect(g_emSkillShape.Missile, team, back.Element);
                    back.HitEffect = EffectPool.Instance.RandomEffect(g_emSkillShape.Single, team, back.Element);
                    if (back.Radius > 0)
                    {
                        back.BombEffect = EffectPool.Instance.RandomEffect(g_emSkillShape.Aoe, team, back.Element);
                    }
                    break;
                case g_emSkillShape.Single:
                    back.HitEffect = EffectPool.Instance.RandomEffect(g_emSkillShape.Single, team, back.Element);
                    break;
                case g_emSkillShape.Aoe:
                    back.BombEffect = EffectPool.Instance.RandomEffect(g_emSkillShape.Aoe, team, back.Element);
                    break;
                case g_emSkillShape.Link:
                    back.MissileEffect = EffectPool.Instance.RandomEffect(g_emSkillShape.Link, team, back.Element);
                    break;
             }
            // Generation level sets the Value multiplier: 10 and up gives 2.5, 7-9 gives 1.6, 4-6
            // gives 1.2 and below 4 gives 1. For example, Glevel 8 with template Value 100 gives
            // 128 to 192.
            float scale = 1f;
            if( Glevel >= 10)
            {
                scale = 2.5f;
            }else if (Glevel >= 7)
            {
                scale = 1.6f;
            }else if(Glevel >= 4)
            {
                scale = 1.2f;
            }
            back.Value *= World.RandomRange(0.8f, 1.2f)* scale;
            // Value2, CD, LingCost and SingTime each get their own 0.5-1.5 factor, with no level
            // scaling.
            back.Value2 *= World.RandomRange(0.5f, 1.5f);
            back.CD *= World.RandomRange(0.5f, 1.5f);
            back.LingCost *= World.RandomRange(0.5f, 1.5f);
            back.SingTime *= World.RandomRange(0.5f, 1.5f);

            // The per-kind hook receives the finished def and the same scale that multiplied
            // Value.
            func(back,scale);

            return back;
        }

        private static void RandomDamageSkill (FightSkillDef def , float scale)
        {

        }
        private static void RandomHealthSkill(FightSkillDef def, float scale)
        {

        }
        private static void RandomFabaoSkill(FightSkillDef def, float scale)
        {

        }
        private static void RandomSkillSkill(FightSkillDef def, float scale)
        {

        }
        private static void RandomSheildSkill(FightSkillDef def, float scale)
        {

        }
    }
}
