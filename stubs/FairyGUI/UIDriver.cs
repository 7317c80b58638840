// Stands in for FairyGUI's pointer and keyboard input: the Player and the tests read the screen as
// text and click, type and pick by path (window class name, then child names or list indices).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace FairyGUI
{
    public static class UIDriver
    {
        /// <summary>The screen as text: each shown window or popup, then each of its objects as one line.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (GObject top in GRoot.inst.GetChildren())
            {
                string root = TopName(top);
                sb.Append(root).Append(" [").Append(top.GetType().Name).Append(']');
                if (top is Window w && w.modal)
                    sb.Append(" modal");
                sb.Append('\n');
                GComponent body = top is Window win ? win.contentPane : top as GComponent;
                if (body != null)
                    Describe(body, root, sb);
            }
            return sb.ToString();
        }

        static string TopName(GObject top)
        {
            if (top is Window)
                return top.GetType().Name;
            return string.IsNullOrEmpty(top.name) ? top.GetType().Name : top.name;
        }

        static void Describe(GComponent com, string path, StringBuilder sb)
        {
            for (int i = 0; i < com.numChildren; i++)
            {
                GObject c = com.GetChildAt(i);
                string p = path + "/" + (com is GList || string.IsNullOrEmpty(c.name) ? i.ToString(CultureInfo.InvariantCulture) : c.name);
                sb.Append(p).Append(' ').Append(c.GetType().Name);
                if (!c.visible)
                    sb.Append(" hidden");
                if (c.grayed)
                    sb.Append(" grayed");
                string text = c.text;
                if (!string.IsNullOrEmpty(text))
                    sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
                if (c is GButton b && b.selected)
                    sb.Append(" selected");
                if (c is GProgressBar pb)
                    sb.Append(" value=").Append(pb.value.ToString(CultureInfo.InvariantCulture)).Append('/').Append(pb.max.ToString(CultureInfo.InvariantCulture));
                if (c is GSlider sl)
                    sb.Append(" value=").Append(sl.value.ToString(CultureInfo.InvariantCulture)).Append('/').Append(sl.max.ToString(CultureInfo.InvariantCulture));
                if (c is GComboBox cb)
                    sb.Append(" value=").Append(cb.value).Append(" items=[").Append(string.Join("|", cb.items)).Append(']');
                if (c is GList list && list.selectedIndex >= 0)
                    sb.Append(" selectedIndex=").Append(list.selectedIndex);
                if (c is GLoader loader && !string.IsNullOrEmpty(loader.url))
                    sb.Append(" url=").Append(loader.url);
                // A mark only seen, not touched (the minimap's markers): where it is on the screen and the pages it shows.
                if (!c.touchable)
                {
                    Vector2 at = c.LocalToGlobal(Vector2.zero);
                    sb.Append(" at=").Append(Math.Round(at.x).ToString(CultureInfo.InvariantCulture)).Append(',').Append(Math.Round(at.y).ToString(CultureInfo.InvariantCulture));
                    if (c is GComponent marked)
                        foreach (Controller page in marked.Controllers)
                            sb.Append(' ').Append(page.name).Append('=').Append(page.selectedIndex);
                }
                sb.Append('\n');
                if (c is GComponent cc && c.visible)
                    Describe(cc, p, sb);
            }
        }

        /// <summary>The object at path, or null.</summary>
        public static GObject Find(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            string[] parts = path.Split('/');
            GObject cur = null;
            GObject[] tops = GRoot.inst.GetChildren();
            for (int i = tops.Length - 1; i >= 0; i--)
                if (TopName(tops[i]) == parts[0])
                {
                    cur = tops[i];
                    break;
                }
            if (cur == null)
                return null;
            for (int i = 1; i < parts.Length && cur != null; i++)
            {
                GComponent com = cur is Window w ? w.contentPane : cur as GComponent;
                if (com == null)
                    return null;
                GObject next = com is GList ? null : com.GetChild(parts[i]);
                if (next == null && int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out int index) && index >= 0 && index < com.numChildren)
                    next = com.GetChildAt(index);
                cur = next;
            }
            return cur;
        }

        /// <summary>
        /// Clicks the object at path: a button's selection changes by its mode, onClick fires (on a
        /// list item it selects the item and fires its list's onClickItem); the click then bubbles
        /// up to its parents; PATH/INDEX on a combo box picks that item.
        /// </summary>
        public static bool Click(string path)
        {
            GObject obj = Find(path);
            if (obj == null)
            {
                int slash = path.LastIndexOf('/');
                if (slash > 0 && Find(path.Substring(0, slash)) is GComboBox combo && int.TryParse(path.Substring(slash + 1), out int pick))
                {
                    combo.UserSelect(pick);
                    return true;
                }
                return false;
            }
            // A user can't click what is hidden or disabled, nor anything inside it.
            for (GObject o = obj; o != null; o = o.parent)
                if (!o.visible || !o.enabled || !o.touchable)
                    return false;
            Stage.inst.touchTarget = obj;
            try
            {
                // A list item's click also selects it and fires its list's onClickItem (GList hooks its items' onClick).
                if (obj is GButton button)
                    button.PerformClick();
                else
                    obj.onClick.Call();
                // The click bubbles up to the parents that hold the object, as a touch does.
                for (GObject o = obj.parent; o != null && o != GRoot.inst; o = o.parent)
                    o.onClick.Call();
            }
            finally
            {
                Stage.inst.touchTarget = null;
            }
            return true;
        }

        /// <summary>The object the pointer rests on and its parents, innermost first.</summary>
        static List<GObject> hovered = new List<GObject>();

        /// <summary>
        /// Rests the pointer on the object at path (an empty path: off the UI): the objects it leaves
        /// get onRollOut, innermost first, then those it enters get onRollOver, outermost first.
        /// </summary>
        public static bool Hover(string path)
        {
            GObject obj = string.IsNullOrEmpty(path) ? null : Find(path);
            if (obj == null && !string.IsNullOrEmpty(path))
                return false;
            var chain = new List<GObject>();
            for (GObject o = obj; o != null && o != GRoot.inst; o = o.parent)
            {
                if (!o.visible || !o.enabled || !o.touchable)
                    return false;
                chain.Add(o);
            }
            foreach (GObject o in hovered)
                if (!chain.Contains(o))
                    o.onRollOut.Call();
            for (int i = chain.Count - 1; i >= 0; i--)
                if (!hovered.Contains(chain[i]))
                    chain[i].onRollOver.Call();
            hovered = chain;
            return true;
        }

        /// <summary>Right-clicks the object at path: its onRightClick fires, then its list's onRightClickItem.</summary>
        public static bool RightClick(string path)
        {
            GObject obj = Find(path);
            if (obj == null)
                return false;
            for (GObject o = obj; o != null; o = o.parent)
                if (!o.visible || !o.enabled || !o.touchable)
                    return false;
            Stage.inst.touchTarget = obj;
            try
            {
                obj.onRightClick.Call();
                if (obj.parent is GList list)
                    list.onRightClickItem.Call(obj);
            }
            finally
            {
                Stage.inst.touchTarget = null;
            }
            return true;
        }

        /// <summary>Types text into the object at path (an input, a label holding an input, a combo box by item or value, a slider by number) and fires onChanged.</summary>
        public static bool Type(string path, string text)
        {
            GObject obj = Find(path);
            if (obj == null)
                return false;
            if (obj is GLabel || obj is GButton)
            {
                GObject title = ((GComponent)obj).GetChild("title");
                if (title is GTextInput)
                    obj = title;
            }
            switch (obj)
            {
                case GTextInput input:
                    if (!input.Accepts(text))
                        return false;
                    input.text = text;
                    input.inputTextField.caretPosition = input.text.Length;
                    input.onChanged.Call();
                    return true;
                case GComboBox combo:
                    int i = Array.IndexOf(combo.items, text);
                    if (i == -1)
                        i = Array.IndexOf(combo.values, text);
                    if (i == -1)
                        return false;
                    combo.UserSelect(i);
                    return true;
                case GSlider slider:
                    if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
                        return false;
                    slider.UserSetValue(v);
                    return true;
                default:
                    return false;
            }
        }
    }
}
