/*
 * Describes command types for XML loading under a CommandTypes root, with CommandType items inside
 * List. IconScale and Single fall back to 1 when the XML omits them. Extra child elements are kept
 * in Params, and GetParam finds the first one with a matching name and converts its text through
 * GameUlt.String2Value. When there is no such element, it returns the given default.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;

namespace XiaWorld
{
    public class CommandTypeDef
    {
        [XmlAttribute]
        public string Class;
        [XmlAttribute]
        public string Name;
        public string Icon;
        public g_emBehaviourWorkKind Kind; //工作类型
        public int SingleInKind;
        public int Param;
        public string SParam;
        public string SParam2;
        public float IconScale = 1;
        public int Single = 1;

        /// <summary>
        /// Captures every child element that no named field maps, so command types can carry extra
        /// settings by element name.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Params = new XmlElement[0];
        public T GetParam<T>(string name, T def = default(T))
        {
            if (Params == null || Params.Length == 0)
                return def;
            for (int i = 0; i < Params.Length; i++)
            {
                if (Params[i].Name == name)
                {
                    string s = Params[i].InnerText;
                    return GameUlt.String2Value<T>(s, def);
                }
            }
            return def;
        }
    }
    [XmlRoot("CommandTypes")]
    public class CommandTypeDefs
    {
        [XmlArray("List"), XmlArrayItem("CommandType")]
        public List<CommandTypeDef> types = new List<CommandTypeDef>();

    }
}
