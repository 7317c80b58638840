using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// The production queue of the selected building, in the thing panel: one entry per task, the
/// first being the one in work. A click on an entry takes that task out of the queue.
/// </summary>
public class Panel_BuildingProduceList : Panel_Base
{
    private GList List;

    private BuildingThing Building;

    /// <summary>Task count last shown, to rebuild the list only when the queue changes.</summary>
    private int ShownCount = -1;

    public Panel_BuildingProduceList(GList list)
    {
        List = list;
        List.defaultItem = UI_ThingSelectItem.URL;
        List.onClickItem.Add(OnClickItem);
    }

    /// <summary>Shows the queue of building, or nothing for null.</summary>
    public void SetBuilding(BuildingThing building)
    {
        Building = building;
        ShownCount = -1;
        UpdateList();
    }

    public override void OnUpdate(float dt)
    {
        if (Building != null && Building.ProduceMachine != null && Building.ProduceMachine.m_lisProduceList.Count != ShownCount)
            UpdateList();
    }

    void UpdateList()
    {
        List.RemoveChildrenToPool();
        if (Building == null || Building.ProduceMachine == null)
            return;
        var tasks = Building.ProduceMachine.m_lisProduceList;
        ShownCount = tasks.Count;
        for (int i = 0; i < tasks.Count; i++)
        {
            var task = tasks[i];
            var item = (UI_ThingSelectItem)List.AddItemFromPool();
            item.title = task.Count > 1 ? string.Format("{0}x{1}", task.name, task.Count) : task.name;
            item.icon = task.thingDef != null ? task.thingDef.GetTexPath(0) : null;
            item.tooltips = (i == 0 ? TFMgr.Get("正在生产:") : TFMgr.Get("等待生产:")) + task.name + TFMgr.Get("\n点击取消");
            item.m_element.visible = false;
            item.data = i;
        }
    }

    void OnClickItem(EventContext context)
    {
        if (Building == null)
            return;
        int index = (int)((GObject)context.data).data;
        Building.ProduceMachine.RemoveTask(index);
        ReplayMgr.Instance.RecordCMD(new ReplayCommandBuildingProduce(Building.ID, index, true));
        UpdateList();
    }
}
