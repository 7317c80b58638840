// Stands in for FairyGUI: GComboBox, a pick of one item among items/values.
using System;

namespace FairyGUI
{
    public class GComboBox : GComponent
    {
        string[] _items = new string[0];
        string[] _values = new string[0];
        string[] _icons;
        int _selectedIndex = -1;
        string _title = string.Empty;

        public int visibleItemCount = 10;
        public GComponent dropdown;
        public PopupDirection popupDirection;
        public Controller selectionController;

        public EventListener onChanged { get { return GetListener("onChanged"); } }

        public string[] items
        {
            get { return _items; }
            set
            {
                _items = value ?? new string[0];
                if (_items.Length > 0)
                {
                    if (_selectedIndex >= _items.Length)
                        _selectedIndex = _items.Length - 1;
                    else if (_selectedIndex == -1)
                        _selectedIndex = 0;
                    title = _items[_selectedIndex];
                }
                else
                {
                    _selectedIndex = -1;
                    title = string.Empty;
                }
            }
        }

        public string[] values
        {
            get { return _values; }
            set { _values = value ?? new string[0]; }
        }

        public string[] icons
        {
            get { return _icons; }
            set { _icons = value; }
        }

        public int selectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex == value)
                    return;
                _selectedIndex = value;
                title = _selectedIndex >= 0 && _selectedIndex < _items.Length ? _items[_selectedIndex] : string.Empty;
            }
        }

        public string value
        {
            get { return _selectedIndex >= 0 && _selectedIndex < _values.Length ? _values[_selectedIndex] : null; }
            set
            {
                int i = Array.IndexOf(_values, value);
                selectedIndex = i;
            }
        }

        public string title
        {
            get { return _title; }
            set
            {
                _title = value ?? string.Empty;
                if (GetChild("title") is GTextField tf)
                    tf.text = _title;
            }
        }

        public override string text
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>A pick as the user makes it in the drop-down: selects and fires onChanged.</summary>
        internal void UserSelect(int index)
        {
            if (index < 0 || index >= _items.Length)
                return;
            selectedIndex = index;
            onChanged.Call();
        }

        /// <summary>
        /// Empty in this stub; FairyGUI rebuilds the drop-down's item list from items and icons
        /// here.
        /// </summary>
        public void UpdateDropdownList() { }
    }
}
