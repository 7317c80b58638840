// Stands in for FairyGUI: Controller, a component's switch between named pages.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    /// <summary>
    /// A controller's pages come from the package in the real library. Without package files a
    /// controller grows its pages as they are asked for: selecting index n makes pages 0..n
    /// exist, selecting a page by a new name adds it.
    /// </summary>
    public class Controller : EventDispatcher
    {
        public string name = string.Empty;
        public GComponent parent { get; internal set; }
        public bool autoRadioGroupDepth;
        public bool changing { get; private set; }

        readonly List<string> _pageIds = new List<string>();
        readonly List<string> _pageNames = new List<string>();
        int _selectedIndex = -1;
        int _previousIndex = -1;

        public EventListener onChanged { get { return GetListener("onChanged"); } }

        public int pageCount { get { return _pageIds.Count; } }
        public int previsousIndex { get { return _previousIndex; } }
        public int previousIndex { get { return _previousIndex; } }
        public string previousPage { get { return _previousIndex == -1 ? null : _pageNames[_previousIndex]; } }

        public int selectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex == value)
                    return;
                Select(value);
                onChanged.Call();
            }
        }

        /// <summary>Selects without firing onChanged.</summary>
        public void SetSelectedIndex(int value)
        {
            if (_selectedIndex != value)
                Select(value);
        }

        public string selectedPage
        {
            get { return _selectedIndex == -1 ? null : _pageNames[_selectedIndex]; }
            set { selectedIndex = IndexOfName(value, true); }
        }

        public void SetSelectedPage(string value)
        {
            SetSelectedIndex(IndexOfName(value, true));
        }

        public string selectedPageId
        {
            get { return _selectedIndex == -1 ? null : _pageIds[_selectedIndex]; }
            set
            {
                int i = _pageIds.IndexOf(value);
                if (i != -1)
                    selectedIndex = i;
            }
        }

        public string GetPageName(int index) { return _pageNames[index]; }
        public string GetPageId(int index) { return _pageIds[index]; }
        public string GetPageIdByName(string aName)
        {
            int i = _pageNames.IndexOf(aName);
            return i == -1 ? null : _pageIds[i];
        }
        public bool HasPage(string aName) { return _pageNames.IndexOf(aName) != -1; }

        public void AddPage(string name) { AddPageAt(name, _pageIds.Count); }

        public void AddPageAt(string name, int index)
        {
            _pageIds.Insert(index, name + "_" + _pageIds.Count);
            _pageNames.Insert(index, name ?? string.Empty);
            if (_selectedIndex == -1)
                _selectedIndex = 0;
        }

        public void RemovePage(string name)
        {
            int i = _pageNames.IndexOf(name);
            if (i != -1)
                RemovePageAt(i);
        }

        public void RemovePageAt(int index)
        {
            _pageIds.RemoveAt(index);
            _pageNames.RemoveAt(index);
            if (_selectedIndex >= _pageIds.Count)
                _selectedIndex = _pageIds.Count - 1;
        }

        public void ClearPages()
        {
            _pageIds.Clear();
            _pageNames.Clear();
            _selectedIndex = -1;
            _previousIndex = -1;
        }

        int IndexOfName(string pageName, bool add)
        {
            int i = _pageNames.IndexOf(pageName ?? string.Empty);
            if (i == -1 && add)
            {
                AddPage(pageName);
                i = _pageNames.Count - 1;
            }
            return i;
        }

        void Select(int value)
        {
            if (value < -1)
                throw new ArgumentOutOfRangeException(nameof(value), "Invalid selected index: " + value);
            while (value >= _pageIds.Count)
                AddPage(string.Empty);
            changing = true;
            _previousIndex = _selectedIndex;
            _selectedIndex = value;
            parent?.ApplyController(this);
            changing = false;
        }
    }
}
