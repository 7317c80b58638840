/*
 * Runs the backstory editor page of the reincarnation editor. It builds the story list, binds one
 * story at a time to the edit panel, tracks unsaved edits, and writes stories to tab-separated
 * files. The singleton's Init wires the panel controls once, and Open, Close and Quit drive its
 * lifetime. The story being edited is a working copy in _currBackStoryData. Each change snapshots
 * that copy into _noSaveData and rebuilds the list. Saving (Creat, then DoCreat) writes the
 * snapshot to disk, registers it with NpcMgr and removes the snapshot. Deleting removes the story
 * from NpcMgr, from the snapshots and from disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI;
using XiaWorld.UI.InGame;

//轮回城编辑器
public class BackStoriesMgr
{
    /// <summary>
    /// Built lazily by Instance and cleared by Quit, so the next access builds a new manager and
    /// runs Init again.
    /// </summary>
    private static BackStoriesMgr instance;
    private UI_CustomEditorFunctionWindow _mainCustom;
    private UI_BackStoriesGenerate _storyGenerate;
    private UI_StoriesPanel _storiesPanel;
    /// <summary>
    /// Working copy bound to the panel; null when no story is open. Edit handlers change it, and
    /// IsModify snapshots it into _noSaveData.
    /// </summary>
    private NpcBackstoryData _currBackStoryData;
    /// <summary>
    /// Unsaved snapshots keyed by story ID. Any ID present here is shown with a trailing "*" and
    /// takes precedence over the NpcMgr entry with the same ID when the list is built.
    /// </summary>
    public Dictionary<int, NpcBackstoryData> _noSaveData = new Dictionary<int, NpcBackstoryData>();
    private bool _noModifyTip;
    /// <summary>
    /// Display order of story IDs, kept across list rebuilds so entries do not jump around. Stale
    /// IDs are pruned and new ones appended by RefreshStoryList.
    /// </summary>
    private List<int> _sort = new List<int>();
    /// <summary>
    /// Scratch lists reused by RefreshStoryList: datas holds the entries shown, and resort holds
    /// IDs to drop from _sort.
    /// </summary>
    private List<NpcBackstoryData> datas = new List<NpcBackstoryData>();
    private List<int> resort = new List<int>();

    private bool _isModify;

    /// <summary>
    /// Setting it to true stores a fresh deep copy of the working story in _noSaveData and rebuilds
    /// the list. Setting it while no story is open forces the flag to false.
    /// </summary>
    public bool IsModify
    {
        get { return _isModify; }
        set
        {
            if (_currBackStoryData == null)
            {
                _isModify = false;
                return;
            }
            _isModify = value;
            if (_isModify)
            {
                _noSaveData[_currBackStoryData.ID] = GetBackStoryCopy(_currBackStoryData);
                RefreshStoryList();
            }
        }
    }



    /// <summary>
    /// Lazy singleton; Init needs Wnd_CustomEditorMgr's main window to exist, so first access must
    /// come after that window is built.
    /// </summary>
    public static BackStoriesMgr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new BackStoriesMgr();
                instance.Init();
            }
            return instance;
        }
    }


    /// <summary>
    /// Caches the panel components and fills the sex, race and grade combo boxes. The values of
    /// those boxes are enum names, so SexChange and SexmGrades can use Enum.Parse on them. It also
    /// adds three placeholder buttons and hooks up save, delete and the name and description
    /// inputs.
    /// </summary>
    private void Init()
    {

        _mainCustom = Wnd_CustomEditorMgr.Instance.mainCustom;
        _storyGenerate = _mainCustom.m_ReincarnationEditor.m_BackStoriesGenerate;
        _storiesPanel = _storyGenerate.m_storiesPanel;
       _storyGenerate.m_storiesPanel.m_Sex.items = new string[] { TFMgr.Get("不限制"), TFMgr.Get("男"), TFMgr.Get("女") };
        _storyGenerate.m_storiesPanel.m_Sex.values = new string[] { g_emNpcSex.None.ToString(), g_emNpcSex.Male.ToString(), g_emNpcSex.Female.ToString() };
        _storyGenerate.m_storiesPanel.m_Sex.onChanged.Add(SexChange);
        _storyGenerate.m_storiesPanel.m_Race.items = new string[] { TFMgr.Get("人类") };
        _storyGenerate.m_storiesPanel.m_Race.values = new string[] { "Human" };
        _storyGenerate.m_storiesPanel.m_Grades.items = new string[] { TFMgr.Get("出身"), TFMgr.Get("历世"), TFMgr.Get("特殊") };
        _storyGenerate.m_storiesPanel.m_Grades.values = new string[] { g_emBackstoryGrades.Childhood.ToString(), g_emBackstoryGrades.Adult.ToString(), g_emBackstoryGrades.Event.ToString() };
        _storyGenerate.m_storiesPanel.m_Grades.onChanged.Add(SexmGrades);

        _storyGenerate.m_storiesPanel.m_n140.onClickItem.Add(AddPersonTxt);
        _storyGenerate.m_storiesPanel.m_n140.RemoveChildrenToPool();

        // Placeholder buttons; clicking one inserts its title in brackets, e.g. "[NAME]", into the
        // description at the caret (see AddPersonTxt).
        UI_StoriesPersonTxt txt = _storyGenerate.m_storiesPanel.m_n140.AddItemFromPool() as UI_StoriesPersonTxt;
        txt.title = "NAME";
        txt.tooltips = TFMgr.Get("插入角色名字");

        txt = _storyGenerate.m_storiesPanel.m_n140.AddItemFromPool() as UI_StoriesPersonTxt;
        txt.title = "IT";
        txt.tooltips = TFMgr.Get("插入第三人称代词（他/她）");



        txt = _storyGenerate.m_storiesPanel.m_n140.AddItemFromPool() as UI_StoriesPersonTxt;
        txt.title = "ITS";
        txt.tooltips = TFMgr.Get("插入语第三人称物主代词（他的/她的）");

        ////////////////
        //右边列别与按钮
        /////////////////
        _storyGenerate.m_n159.m_upload.visible = false;
        // Save runs as a coroutine because DoCreat waits between writes; with its default argument
        // it saves the checked entries only.
        _storyGenerate.m_n159.m_save.onClick.Add(()=>{ GameWatch.Instance.StartCoroutine(Creat()); });
        _storyGenerate.m_n159.m_dele.onClick.Add(()=>{ DeleData(); });
        // Each edit passes the text through GameUlt.GetNewWord and writes it back to the field. It
        // then copies the text into the working story and marks it modified.
        _storyGenerate.m_storiesPanel.m_n117.m_title.onChanged.Add(()=>
        {
            _storyGenerate.m_storiesPanel.m_n117.m_title.text = GameUlt.GetNewWord(_storyGenerate.m_storiesPanel.m_n117.m_title.text);
            _currBackStoryData.Name = _storyGenerate.m_storiesPanel.m_n117.m_title.text;
            IsModify = true;
        });
        _storyGenerate.m_storiesPanel.m_n121.m_title.onChanged.Add(()=>
        {
            _storyGenerate.m_storiesPanel.m_n121.m_title.text= GameUlt.GetNewWord(_storyGenerate.m_storiesPanel.m_n121.m_title.text);
            _currBackStoryData.Desc = _storyGenerate.m_storiesPanel.m_n121.m_title.text;
            IsModify = true;
        });

    }

    /// <summary>
    /// List entries whose checkbox is ticked. These are the objects held by the list items, so they
    /// may be _noSaveData snapshots or NpcMgr entries rather than the working copy.
    /// </summary>
    List<NpcBackstoryData> _SelectData = new List<NpcBackstoryData>();
    private void UploadData(EventContext context)
    {
        //上传
    }

    /// <summary>
    /// Writes every checked story twice: once to the save folder and once under Mods/Upload, with a
    /// final column of 2. It waits for each write in turn, then deletes the Upload directory.
    /// </summary>
    private IEnumerator DoUploadData()
    {
        if (_SelectData.Count <= 0)
        {
            yield break;
        }
        string path = GFileUtil.LocateFile("Mods") + "/Upload";
        yield return new WaitForSeconds(0.5f);
        foreach (var item in _SelectData)
        {
            yield return GameMain.Instance.StartCoroutine(DoCreat(item, path));
        }
        FileTools.DeleDirectory(path);

    }

    /// <summary>
    /// Inserts the clicked placeholder at the caret of the description input. It then calls the
    /// input's onChanged so the handler from Init stores the new text in the working story.
    /// </summary>
    private void AddPersonTxt(EventContext context)
    {
        UI_StoriesPersonTxt sender = context.data as UI_StoriesPersonTxt;
        int tnum = _storyGenerate.m_storiesPanel.m_n121.m_title.inputTextField.caretPosition;
        _storyGenerate.m_storiesPanel.m_n121.m_title.text = _storyGenerate.m_storiesPanel.m_n121.m_title.text.Insert(tnum, $"[{sender.title}]");
        _storyGenerate.m_storiesPanel.m_n121.m_title.onChanged.Call();
        IsModify = true;
    }

    /// <summary>
    /// Skill sliders store offset plus 20. For example, a slider value of 25 gives +5 with colour
    /// index 0, and 15 gives -5 with colour index 1. A zero offset shows as "0" with no sign. The
    /// story is only marked modified when the stored value actually changes, so refreshing the
    /// panel does not add a "*".
    /// </summary>
    private void LevelChange(EventContext context)
    {
        var sender = context.sender as UI_StoriesSkillSliderH;
        UI_StoriesSkillProgressBarDouble prj = sender.data as UI_StoriesSkillProgressBarDouble;
        int num = (int)(sender.value) - 20;
        prj.m_levelb.text = $"{(num > 0 ? "+" : string.Empty)}{num}";
        prj.m_Color.selectedIndex = num >= 0 ? 0 : 1;
        if (_currBackStoryData != null && _currBackStoryData.SkillLevel[(int)sender.data2] != num)
        {
            _currBackStoryData.SkillLevel[(int)sender.data2] = num;
            IsModify = true;
        }
    }
    /// <summary>
    /// Base-property sliders store offset plus 10. A value of 7 shows "-3" with colour index 1, and
    /// 10 shows "+0". As with skills, the story is only marked modified when the value differs.
    /// </summary>
    private void BasePropertyChange(EventContext context)
    {
        var sender = context.sender as UI_StoriesSkillSliderH;
        UI_StoriesBasePropertyProgressBarDouble prj = sender.data as UI_StoriesBasePropertyProgressBarDouble;
        int num = (int)(sender.value) - 10;
        prj.m_leveltxt.text = $"{(num >= 0 ? "+" : string.Empty)}{num}";
        prj.m_Color.selectedIndex = num >= 0 ? 0 : 1;
        if (_currBackStoryData != null && _currBackStoryData.BaseProperty[(int)sender.data2] != num)
        {
            _currBackStoryData.BaseProperty[(int)sender.data2] = num;
            IsModify = true;
        }
    }
    /// <summary>
    /// Each click cycles the skill's love level 0, 1, 2, then back to 0. The button's data holds
    /// the skill enum value used as the array index.
    /// </summary>
    private void SetKillLove(EventContext context)
    {
        var sender = context.sender as UI_lovebtn;
        int num = (int)sender.data;
        if (_currBackStoryData != null)
        {
            int lovelv = _currBackStoryData.SkillLove[num];
            lovelv++;
            if (lovelv > 2)
            {
                lovelv = 0;
            }
            _currBackStoryData.SkillLove[num] = lovelv;
            sender.m_lovelevel.selectedIndex = lovelv;
            IsModify = true;
        }
    }
    /// <summary>
    /// 删除选中Data 优先 未选择则删除编辑的
    /// </summary>
    public void DeleData(bool select = true)
    {
        // Story files live under modpath/Settings/NPC/Backstories and are named by ID, matching
        // the path DoCreat writes to.
        string path = modpath + "/Settings/NPC/Backstories";
        // With select true, only the checked entries are deleted, and an empty selection just
        // shows a message. With select false, the open story is deleted. Either way the entry
        // leaves NpcMgr, _noSaveData and disk. If the open story is among those deleted, the
        // editor is cleared.
        if (select)
        {
            if (_SelectData.Count == 0)
            {
                Wnd_Message.Show(TFMgr.Get("未选择需要删除的内容"), bnt: 1);
                return;
            }
            foreach (var item in _SelectData)
            {
                NpcMgr.Instance.RemoveBackStoryData(item.ID);
                if (_noSaveData.ContainsKey(item.ID))
                {
                    _noSaveData.Remove(item.ID);
                }
                KLog.Dbg("Dele--" + FileTools.DeleFile(path + "/" + item.ID + ".txt"));
                if (_currBackStoryData != null)
                {
                    if (item.ID == _currBackStoryData.ID)
                    {
                        _currBackStoryData = null;
                        ClearBackStory();
                    }
                }
            }
            _SelectData.Clear();
        }
        else
        {
            if (_currBackStoryData == null)
            {
                return;
            }
            NpcMgr.Instance.RemoveBackStoryData(_currBackStoryData.ID);
            if (_noSaveData.ContainsKey(_currBackStoryData.ID))
            {
                _noSaveData.Remove(_currBackStoryData.ID);
            }
            if (_SelectData.Contains(_currBackStoryData))
            {
                _SelectData.Remove(_currBackStoryData);
            }
            KLog.Dbg("Dele--" + FileTools.DeleFile(path + "/" + _currBackStoryData.ID + ".txt"));
            _currBackStoryData = null;
            ClearBackStory();
        }
        Wnd_Message.Show(string.Format(TFMgr.Get("删除成功")), bnt: 1);
        RefreshStoryList();
    }

    /// <summary>
    /// Deep copy of the fields listed below; the four arrays are cloned so later edits to one copy
    /// never reach the other. BeginYear, IsCreat and Hide are not set here, so a copy holds
    /// whatever the type's constructor gives them.
    /// </summary>
    private NpcBackstoryData GetBackStoryCopy(NpcBackstoryData oldBackStoryData)
    {
        NpcBackstoryData newBackStoryData = new NpcBackstoryData()
        {
            ID = oldBackStoryData.ID,
            Name = oldBackStoryData.Name,
            Race = oldBackStoryData.Race,
            Sex = oldBackStoryData.Sex,
            Grades = oldBackStoryData.Grades,
            BaseProperty = oldBackStoryData.BaseProperty.Clone() as int[],
            Features = oldBackStoryData.Features.Clone() as string[],
            SkillLevel = oldBackStoryData.SkillLevel.Clone() as int[],
            SkillLove = oldBackStoryData.SkillLove.Clone() as int[],
            Desc = oldBackStoryData.Desc
        };
        return newBackStoryData;
    }

    /// <summary>
    /// 刷新列表，如果没有数据返回false
    /// </summary>
    /// <returns></returns>
    private bool RefreshStoryList()
    {
        _storyGenerate.m_n159.m_list.RemoveChildrenToPool();
        resort.Clear();
        datas.Clear();
        Dictionary<int, NpcBackstoryData> AllData = NpcMgr.Instance.GetCreatNpcBackStorys();
        foreach (var item in _sort)
        {
            NpcBackstoryData npcBackstoryData = null;
            if (AllData.ContainsKey(item))
            {
                npcBackstoryData = AllData[item];
                // Matched IDs are removed from AllData, so the later loop over AllData only
                // appends IDs that _sort does not know yet.
                AllData.Remove(item);
            }
            if (_noSaveData.ContainsKey(item))
            {
                npcBackstoryData = _noSaveData[item];
            }
            if (npcBackstoryData != null)
            {
                datas.Add(npcBackstoryData);
            }
            else
            {
                resort.Add(item);
            }
        }
        foreach (var item in resort)
        {
            _sort.Remove(item);
        }
        foreach (var item in AllData)
        {
            datas.Add(item.Value);
            _sort.Add(item.Key);
        }
        foreach (var item in _noSaveData)
        {
            if (!_sort.Contains(item.Key))
            {
                datas.Add(item.Value);
                _sort.Add(item.Key);
            }
        }
        // Unticks entries that no longer exist after deletes or saves, so Creat and DeleData never
        // act on stale objects.
        List<NpcBackstoryData> dsr = new List<NpcBackstoryData>();
        foreach (var item in _SelectData)
        {
            if (!datas.Contains(item))
            {
                dsr.Add(item);
            }
        }
        foreach (var item in dsr)
        {
            _SelectData.Remove(item);
        }
        foreach (var item in datas)
        {
            UI_CSaveListItem csi = _storyGenerate.m_n159.m_list.AddItemFromPool() as UI_CSaveListItem;
            csi.m_n0.title = (item.Name) + (_noSaveData.ContainsKey(item.ID) ? "*" : "");
            csi.m_n0.data = item;
            csi.m_n1.visible = true;
            csi.m_n1.data = item;
            csi.m_n1.selected = _SelectData.Contains(item);
            csi.m_n1.onClick.Add(SelectData);
            if (_currBackStoryData != null)
            {
                if (item.ID == _currBackStoryData.ID)
                {
                    csi.m_n0.m_select.selectedIndex = 1;
                }
                else
                {
                    csi.m_n0.m_select.selectedIndex = 0;
                }
            }
            else
            {
                csi.m_n0.m_select.selectedIndex = 0;
            }
            // Items come from a pool and may have been the "+" slot last time, so the create
            // handler is removed before the open handler is added.
            csi.m_n0.onClick.Remove(CreatStoryBtn);
            csi.m_n0.onClick.Add(OpenStoryBtn);
        }
        // The trailing "+" entry creates a new story. Its checkbox is hidden and its handlers are
        // swapped the other way round.
        UI_CSaveListItem csi1 = _storyGenerate.m_n159.m_list.AddItemFromPool() as UI_CSaveListItem;
        csi1.m_n1.visible = false;
        csi1.m_n0.title = "+";
        csi1.m_n0.m_select.selectedIndex = 0;
        csi1.m_n0.onClick.Remove(OpenStoryBtn);
        csi1.m_n0.onClick.Add(CreatStoryBtn);
        bool num = NpcMgr.Instance.GetCreatNpcBackStorys().Count > 0 || _noSaveData.Count > 0;
        if(!num)
        {
            ClearBackStory();
        }
        return num;
    }

    /// <summary>
    /// Empties and disables the name and description inputs, hides the placeholder buttons, and
    /// empties the feature, skill and property lists. The working story is left as it is; callers
    /// null it themselves when needed.
    /// </summary>
    private void ClearBackStory()
    {
        _storyGenerate.m_storiesPanel.m_n140.visible = false;
        _storyGenerate.m_storiesPanel.m_n117.m_title.text = string.Empty;
        _storyGenerate.m_storiesPanel.m_n121.m_title.text = string.Empty;
        _storyGenerate.m_storiesPanel.m_n117.enabled = false;
        _storyGenerate.m_storiesPanel.m_n121.enabled = false;
        _storyGenerate.m_storiesPanel.m_tags.RemoveChildrenToPool();
        _storyGenerate.m_storiesPanel.m_skillList.RemoveChildrenToPool();
        _storyGenerate.m_storiesPanel.m_BasePropertyList.RemoveChildrenToPool();

    }

    /// <summary>
    /// Edits go to a fresh copy, not the listed object, so the NpcMgr entry and any existing
    /// snapshot stay unchanged until IsModify stores a new snapshot.
    /// </summary>
    private void OpenStoryBtn(EventContext context)
    {
        var sender = context.sender as UI_CSave;
        NpcBackstoryData backstorydata = sender.data as NpcBackstoryData;
        _currBackStoryData = GetBackStoryCopy(backstorydata);
        OpenNpcBackStory(backstorydata);
        RefreshStoryList();
    }

    private void CreatStoryBtn(EventContext context)
    {
        CreatNewStory();
    }

    private void SexChange(EventContext context)
    {
        if (_currBackStoryData == null) return;
        _currBackStoryData.Sex = (g_emNpcSex)Enum.Parse(typeof(g_emNpcSex), _storyGenerate.m_storiesPanel.m_Sex.value);
        IsModify = true;
    }
    /// <summary>
    /// When the story already exists in NpcMgr (GetStory returns an ID other than -1), a warning is
    /// shown unless the user earlier chose the "don't remind" button (result "1"). The new grade is
    /// applied whatever the dialog's answer.
    /// </summary>
    private void SexmGrades(EventContext context)
    {
        if (_currBackStoryData == null) { return; }
        if (NpcMgr.Instance.GetStory(_currBackStoryData.ID).ID != -1 && !_noModifyTip)
        {
            Wnd_Message msg = Wnd_Message.Show(TFMgr.Get("注意：修改已存在背景故事的分类可能会导致引用轮回者相应背景丢失。"), bnt: 2, act: (rs) => { if(rs=="1") { _noModifyTip = true; } });
            msg.UIInfo.m_n30.title= TFMgr.Get("不再提醒");
            msg.UIInfo.m_n31.title = TFMgr.Get("好的");
        }
        _currBackStoryData.Grades = (g_emBackstoryGrades)Enum.Parse(typeof(g_emBackstoryGrades), _storyGenerate.m_storiesPanel.m_Grades.value);
        IsModify = true;
    }
    /// <summary>
    /// Keeps _SelectData in step with a list checkbox; the checkbox's data is the entry's story
    /// object, and duplicates are not added.
    /// </summary>
    private void SelectData(EventContext context)
    {
        var sender = context.sender as UI_CCheckbox;
        if (sender.selected)
        {
            if (!_SelectData.Contains(sender.data as NpcBackstoryData))
            {
                _SelectData.Add(sender.data as NpcBackstoryData);
            }
        }
        else
        {
            if (_SelectData.Contains(sender.data as NpcBackstoryData))
            {
                _SelectData.Remove(sender.data as NpcBackstoryData);
            }
        }
    }
    /// <summary>
    /// Resets the panel and switches the editor controllers to this page. If any story exists, the
    /// first list entry's click is invoked, which opens it. If none exists, a new story of the
    /// given grade is created. With addnew set, a new story is always created, and only once, after
    /// the first entry has been opened.
    /// </summary>
    public void Open(g_emBackstoryGrades grades = g_emBackstoryGrades.Childhood, bool addnew = false)
    {
        _storiesPanel.m_n117.m_title.text = string.Empty;
        _storiesPanel.m_n121.m_title.text = string.Empty;
        _SelectData.Clear();
        _mainCustom.m_ReincarnationEditor.m_state.selectedIndex = 1;
        _mainCustom.m_ReincarnationEditor.m_n149.selectedIndex = 1;
        _mainCustom.m_ReincarnationEditor.m_editdesc.visible = false;
        if (RefreshStoryList())
        {
            (_storyGenerate.m_n159.m_list.GetChildAt(0) as UI_CSaveListItem).m_n0.onClick.Call();
        }
        else if (!addnew)
        {
            CreatNewStory(grades);
        }
        if (addnew)
        {
            CreatNewStory(grades);
        }
    }
    /// <summary>
    /// Throws away all unsaved snapshots and the working copy, then switches the custom editor back
    /// to state 0.
    /// </summary>
    public void Close()
    {
        _SelectData.Clear();
        _noSaveData.Clear();
        _mainCustom.m_customstate.selectedIndex = 0;
        _currBackStoryData = null;
    }
    /// <summary>
    /// The ID is the absolute value of a new GUID string's hash code. The story is added to
    /// _noSaveData straight away, so it shows in the list with "*" before any edit. The list is
    /// rebuilt before the panel is bound, so the new entry is already highlighted.
    /// </summary>
    private void CreatNewStory(g_emBackstoryGrades grades=g_emBackstoryGrades.Childhood)
    {
        _currBackStoryData = new NpcBackstoryData();
        string nid= Guid.NewGuid().ToString("N");
        int hcode = nid.GetHashCode();
        _currBackStoryData.ID = System.Math.Abs(hcode);
    
        _currBackStoryData.Name = TFMgr.Get("新故事");
        _currBackStoryData.Race = "Human";
        _currBackStoryData.Sex = g_emNpcSex.None;
        _currBackStoryData.Grades = grades;
        _currBackStoryData.BeginYear = 0;
        _noSaveData[_currBackStoryData.ID] = GetBackStoryCopy(_currBackStoryData);
        RefreshStoryList();
        OpenNpcBackStory(_currBackStoryData);
    }

    /// <summary>
    /// Fills the panel from the given story and rebuilds the skill, property and feature lists,
    /// which read the working copy. Callers must set _currBackStoryData before calling it.
    /// Description line breaks are stored as the two characters backslash and n, and are turned
    /// back into real newlines here.
    /// </summary>
    private void OpenNpcBackStory(NpcBackstoryData backstoryData)
    {
        _storyGenerate.m_storiesPanel.m_n117.enabled = true;
        _storyGenerate.m_storiesPanel.m_n121.enabled = true;
        _storyGenerate.m_storiesPanel.m_n140.visible = true;
        _storyGenerate.m_storiesPanel.m_Sex.value = backstoryData.Sex.ToString();
        _storyGenerate.m_storiesPanel.m_Grades.value = backstoryData.Grades.ToString();
        _storyGenerate.m_storiesPanel.m_Race.value = backstoryData.Race;
        _storyGenerate.m_storiesPanel.m_n117.m_title.text = backstoryData.Name;
        _storyGenerate.m_storiesPanel.m_n121.m_title.text = string.IsNullOrEmpty(backstoryData.Desc) ? string.Empty : backstoryData.Desc.Replace("\\n", "\n");
        RefreshSkill();
        RefreshBaseProperty();
        RefreshFeature();
    }

    /// <summary>
    /// Five rows, one per base property, where the row index is the property's enum value. The
    /// slider is set to the stored value plus 10. Calling onChanged runs BasePropertyChange, which
    /// draws the label and colour without marking the story modified, because the value is
    /// unchanged.
    /// </summary>
    private void RefreshBaseProperty()
    {
        if (_currBackStoryData == null) { return; }
        _storyGenerate.m_storiesPanel.m_BasePropertyList.RemoveChildrenToPool();
        for (int i = 0; i < 5; i++)
        {
            g_emNpcBasePropertyType attr = (g_emNpcBasePropertyType)i;
            UI_StoriesBasePropertyProgressBarDouble prj = (_storyGenerate.m_storiesPanel.m_BasePropertyList.AddItemFromPool() as UI_StoriesBasePropertyProgressBarDouble);
            prj.m_text.text = GameDefine.GetBasePropertyName(attr);
            prj.m_level.data = prj;
            prj.m_level.data2 = i;
            prj.m_level.onRightClick.Add(ResLevel);
            prj.m_level.onChanged.Add(BasePropertyChange);
            prj.m_level.value = _currBackStoryData.BaseProperty[i] + 10;
            prj.m_level.onChanged.Call();
            prj.m_level.IntMode = true;
            prj.m_leveltxt.data = prj.m_level;
            prj.m_leveltxt.onClick.Add(InputLevel);
        }
    }
    /// <summary>
    /// Display order of the twelve skill rows. Each row reads and writes the arrays at the skill's
    /// enum value, not at its position in this array.
    /// </summary>
    g_emNpcSkillType[] skills= new g_emNpcSkillType[]
    {
         g_emNpcSkillType.Mining,
            g_emNpcSkillType.Farming,
            g_emNpcSkillType.Building,
            g_emNpcSkillType.Manual,
            g_emNpcSkillType.SocialContact,
            g_emNpcSkillType.Art,
            g_emNpcSkillType.Cooking,
            g_emNpcSkillType.Medicine,
            g_emNpcSkillType.Fight,
            g_emNpcSkillType.Qi,
            g_emNpcSkillType.DouFa,
            g_emNpcSkillType.DanQi,
    };

    /// <summary>
    /// First finds skills blocked by the story's features. It counts banned jobs across all
    /// features and maps each job to its linked skill through BehaviourLinkSkill. Sew, Smithing and
    /// Handwork disable Manual only when all three are banned. For example, features banning Sew
    /// and Smithing give ha=2, so Manual stays editable. Then it rebuilds one row per entry in
    /// skills.
    /// </summary>
    private void RefreshSkill()
    {
        if (_currBackStoryData == null) { return; }
        Dictionary<g_emBehaviourWorkKind, int> jobr = new Dictionary<g_emBehaviourWorkKind, int>();
        List<g_emNpcSkillType> s = new List<g_emNpcSkillType>();
        for (int i = 0; i < _currBackStoryData.Features.Length; i++)
        {
            if (!string.IsNullOrEmpty(_currBackStoryData.Features[i]))
            {
                var feature = NpcMgr.Instance.FeatureMgr.GetDef(_currBackStoryData.Features[i]);
                if (feature.ModifierDef == null)
                {
                    continue;
                }
                if (feature.ModifierDef.BanJobs != null && feature.ModifierDef.BanJobs.Count > 0)
                {
                    for (int j = 0; j < feature.ModifierDef.BanJobs.Count; j++)
                    {
                            var e = feature.ModifierDef.BanJobs[j];
                            if (!jobr.ContainsKey(e))
                            {
                                jobr[e] = 1;
                            }
                            else
                            {
                                jobr[e]++;
                            }
                    }

                }
            }
        }
        int ha=0;
        foreach (var item in jobr)
        {
            if (item.Value > 0)
            {
                // Because jobr is a dictionary, ha counts distinct job kinds. It reaches 3 only
                // when every one of these three is banned by some feature.
                if(item.Key== g_emBehaviourWorkKind.Sew || item.Key  == g_emBehaviourWorkKind.Smithing 
                    || item.Key == g_emBehaviourWorkKind.Handwork)
                {
                    ha++;
                    continue;
                }
            }
            if (GameDefine.BehaviourLinkSkill.ContainsKey(item.Key))
            {
                s.Add(GameDefine.BehaviourLinkSkill[item.Key]);
            }
        }
        if (ha >= 3)
        {
            s.Add(g_emNpcSkillType.Manual);
        }
        _storyGenerate.m_storiesPanel.m_skillList.RemoveChildrenToPool();
        for (int i = 0; i < skills.Length; i++)
        {
            g_emNpcSkillType attr = skills[i];
            UI_StoriesSkillProgressBarDouble prj = (_storyGenerate.m_storiesPanel.m_skillList.AddItemFromPool() as UI_StoriesSkillProgressBarDouble);
            prj.m_text.text = GameDefine.GetSkillName(attr);
            prj.m_icon.url = GameDefine.GetSkillIcon(attr);
            prj.m_level.data = prj;
            prj.m_level.data2 = (int)attr;
            prj.m_level.onRightClick.Add(ResLevel);
            prj.m_level.IntMode = true;
            prj.m_level.onChanged.Add(LevelChange);
            // The slider's midpoint means zero; the stored offset is added to half of max.
            prj.m_level.value = _currBackStoryData.SkillLevel[(int)attr] + prj.m_level.max / 2;
            prj.m_level.onChanged.Call();
            prj.m_love.data = (int)attr;
            prj.m_love.onClick.Add(SetKillLove);
            prj.m_love.m_lovelevel.selectedIndex = _currBackStoryData.SkillLove[(int)attr];
            prj.m_levelb.data = prj.m_level;
            prj.m_levelb.onClick.Add(InputLevel);
            // A blocked skill's row is disabled and reset to the midpoint, and the change handler
            // is fired, so a nonzero stored level is rewritten to the midpoint offset and the
            // story is marked modified.
            if (s.Contains(attr))
            {
                prj.enabled = false;
                prj.m_level.value = prj.m_level.max / 2;
                prj.m_level.onChanged.Call();
            }
            else
            {
                prj.enabled = true;
            }
        }
    }
    /// <summary>
    /// Right-clicking a slider puts it back at its midpoint, i.e. a zero offset, and fires the
    /// change handler so the label and stored value follow.
    /// </summary>
    private void ResLevel(EventContext context)
    {
        var sender = context.sender as UI_StoriesSkillSliderH;
        sender.value = sender.max / 2;
        sender.onChanged.Call();
    }
    /// <summary>
    /// Opens a text box prefilled with the slider's current offset. The typed offset is turned back
    /// into a slider value and clamped to [0, max]. With max 40: 25 gives 40 (+20), -30 gives 0
    /// (-20), and text that fails to parse gives 0, the midpoint. Empty input changes nothing.
    /// </summary>
    private void InputLevel(EventContext context)
    {
        var sender = context.sender as GObject;
        UI_StoriesSkillSliderH level = sender.data as UI_StoriesSkillSliderH;
        Wnd_Message umsg = Wnd_Message.Show("", bnt: 2, act: (s) =>
        {
            if (string.IsNullOrEmpty(s))
            {
                return;
            }
            int value;
            int.TryParse(s, out value);
            if ((value + level.max / 2) > level.max)
            {
                level.value = level.max;
            }
            else if ((value + level.max / 2) < 0)
            {
                level.value = 0;
            }
            else
            {
                level.value = value + level.max / 2;
            }

            level.onChanged.Call();
        }, modal: false, title: TFMgr.Get("输入数值"), mode: 1, txt: (level.value - level.max / 2).ToString());
        //限制输入位数
        umsg.SetInputRestrict("-|[0-9]");
    }
    /// <summary>
    /// Rebuilds the feature tags. The first tag is the "+" button that opens the selector, followed
    /// by one removable tag per non-empty feature slot. Pooled tags may have been the "+" button
    /// before, so its handler is removed from them.
    /// </summary>
    private void RefreshFeature()
    {
        if (_currBackStoryData == null)
        {
            return;
        }
        _storyGenerate.m_storiesPanel.m_tags.RemoveChildrenToPool();
        UI_CSFItem add = _storyGenerate.m_storiesPanel.m_tags.AddItemFromPool() as UI_CSFItem;
        add.m_state.selectedIndex = 0;
        add.m_add.title = "+";
        add.tooltips = TFMgr.Get("添加特性");
        add.m_Mode.selectedIndex = 2;
        add.onClick.Add(UpFeatureList);
        for (int i = 0; i < _currBackStoryData.Features.Length; i++)
        {
            if (!string.IsNullOrEmpty(_currBackStoryData.Features[i]))
            {
                NpcFeatureDef fe = NpcMgr.Instance.FeatureMgr.GetDef(_currBackStoryData.Features[i]);
                UI_CSFItem ui = _storyGenerate.m_storiesPanel.m_tags.AddItemFromPool() as UI_CSFItem;
                ui.m_add.title = fe.DisplayName;
                ui.tooltips = fe.Desc;
                ui.m_Mode.selectedIndex = 0;
                ui.m_state.selectedIndex = 1;
                ui.m_dele.data = fe;
                ui.onClick.Remove(UpFeatureList);
                ui.m_dele.onClick.Add(DeleFeature);

            }
        }
    }
    List<string> Have = new List<string>();
    List<string> Mutex = new List<string>();
    /// <summary>
    /// Passes the current non-empty features to the selector with a limit of 6, and BackFeatures as
    /// the callback.
    /// </summary>
    private void UpFeatureList()
    {
        if (_currBackStoryData == null)
        {
            return;
        }
        Have.Clear();
        foreach (var item in _currBackStoryData.Features)
        {
            if (!string.IsNullOrEmpty(item))
            {
                Have.Add(item);
            }
        }
        Wnd_CustomFeatureSelect.OpenFeatureSelect(Have, new List<string>(), _currBackStoryData.Sex, 6, BackFeatures);

    }

    /// <summary>
    /// Replaces the features with a new six-slot array filled in selection order; unused slots stay
    /// null. Skills are refreshed first because feature bans can disable skill rows.
    /// </summary>
    private void BackFeatures(List<string> obj)
    {
        int num = 0;
        _currBackStoryData.Features = new string[6];
        foreach (var item in obj)
        {
            _currBackStoryData.Features[num] = item;
            num++;
        }
        IsModify = true;
        RefreshSkill();
        RefreshFeature();
    }

    /// <summary>
    /// Clears only the first slot whose name matches, leaving a null gap; every reader skips empty
    /// slots.
    /// </summary>
    private void DeleFeature(EventContext context)
    {
        var sender = context.sender as UI_WindowCloseButton;
        NpcFeatureDef feature = sender.data as NpcFeatureDef;
        for (int i = 0; i < _currBackStoryData.Features.Length; i++)
        {
            if (_currBackStoryData.Features[i] == feature.Name)
            {
                _currBackStoryData.Features[i] = null;
                break;
            }
        }
        IsModify = true;
        RefreshSkill();
        RefreshFeature();
    }
    /// <summary>
    /// Saves as a coroutine. With select true (the save button), all checked entries must have
    /// names; otherwise nothing is saved. Only checked entries that have an unsaved snapshot are
    /// written, and the snapshot is what gets saved. With select false, the open story is saved if
    /// it has a snapshot. The success message, CreatEnd and the list refresh run even when nothing
    /// needed writing.
    /// </summary>
    public IEnumerator Creat(bool select = true)
    {
        if (select)
        {
            if (_SelectData.Count == 0) 
            {
                Wnd_Message.Show(TFMgr.Get("请选择需要保存的内容"), bnt: 1);
                yield break; 
            } 
        }
        
        if (select)
        {
            foreach (var item in _SelectData)
            {
                if (string.IsNullOrEmpty(item.Name))
                {
                    Wnd_Message.Show(TFMgr.Get("有需要保存的内容还没有名字"), bnt: 1);
                    yield break;
                }
            }
            foreach (var item in _SelectData)
            {
                if (_noSaveData.ContainsKey(item.ID))
                {
                    // The old NpcMgr entry is removed first; DoCreat re-adds the saved object once
                    // its file is written.
                    NpcMgr.Instance.RemoveBackStoryData(item.ID);
                    yield return GameMain.Instance.StartCoroutine(DoCreat(_noSaveData[item.ID]));
                }
            }
            _SelectData.Clear();
        }
        else
        {
            if (_currBackStoryData == null)
            {
                yield break;
            }
            if (string.IsNullOrEmpty(_currBackStoryData.Name))
            {
                Wnd_Message.Show(TFMgr.Get("需要保存的内容还没有名字"), bnt: 1);
                yield break;
            }
            if (_noSaveData.ContainsKey(_currBackStoryData.ID))
            {
                NpcMgr.Instance.RemoveBackStoryData(_currBackStoryData.ID);
                yield return GameMain.Instance.StartCoroutine(DoCreat(_noSaveData[_currBackStoryData.ID]));
            }
        }

        Wnd_Message.Show(string.Format(TFMgr.Get("保存成功")), bnt: 1);
        ReincarnationMgr.Instance.CreatEnd();
        RefreshStoryList();

    }
    /// <summary>
    /// Base folder for saved stories; DoCreat and DeleData both add /Settings/NPC/Backstories to
    /// it.
    /// </summary>
    string modpath= GFileUtil.LocateFile("saves") + "/CreateReincarnation";
    /// <summary>
    /// Writes one story as a tab-separated file with two header rows and one data row. With no
    /// argument, the working copy is written. On a write error, the progress dialog shows the
    /// message and the story stays in _noSaveData, still marked unsaved. On success, the story is
    /// registered with NpcMgr with IsCreat 1 and Hide 2.
    /// </summary>
    public IEnumerator DoCreat(NpcBackstoryData npcBackstoryData = null, string mpath = null)
    {
        NpcBackstoryData savebackdata;
        if (npcBackstoryData != null)
        {
            savebackdata = npcBackstoryData;
        }
        else
        {
            savebackdata = _currBackStoryData;
        }

        if (savebackdata != null)
        {
            Wnd_Message msd = Wnd_Message.Show(string.Format(TFMgr.Get("背景故事 {0} 数据写入中..."), savebackdata.Name), bnt: 0);
            string str = "ID\tRace\tGrades\tSex\tName\tDesc\tBeginYear\tPerception\tPhysique\tCharisma\tIntelligence\tLuck\tFight\tQi\tSocialContact\tMedicine\tCooking\tBuilding\tFarming\tMining\tArt\tManual\tDouFa\tDanQi\tFabao\tFightSkill\tBarrier\tF1\tF2\tF3\tF4\tF5\tF6\tIsCreat\n";
            str += "ID\t种族\t阶段 0童年 1成年 2重大事件 \t性别 0均可 1男 2女\t名字\t描述\t触发开始年份\t感知\t体质\t魅力\t悟性\t运气\t战斗\t气感\t社交 （所有技能等级后面可以附加,X。X为热爱程度 1为热爱 2为痴迷）\t医术\t厨艺\t建筑\t农事\t采掘\t艺术\t制造\t斗法\t丹器\t御物\t术法\t护体\t特性1\t特性2\t特性3\t特性4\t特性5\t特性6\n";
            str += savebackdata.ID + "\t";
            str += savebackdata.Race + "\t";
            str += (int)savebackdata.Grades + "\t";
            str += (int)savebackdata.Sex + "\t";
            str += savebackdata.Name + "\t";
            // Real newlines in the description are written as backslash-n so the row stays on one
            // line; OpenNpcBackStory reverses this.
            str += string.IsNullOrEmpty(savebackdata.Desc) ? "\t" : savebackdata.Desc.Replace("\n", "\\n") + "\t";
            str += savebackdata.BeginYear + "\t";
            for (var i = 0; i < savebackdata.BaseProperty.Length; i++)
            {
                str += savebackdata.BaseProperty[i] + "\t";
            }
            // Each skill is written as "level,love" in enum-index order, starting at index 1;
            // index 0 is not written.
            for (var i = 1; i < savebackdata.SkillLevel.Length; i++)
            {
                str += savebackdata.SkillLevel[i] + "," + savebackdata.SkillLove[i] + "\t";
            }
            string[] features = savebackdata.Features;
            // Null feature slots become empty columns, so the row always has one column per
            // feature slot.
            foreach (string ff in features)
            {
                str += ff + "\t";
            }
            // The final IsCreat column is 1 for the save copy and 2 for the copy under mpath.
            // FileTools.Write returns a non-empty string only on failure.
            string loginfo = FileTools.Write(str + "1", modpath + "/Settings/NPC/Backstories/", savebackdata.ID.ToString() + ".txt");
            if (!string.IsNullOrEmpty(loginfo))
            {
                msd.UpdateShow("Save Fail:" + loginfo, 1);
                yield break;
            };

            if (!string.IsNullOrEmpty(mpath))
            {
                loginfo = FileTools.Write(str + "2", mpath + "/Settings/NPC/Backstories/", savebackdata.ID.ToString() + ".txt");
                if (!string.IsNullOrEmpty(loginfo))
                {
                    msd.UpdateShow("Save Fail:" + loginfo, 1);
                    yield break;
                };
            }
            yield return new WaitForSeconds(0.5f);

            if (_noSaveData != null)
            {
                _noSaveData.Remove(savebackdata.ID);
            }
            savebackdata.IsCreat = 1;
            savebackdata.Hide = 2;
            NpcMgr.Instance.AddAllNpcBackStoryData(savebackdata);
            RefreshStoryList();
            msd.Close();
        }
        yield break;
    }

    /// <summary>
    /// Drops the singleton; the next Instance access builds a new manager and runs Init, which
    /// registers its handlers on the same UI again.
    /// </summary>
    public void Quit()
    {
        instance = null;
    }
}
