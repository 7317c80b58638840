// Stands in for FairyGUI: UBBParser, turning [b]/[color=..]/[url=..]/[img] tags into the HTML-like
// rich text that rich text fields show; handlers can be added for new tags.
using System;
using System.Collections.Generic;
using System.Text;

namespace FairyGUI.Utils
{
    public delegate string TagHandler(string tagName, bool end, string attr);

    public class UBBParser
    {
        public static UBBParser inst = new UBBParser();

        string _text;
        int _readPos;
        protected Dictionary<string, TagHandler> handlers = new Dictionary<string, TagHandler>();

        public int defaultImgWidth;
        public int defaultImgHeight;
        public string lastColor;
        public string lastSize;

        public UBBParser()
        {
            handlers["url"] = OnTag_URL;
            handlers["img"] = OnTag_IMG;
            handlers["b"] = OnTag_Simple;
            handlers["i"] = OnTag_Simple;
            handlers["u"] = OnTag_Simple;
            handlers["sup"] = OnTag_Simple;
            handlers["sub"] = OnTag_Simple;
            handlers["color"] = OnTag_COLOR;
            handlers["font"] = OnTag_FONT;
            handlers["size"] = OnTag_SIZE;
            handlers["align"] = OnTag_ALIGN;
        }

        public void RegisterHandler(string tagName, TagHandler handler)
        {
            handlers[tagName] = handler;
        }

        public void UnregisterHandler(string tagName)
        {
            handlers.Remove(tagName);
        }

        protected string OnTag_URL(string tagName, bool end, string attr)
        {
            if (end)
                return "</a>";
            string href = attr ?? GetTagText(false);
            return "<a href=\"" + href + "\" target=\"_blank\">";
        }

        protected string OnTag_IMG(string tagName, bool end, string attr)
        {
            if (end)
                return null;
            string src = GetTagText(true);
            if (string.IsNullOrEmpty(src))
                return null;
            if (defaultImgWidth != 0)
                return "<img src=\"" + src + "\" width=\"" + defaultImgWidth + "\" height=\"" + defaultImgHeight + "\"/>";
            return "<img src=\"" + src + "\"/>";
        }

        protected string OnTag_Simple(string tagName, bool end, string attr)
        {
            return end ? ("</" + tagName + ">") : ("<" + tagName + ">");
        }

        protected string OnTag_COLOR(string tagName, bool end, string attr)
        {
            if (end)
                return "</font>";
            lastColor = attr;
            return "<font color=\"" + attr + "\">";
        }

        protected string OnTag_FONT(string tagName, bool end, string attr)
        {
            return end ? "</font>" : ("<font face=\"" + attr + "\">");
        }

        protected string OnTag_SIZE(string tagName, bool end, string attr)
        {
            if (end)
                return "</font>";
            lastSize = attr;
            // The size goes through as written; FairyGUI's parser also turns the words normal,
            // large and small into its configured font sizes.
            return "<font size=\"" + attr + "\">";
        }

        protected string OnTag_ALIGN(string tagName, bool end, string attr)
        {
            return end ? "</p>" : ("<p align=\"" + attr + "\">");
        }

        /// <summary>
        /// The text from the current position to the next tag, with escaped brackets restored;
        /// with remove the reading goes on after it.
        /// </summary>
        public string GetTagText(bool remove)
        {
            int pos1 = _readPos;
            int pos2;
            var buffer = new StringBuilder();
            while ((pos2 = _text.IndexOf('[', pos1)) != -1)
            {
                if (pos2 > 0 && _text[pos2 - 1] == '\\')
                {
                    buffer.Append(_text, pos1, pos2 - pos1 - 1);
                    buffer.Append('[');
                    pos1 = pos2 + 1;
                }
                else
                {
                    buffer.Append(_text, pos1, pos2 - pos1);
                    break;
                }
            }
            if (pos2 == -1)
                return null;
            if (remove)
                _readPos = pos2;
            return buffer.ToString();
        }

        public string Parse(string text)
        {
            return Parse(text, false);
        }

        /// <summary>Replaces each known tag by its handler's text (an unknown tag stays as written); remove drops the tags instead.</summary>
        public string Parse(string text, bool remove)
        {
            if (string.IsNullOrEmpty(text))
                return text ?? string.Empty;
            string savedText = _text;
            int savedPos = _readPos;
            _text = text;
            _readPos = 0;
            var buffer = new StringBuilder();
            int pos2;
            while ((pos2 = _text.IndexOf('[', _readPos)) != -1)
            {
                int pos1 = _readPos;
                if (pos2 > 0 && _text[pos2 - 1] == '\\')
                {
                    buffer.Append(_text, pos1, pos2 - pos1 - 1);
                    buffer.Append('[');
                    _readPos = pos2 + 1;
                    continue;
                }
                buffer.Append(_text, pos1, pos2 - pos1);
                int close = _text.IndexOf(']', pos2);
                if (close == -1)
                {
                    _readPos = pos2;
                    break;
                }
                string tag = _text.Substring(pos2 + 1, close - pos2 - 1);
                bool end = tag.StartsWith("/", StringComparison.Ordinal);
                if (end)
                    tag = tag.Substring(1);
                string attr = null;
                int eq = tag.IndexOf('=');
                if (eq != -1)
                {
                    attr = tag.Substring(eq + 1);
                    tag = tag.Substring(0, eq);
                }
                string tagName = tag.ToLowerInvariant();
                _readPos = close + 1;
                if (handlers.TryGetValue(tagName, out TagHandler func))
                {
                    string repl = func(tagName, end, attr);
                    if (repl != null && !remove)
                        buffer.Append(repl);
                }
                else
                {
                    buffer.Append(_text, pos2, close + 1 - pos2);
                }
            }
            if (_readPos < _text.Length)
                buffer.Append(_text, _readPos, _text.Length - _readPos);
            _text = savedText;
            _readPos = savedPos;
            return buffer.ToString();
        }
    }
}
