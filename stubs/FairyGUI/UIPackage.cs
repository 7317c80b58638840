// Stands in for FairyGUI: UIPackage. With no package files, an item is the binder class registered
// for it; creating it builds the binder's controllers, transitions and children from its fields.
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Reflection;
using FairyGUI.Utils;

namespace FairyGUI
{
    /// <summary>
    /// No package files are loaded. An item is the binder type registered through
    /// UIObjectFactory.SetPackageItemExtension, found by URL or by package/name. Creating one
    /// builds controllers, transitions and children from the binder's fields, then adds layout,
    /// controller pages, list items and combo box items from an optional side XML.
    /// </summary>
    public class UIPackage
    {
        public const string URL_PREFIX = "ui://";

        static readonly Dictionary<string, UIPackage> _packages = new Dictionary<string, UIPackage>();
        static readonly Dictionary<string, Type> _itemsByURL = new Dictionary<string, Type>();
        static readonly Dictionary<string, Type> _itemsByName = new Dictionary<string, Type>();
        static readonly Dictionary<Type, string> _urlsByType = new Dictionary<Type, string>();
        static readonly Dictionary<string, Dictionary<string, string>> _stringsSource = new Dictionary<string, Dictionary<string, string>>();

        public string id { get; private set; }
        public string name { get; private set; }
        public string assetPath { get; private set; }

        public static string branch;

        /// <summary>Adds a package by its path; the views come from the registered binders, so any path is taken.</summary>
        public static UIPackage AddPackage(string descFilePath)
        {
            // Any path gives a package, named after the file less "_fui". That name is also its
            // id, so GetById and GetByName look up the same key, and no file is read or checked.
            string pkgName = System.IO.Path.GetFileNameWithoutExtension(descFilePath ?? string.Empty);
            if (pkgName.EndsWith("_fui", StringComparison.Ordinal))
                pkgName = pkgName.Substring(0, pkgName.Length - 4);
            if (!_packages.TryGetValue(pkgName, out UIPackage pkg))
            {
                pkg = new UIPackage { id = pkgName, name = pkgName, assetPath = descFilePath };
                _packages[pkgName] = pkg;
            }
            return pkg;
        }

        public static UIPackage AddPackage(string assetPath, object loadFunc) { return AddPackage(assetPath); }

        /// <summary>
        /// Removing an unknown package does nothing here, unlike FairyGUI, which throws.
        /// </summary>
        public static void RemovePackage(string packageIdOrName) { _packages.Remove(packageIdOrName); }
        public static void RemoveAllPackages() { _packages.Clear(); }

        public static UIPackage GetByName(string name) { return _packages.TryGetValue(name, out UIPackage p) ? p : null; }
        public static UIPackage GetById(string id) { return GetByName(id); }
        public static List<UIPackage> GetPackages() { return new List<UIPackage>(_packages.Values); }

        /// <summary>
        /// Called by UIObjectFactory.SetPackageItemExtension: the item is known by its URL and by
        /// package/name, the package being the last part of the binder's namespace and the name
        /// the class name less "UI_".
        /// </summary>
        internal static void RegisterItem(string url, Type type)
        {
            _itemsByURL[url] = type;
            _urlsByType[type] = url;
            string pkg = type.Namespace == null ? string.Empty : type.Namespace.Substring(type.Namespace.LastIndexOf('.') + 1);
            string item = type.Name.StartsWith("UI_", StringComparison.Ordinal) ? type.Name.Substring(3) : type.Name;
            _itemsByName[pkg + "/" + item] = type;
        }

        public static string GetItemURL(string pkgName, string resName)
        {
            // Gives the URL the binder was registered with, rather than one built from the
            // package's id and the item's id.
            return _itemsByName.TryGetValue(pkgName + "/" + resName, out Type t) && _urlsByType.TryGetValue(t, out string url) ? url : null;
        }

        public static GObject CreateObject(string pkgName, string resName)
        {
            if (!_itemsByName.TryGetValue(pkgName + "/" + resName, out Type t))
                return null;
            return Build(t, _urlsByType[t], 0);
        }

        public static GObject CreateObject(string pkgName, string resName, Type userClass)
        {
            if (!_itemsByName.TryGetValue(pkgName + "/" + resName, out Type t))
                return null;
            return Build(userClass ?? t, _urlsByType[t], 0);
        }

        public static GObject CreateObjectFromURL(string url)
        {
            if (url == null || !_itemsByURL.TryGetValue(url, out Type t))
                return null;
            return Build(t, url, 0);
        }

        public static GObject CreateObjectFromURL(string url, Type userClass)
        {
            if (url == null || !_itemsByURL.TryGetValue(url, out Type t))
                return null;
            return Build(userClass ?? t, url, 0);
        }

        public GObject CreateObject(string resName) { return CreateObject(name, resName); }

        /// <summary>A binder class: a FairyGUI object type of the game that declares its URL.</summary>
        static bool IsBinder(Type t)
        {
            return t.Assembly != typeof(UIPackage).Assembly && t.GetField("URL", BindingFlags.Public | BindingFlags.Static) != null;
        }

        static GObject Build(Type t, string url, int depth)
        {
            if (depth > 32)
                throw new InvalidOperationException("UI item nests itself: " + t.Name);
            var obj = (GObject)Activator.CreateInstance(t);
            obj.resourceURL = url;
            if (obj is GComponent com)
            {
                foreach (FieldInfo f in BinderFields(t))
                {
                    string childName = f.Name.StartsWith("m_", StringComparison.Ordinal) ? f.Name.Substring(2) : f.Name;
                    Type ft = f.FieldType;
                    if (typeof(Controller).IsAssignableFrom(ft))
                        com.AddController(new Controller { name = childName });
                    else if (typeof(Transition).IsAssignableFrom(ft))
                        com.AddTransition(new Transition { name = childName });
                    else if (typeof(GObject).IsAssignableFrom(ft))
                        com.AddChild(MakeChild(ft, childName, depth));
                }
                XML desc = Description(t);
                Apply(com, desc);
                com.ConstructFromXML(desc ?? XML.Create("component"));
            }
            return obj;
        }

        static readonly Dictionary<string, Dictionary<string, XML>> _descriptions = new Dictionary<string, Dictionary<string, XML>>();

        /// <summary>
        /// What the binders don't carry, from the package's description Data/Resources/UI/PKG_fui.xml:
        /// &lt;packageDescription&gt;&lt;component name="ITEM"&gt; with &lt;Button mode="Check"/&gt;, a controller's pages
        /// (&lt;controller name="NAME" pages="ID,NAME,..."/&gt;) and
        /// &lt;displayList&gt;&lt;list name="CHILD" defaultItem="URL"/&gt;&lt;/displayList&gt; (a list's own
        /// items as &lt;item url="URL" name="NAME"/&gt; inside it; a combo box child's items as
        /// &lt;component name="CHILD"&gt;&lt;ComboBox&gt;&lt;item title="" value=""/&gt;), as the package's
        /// own component XML has them. Null for an item it doesn't describe.
        /// </summary>
        static XML Description(Type t)
        {
            string pkg = t.Namespace == null ? string.Empty : t.Namespace.Substring(t.Namespace.LastIndexOf('.') + 1);
            string item = t.Name.StartsWith("UI_", StringComparison.Ordinal) ? t.Name.Substring(3) : t.Name;
            if (!_descriptions.TryGetValue(pkg, out Dictionary<string, XML> items))
            {
                items = new Dictionary<string, XML>();
                string file = System.IO.Path.Combine(UnityEngine.UnityPlayer.DataFolder, "Resources", "UI", pkg + "_fui.xml");
                if (System.IO.File.Exists(file))
                {
                    foreach (XML c in new XML(System.IO.File.ReadAllText(file)).Elements("component"))
                        items[c.GetAttribute("name", string.Empty)] = c;
                }
                _descriptions[pkg] = items;
            }
            return items.TryGetValue(item, out XML desc) ? desc : null;
        }

        static void Apply(GComponent com, XML desc)
        {
            if (desc == null)
                return;
            // A controller's pages as made in the editor: <controller name="NAME" pages="ID,NAME,ID,NAME"/>; the first is selected.
            foreach (XML e in desc.Elements("controller"))
            {
                Controller c = com.GetController(e.GetAttribute("name", string.Empty));
                string[] pages = e.GetAttribute("pages", string.Empty).Split(',');
                for (int i = 1; c != null && c.pageCount == 0 && i < pages.Length; i += 2)
                    c.AddPage(pages[i]);
            }
            XML button = desc.GetNode("Button");
            if (button != null && com is GButton b && Enum.TryParse(button.GetAttribute("mode", "Common"), out ButtonMode mode))
                b.mode = mode;
            XML display = desc.GetNode("displayList");
            if (display == null)
                return;
            foreach (XML e in display.Elements("list"))
            {
                if (!(com.GetChild(e.GetAttribute("name", string.Empty)) is GList list))
                    continue;
                if (e.HasAttribute("defaultItem"))
                    list.defaultItem = e.GetAttribute("defaultItem");
                // The items a list holds as made in the editor: <item url="URL" name="NAME"/>.
                foreach (XML i in e.Elements("item"))
                {
                    GObject item = list.AddItemFromPool(i.GetAttribute("url"));
                    if (i.HasAttribute("name"))
                        item.name = i.GetAttribute("name");
                }
            }
            // A child combo box's items: <component name="CHILD"><ComboBox><item title="" value=""/></ComboBox></component>.
            foreach (XML e in display.Elements("component"))
            {
                // A child's place and size as laid out in the editor: <component name="CHILD" xy="X,Y" size="W,H"/>.
                GObject laid = com.GetChild(e.GetAttribute("name", string.Empty));
                if (laid != null && e.HasAttribute("xy"))
                {
                    string[] xy = e.GetAttribute("xy").Split(',');
                    laid.SetXY(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                }
                if (laid != null && e.HasAttribute("size"))
                {
                    string[] size = e.GetAttribute("size").Split(',');
                    laid.SetSize(float.Parse(size[0], CultureInfo.InvariantCulture), float.Parse(size[1], CultureInfo.InvariantCulture));
                }
                XML cb = e.GetNode("ComboBox");
                if (cb == null || !(laid is GComboBox combo))
                    continue;
                var titles = new List<string>();
                var values = new List<string>();
                foreach (XML item in cb.Elements("item"))
                {
                    titles.Add(item.GetAttribute("title", string.Empty));
                    values.Add(item.GetAttribute("value", string.Empty));
                }
                combo.items = titles.ToArray();
                combo.values = values.ToArray();
            }
        }

        static GObject MakeChild(Type ft, string childName, int depth)
        {
            GObject child;
            // A field whose type was never registered still gets a child. A binder is built from
            // its static URL, a GLoader comes from UIObjectFactory, and an abstract or plain
            // GObject type becomes an empty GComponent.
            if (_urlsByType.TryGetValue(ft, out string childUrl))
                child = Build(ft, childUrl, depth + 1);
            else if (IsBinder(ft))
                child = Build(ft, (string)ft.GetField("URL", BindingFlags.Public | BindingFlags.Static).GetValue(null), depth + 1);
            else if (ft == typeof(GLoader))
                child = UIObjectFactory.NewLoader();
            else if (ft.IsAbstract || ft == typeof(GObject))
                child = new GComponent();
            else
                child = (GObject)Activator.CreateInstance(ft);
            child.name = childName;
            return child;
        }

        /// <summary>The instance fields a binder declares, base binders first, each in declaration order.</summary>
        static List<FieldInfo> BinderFields(Type t)
        {
            var chain = new List<Type>();
            for (Type c = t; c != null && c.Assembly != typeof(UIPackage).Assembly; c = c.BaseType)
                chain.Insert(0, c);
            var fields = new List<FieldInfo>();
            foreach (Type c in chain)
            {
                FieldInfo[] fs = c.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                Array.Sort(fs, (a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
                fields.AddRange(fs);
            }
            return fields;
        }

        /// <summary>Translated strings for the packages' texts: &lt;string name="itemId-elementId"&gt;text&lt;/string&gt;.</summary>
        public static void SetStringsSource(XML source)
        {
            _stringsSource.Clear();
            foreach (XML cxml in source.Elements("string"))
            {
                string key = cxml.GetAttribute("name");
                if (key == null)
                    continue;
                int i = key.IndexOf('-');
                if (i == -1)
                    continue;
                string key2 = key.Substring(0, i);
                string key3 = key.Substring(i + 1);
                if (!_stringsSource.TryGetValue(key2, out Dictionary<string, string> col))
                {
                    col = new Dictionary<string, string>();
                    _stringsSource[key2] = col;
                }
                col[key3] = cxml.text;
            }
        }

        /// <summary>The translated string of an element of an item, or null.</summary>
        public static string GetString(string itemId, string elementId)
        {
            return _stringsSource.TryGetValue(itemId, out Dictionary<string, string> col) && col.TryGetValue(elementId, out string s) ? s : null;
        }
    }
}
