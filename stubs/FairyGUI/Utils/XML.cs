// Stands in for FairyGUI: FairyGUI.Utils.XML, an XML element read with System.Xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace FairyGUI.Utils
{
    public class XML
    {
        XElement _element;

        public XML(string text)
        {
            _element = XElement.Parse(text ?? string.Empty, LoadOptions.PreserveWhitespace);
        }

        XML(XElement element)
        {
            _element = element;
        }

        public static XML Create(string tag) { return new XML(new XElement(tag)); }

        public string name { get { return _element.Name.LocalName; } }

        public string text
        {
            get { return _element.Value; }
            set { _element.Value = value ?? string.Empty; }
        }

        public bool HasAttribute(string attrName) { return _element.Attribute(attrName) != null; }

        public string GetAttribute(string attrName) { return GetAttribute(attrName, null); }

        public string GetAttribute(string attrName, string defValue)
        {
            XAttribute a = _element.Attribute(attrName);
            return a != null ? a.Value : defValue;
        }

        public int GetAttributeInt(string attrName) { return GetAttributeInt(attrName, 0); }

        public int GetAttributeInt(string attrName, int defValue)
        {
            string v = GetAttribute(attrName);
            return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defValue;
        }

        public float GetAttributeFloat(string attrName) { return GetAttributeFloat(attrName, 0); }

        public float GetAttributeFloat(string attrName, float defValue)
        {
            string v = GetAttribute(attrName);
            return v != null && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defValue;
        }

        public bool GetAttributeBool(string attrName) { return GetAttributeBool(attrName, false); }

        public bool GetAttributeBool(string attrName, bool defValue)
        {
            string v = GetAttribute(attrName);
            return v != null && bool.TryParse(v, out bool b) ? b : defValue;
        }

        public string[] GetAttributeArray(string attrName) { return GetAttributeArray(attrName, ','); }

        public string[] GetAttributeArray(string attrName, char seperator)
        {
            string v = GetAttribute(attrName);
            return v == null ? null : v.Length == 0 ? new string[0] : v.Split(seperator);
        }

        public void SetAttribute(string attrName, string attrValue) { _element.SetAttributeValue(attrName, attrValue); }
        public void SetAttribute(string attrName, bool attrValue) { SetAttribute(attrName, attrValue ? "true" : "false"); }
        public void SetAttribute(string attrName, int attrValue) { SetAttribute(attrName, attrValue.ToString(CultureInfo.InvariantCulture)); }
        public void SetAttribute(string attrName, float attrValue) { SetAttribute(attrName, attrValue.ToString(CultureInfo.InvariantCulture)); }
        public void RemoveAttribute(string attrName) { _element.Attribute(attrName)?.Remove(); }

        /// <summary>The attributes by name.</summary>
        public Dictionary<string, string> attributes
        {
            get
            {
                var d = new Dictionary<string, string>();
                foreach (XAttribute a in _element.Attributes())
                    d[a.Name.LocalName] = a.Value;
                return d;
            }
        }

        public XML GetNode(string selector)
        {
            XElement e = _element.Element(selector);
            return e == null ? null : new XML(e);
        }

        public XMLList Elements() { return Elements(null); }

        public XMLList Elements(string selector)
        {
            var list = new XMLList();
            foreach (XElement e in selector == null ? _element.Elements() : _element.Elements(selector))
                list.Add(new XML(e));
            return list;
        }

        public XMLList.Enumerator GetEnumerator() { return Elements().GetEnumerator(); }
        public XMLList.Enumerator GetEnumerator(string selector) { return Elements(selector).GetEnumerator(); }

        public void AppendChild(XML child) { _element.Add(child._element); }
        public void RemoveChild(XML child) { child._element.Remove(); }
        public void RemoveChildren(string selector) { foreach (XElement e in new List<XElement>(_element.Elements(selector))) e.Remove(); }

        public override string ToString() { return _element.ToString(SaveOptions.DisableFormatting); }
        public string ToXMLString(bool includeHeader) { return (includeHeader ? "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" : string.Empty) + ToString(); }
    }

    public class XMLList : List<XML>
    {
        public XML Find(string selector)
        {
            foreach (XML x in this)
                if (x.name == selector)
                    return x;
            return null;
        }

        public XMLList Filter(string selector)
        {
            var list = new XMLList();
            foreach (XML x in this)
                if (x.name == selector)
                    list.Add(x);
            return list;
        }
    }
}
