/*
 * XML-serializable language list under a Languages root; each Language entry has a Name attribute
 * and an Icon element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("Languages")]
public class LanguageDefs
{
    [XmlArray("List")]
    [XmlArrayItem("Language")]
    public List<LanguageDef> Defs;
    public class LanguageDef
    {
        [XmlAttribute]
        public string Name;

        public string Icon;
    }
}
