/*
 * Main menu entries read from a MainList root, one Data element each, with every serialized field
 * stored as an attribute. Def is not serialized, and ObjName chooses which name the entry uses.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld
{
    public class UIMainMenuListDef_Data
    {
        [XmlAttribute()]
        public string Kind;

        [XmlAttribute()]
        public int Unlock;

        [XmlAttribute()]
        public int BuildMode;

        [XmlAttribute()]
        public string Type;

        [XmlAttribute()]
        public string Name;

        [XmlAttribute()]
        public string ExName;       //扩展定义defName，用于活动装饰界面共享，用于区分大灾变建筑替换后的新增定义

        [XmlAttribute()]
        public string CMDType;

        [XmlAttribute()]
        public string Display;

        /// <summary>
        /// Defaults to true when the attribute is absent.
        /// </summary>
        [XmlAttribute()]
        public bool UnLockShow = true;  //解锁才显示

        [XmlAttribute()]
        public string Desc;

        [XmlAttribute()]
        public string Icon;

        [XmlIgnore]
        public ThingDef Def;

        [XmlIgnore]
        public string ObjName
        {
            get
            {
                // ExName replaces Name only while GameWatch.Instance.WG_P is true and ExName is
                // non-empty. Otherwise Name is returned, even when it is null.
                if (GameWatch.Instance.WG_P && !string.IsNullOrEmpty(ExName))
                    return ExName;
                return Name;
            }
        }
    }

    [XmlRoot("MainList")]
    public class UIMainMenuListDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Data")]
        public List<UIMainMenuListDef_Data> Datas;
    }
}
