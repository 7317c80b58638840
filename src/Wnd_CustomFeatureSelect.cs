/*
 * Modal checklist of NPC features with a cap on how many can be chosen. Story features (StoryF)
 * show ticked and locked, and features that conflict with story or chosen ones are locked. Each
 * tick or untick updates Have and rebuilds the whole list through RefreshFeatureList. Closing
 * passes Have to the callback. Have is the caller's own list, so it is changed in place.
 */
using XiaWorld.UI.InGame;
using FairyGUI;
using System.Collections.Generic;
using XiaWorld;
using System;

public class Wnd_CustomFeatureSelect : Window
{
    g_emNpcSex NpcSex;
    int MaxCount;
    System.Action<List<String>> BackAction;
    Npc CurNpc;
    UI_CusTagslist CusTagslist;
    List<string> Have = new List<string>();

    List<string> StoryF = new List<string>();
    List<string> Mutex = new List<string>();

    protected override void OnInit()
    {
        base.OnInit();
        CusTagslist = (UI_CusTagslist)(this.contentPane = UIPackage.CreateObject("InGame", "CusTagslist") as UI_CusTagslist);
        CusTagslist.m_close.onClick.Add(this.Close);
        this.Center();
        this.modal = true;
    }

    protected override void OnShown(params object[] objs)
    {
        base.OnShown(objs);
        RefreshFeatureList();
    }

    public static Wnd_CustomFeatureSelect OpenFeatureSelect(List<string> havef, List<string> storyf,
        g_emNpcSex npcSex, int count, System.Action<List<String>> action, Npc npc = null)
    {

        Wnd_CustomFeatureSelect _CustomFeatureSelect = new Wnd_CustomFeatureSelect();
        _CustomFeatureSelect.Have = havef;
        _CustomFeatureSelect.StoryF = storyf;
        _CustomFeatureSelect.NpcSex = npcSex;
        _CustomFeatureSelect.MaxCount = count;
        _CustomFeatureSelect.BackAction = action;
        _CustomFeatureSelect.CurNpc = npc;
        _CustomFeatureSelect.Show();
        return _CustomFeatureSelect;
    }

    /// <summary>
    /// Builds Mutex in two passes. First come the conflicts of story features, which are also
    /// removed from Have. Then come the conflicts of the remaining chosen features, which only lock
    /// rows. So story conflicts override choices, but chosen features are never removed for
    /// conflicting with each other.
    /// </summary>
    private void RefreshFeatureList()
    {
        Mutex.Clear();
        foreach (var f in StoryF)
        {
            NpcFeatureDef d = NpcMgr.Instance.FeatureMgr.GetDef(f);
            if (d.Mutex == null)
                continue;
            foreach (var i in d.Mutex)
            {
                if (!Mutex.Contains(i))
                {
                    Mutex.Add(i);
                }
            }
        }

        foreach (string f in Mutex)
        {
            if (Have.Contains(f))
            {
                Have.Remove(f);
            }
        }
        foreach (var f in Have)
        {
            NpcFeatureDef d = NpcMgr.Instance.FeatureMgr.GetDef(f);
            if (d.Mutex == null)
                continue;
            foreach (var i in d.Mutex)
            {
                if (!Mutex.Contains(i))
                {
                    Mutex.Add(i);
                }
            }
        }
        // The counter shows the number chosen over the cap, for example 2/3.
        CusTagslist.m_num.text = string.Format("{0}/{1}", Have.Count, MaxCount);
        CusTagslist.m_list.RemoveChildrenToPool();
        foreach (KeyValuePair<string, NpcFeatureDef> nfd in NpcMgr.Instance.FeatureMgr.GetMapFeatureDefs())
        {
            // Hidden features (HideInUI above 0 or equal to -1), mod features and features for the
            // other sex are not listed; a SexNeed of None suits either sex.
            if (nfd.Value.HideInUI > 0 || nfd.Value.HideInUI == -1 || nfd.Value.IsMod == 1)
            {
                continue;
            }
            if (nfd.Value.SexNeed != NpcSex && nfd.Value.SexNeed != g_emNpcSex.None)
            {
                continue;
            }
            UI_ReincarnationFeaSelect uI_ReincarnationFeaSelect = CusTagslist.m_list.AddItemFromPool() as UI_ReincarnationFeaSelect;
            uI_ReincarnationFeaSelect.m_title.text = nfd.Value.DisplayName;
            if (CurNpc != null)
            {
                uI_ReincarnationFeaSelect.tooltips = GameDefine.GetFixedStory(CurNpc, nfd.Value.Desc);
            }
            else
            {
                uI_ReincarnationFeaSelect.tooltips = nfd.Value.Desc;
            }

            uI_ReincarnationFeaSelect.m_n180.selected = false;
            uI_ReincarnationFeaSelect.m_n180.enabled = true;
            if (Have.Contains(nfd.Value.Name))
            {
                uI_ReincarnationFeaSelect.m_n180.selected = true;
            }
            // The checks run in order, so a story feature ends ticked and disabled. A conflicting
            // feature ends disabled but keeps its tick if it was chosen.
            if (StoryF.Contains(nfd.Value.Name))
            {
                uI_ReincarnationFeaSelect.m_n180.enabled = false;
                uI_ReincarnationFeaSelect.m_n180.selected = true;
            }
            if (Mutex.Contains(nfd.Value.Name))
            {
                uI_ReincarnationFeaSelect.m_n180.enabled = false;
            }
            uI_ReincarnationFeaSelect.m_n180.data = nfd.Value;

            uI_ReincarnationFeaSelect.m_n180.onChanged.Add(SelectFeatureList);
        }
    }

    /// <summary>
    /// A tick past the cap is undone at once: with MaxCount 3 and three chosen, a fourth tick is
    /// cleared and Have stays at 3. An untick removes the name. The list is rebuilt either way.
    /// </summary>
    private void SelectFeatureList(EventContext context)
    {
        UI_ModCreatCheckbox timei = context.sender as UI_ModCreatCheckbox;
        NpcFeatureDef nfd = timei.data as NpcFeatureDef;
        if (timei.selected)
        {
            if (Have.Count >= MaxCount)
            {
                timei.selected = false;
            }
            else
            {
                Have.Add(nfd.Name);
            }
        }
        else
        {
            Have.Remove(nfd.Name);
        }
        RefreshFeatureList();
    }


    /// <summary>
    /// The callback gets Have once and is then cleared, and the window is disposed.
    /// </summary>
    private void Close(EventContext context)
    {
        this.Hide();
        if (BackAction != null)
        {
            BackAction.Invoke(Have);
            BackAction = null;
        }
        CusTagslist.Dispose();
        this.Dispose();
    }



}
