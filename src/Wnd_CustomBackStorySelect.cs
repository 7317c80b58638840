/*
 * Modal picker for an NPC backstory of one grade. OpenBackStorySelect stores the grade, sex,
 * callback and optional Npc, then calls Show(), whose OnShown fills the list. The first row opens
 * the backstory editor instead of choosing. Every other row passes its NpcBackstoryData to the
 * callback. Either choice closes and disposes the window.
 */
using XiaWorld.UI.InGame;
using FairyGUI;
using System.Collections.Generic;
using XiaWorld;
using System;

public class Wnd_CustomBackStorySelect : Window
{
    UI_CusBackStorySelect CusBackStorySelect;
    System.Action<NpcBackstoryData> BackAction;
    g_emBackstoryGrades BackstoryGrades;
    g_emNpcSex NpcSex;
    Npc CurNpc;

    protected override void OnInit()
    {
        base.OnInit();
        CusBackStorySelect = (UI_CusBackStorySelect)(this.contentPane = UIPackage.CreateObject("InGame", "CusBackStorySelect") as UI_CusBackStorySelect);
        CusBackStorySelect.m_close.onClick.Add(this.Close);
        this.Center();
        this.modal = true;
    }

    protected override void OnShown(params object[] objs)
    {
        base.OnShown(objs);
        string strName = string.Empty;
        // The frame title names the grade; any other grade leaves it empty.
        switch (BackstoryGrades)
        {
            case g_emBackstoryGrades.Childhood:
                strName = TFMgr.Get("出身");
                break;
            case g_emBackstoryGrades.Adult:
                strName = TFMgr.Get("历世");
                break;
            case g_emBackstoryGrades.Event:
                strName = TFMgr.Get("特殊");
                break;
            default:
                break;
        }

        CusBackStorySelect.m_frame.title = strName;
        CusBackStorySelect.m_storylist.RemoveChildrenToPool();

        UI_CItem item = CusBackStorySelect.m_storylist.AddItemFromPool() as UI_CItem;
        item.title = "+";
        item.tooltips = TFMgr.Get("添加新故事");
        item.onClick.Add(this.OpenStoryCreate);
        // Rows come from a pool and may still carry a handler from an earlier use, so each row
        // removes the handler of the other role.
        item.onClick.Remove(this.SetBackStory);
        var m_NpcBackstoryData = NpcMgr.Instance.GetAllkNpcBackstoryDatas(BackstoryGrades, NpcSex, "Human");
        foreach (var v in m_NpcBackstoryData)
        {
            // Stories of another grade, and stories whose IsCreat is 2, are left out.
            if (v.Grades != BackstoryGrades)
            {
                continue;
            }
            if (v.IsCreat == 2)
            {
                continue;
            }
            UI_CItem cItem = CusBackStorySelect.m_storylist.AddItemFromPool() as UI_CItem;
            cItem.title = v.Name;
            cItem.data = v;

            // With an Npc, the tooltip is the fixed story text for that Npc plus the story's logic
            // description. Without one, it is the raw description with literal \n sequences turned
            // into line breaks.
            if (CurNpc != null)
            {
                cItem.tooltips = GameDefine.GetFixedStory(CurNpc, (string.IsNullOrEmpty(v.Desc)) ? string.Empty : v.Desc.Replace(@"\n", "\n")) + GameDefine.GetBackStoryLogicDesc(v);
            }
            else
            {
                cItem.tooltips = (string.IsNullOrEmpty(v.Desc)) ? string.Empty : v.Desc.Replace(@"\n", "\n");
            }
            cItem.onClick.Add(this.SetBackStory);
            cItem.onClick.Remove(this.OpenStoryCreate);

        }

    }

    public void SetBackStory(EventContext context)
    {
        UI_CItem citem = context.sender as UI_CItem;
        NpcBackstoryData stroydata = citem.data as NpcBackstoryData;
        if (BackAction != null)
            BackAction.Invoke(stroydata);
        Close();
    }


    private void OpenStoryCreate()
    {
        // Opens the editor for this grade and closes without calling the callback.
        BackStoriesMgr.Instance.Open(BackstoryGrades, true);
        Close();
    }

    public static Wnd_CustomBackStorySelect OpenBackStorySelect(g_emBackstoryGrades backstoryGrades, g_emNpcSex npcSex, System.Action<NpcBackstoryData> action, Npc npc = null)
    {
        Wnd_CustomBackStorySelect _CustomBackStorySelect = new Wnd_CustomBackStorySelect();
        // The fields are set before Show() because OnShown reads them to build the list.
        _CustomBackStorySelect.BackstoryGrades = backstoryGrades;
        _CustomBackStorySelect.BackAction = action;
        _CustomBackStorySelect.NpcSex = npcSex;
        _CustomBackStorySelect.CurNpc = npc;
        _CustomBackStorySelect.Show();
        return _CustomBackStorySelect;
    }



    private void Close()
    {
        this.Hide();
        // The callback is dropped and both the pane and the window are disposed, so a closed
        // instance is never reused.
        this.BackAction = null;
        CusBackStorySelect.Dispose();
        this.Dispose();
    }
}
