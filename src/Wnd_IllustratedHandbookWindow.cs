/*
 * Shows a handbook of icons loaded from a language-overridable XML file; each icon is enabled once
 * the world has a nonzero count for its Def. Entries of Type "Icon" fill the icon list, and
 * clicking an enabled icon lists every "Content" entry whose Root equals that icon's Name. The
 * entries are read once in OnInit into mapHelpData, keyed by Name.
 */
using FairyGUI;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_IllustratedHandbookWindow : Window
{
    private static Wnd_IllustratedHandbookWindow instance;
    private UI_IllustratedHandbookWindow _IllustratedHandbookWindow;
    private Dictionary<string,UIHelpDef> mapHelpData = new Dictionary<string, UIHelpDef>();
    public static Wnd_IllustratedHandbookWindow Instance
    {
        // Creates its own instance on first access rather than asking UILogicMgr; the setter can
        // replace it.
        get 
        {
            if(instance == null)
            { instance = new Wnd_IllustratedHandbookWindow(); }
            return instance; 
        }
        set { instance = value; }
    }

    protected override void OnInit()
    {
        base.OnInit();
        _IllustratedHandbookWindow = UI_IllustratedHandbookWindow.CreateInstance();
        contentPane = _IllustratedHandbookWindow;
        closeButton = _IllustratedHandbookWindow.m_CloseButton;
        Center();
        InitHelpData();
    }

    public void InitHelpData()
    {
        // Cleared first so calling this again reloads rather than adding to old entries.
        mapHelpData.Clear();
        string xmlData = ModsMgr.Instance.OpenTextLanguageOveride("Settings/Ui/IllustratedHandbook.xml");
        var s = new XmlSerializer(typeof(UIHelpDefs));
        // DTDs are skipped and no external resources are resolved while parsing.
        var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
        var uh = (UIHelpDefs)s.Deserialize(XmlReader.Create(new StringReader(xmlData), settings));
        for(int i = 0;i<uh.Datas.Count;i++)
        {
            var data = uh.Datas[i];
            // Dictionary.Add throws on a duplicate Name, so each entry in the file needs a
            // distinct Name.
            mapHelpData.Add(data.Name, data);
        }
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        base.OnShowUpdate(objs);
        
        _IllustratedHandbookWindow.m_contextlist.RemoveChildren();
        _IllustratedHandbookWindow.m_iconlist.RemoveChildrenToPool();
        foreach (var key in mapHelpData)
        {
            if(key.Value.Type == "Icon")
            {
                var num = World.Instance.GetIllustratedHandbookNum(key.Value.Def);
                var item = _IllustratedHandbookWindow.m_iconlist.AddItemFromPool() as UI_IllustratedHandbookDiagram;
                // A disabled icon still appears, but OnClickIcon ignores clicks on it.
                item.enabled = num>0;
                item.m_title.text = key.Value.Title;
                item.m_icon.url = key.Value.Icon;
                item.data = key.Value.Name;
                item.onClick.Add(OnClickIcon); 
            }
        }
    }

    void OnClickIcon(EventContext context)
    {
        var data = context.sender as UI_IllustratedHandbookDiagram;
        if(data.enabled == false)
        {
            return;
        }
        // The icon's Name, stored in data when the list was built, selects which Content entries
        // to show.
        var root = (string)data.data;
        _IllustratedHandbookWindow.m_contextlist.RemoveChildren();
        foreach (var key in mapHelpData)
        {
            if(key.Value.Type != "Content")
            {
                continue;
            }
            if (key.Value.Root == root)
            {
                // Context items are created fresh and removed with RemoveChildren rather than
                // pooled.
                GObject o = UIPackage.CreateObject("InGame", "IllustratedHandbookContext");
                UI_IllustratedHandbookContext item = _IllustratedHandbookWindow.m_contextlist.AddChild(o) as UI_IllustratedHandbookContext;
                item.m_content.text = key.Value.Text;
                item.m_title.text = key.Value.Title;

            }
        }
        _IllustratedHandbookWindow.m_contextlist.scrollPane.ScrollTop();
    }

}
