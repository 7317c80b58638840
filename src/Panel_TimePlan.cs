/*
 * Shows and edits the school's 24-hour timetable, keeping one label per hour in list m_n25 whose
 * Kind controller holds that hour's plan. OnShow copies SchoolMgr.Instance.TimePlanning into the
 * labels, a click opens a shared popup that changes one label, and OnHide writes every label back
 * to SchoolMgr and records a replay command. Label i stands for hour i+1, with the last label
 * mapped to plan slot 0.
 */
using UnityEngine;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Panel_TimePlan : Panel_Base
{
    UI_Panel_TimePlan Panel;
    UI_pop_selectTimePlan SelectPop;
    public Panel_TimePlan(UI_Panel_TimePlan p)
    {
        Panel = p;
    }
    public override void OnShow(object[] objs = null)
    {
        var plans = SchoolMgr.Instance.TimePlanning;
        Panel.m_n25.onClickItem.Add(OnClickLable);
        // Label i shows hour i+1 and reads plan slot i+1. The last label (i = 23) shows "24" and
        // reads slot 0, so slot 0 is the plan for midnight.
        for (int i = 0; i < 24; i++)
        {
            int iptr = i + 1;
            if (iptr == 24)
            {
                iptr = 0;
            }
            var kind = plans[iptr];
            UI_TimePlanLable lable = Panel.m_n25.GetChildAt(i) as UI_TimePlanLable;
            lable.m_Kind.selectedIndex = (int)kind;
            lable.m_n112.text = (i+1).ToString();
        }
    }
    void OnClickLable(EventContext context)
    {
        UI_TimePlanLable lable = (UI_TimePlanLable)context.data;
        int index = Panel.m_n25.GetChildIndex(lable);
        if (SelectPop == null)
        {
            SelectPop = UI_pop_selectTimePlan.CreateInstance();
            // The popup is built on first use and reused afterwards. Its first four items get
            // kinds 0 to 3, so the index of the picked item is the plan kind.
            for (int i = 0; i < 4; i++)
            {
                UI_TimePlanLable plift = SelectPop.m_n27.GetChildAt(i) as UI_TimePlanLable;
                plift.m_Kind.selectedIndex = i;

            }
            SelectPop.m_n27.onClickItem.Add(OnClickSelectLable);

        }
        var plans = SchoolMgr.Instance.TimePlanning;
       
        // This remembers which timetable label opened the popup, so OnClickSelectLable knows which
        // label to change.
        SelectPop.data = index;
        SelectPop.m_n27.ClearSelection();
        // This preselects the clicked label's current kind in the popup.
        SelectPop.m_n27.AddSelection(lable.m_Kind.selectedIndex, false);

        GRoot.inst.ShowPopup(SelectPop);
    }
    void OnClickSelectLable(EventContext context)
    {
        UI_TimePlanLable lable = Panel.m_n25.GetChildAt((int)SelectPop.data) as UI_TimePlanLable;
        // Only the label changes here. SchoolMgr is updated when the panel hides.
        lable.m_Kind.selectedIndex = SelectPop.m_n27.selectedIndex;
        GRoot.inst.HidePopup();
    }
    public override void OnHide()
    {
        // This uses the same label-to-slot shift as OnShow. Each slot is set in SchoolMgr and also
        // copied into the array, which is recorded for replay together with the current food
        // settings.
        g_emTimePlanning[] plans = new  g_emTimePlanning[24];
        for (int i = 0; i < 24; i++)
        {
            UI_TimePlanLable lable = Panel.m_n25.GetChildAt(i) as UI_TimePlanLable;
            int index = i+1;
            if (index == 24)
                index = 0;
            SchoolMgr.Instance.SetPlan(index,(g_emTimePlanning)lable.m_Kind.selectedIndex);
            plans[index] = (g_emTimePlanning)lable.m_Kind.selectedIndex;
        }
        ReplayMgr.Instance.RecordCMD(new ReplayCommandSchoolPlan(plans, SchoolMgr.Instance.FoodIndex, SchoolMgr.Instance.AutoCook));
    }
    public override void OnUpdate(float dt)
    {
        // This shifts the hour back by one to match the label offset. For example, DayHour 0.5
        // gives -0.5, which wraps to 23.5 and puts the markers at about 97.9%.
        float h = World.Instance.DayHour-1;
        if(h<0) h += 24;
        Panel.m_n26.value = h/24*100;
        Panel.m_n27.value = h / 24 * 100;
    }
}
