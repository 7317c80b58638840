/*
 * Holds drop-related data. OneOffDrop records drops already made by their text form and passes
 * CanDrop and Callback_OnDrop to Map.DropItemsEx with the other drop options; of its fields only
 * that record is saved to JSON. SpNpcInfo describes a special npc with name parts, drop keys, sex,
 * title and modifiers with their scales, and can be called from Lua. SpDropDef and SpDropDefs map
 * an XML list of keyed drop plans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;


namespace XiaWorld
{
    /// <summary>
    /// 【掉落】只能出现一次的掉落
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class OneOffDrop
    {
        /// <summary>
        /// Text forms of drops already made; null until the first one, and null counts as nothing
        /// dropped yet.
        /// </summary>
        [JsonProperty]
        HashSet<string> FinishObj;

        public OneOffDrop()
        {

        }

        public void Drop(List<DropItemData> dropdatas, Thing thing, int key, float countfix = 1, bool befound = false, bool needcarry = true, float ling = 0, int mode = 0, bool needclick = false, bool dispersed = false)
        {

            Map backmap = thing.map;
            // The drop happens on the thing's own map, with every option passed through unchanged.
            backmap.DropItemsEx( 
                dropdatas, thing, key, countfix, befound, needcarry, ling, mode,
                needclick, dispersed,
                Callback_OnDrop, CanDrop
            );

        }


        private void Callback_OnDrop(DropItemData dropdata)
        {
            if (FinishObj == null)
            {
                FinishObj = new HashSet<string>();
            }

            // Drop entries whose ToString is equal count as the same drop, and re-adding one
            // changes nothing.
            FinishObj.Add(dropdata.ToString());

        }

        /// <summary>
        /// 检查本掉落是不是已经丢出去了。
        /// </summary>
        public bool CanDrop(DropItemData drop)
        {
            return FinishObj == null || !FinishObj.Contains(drop.ToString());
        }

    }



    /// <summary>
    /// 蓝图特殊npc信息
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    [JsonObject(MemberSerialization.OptIn)]
    public class SpNpcInfo
    {
        [JsonProperty]
        public string PName, SName;   //名字(或姓名的姓）
        [JsonProperty]
        public List<string> DropKeys;    //掉落方案
        [JsonProperty]
        public int NpcID;               //兼容 蓝图ID
        [JsonProperty]
        public g_emNpcSex Sex;        //NPC性别     
        [JsonProperty]
        public string Title;                //称号
        [JsonProperty]
        public List<string> Modifiers;      //词条
        [JsonProperty]
        public List<float> ModifierScales;  //词条对应属性
        /// <summary>
        /// Not serialised; filled on first read by joining PName and SName ("A" and "B" give "AB"),
        /// so later changes to them are not reflected.
        /// </summary>
        string _Name;

        public string Name
        {
            get
            {
                if (_Name == null)
                {
                    _Name = PName + SName;
                }
                return _Name;
            }
            
        }

        /// <summary>
        /// Calls func once per modifier with the scale at the same index, so ModifierScales needs
        /// at least as many items as Modifiers; null Modifiers means no calls.
        /// </summary>
        public void ForEachModifier(XLua.LuaFunction func)
        {
            if (Modifiers == null)
            { return; }
            for (int i = 0, cnt = Modifiers.Count; i < cnt; i++)
            {
                func.Call(Modifiers[i], ModifierScales[i]);
            }
        }

    }



    /// <summary>
    /// One drop plan in XML: Key, OneOff and DropMode as attributes, and the drop items as li
    /// elements inside Drops.
    /// </summary>
    public class SpDropDef
    {
        [XmlAttribute]
        public string Key;

        [XmlAttribute]
        public int OneOff;

        [XmlAttribute]
        public int DropMode;    //0-默认

        [XmlArray("Drops"), XmlArrayItem("li")]
        public List<DropItemData> Drops;
    }
    
    

    /// <summary>
    /// Root element SpDropDefs, holding SpDropDef elements inside List.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("SpDropDefs")]
    public class SpDropDefs
    {
        [XmlArray("List"), XmlArrayItem("SpDropDef")]
        public List<SpDropDef> SpDrops;
    }


}
