/*
 * Shows in-game help: a menu of top-level help entries and the selected entry's text in m_Text.
 * Clicking a top-level entry shows its text and toggles a sublist of its children; clicking a
 * child shows its text scrolled to the top. ShowHelp opens the window straight at a named entry,
 * and m_boss opens the illustrated handbook.
 */
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;


public class Wnd_Help : Window
{
    private UI_WindowHelp UIInfo;
    public static Wnd_Help Instance
    {
        get { return UILogicMgr.GetWindow<Wnd_Help>(); }
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowHelp.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        Center();

        UIInfo.m_boss.onClick.Add(delegate(){
        	Wnd_IllustratedHandbookWindow.Instance.Show();
        });
    }
    
    private void OnClickItem(EventContext context)
    {
        GObject evButton = context.sender as GObject;
        var def = UILogicMgr.Instance.GetHelpDef((string)(evButton.data));
        UIInfo.m_Text.text = def.Text;
        // Passes child=true so UpdateMenu toggles this item's sublist.
        UpdateMenu(evButton.parent as UI_HelpMenuItem, def, true);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        var childs = UILogicMgr.Instance.GetHelpChildren();
        UIInfo.m_menu.RemoveChildrenToPool();
        // Top-level entries come from GetHelpChildren with no argument; each starts collapsed.
        foreach (var def in childs)
        {
            var item = UIInfo.m_menu.AddItemFromPool() as UI_HelpMenuItem;
            UpdateMenu(item, def);
        }
    }

    private void UpdateMenu(UI_HelpMenuItem item, UIHelpDef def, bool child = false)
    {
        item.m_n19.title = def.Title;
        item.m_n19.data = def.Name;
        item.opaque = false;
        item.m_n19.onClick.Add(OnClickItem);
        item.m_childitem.opaque = false;

        // A click expands only when the sublist is empty; if it already has items it is cleared,
        // so repeated clicks alternate open and closed.
        if (child)
            child = item.m_childitem.numChildren == 0;
        if (child)
        {
            var childs = UILogicMgr.Instance.GetHelpChildren(def.Name);
            item.m_childitem.RemoveChildrenToPool();
            foreach (var d in childs)
            {
                var i = item.m_childitem.AddItemFromPool().asButton;
                i.title = d.Title;
                i.data = d.Name;
                i.onClick.Add(OnClickIItem);
            }
        }
        else
        {
            item.m_childitem.RemoveChildrenToPool();
        }
        // Resizes to the current item count, so a collapsed sublist takes no height.
        item.m_childitem.ResizeToFit(item.m_childitem.numItems);
    }

    private void OnClickIItem(EventContext context)
    {
        GObject evButton = context.sender as GObject;
        var def = UILogicMgr.Instance.GetHelpDef((string)(evButton.data));
        UIInfo.m_Text.text = def.Text;
        UIInfo.m_Text.scrollPane.ScrollTop();

    }

    public static void ShowHelp(string name)
    {
        Instance.ShowOrUpdate();

        var def = UILogicMgr.Instance.GetHelpDef(name);
        Instance.UIInfo.m_Text.text = def.Text;
        Instance.UIInfo.m_Text.scrollPane.ScrollTop();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnHide()
    {
    }
}
