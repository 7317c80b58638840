// Stands in for FairyGUI: GList, a component whose children are items made from a url, pooled,
// rendered through itemRenderer and selected by click.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void ListItemRenderer(int index, GObject item);
    public delegate string ListItemProvider(int index);

    public class GList : GComponent
    {
        public string defaultItem;
        public ListLayoutType layout;
        public int lineCount;
        public int columnCount;
        public int lineGap;
        public int columnGap;
        public AlignType align;
        public VertAlignType verticalAlign;
        public bool autoResizeItem;
        public bool foldInvisibleItems;
        public bool scrollItemToViewOnClick = true;
        /// <summary>False keeps the scroll position when items change.</summary>
        public bool needChangeScrollPos = true;
        public ListSelectionMode selectionMode = ListSelectionMode.Single;
        public ListItemRenderer itemRenderer;
        public ListItemProvider itemProvider;
        public bool isVirtual { get; private set; }
        public Controller selectionController;

        readonly Dictionary<string, Stack<GObject>> _pool = new Dictionary<string, Stack<GObject>>();
        int _lastSelectedIndex = -1;

        public EventListener onClickItem { get { return GetListener("onClickItem"); } }
        public EventListener onRightClickItem { get { return GetListener("onRightClickItem"); } }

        public GObject GetFromPool(string url)
        {
            if (string.IsNullOrEmpty(url))
                url = defaultItem;
            GObject obj = null;
            if (url != null && _pool.TryGetValue(url, out Stack<GObject> stack) && stack.Count > 0)
                obj = stack.Pop();
            if (obj == null)
            {
                obj = url != null ? UIPackage.CreateObjectFromURL(url) : null;
                // Without the package a list whose default item is unknown makes plain buttons.
                if (obj == null)
                    obj = new GButton();
                obj.resourceURL = obj.resourceURL ?? url;
            }
            obj.visible = true;
            return obj;
        }

        void ReturnToPool(GObject obj)
        {
            string url = obj.resourceURL ?? defaultItem ?? string.Empty;
            if (!_pool.TryGetValue(url, out Stack<GObject> stack))
            {
                stack = new Stack<GObject>();
                _pool[url] = stack;
            }
            stack.Push(obj);
        }

        public GObject AddItemFromPool() { return AddChild(GetFromPool(null)); }
        public GObject AddItemFromPool(string url) { return AddChild(GetFromPool(url)); }

        /// <summary>An item's click, however it is made (touch or onClick.Call), is a click on the list's item.</summary>
        EventCallback1 _clickItem;

        public override GObject AddChildAt(GObject child, int index)
        {
            base.AddChildAt(child, index);
            if (child is GButton button)
            {
                button.selected = false;
                button.changeStateOnClick = false;
            }
            if (_clickItem == null)
                _clickItem = context => ItemClicked((GObject)context.sender);
            child.onClick.Add(_clickItem);
            return child;
        }

        public override GObject RemoveChildAt(int index, bool dispose)
        {
            GObject child = base.RemoveChildAt(index, dispose);
            if (_clickItem != null)
                child.onClick.Remove(_clickItem);
            if (_lastSelectedIndex >= _children.Count)
                _lastSelectedIndex = -1;
            return child;
        }

        public void RemoveChildToPoolAt(int index) { ReturnToPool(RemoveChildAt(index)); }
        public void RemoveChildToPool(GObject child) { ReturnToPool(RemoveChild(child)); }
        public void RemoveChildrenToPool() { RemoveChildrenToPool(0, -1); }

        public void RemoveChildrenToPool(int beginIndex, int endIndex)
        {
            if (endIndex < 0 || endIndex >= _children.Count)
                endIndex = _children.Count - 1;
            for (int i = beginIndex; i <= endIndex; ++i)
                RemoveChildToPoolAt(beginIndex);
        }

        /// <summary>Sets the number of items: missing ones come from the pool, extra ones go back, each is rendered.</summary>
        public int numItems
        {
            get { return _children.Count; }
            set
            {
                int cnt = _children.Count;
                if (value > cnt)
                {
                    for (int i = cnt; i < value; i++)
                        AddItemFromPool(itemProvider?.Invoke(i));
                }
                else if (value < cnt)
                {
                    RemoveChildrenToPool(value, cnt - 1);
                }
                if (itemRenderer != null)
                {
                    for (int i = 0; i < value; i++)
                        itemRenderer(i, GetChildAt(i));
                }
            }
        }

        /// <summary>
        /// Both only set the flag in this stub. Every item stays a real child, so the two index
        /// maps below give the index back unchanged. FairyGUI's virtual list makes children only
        /// for the items in view and reuses them.
        /// </summary>
        public void SetVirtual() { isVirtual = true; }
        public void SetVirtualAndLoop() { isVirtual = true; }

        /// <summary>
        /// Setting numItems to its own value adds and removes nothing here, but it runs
        /// itemRenderer again over every item.
        /// </summary>
        public void RefreshVirtualList() { numItems = numItems; }

        public int ChildIndexToItemIndex(int index) { return index; }
        public int ItemIndexToChildIndex(int index) { return index; }

        public void ResizeToFit() { ResizeToFit(int.MaxValue, 0); }
        public void ResizeToFit(int itemCount) { ResizeToFit(itemCount, 0); }
        /// <summary>
        /// Empty in this stub, so the list keeps its size; FairyGUI resizes the list to show the
        /// given number of items.
        /// </summary>
        public void ResizeToFit(int itemCount, int minSize) { }

        public void ScrollToView(int index) { ScrollToView(index, false, false); }
        public void ScrollToView(int index, bool ani) { ScrollToView(index, ani, false); }
        /// <summary>
        /// Empty in this stub; FairyGUI scrolls the list until the item at this index is in view.
        /// </summary>
        public void ScrollToView(int index, bool ani, bool setFirst) { }

        /// <summary>
        /// Gives the first child whatever the scroll position; FairyGUI gives the first item
        /// actually in view.
        /// </summary>
        public int GetFirstChildInView() { return _children.Count > 0 ? 0 : -1; }

        public int selectedIndex
        {
            get
            {
                for (int i = 0; i < _children.Count; i++)
                    if (_children[i] is GButton b && b.selected)
                        return i;
                return -1;
            }
            set
            {
                if (value >= 0 && value < _children.Count)
                {
                    if (selectionMode != ListSelectionMode.Single)
                        ClearSelection();
                    AddSelection(value, false);
                }
                else
                {
                    ClearSelection();
                }
            }
        }

        public List<int> GetSelection()
        {
            var ret = new List<int>();
            for (int i = 0; i < _children.Count; i++)
                if (_children[i] is GButton b && b.selected)
                    ret.Add(i);
            return ret;
        }

        public void AddSelection(int index, bool scrollItToView)
        {
            if (selectionMode == ListSelectionMode.None || index < 0 || index >= _children.Count)
                return;
            if (selectionMode == ListSelectionMode.Single)
                ClearSelectionExcept(_children[index]);
            if (_children[index] is GButton b)
            {
                _lastSelectedIndex = index;
                b.selected = true;
            }
            selectionController?.SetSelectedIndex(index);
        }

        public void RemoveSelection(int index)
        {
            if (index >= 0 && index < _children.Count && _children[index] is GButton b)
                b.selected = false;
        }

        public void ClearSelection() { ClearSelectionExcept(null); }

        void ClearSelectionExcept(GObject keep)
        {
            foreach (GObject c in _children)
                if (c != keep && c is GButton b)
                    b.selected = false;
        }

        public void SelectAll()
        {
            foreach (GObject c in _children)
                if (c is GButton b)
                    b.selected = true;
        }

        public void SelectNone() { ClearSelection(); }

        public void SelectReverse()
        {
            foreach (GObject c in _children)
                if (c is GButton b)
                    b.selected = !b.selected;
        }

        /// <summary>A click on an item: the selection changes by the list's mode, then onClickItem with the item.</summary>
        internal void ItemClicked(GObject item)
        {
            int index = _children.IndexOf(item);
            if (index == -1)
                return;
            if (item is GButton b)
            {
                switch (selectionMode)
                {
                    case ListSelectionMode.Single:
                        if (!b.selected)
                            AddSelection(index, false);
                        break;
                    case ListSelectionMode.Multiple:
                    case ListSelectionMode.Multiple_SingleClick:
                        b.selected = !b.selected;
                        if (b.selected)
                            _lastSelectedIndex = index;
                        break;
                }
            }
            onClickItem.Call(item);
        }

        public int lastSelectedIndex { get { return _lastSelectedIndex; } }
    }
}
