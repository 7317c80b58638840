/*
 * In-game help data read from XML. A Helps root holds a List of Help entries whose Name, Root,
 * Type and Def are attributes and whose Title, Text and Icon are child elements. MiniHelpDef has
 * no XML attributes, so each of its fields maps to an element of the same name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld
{
    public class UIHelpDef
    {
        [XmlAttribute()]
        public string Name;         //界面名称

        [XmlAttribute()]
        public string Root;         //界面根节点

        [XmlAttribute()]
        public string Type;         //对应类型

        [XmlAttribute()]
        public string Def;          //对应defName

        public string Title;        //标题

        public string Text;         //文本

        public string Icon;         //图标
    }

    [XmlRoot("Helps")]
    public class UIHelpDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Help")]
        public List<UIHelpDef> Datas;
    }

    public class MiniHelpDef
    {
        public int ID;

        public string Txt;

        public string Link;

        public string Voice;

        public string Pic;
    }


}
