/*
 * Plain data records for NPCs. NpcBackstoryData holds a backstory template: five base properties,
 * sixteen skill levels and skill loves, and up to six feature names. ReincarnateData describes a
 * person to be reborn, including a Seed that is derived from the name and sex when none has been
 * set. NpcRebornSaveData keeps the per-NPC reborn values.
 */
using System;
using System.Collections.Generic;
using XiaWorld;

namespace XiaWorld
{
    public class NpcBackstoryData 
    {
        public int ID;
        public string Race;
        public g_emBackstoryGrades Grades;
        public g_emNpcSex Sex;
        public string Name;
        public string Desc;
        public int BeginYear;
        public bool NotJoinGameStart;
        public int IsCreat;
        public int Hide;
        public string Flag;
        /// <summary>
        /// Fixed-size arrays: five base properties and sixteen skill entries. Code that indexes
        /// them by property or skill position relies on these lengths.
        /// </summary>
        public int[] BaseProperty = new int[5];
        public int[] SkillLevel = new int[16];
        public int[] SkillLove = new int[16];
        /// <summary>
        /// Slots may stay null or empty. GetBlackStoryAndFeatureValue skips such entries when it
        /// collects a shared backstory's features.
        /// </summary>
        public string[] Features = new string[6];
    }

    public class ReincarnateData
    {
        public int ID;
        public string LastName;  
        public string FristName; 
        public g_emNpcSex Sex;
        public int Age;
        public g_emNpcBodyType BodyType; 
        public int Hair;
        public int Beard;
        public int BodyColor;
        public int BackStory1;
        public int BackStory2;
        public int BackStory3;  
        public List<string> Features;
        public List<string> Experiences;
        public string ClothesStuff;
        public string Desc;
        public Dictionary<int, string> Relations;
        public string Mod;
        public int IsHide;
        public int IsCreat;
        /// <summary>
        /// Zero means "no seed set". In that case Seed derives a value instead of returning this
        /// field.
        /// </summary>
        int _seed;
        /// <summary>
        /// With no explicit seed, this returns the hash of LastName + FristName + Sex after
        /// removing newlines, null chars and tabs, so names that differ only by those characters
        /// get the same seed. The derived hash is not stored, so each read recomputes it. Assigning
        /// 0 switches back to the derived value.
        /// </summary>
        public int Seed
        {
            get
            {
                if (_seed == 0)
                {
                    string name = LastName + FristName + Sex.ToString();
                    name = name.Replace("\n", string.Empty);
                    name = name.Replace("\0", string.Empty);
                    name = name.Replace("\t", string.Empty);
                    return name.GetHashCode();
                }
                return _seed;
            }

            set { _seed = value; }
        }
    }
    /// <summary>
    /// 转生存档数据
    /// </summary>
    public class NpcRebornSaveData
    {
        //历练点
        public int nRebornV;
        //参悟
        public float fAddTreeExp;
        //私有的一个临时的额外修饰器
        public string addModifier;
    }
}
