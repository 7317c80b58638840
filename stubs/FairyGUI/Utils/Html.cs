// Stands in for FairyGUI: the HTML elements of rich text (links, images, input buttons, selects).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace FairyGUI.Utils
{
    public enum HtmlElementType { Text, Link, Image, Input, Select, Object, LinkEnd }

    public interface IHtmlObject
    {
        HtmlElement element { get; }
        void Release();
    }

    public class HtmlElement
    {
        static readonly Regex TagRegex = new Regex(@"<(/?)(a|img|input|select|object)\b([^>]*)>", RegexOptions.IgnoreCase);
        static readonly Regex AttrRegex = new Regex(@"([\w-]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))");

        public HtmlElementType type;
        public string name;
        public string text;
        public Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public IHtmlObject htmlObject;

        public string GetString(string attrName) { return GetString(attrName, null); }

        public string GetString(string attrName, string defValue)
        {
            return attributes.TryGetValue(attrName, out string v) ? v : defValue;
        }

        public int GetInt(string attrName, int defValue = 0)
        {
            string v = GetString(attrName);
            return v != null && int.TryParse(v, out int i) ? i : defValue;
        }

        /// <summary>Finds the element tags of an HTML text and makes the objects that inputs and selects show.</summary>
        internal static List<HtmlElement> ParseAll(string text, GObject owner)
        {
            var result = new List<HtmlElement>();
            if (string.IsNullOrEmpty(text))
                return result;
            foreach (Match m in TagRegex.Matches(text))
            {
                string tag = m.Groups[2].Value.ToLowerInvariant();
                var e = new HtmlElement();
                if (m.Groups[1].Value == "/")
                {
                    if (tag != "a")
                        continue;
                    e.type = HtmlElementType.LinkEnd;
                    result.Add(e);
                    continue;
                }
                foreach (Match a in AttrRegex.Matches(m.Groups[3].Value))
                    e.attributes[a.Groups[1].Value] = a.Groups[2].Success ? a.Groups[2].Value : a.Groups[3].Success ? a.Groups[3].Value : a.Groups[4].Value;
                e.name = e.GetString("name");
                switch (tag)
                {
                    case "a":
                        e.type = HtmlElementType.Link;
                        break;
                    case "img":
                        e.type = HtmlElementType.Image;
                        break;
                    case "select":
                        e.type = HtmlElementType.Select;
                        e.htmlObject = new HtmlSelect(e, owner);
                        break;
                    case "object":
                        e.type = HtmlElementType.Object;
                        break;
                    default:
                        e.type = HtmlElementType.Input;
                        string inputType = e.GetString("type", "text").ToLowerInvariant();
                        if (inputType == "button" || inputType == "submit")
                            e.htmlObject = new HtmlButton(e, owner);
                        break;
                }
                result.Add(e);
            }
            return result;
        }
    }

    /// <summary>An input button inside rich text, shown as a component made from resource.</summary>
    public class HtmlButton : IHtmlObject
    {
        public static string resource;

        public GComponent button { get; private set; }
        public HtmlElement element { get; private set; }

        public HtmlButton(HtmlElement element, GObject owner)
        {
            this.element = element;
            // Without a resource this stub makes a plain GButton; FairyGUI leaves the button
            // unmade and logs a warning.
            button = (resource != null ? UIPackage.CreateObjectFromURL(resource) as GComponent : null) ?? new GButton();
            button.name = element.name ?? string.Empty;
            button.text = element.GetString("value", string.Empty);
            button.data = element;
        }

        public void Release() { button?.Dispose(); }
    }

    /// <summary>A select inside rich text, shown as a combo box made from resource.</summary>
    public class HtmlSelect : IHtmlObject
    {
        public static string resource;

        public GComboBox comboBox { get; private set; }
        public HtmlElement element { get; private set; }

        public HtmlSelect(HtmlElement element, GObject owner)
        {
            this.element = element;
            // Without a resource a plain GComboBox is made here; FairyGUI leaves it unmade and
            // logs a warning.
            comboBox = (resource != null ? UIPackage.CreateObjectFromURL(resource) as GComboBox : null) ?? new GComboBox();
            comboBox.name = element.name ?? string.Empty;
            comboBox.data = element;
        }

        public void Release() { comboBox?.Dispose(); }
    }
}
