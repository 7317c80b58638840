/*
 * Data classes for combat definitions read with XmlSerializer: named damage-pack lists under a
 * FightDef root, skill definitions under a FightSkills root, and missile parameters. Most numeric
 * fields of MissileDataBak and FightSkillDef start at MinValue (KilledExplode at MaxValue). This
 * lets a field not given in the data be told apart from any value set in the static _Base objects,
 * which carry filled-in values for the same fields. GetIcon maps a skill's kind to an icon path by
 * its enum number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace XiaWorld.Fight
{
    /// <summary>
    /// XML shape: a Name attribute and a Packs element whose children are li entries.
    /// </summary>
    public class FightDamagesDef
    {
        [XmlAttribute] public string Name;


        [XmlArrayItem("li")] public List<NpcDamagePackUnit> Packs;
    }


    /// <summary>
    /// Parses XML of the form FightDef, then List, then repeated Damage elements.
    /// </summary>
    [XmlRoot("FightDef")]
    public class FightDamagesDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Damage")]
        public List<FightDamagesDef> FightDamages;
    };

    public class MissileData
    {
        public float p1;

        public float p2;

        public float p3;

        public float p4;

        public float Speed;

        public float Shake;
        public float BombRadius;

        public int FlyCheck;

        public int CheckRadius;
    }

    public class MissileDataBak
    {
        //弹道起始。0圆，1线
        public g_emMissileShape StartShape;
        public g_emMissileShootMode ShootMode;

        /// <summary>
        /// This sentinel and the ones below mark a value as not given. _Base supplies concrete
        /// numbers such as Speed 10 and Count 1.
        /// </summary>
        public int Count = int.MinValue; //弹道起始个数

        public float Param1 = float.MinValue; //大小 宽度 宽度

        public float Param2 = float.MinValue; //起始角度

        public float Param3 = float.MinValue; //起始步宽

        public int StartCount = int.MinValue; //起始循环次数

        public float StartInterval = float.MinValue; //起始循环周期

        public int ShootCount = int.MinValue; //射出循环次数

        public float ShootInterval = float.MinValue; //射出循环周期

        public float Speed = float.MinValue; //飞行速度

        public float RotSpeed = float.MinValue; //旋转速度

        /// <summary>
        /// The only field here whose sentinel is int.MaxValue. In _Base it is 0.
        /// </summary>
        public int KilledExplode = int.MaxValue; //死亡是否产生周围爆炸

        public float ExplodeRadius = float.MinValue; //连锁爆炸半径

        public float ExplodeDelay = float.MinValue; //连锁爆炸延迟   

        public int HitCount = int.MinValue; //击中次数



        public static MissileDataBak _Base = new MissileDataBak
        {
            HitCount = 1,
            ExplodeDelay = 0, //连锁爆炸延迟   
            ExplodeRadius = 0, //连锁爆炸半径
            KilledExplode = 0, //死亡是否产生周围爆炸
            Param1 = 0, //大小 宽度 宽度
            Param2 = 0, //起始角度
            Param3 = 0, //起始步宽
            Speed = 10, //飞行速度
            RotSpeed = 5, //旋转速度
            ShootInterval = 0.1f, //射出循环周期
            StartCount = 999999, //起始循环次数
            StartInterval = 0, //起始循环周期
            Count = 1, //弹道起始个数
            ShootCount = 99999 //射出循环次数
        };
    }

    public class FightSkillEffects
    {
        /// <summary>
        /// Damage entries are read from li child elements.
        /// </summary>
        [XmlArrayItem("li")] public List<NpcDamagePackUnit> AtkDamage;

        public string Modifier;
    }

    public class FightSkillDef
    {
        /// <summary>
        /// Not read from XML. _Base sets it to true.
        /// </summary>
        [XmlIgnore] public bool _Init;

        [XmlAttribute] public string Parent;

        [XmlAttribute] public string Name;

        /// <summary>
        /// Indexed by the Kind enum's integer value, so kind 0 gives an empty string. A kind of 6
        /// or more is outside the array.
        /// </summary>
        [XmlIgnore]
        static string[] FightSkillIcon= new string[]{string.Empty, "res/Sprs/ui/icon_shanghaizengqiang01", "res/Sprs/ui/icon_huifuzengqiang01", "res/Sprs/ui/icon_feijianzengqiang01", "res/Sprs/ui/icon_fashuzengqiang01", "res/Sprs/ui/icon_hudunzengqiang01" };

        public string DisplayName;


        public g_emElementKind Element;

        public g_emThingType TargetType;

        public string SingAni;

        public string CastAni;

        public string SelectType;

        public g_emFightSkillKind Kind;

        public g_emFightSkillTargetTeam TargetCamp;

        public g_emSkillShape Shape;

        public FightSkillEffects Effect;
        
        public string ClassName;

        public MissileData Missile;


        /// <summary>
        /// Flag-like ints use int.MinValue as not given. _Base supplies 0 or 1, for example
        /// ShowInUI 1.
        /// </summary>
        public int ShowInUI = int.MinValue;

        public int NormalAtk = int.MinValue;

        public int CanInterrupt = int.MinValue;

        public float LingCost = float.MinValue;

        public int IsTemplate = int.MinValue;

        public float CD = float.MinValue;
        public float SingTime = float.MinValue;


        /// 目标选择数量
        public int SelectCount = int.MinValue;

        /// 目标选择半径 可能会有大于1的半径,格子
        public float SelectRadius = float.MinValue;


        public int MissileEffect = int.MinValue;
        public int HitEffect = int.MinValue;
        public int BombEffect = int.MinValue;

        public float Value = float.MinValue;

        public float Value2 = float.MinValue;


        public float Radius = float.MinValue;

        public int SelectFight = int.MinValue;

        /// <summary>
        /// Returns the entry of FightSkillIcon at (int)Kind. For example, a Kind with value 3 gives
        /// the fourth path.
        /// </summary>
        public string GetIcon()
        {
            return FightSkillIcon[(int)Kind];
        }
        /// <summary>
        /// Default values for skill fields. For example, CD is 1, SelectType is Target, and targets
        /// are Enemy Npcs with a Single shape.
        /// </summary>
        public static FightSkillDef _Base = new FightSkillDef
        {
            SelectRadius = 0,
            SelectCount = 0,
            SelectFight = 0,
            Shape = g_emSkillShape.Single,
            CanInterrupt = 0,
            TargetType = g_emThingType.Npc,
            NormalAtk = 0,
            Radius = 0,
            MissileEffect = 0,
            HitEffect = 0,
            BombEffect = 0,
            ShowInUI = 1,
            LingCost = 0,
            Value = 0,
            Value2 = 0,
            SelectType = "Target",
            TargetCamp = g_emFightSkillTargetTeam.Enemy,
            SingTime = 0,
            CD = 1,
            IsTemplate = 0,
            _Init = true
        };
    }

    [XmlRoot("FightSkills")]
    public class FightSkillTemplateDefs
    {
        /// <summary>
        /// Parses FightSkills, then List, then repeated Skill elements. The list starts empty
        /// rather than null.
        /// </summary>
        [XmlArray("List")]
        [XmlArrayItem("Skill")]
        public List<FightSkillDef> Skills = new List<FightSkillDef>();
    }
}
