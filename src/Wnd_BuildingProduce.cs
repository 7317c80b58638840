/*
 * Shows the production menu and task queue of the building selected now, and closes itself when
 * there is no such building or it stops working. OnShowUpdate reads the selection and fills the
 * left list with one pooled item per menu entry, storing the entry's index in the item's data. It
 * then hands the building to the queue panel. A click turns that stored index into AddTask,
 * records the same command for replays and refreshes the queue. OnUpdate checks the building each
 * frame and ticks the queue, and OnHide clears both so no old building is kept.
 */
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// The production window of the selected building: on the left what it can make (a click queues
/// one task), on the right its queue (a click takes the task out).
/// </summary>
public class Wnd_BuildingProduce : Window
{
    private UI_WindowBuildingProduce UIInfo;

    private BuildingThing Building;

    private Panel_BuildingProduceList Queue;

    public static Wnd_BuildingProduce Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_BuildingProduce>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowBuildingProduce.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_SelectList.defaultItem = UI_ThingSelectItem.URL;
        UIInfo.m_SelectList.onClickItem.Add(OnClickMenu);
        Queue = new Panel_BuildingProduceList(UIInfo.m_Plist);
    }

    /// <summary>Opens for the building selected now.</summary>
    protected override void OnShowUpdate(params object[] objs)
    {
        Building = UILogicMode_Select.Instance != null ? UILogicMode_Select.Instance.CurSelectThing as BuildingThing : null;
        if (Building == null || Building.ProduceMachine == null)
        {
            Hide();
            return;
        }
        UIInfo.m_frame.title = Building.GetName();
        GList list = UIInfo.m_SelectList;
        list.RemoveChildrenToPool();
        var menu = Building.ProduceMachine.m_lisProduceMenu;
        for (int i = 0; i < menu.Count; i++)
        {
            var entry = menu[i];
            var item = (UI_ThingSelectItem)list.AddItemFromPool();
            // Example: an entry named Plank with Count 3 shows as "Plankx3", and a Count of 1 or
            // less shows the bare name.
            item.title = entry.Count > 1 ? string.Format("{0}x{1}", entry.name, entry.Count) : entry.name;
            if (entry.thingDef != null)
            {
                item.icon = entry.thingDef.GetTexPath(0);
                item.tooltips = entry.thingDef.ThingName + "\n" + entry.thingDef.Desc;
                item.m_element.m_Fouls.selectedIndex = (int)entry.thingDef.ElementKind;
                item.m_element.visible = entry.thingDef.ElementKind != g_emElementKind.None;
            }
            // OnClickMenu reads this menu index back, so item order must match the order of
            // m_lisProduceMenu.
            item.data = i;
        }
        Queue.SetBuilding(Building);
        Center();
    }

    void OnClickMenu(EventContext context)
    {
        int index = (int)((GObject)context.data).data;
        Building.ProduceMachine.AddTask(index);
        // The replay command carries the same building ID and menu index that were just applied.
        ReplayMgr.Instance.RecordCMD(new ReplayCommandBuildingProduce(Building.ID, index, false));
        Queue.SetBuilding(Building);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // A building that is gone or no longer working can't produce.
        if (Building == null || !Building.IsValid || Building.BuildingState != g_emBuildingState.Working)
        {
            Hide();
            return;
        }
        Queue.OnUpdate(0f);
    }

    protected override void OnHide()
    {
        Building = null;
        Queue.SetBuilding(null);
    }
}
