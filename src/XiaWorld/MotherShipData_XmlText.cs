/*
 * Named text entries read from a Texts root. Name, nParam and sParam are attributes, and any child
 * elements are kept unparsed in Params.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld
{
    public class XmlText
    {
        [XmlAttribute()]
        public string Name;

        [XmlAttribute()]
        public int nParam;

        [XmlAttribute()]
        public string sParam;

        [XmlAnyElement()]
        public XmlElement[] Params = new XmlElement[0];
    }

    [XmlRoot("Texts")]
    public class XmlTexts
    {
        [XmlArray("List")]
        [XmlArrayItem("Text")]
        public List<XmlText> texts = new List<XmlText>();
    }
}
