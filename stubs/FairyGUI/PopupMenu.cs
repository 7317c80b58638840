// Stands in for FairyGUI: PopupMenu, a list of clickable items shown as a popup.
using System;

namespace FairyGUI
{
    /// <summary>
    /// Items are plain GButtons added straight to the list, each carrying its callback in data for
    /// OnClickItem. With no URL, FairyGUI builds the menu from UIConfig.popupMenu, while this stub
    /// ignores that setting and starts from an empty GComponent.
    /// </summary>
    public class PopupMenu : EventDispatcher
    {
        readonly GComponent _contentPane;
        readonly GList _list;

        public bool hideOnClickItem = true;
        public bool autoSize = true;

        public PopupMenu() : this(null) { }

        public PopupMenu(string resourceURL)
        {
            _contentPane = (resourceURL != null ? UIPackage.CreateObjectFromURL(resourceURL) as GComponent : null) ?? new GComponent();
            _contentPane.name = "PopupMenu";
            _list = new GList { name = "list" };
            _contentPane.AddChild(_list);
            _list.onClickItem.Add(OnClickItem);
        }

        public GComponent contentPane { get { return _contentPane; } }
        public GList list { get { return _list; } }
        public int itemCount { get { return _list.numChildren; } }

        public GButton AddItem(string caption, EventCallback0 callback)
        {
            var item = new GButton { name = caption, title = caption };
            item.data = callback;
            _list.AddChild(item);
            return item;
        }

        public GButton AddItem(string caption, EventCallback1 callback)
        {
            var item = new GButton { name = caption, title = caption };
            item.data = callback;
            _list.AddChild(item);
            return item;
        }

        public GButton AddItemAt(string caption, int index, EventCallback1 callback)
        {
            var item = new GButton { name = caption, title = caption };
            item.data = callback;
            _list.AddChildAt(item, index);
            return item;
        }

        public void AddSeperator()
        {
            // Unlike FairyGUI, which builds separators from UIConfig.popupMenu_seperator, this
            // always adds an empty GComponent.
            _list.AddChild(new GComponent { name = "seperator" });
        }

        public string GetItemName(int index) { return _list.GetChildAt(index).name; }

        public GButton GetItem(string name) { return _list.GetChild(name) as GButton; }

        public void SetItemText(string name, string caption)
        {
            if (GetItem(name) is GButton b)
                b.title = caption;
        }

        public void SetItemVisible(string name, bool visible)
        {
            if (GetItem(name) is GButton b)
                b.visible = visible;
        }

        public void SetItemGrayed(string name, bool grayed)
        {
            if (GetItem(name) is GButton b)
                b.grayed = grayed;
        }

        public bool RemoveItem(string name)
        {
            GObject item = _list.GetChild(name);
            if (item == null)
                return false;
            _list.RemoveChild(item, true);
            return true;
        }

        public void ClearItems() { _list.RemoveChildren(0, -1, true); }

        public void Show() { Show(null, PopupDirection.Auto); }
        public void Show(GObject target) { Show(target, PopupDirection.Auto); }

        public void Show(GObject target, PopupDirection dir)
        {
            GRoot.inst.ShowPopup(_contentPane, target, dir);
        }

        public void Hide()
        {
            GRoot.inst.HidePopup(_contentPane);
        }

        void OnClickItem(EventContext context)
        {
            var item = (GObject)context.data;
            if (item.grayed)
                return;
            if (hideOnClickItem)
                Hide();
            if (item.data is EventCallback0 c0)
                c0();
            else if (item.data is EventCallback1 c1)
                c1(new EventContext { sender = item, initiator = item, type = "onClickItem", data = item });
        }

        public void Dispose() { _contentPane.Dispose(); }
    }
}
