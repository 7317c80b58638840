// Stands in for FairyGUI: GLabel and GButton, components with a title and an icon; buttons keep a
// selected state by their mode.
using System;

namespace FairyGUI
{
    public partial class GLabel : GComponent
    {
        protected string _title = string.Empty;
        protected string _icon;

        /// <summary>The text of the title child where there is one (an input holds what was typed), else the one set.</summary>
        public virtual string title
        {
            get
            {
                if (GetChild("title") is GTextField tf)
                    return tf.text;
                if (GetChild("title") is GLabel lb)
                    return lb.title;
                return _title;
            }
            set
            {
                _title = value ?? string.Empty;
                if (GetChild("title") is GTextField tf)
                    tf.text = _title;
                else if (GetChild("title") is GLabel lb)
                    lb.title = _title;
            }
        }

        public override string text
        {
            get { return title; }
            set { title = value; }
        }

        public override string icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                if (GetChild("icon") is GLoader loader)
                    loader.url = value;
            }
        }

        public bool editable
        {
            get { return GetTextField() is GTextInput ti && ti.editable; }
            set { if (GetTextField() is GTextInput ti) ti.editable = value; }
        }

        public int titleFontSize
        {
            get { return GetTextField()?.textFormat.size ?? 0; }
            set { if (GetTextField() != null) GetTextField().textFormat.size = value; }
        }

        public GTextField GetTextField()
        {
            GObject t = GetChild("title");
            if (t is GTextField tf)
                return tf;
            if (t is GLabel lb)
                return lb.GetTextField();
            if (t is GButton bt)
                return bt.GetTextField();
            return null;
        }
    }

    public partial class GButton : GComponent
    {
        public const string UP = "up";
        public const string DOWN = "down";
        public const string OVER = "over";
        public const string SELECTED_OVER = "selectedOver";
        public const string DISABLED = "disabled";
        public const string SELECTED_DISABLED = "selectedDisabled";

        protected string _title = string.Empty;
        protected string _selectedTitle;
        protected string _icon;
        protected string _selectedIcon;
        bool _selected;
        Controller _relatedController;

        public ButtonMode mode;
        public string relatedPageId;
        public bool changeStateOnClick = true;
        public GObject linkedPopup;
        public string sound;
        public float soundVolumeScale = 1;

        public EventListener onChanged { get { return GetListener("onChanged"); } }

        public virtual string title
        {
            get { return _title; }
            set
            {
                _title = value ?? string.Empty;
                UpdateTitle();
            }
        }

        public string selectedTitle
        {
            get { return _selectedTitle; }
            set
            {
                _selectedTitle = value;
                UpdateTitle();
            }
        }

        public override string text
        {
            get { return title; }
            set { title = value; }
        }

        public override string icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                UpdateIcon();
            }
        }

        public string selectedIcon
        {
            get { return _selectedIcon; }
            set
            {
                _selectedIcon = value;
                UpdateIcon();
            }
        }

        public int titleFontSize
        {
            get { return GetTextField()?.textFormat.size ?? 0; }
            set { if (GetTextField() != null) GetTextField().textFormat.size = value; }
        }

        public bool selected
        {
            get { return _selected; }
            set
            {
                // Without package files a button's mode may be unknown, so any mode keeps a set state;
                // the mode decides only what a click does.
                if (_selected == value)
                    return;
                _selected = value;
                SetState(_selected ? DOWN : UP);
                UpdateTitle();
                UpdateIcon();
                if (mode == ButtonMode.Radio && _selected && _relatedController != null && relatedPageId != null)
                    _relatedController.selectedPageId = relatedPageId;
            }
        }

        /// <summary>A radio button's group: selecting the button selects its page here.</summary>
        public Controller relatedController
        {
            get { return _relatedController; }
            set
            {
                if (_relatedController != null)
                    _relatedController.onChanged.Remove(OnRelatedChanged);
                _relatedController = value;
                if (_relatedController != null)
                    _relatedController.onChanged.Add(OnRelatedChanged);
            }
        }

        void OnRelatedChanged()
        {
            if (relatedPageId != null)
                selected = _relatedController.selectedPageId == relatedPageId;
        }

        public override bool grayed
        {
            get { return base.grayed; }
            set
            {
                base.grayed = value;
                if (GetController("grayed") is Controller c)
                    c.selectedIndex = value ? 1 : 0;
            }
        }

        void SetState(string state)
        {
            Controller c = GetController("button");
            if (c != null && c.HasPage(state))
                c.selectedPage = state;
        }

        void UpdateTitle()
        {
            string t = _selected && _selectedTitle != null ? _selectedTitle : _title;
            GObject child = GetChild("title");
            if (child is GTextField tf)
                tf.text = t;
            else if (child is GLabel lb)
                lb.title = t;
            else if (child is GButton bt)
                bt.title = t;
        }

        void UpdateIcon()
        {
            string i = _selected && _selectedIcon != null ? _selectedIcon : _icon;
            if (GetChild("icon") is GLoader loader)
                loader.url = i;
        }

        public GTextField GetTextField()
        {
            GObject t = GetChild("title");
            if (t is GTextField tf)
                return tf;
            if (t is GLabel lb)
                return lb.GetTextField();
            if (t is GButton bt)
                return bt.GetTextField();
            return null;
        }

        /// <summary>The state a click leaves the button in (its selection changes by mode); onClick only with clickCall.</summary>
        public void FireClick(bool downEffect) { FireClick(downEffect, false); }

        /// <summary>
        /// downEffect is ignored in this stub, so no pressed state ever shows; FairyGUI briefly
        /// shows the button pressed when it is true.
        /// </summary>
        public void FireClick(bool downEffect, bool clickCall)
        {
            ChangeStateOnClick();
            if (clickCall)
                onClick.Call();
        }

        void ChangeStateOnClick()
        {
            if (changeStateOnClick && (mode == ButtonMode.Check || (mode == ButtonMode.Radio && !_selected)))
            {
                selected = !_selected;
                onChanged.Call();
            }
        }

        /// <summary>A click as the pointer makes it: the selection changes by mode, then onClick.</summary>
        internal void PerformClick()
        {
            ChangeStateOnClick();
            if (linkedPopup != null)
                GRoot.inst.TogglePopup(linkedPopup, this);
            onClick.Call();
        }
    }
}
