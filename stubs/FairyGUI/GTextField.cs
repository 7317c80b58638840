// Stands in for FairyGUI: text objects (GTextField, GRichTextField, GTextInput) and their display
// parts (TextFormat, RichTextField, InputTextField).
using System;
using System.Collections.Generic;
using FairyGUI.Utils;

namespace FairyGUI
{
    public partial class TextFormat
    {
        public int size = 12;
        public string font;
        public int lineSpacing;
        public int letterSpacing;
        public bool bold;
        public bool underline;
        public bool italic;
        public bool strikethrough;
        public AlignType align;
    }

    public partial class GTextField : GObject
    {
        protected string _text = string.Empty;
        Dictionary<string, string> _templateVars;

        public TextFormat textFormat = new TextFormat();
        public AlignType align;
        public VertAlignType verticalAlign;
        public AutoSizeType autoSize = AutoSizeType.Both;
        public bool singleLine;
        public bool UBBEnabled;
        public int stroke;

        public override string text
        {
            get { return _text; }
            set
            {
                _text = value ?? string.Empty;
                TextChanged();
            }
        }

        /// <summary>The text as shown: template vars {name=default} replaced.</summary>
        public string parsedText
        {
            get
            {
                if (_templateVars == null)
                    return _text;
                return ParseTemplate(_text);
            }
        }

        protected virtual void TextChanged() { }

        /// <summary>
        /// Estimated in this stub as length times font size, with textHeight as one line of font
        /// size. For example, "abc" at size 12 gives width 36 and height 12. FairyGUI measures the
        /// laid-out text, including wrapping and spacing.
        /// </summary>
        public float textWidth { get { return _text.Length * textFormat.size; } }
        public float textHeight { get { return textFormat.size; } }

        public Dictionary<string, string> templateVars
        {
            get { return _templateVars; }
            set { _templateVars = value; }
        }

        public GTextField SetVar(string name, string value)
        {
            if (_templateVars == null)
                _templateVars = new Dictionary<string, string>();
            _templateVars[name] = value;
            return this;
        }

        public void FlushVars() { TextChanged(); }

        string ParseTemplate(string template)
        {
            var sb = new System.Text.StringBuilder();
            int pos = 0;
            while (pos < template.Length)
            {
                int open = template.IndexOf('{', pos);
                int close = open == -1 ? -1 : template.IndexOf('}', open);
                if (open == -1 || close == -1)
                {
                    sb.Append(template, pos, template.Length - pos);
                    break;
                }
                sb.Append(template, pos, open - pos);
                string tag = template.Substring(open + 1, close - open - 1);
                int eq = tag.IndexOf('=');
                string key = eq == -1 ? tag : tag.Substring(0, eq);
                if (_templateVars.TryGetValue(key, out string v))
                    sb.Append(v);
                else if (eq != -1)
                    sb.Append(tag.Substring(eq + 1));
                pos = close + 1;
            }
            return sb.ToString();
        }
    }

    public class GRichTextField : GTextField
    {
        public readonly RichTextField richTextField;
        public Dictionary<uint, Emoji> emojies;

        public GRichTextField()
        {
            richTextField = new RichTextField(this);
        }

        protected override void TextChanged()
        {
            richTextField.Parse(parsedText, UBBEnabled);
        }
    }

    public class Emoji
    {
        public string url;
        public int width;
        public int height;
    }

    public class GTextInput : GTextField
    {
        public readonly InputTextField inputTextField;
        public string promptText;
        public string restrict;
        public int maxLength;
        public bool editable = true;
        public bool displayAsPassword;
        public int keyboardType;
        public bool hideInput;
        public bool disableIME;

        public GTextInput()
        {
            inputTextField = new InputTextField(this);
            focusable = true;
        }

        public EventListener onChanged { get { return GetListener("onChanged"); } }
        public EventListener onSubmit { get { return GetListener("onSubmit"); } }

        public int caretPosition
        {
            get { return inputTextField.caretPosition; }
            set { inputTextField.caretPosition = value; }
        }

        protected override void TextChanged()
        {
            if (inputTextField.caretPosition > _text.Length)
                inputTextField.caretPosition = _text.Length;
        }

        public void RequestFocus()
        {
            Stage.inst.focus = inputTextField;
        }

        /// <summary>
        /// This stub has no selection. SetSelection only moves the caret to the end of the range,
        /// capped at the text length.
        /// </summary>
        public void SetSelection(int start, int length) { inputTextField.caretPosition = Math.Min(_text.Length, start + Math.Max(0, length)); }

        /// <summary>
        /// The value is inserted at the caret and nothing is removed, where FairyGUI replaces the
        /// selected range. _text is set directly, so TextChanged does not run. For example, with
        /// "ab" and the caret at 1, inserting "X" gives "aXb" with the caret at 2.
        /// </summary>
        public void ReplaceSelection(string value)
        {
            int p = Math.Min(inputTextField.caretPosition, _text.Length);
            _text = _text.Insert(p, value ?? string.Empty);
            inputTextField.caretPosition = p + (value ?? string.Empty).Length;
            onChanged.Call();
        }

        /// <summary>
        /// What a typed text leaves: the restrict pattern (a regular expression the whole text must
        /// match) and maxLength decide; a refused text leaves the field unchanged.
        /// </summary>
        public bool Accepts(string value)
        {
            if (!editable)
                return false;
            value = value ?? string.Empty;
            if (maxLength > 0 && value.Length > maxLength)
                return false;
            if (!string.IsNullOrEmpty(restrict) && value.Length > 0 && !System.Text.RegularExpressions.Regex.IsMatch(value, restrict))
                return false;
            return true;
        }
    }

    /// <summary>The display part of a GRichTextField: the HTML elements of its text.</summary>
    public class RichTextField : DisplayObject
    {
        readonly List<HtmlElement> _elements = new List<HtmlElement>();

        public RichTextField(GObject owner)
        {
            gOwner = owner;
        }

        public int htmlElementCount { get { return _elements.Count; } }
        public HtmlElement GetHtmlElementAt(int index) { return _elements[index]; }

        public HtmlElement GetHtmlElement(string name)
        {
            foreach (HtmlElement e in _elements)
                if (e.name == name)
                    return e;
            return null;
        }

        internal void Parse(string text, bool ubb)
        {
            foreach (HtmlElement e in _elements)
                e.htmlObject?.Release();
            _elements.Clear();
            if (ubb)
                text = UBBParser.inst.Parse(text);
            _elements.AddRange(HtmlElement.ParseAll(text, gOwner));
        }
    }

    public class InputTextField : DisplayObject
    {
        public int caretPosition;
        public string text { get { return (gOwner as GTextInput)?.text; } set { if (gOwner is GTextInput t) t.text = value; } }

        public InputTextField(GObject owner)
        {
            gOwner = owner;
        }

        /// <summary>Whether Tab leaves the field for the next one; the game turns it off for names.</summary>
        public bool ValidateJumpTab = true;
    }

    /// <summary>The drawn object behind a GObject; only its owner is kept.</summary>
    public class DisplayObject : EventDispatcher
    {
        public GObject gOwner;
        public string name;
        public bool visible = true;
    }
}
