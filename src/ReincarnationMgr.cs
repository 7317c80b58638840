/*
 * Runs an in-game editor for custom reincarnated characters (ReincarnateData records), using the
 * FairyGUI controls wired up once in Init. Per-field handlers change the current record, and
 * RefreshReincarnateData then rebuilds a preview Npc from that record through NpcRandomMechine and
 * redraws every panel from it. Records edited but not yet written wait in _noSaveData, keyed by
 * ID. The list panel merges these with the saved records from NpcMgr and keeps their display order
 * in _sort. Creat and DoCreat write each record as a tab-separated file under the local saves
 * folder and register a copy with NpcMgr. Uploading stages the selected records in Mods/Upload and
 * hands that folder to the workshop uploader.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using XiaWorld;
using System.IO;
using FairyGUI;
using UnityEngine;
using XiaWorld.UI.InGame;
using UnityEngine.SceneManagement;
using System.Text.RegularExpressions;


public class ReincarnationMgr
{
	/// <summary>
	/// Root folder for locally saved records. DoCreat writes, and DeleData deletes, &lt;ID&gt;.txt
	/// under its /Settings/NPC/Reincarnate subfolder.
	/// </summary>
	private string modpath = GFileUtil.LocateFile("saves") + @"/CreateReincarnation"; 
	/// <summary>
	/// Records that were created or edited but not yet written, keyed by ID. A list row whose ID is
	/// here gets an asterisk. The back button asks for confirmation while this map, or
	/// BackStoriesMgr's own map, is non-empty.
	/// </summary>
	private Dictionary<int, XiaWorld.ReincarnateData> _noSaveData = new Dictionary<int, ReincarnateData>();
	/// <summary>
	/// Display order of record IDs in the list, kept across refreshes. RefreshReincarnateList drops
	/// IDs whose record no longer exists and appends IDs it sees for the first time.
	/// </summary>
	private List<int> _sort = new List<int>();
	/// <summary>
	/// Records whose list checkbox is ticked. Batch save, batch delete and upload act on these, and
	/// each list refresh removes entries that are no longer shown.
	/// </summary>
	private List<XiaWorld.ReincarnateData> _SelectData = new List<XiaWorld.ReincarnateData>();
	/// <summary>
	/// Rebuilt by every RefreshReincarnateList call as the records shown, in _sort order.
	/// </summary>
	private List<XiaWorld.ReincarnateData> datas = new List<XiaWorld.ReincarnateData>();
	/// <summary>
	/// Scratch list of _sort IDs that had neither a saved nor an unsaved record during the current
	/// refresh.
	/// </summary>
	private List<int> resort = new List<int>();
	/// <summary>
	/// Names of records, formatted as "name sex", that fail the name/sex uniqueness check during
	/// upload or save.
	/// </summary>
	private List<string> saveErr = new List<string>();
	/// <summary>
	/// Names of records, formatted the same way, that have an empty Desc during upload or save.
	/// </summary>
	private List<string> descNull = new List<string>();
	
	// NPC技能给形式美需要特殊处理
	private List<XiaWorld.g_emNpcSkillType> WorkNotHave = new List<g_emNpcSkillType> {
		g_emNpcSkillType.Cooking,
		g_emNpcSkillType.Building,
		g_emNpcSkillType.Farming,
		g_emNpcSkillType.Mining,
	};
	
	// 技能排序
	private static g_emNpcSkillType[] skills = new[]
	{
		g_emNpcSkillType.Mining, g_emNpcSkillType.Farming, g_emNpcSkillType.Building,
		g_emNpcSkillType.Manual, g_emNpcSkillType.SocialContact, g_emNpcSkillType.Art,
		g_emNpcSkillType.Cooking, g_emNpcSkillType.Medicine, g_emNpcSkillType.Fight,
		g_emNpcSkillType.Qi, g_emNpcSkillType.DouFa, g_emNpcSkillType.DanQi
	};
	#region UI
	/// <summary>
	/// Created lazily by Instance and cleared by Quit.
	/// </summary>
	private static ReincarnationMgr instance;
	/// <summary>
	/// Static preview view, created on first use in RefreshNPCViwe, hidden by ClearNPCData and
	/// destroyed by Quit.
	/// </summary>
	private static NpcView _ModView;
	private UI_CustomEditorFunctionWindow _mainCustom;
	private UI_ReincarnationGenerate _reincarnationGenerate;
	/// <summary>
	/// Three backstory slots. Index 0, 1 and 2 match BackStory1/2/3 on the record and
	/// PropertyMgr.BackStory[i] on the preview Npc.
	/// </summary>
	private UI_ReincarnationPropertyPaneStory[] _backStoryItems;
	private RaceDef _raceDef;
	/// <summary>
	/// Preview Npc regenerated from _currReincarnateData. Most handlers return early while it is
	/// null, which means no record is loaded.
	/// </summary>
	private Npc _currNpcData;
	/// <summary>
	/// Record being edited. Records opened from the list arrive as copies from GetReincarnateCopy,
	/// so edits reach NpcMgr's stored instance only through DoCreat.
	/// </summary>
	private ReincarnateData _currReincarnateData;
	private bool _isModify;
	/// <summary>
	/// Hexagon chart of the base properties. RefreshFiveInfo creates it on first use, and
	/// ClearNPCData zeroes it.
	/// </summary>
	private StarofDavid _SoDObj;
	/// <summary>
	/// Read only in RefreshSkill; while it is null the per-skill global comparison marker stays
	/// hidden.
	/// </summary>
	private Dictionary<g_emNpcSkillType, float> GNpcSkillMaxScore;
	
	/// <summary>
	/// 数据修改
	/// </summary>
	public bool IsModify 
	{
		// Setting IsModify requires a loaded record. With none, the flag is forced to false and
		// nothing else happens.
		get { return _isModify; }
		set { 
			if (_currReincarnateData == null)
			{
				_isModify = false;
				return;
			}
			// Setting false only clears the flag; it leaves the record in _noSaveData.
			_isModify = value; 
			if (_isModify)
			{
				// Because the current record is a copy, storing it here makes it the version that
				// the list shows and that Creat writes, in place of NpcMgr's saved instance.
				_noSaveData[_currReincarnateData.ID] = _currReincarnateData;
				RefreshReincarnateList();
			}
		}
	}
	
	/// <summary>
	/// 单例
	/// </summary>
	public static ReincarnationMgr Instance 
	{
        get
        {
			// Init runs once, on first access, and reads Wnd_CustomEditorMgr.Instance.mainCustom,
			// so that window must already exist by then.
			if (instance == null)
			{
				instance = new ReincarnationMgr();
				instance.Init();
			}
            return instance;
        }
    }
	
	/// <summary>
	/// Subscribes every control handler of the editor once and fills the fixed dropdowns; later
	/// code only changes values and item lists. Each dropdown pairs display items with a values
	/// array that its handler parses back into the record.
	/// </summary>
	private void Init()
	{
		_mainCustom = Wnd_CustomEditorMgr.Instance.mainCustom;
		_reincarnationGenerate = _mainCustom.m_ReincarnationEditor.m_ReincarnationGenerate;
		// The editor works only with the Human race. Age ranges and the adult-age gate come from
		// this definition.
		_raceDef = NpcMgr.Instance.GetRaceDef("Human");
		
		// Shows the same render texture that the NpcShow camera targets in RefreshNPCViwe, so the
		// preview appears inside this control.
		_reincarnationGenerate.m_n92.m_mod.texture = new FairyGUI.NTexture(RenderPool.Instance.NpcViewTex);
		_reincarnationGenerate.m_n92.m_n76.onClick.Add(SetName);
		
		_reincarnationGenerate.m_n92.m_Sex.items = new string[] { TFMgr.Get("男") , TFMgr.Get("女") };
		// SexChange parses these enum names back with Enum.Parse, so each value must stay a
		// g_emNpcSex member name.
		_reincarnationGenerate.m_n92.m_Sex.values = new string[] { g_emNpcSex.Male.ToString(), g_emNpcSex.Female.ToString() };
		_reincarnationGenerate.m_n92.m_Sex.onChanged.Add(SexChange);
		
		_reincarnationGenerate.m_n92.m_Race.items = new string[] { TFMgr.Get("人类") };
		
		_reincarnationGenerate.m_n92.m_Skin_color.items = new string[] { TFMgr.Get("正常"), TFMgr.Get("白"), TFMgr.Get("黑"), TFMgr.Get("灰") };
		// SetSkinColor parses these values into BodyColor as integers, in display order.
		_reincarnationGenerate.m_n92.m_Skin_color.values = new string[] { "0","1", "2", "3" };
		_reincarnationGenerate.m_n92.m_Skin_color.onChanged.Add(SetSkinColor);

		_reincarnationGenerate.m_n92.m_Body.items = new string[] { TFMgr.Get("正常"), TFMgr.Get("壮"), TFMgr.Get("胖") };
		// SetBodyType casts these values to g_emNpcBodyType, starting at 1.
		_reincarnationGenerate.m_n92.m_Body.values = new string[] { "1","2", "3" };
		_reincarnationGenerate.m_n92.m_Body.onChanged.Add(SetBodyType);
			
		_reincarnationGenerate.m_n92.m_ClothsStuff.items = new string[] { TFMgr.Get("正常"), TFMgr.Get("花布"), TFMgr.Get("靛蓝布"),TFMgr.Get("紫布"), TFMgr.Get("黄布"),TFMgr.Get("蓝布"),TFMgr.Get("红布"),TFMgr.Get("白布"),TFMgr.Get("黑布")};
		// The first entry is the empty string, meaning no specific material. Every value is stored
		// as ClothesStuff and later passed to ItemRandomMachine.RandomItem.
		_reincarnationGenerate.m_n92.m_ClothsStuff.values = new string[] { string.Empty,
			"Item_CottonCloth",
			"Item_DeepBlueCloth",
			"Item_PurpleCloth",
			"Item_YellowCloth",
			"Item_BlueCloth",
			"Item_RedCloth",
			"Item_WhiteCloth",
			"Item_BlackCloth",};
		_reincarnationGenerate.m_n92.m_ClothsStuff.onChanged.Add(SetClothsStuff);
		
		_reincarnationGenerate.m_n92.m_Hair.onChanged.Add(SetHari);
		_reincarnationGenerate.m_n92.m_Beard.onChanged.Add(SetHuzi);
		_reincarnationGenerate.m_n92.m_Age.onChanged.Add(SetAge);
		
		// Slot clicks set _StorySelectState to the matching grade before opening the picker;
		// SetBackStory then routes the chosen story back by that grade.
		_backStoryItems = new UI_ReincarnationPropertyPaneStory[3];
		_backStoryItems[0] = _reincarnationGenerate.m_n92.m_n18;
		_backStoryItems[1] = _reincarnationGenerate.m_n92.m_n39;
		_backStoryItems[2] = _reincarnationGenerate.m_n92.m_n41;
		_backStoryItems[0].onClick.Add(() =>
		{
			_StorySelectState = g_emBackstoryGrades.Childhood;
			OpenStorySelect();
		});
		_backStoryItems[1].onClick.Add(() =>
		{
			if (_currNpcData == null)
				return;
			// The adult slot ignores clicks until the preview Npc has reached the race's AdultAge.
			if (_currNpcData.Age < _raceDef.AdultAge)
				return;
			
			_StorySelectState = g_emBackstoryGrades.Adult;
			OpenStorySelect();
		});
		_backStoryItems[2].onClick.Add(() =>
		{
			_StorySelectState = g_emBackstoryGrades.Event;
			OpenStorySelect();
		});
		
		_reincarnationGenerate.m_n92.m_n143.m_n149.onClickItem.Add(OnExperienceClickItem);
		// The editor save button acts on the active tab. State 0 saves only this editor's current
		// record through Creat(false); state 1 delegates to BackStoriesMgr.
		_mainCustom.m_ReincarnationEditor.m_save.onClick.Add(() =>
		{
			if (_mainCustom.m_ReincarnationEditor.m_state.selectedIndex == 0) {
				GameMain.Instance.StartCoroutine(Creat(false));
			}
			
			if (_mainCustom.m_ReincarnationEditor.m_state.selectedIndex == 1) {
				GameWatch.Instance.StartCoroutine(BackStoriesMgr.Instance.Creat(false));
			}
		});
		_mainCustom.m_ReincarnationEditor.m_back.onClick.Add(() =>
		{
			// With unsaved data in either manager, a confirm dialog appears, and only the result
			// "1" closes both managers. The return stops the unconditional close below from
			// running as well.
			if (_noSaveData.Count > 0 || BackStoriesMgr.Instance._noSaveData.Count > 0)
			{
				Wnd_Message.Show(TFMgr.Get("现在退出未保存的数据将丢失"), Wnd_Message.WindowTypes.Confirm, rs =>
				                 {
				                 	if (rs == "1")
				                 	{
				                 		Close();
				                 		BackStoriesMgr.Instance.Close();
				                 	}
				                 });
				return;
			}
			
			Close();
			BackStoriesMgr.Instance.Close();
		});
		
		// Delete, like save, acts on the active tab and affects only the current record, because
		// select is false.
		_mainCustom.m_ReincarnationEditor.m_dele.onClick.Add(() =>
		{
			if (_mainCustom.m_ReincarnationEditor.m_state.selectedIndex == 0) {
				DeleData(false);
			}
			
			if (_mainCustom.m_ReincarnationEditor.m_state.selectedIndex == 1) {
				BackStoriesMgr.Instance.DeleData(false);
			}
		});
		
		_reincarnationGenerate.m_n93.m_upload.onClick.Add(UploadData);
		
		// The list-panel save passes no argument, so Creat uses select = true and saves the ticked
		// records.
		_reincarnationGenerate.m_n93.m_save.onClick.Add(() =>
		{
			GameWatch.Instance.StartCoroutine(Creat());
		});
		
		_reincarnationGenerate.m_n93.m_dele.onClick.Add(() =>
		{
			DeleData();
		});
		
		_reincarnationGenerate.m_n92.m_Desc.onClick.Add(() =>
		{
			_reincarnationGenerate.m_ReinDesc.visible = true;
			// The stored Desc holds literal backslash-n sequences; they become real line breaks
			// for editing. This handler requires a loaded record.
			_reincarnationGenerate.m_descinput.title = string.IsNullOrEmpty(_currReincarnateData.Desc) ? string.Empty : _currReincarnateData.Desc.Replace(@"\n", "\n");
		});
		
		_mainCustom.m_ReincarnationEditor.m_editdesc.onClick.Add(() =>
		{
			_reincarnationGenerate.m_ReinDesc.visible = true;
			_reincarnationGenerate.m_descinput.title = string.IsNullOrEmpty(_currReincarnateData.Desc) ? string.Empty : _currReincarnateData.Desc.Replace(@"\n", "\n");
		});
		
		_reincarnationGenerate.m_ReinDesc.visible = false;
		_reincarnationGenerate.m_descBack.onClick.Add(() =>
		{
			_reincarnationGenerate.m_ReinDesc.visible = false;
		});
		
		_reincarnationGenerate.m_descOk.onClick.Add(() =>
		{
			// Compares the raw input with the stored Desc, stores the input after passing it
			// through GameUlt.GetNewWord, and marks the record modified only when the text
			// differs.
			if(_currReincarnateData.Desc != _reincarnationGenerate.m_descinput.title)
			{
				_currReincarnateData.Desc = GameUlt.GetNewWord(_reincarnationGenerate.m_descinput.title);
				IsModify = true;
			}
			_reincarnationGenerate.m_ReinDesc.visible = false;
		});
		
		_mainCustom.m_ReincarnationEditor.m_n149.onClickItem.Add(() =>
		{
			// Sub-tab list. A child named "re" reopens this editor without resetting the list
			// order; "st" opens the backstory editor at the Childhood grade.
			GObject item = _mainCustom.m_ReincarnationEditor.m_n149.GetChildAt(_mainCustom.m_ReincarnationEditor.m_n149.selectedIndex);
			
			switch (item.name) {
				case "re":
					Open(false);
					break;
				case "st":
					BackStoriesMgr.Instance.Open(g_emBackstoryGrades.Childhood ,false);
					break;
			}
		});
		
		_mainCustom.m_ReincarnationEditor.m_ReincarnationGenerate.m_loading.visible = false;
	}
	
	/// <summary>
	/// 上传
	/// </summary>
	/// <param name="context"></param>
	private void UploadData(EventContext context)
	{
		// Upload needs between 1 and 20 selected records.
		if (_SelectData.Count <= 0)
		{
			Wnd_Message.Show(TFMgr.Get("未选择需要上传的内容"), Wnd_Message.WindowTypes.Notice);
			return;
		}
		
		if (_SelectData.Count > 20)
		{
			Wnd_Message.Show(TFMgr.Get("单次上传的轮回者最多允许 20 个"), Wnd_Message.WindowTypes.Notice);
			return;
		}
		
		saveErr.Clear();
		descNull.Clear();
		
		// A record fails when NpcMgr already holds a different ID with the same full name and sex.
		// Records with an empty Desc are collected separately. Name collisions are reported first,
		// and either kind of failure stops the upload.
		foreach (var item in _SelectData) {
			
			XiaWorld.ReincarnateData reincarnate = NpcMgr.Instance.GetReincarnateDataByName(item.LastName+item.FristName, item.Sex);
			if (reincarnate != null && reincarnate.ID != item.ID) {
				saveErr.Add(item.LastName+item.FristName+ " " +(item.Sex == g_emNpcSex.Female ? "女" : "男"));
			}
			
			if (string.IsNullOrEmpty(item.Desc)) {
				descNull.Add(item.LastName+item.FristName+ " " +(item.Sex == g_emNpcSex.Female ? "女" : "男"));
			}
		}
		
		if (saveErr.Count > 0) {
			string saveErrText = string.Empty;
			foreach (var item in saveErr) {
				if (saveErrText == string.Empty) {
					saveErrText += item;
				}else {
					saveErrText += " , " + item;
				}
			}
			Wnd_Message.Show(string.Format(TFMgr.Get("轮回者：{0} \n相同性别名字的轮回者已存在，无法保存"), saveErrText), Wnd_Message.WindowTypes.Notice);
			return;
		}
		
		if (descNull.Count > 0) {
			string descNullText = string.Empty;
			foreach (var item in descNull) {
				if (descNullText == string.Empty) {
					descNullText += item;
				}else {
					descNullText += " , " + item;
				}
			}
			Wnd_Message.Show(string.Format(TFMgr.Get("轮回者：{0} \n缺少描述，无法保存"), descNullText), Wnd_Message.WindowTypes.Notice);
			return;
		}
		
		// Uses the first selected name as the default mod title, plus a suffix when more than one
		// record is selected. For example, two records whose first one is LastName "Li" and
		// FristName "Bai" give "LiBai" followed by the suffix.
		string modName = string.Empty;
			
		modName = _SelectData[0].LastName+_SelectData[0].FristName;
		if (_SelectData.Count > 1) {
			modName += TFMgr.Get("等轮回者");
		}
		
		// The dialog calls _DoUploadData with its title and description text and the ModData it
		// prepared.
		Wnd_CreatUpdate.Show(_DoUploadData, modName);
	}
	
	/// <summary>
	/// 开始上传
	/// </summary>
	/// <param name="arg1"></param>
	/// <param name="arg2"></param>
	/// <param name="modData"></param>
	private void _DoUploadData(string arg1, string arg2, ModsMgr.ModData modData)
	{
		// Runs the upload as a coroutine on GameMain.
		GameMain.Instance.StartCoroutine(DoUploadData(arg1, arg2, modData));
	}
	
	/// <summary>
	/// 上传数据
	/// </summary>
	/// <param name="arg1"></param>
	/// <param name="arg2"></param>
	/// <param name="data"></param>
	/// <returns></returns>
	IEnumerator DoUploadData(string arg1, string arg2, ModsMgr.ModData data)
	{
		// The staging folder is wiped first and given a short pause before new files are written
		// into it.
		string path = GFileUtil.LocateFile("Mods") + "/Upload";
		FileTools.DeleDirectory(path);
		yield return new WaitForSeconds(0.2f);
		string txt = string.Empty;
		string palyname = string.Empty;
		// The author section is added only in GameWatch mode ST while Steam is initialized, using
		// the player's persona name.
		if (GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized)
		{
			palyname = Steamworks.SteamFriends.GetPersonaName();
			txt = TFMgr.Get("[作者]\r\n    ")+palyname+"\r\n";
		}
		txt += TFMgr.Get("[简介]\r\n");
		txt += "    "+arg2+"\r\n";
		txt += TFMgr.Get("[内容]\r\n");
		txt += "[align=center]\r\n";
		List<string> savelist = new List<string>();
		List<int> nosavelist = new List<int>();
		// Removes duplicates inside the selection by name plus sex. For two selected records that
		// are both "LiBai" and Male, only the first is written and described, and the second ID
		// goes to nosavelist.
		foreach (var item in _SelectData) {
				string saveName = item.LastName+item.FristName+item.Sex.ToString();
				if (savelist.Contains(saveName)) {
					if (!nosavelist.Contains(item.ID)) {
						nosavelist.Add(item.ID);
					}
					continue;
				}
				savelist.Add(saveName);
				txt += FormatContent(item);
				// With mpath set and needCreat true, DoCreat writes each record both to the
				// staging folder and to the local save folder, and registers it in NpcMgr.
				yield return DoCreat(item, path, true);
		}
		txt += "[/align]";
		// Registers the staging folder under the dialog's uID. Path, preview image and version are
		// then copied from the dialog's ModData before the upload starts.
		var modData = Wnd_CustomEditorMgr.UploadModData(data.uID, path, new List<string> { WorkShopTag.OtherWorld.ToString(), WorkShopTag.Reincarnation.ToString()}, arg1, txt);
		
		modData.Path = path;
		modData.PreviewLoacl = data.PreviewLoacl;
		modData.Version = data.Version;
		
		yield return Wnd_WorkShopUIManager.DoUpLoadMod(modData, _UpBack, true, true);
	}
	
	private void _UpBack(ModsMgr.ModData obj, bool suc)
	{
		// Runs whatever the value of suc: it rebuilds the local mod description, clears the
		// selection, deletes the staging folder and redraws the list.
		CreatEnd();
		_SelectData.Clear();
		FileTools.DeleDirectory(obj.Path);
		RefreshReincarnateList();
	}
	
	/// <summary>
	/// 删除数据
	/// </summary>
	private void DeleData(bool select = true)
	{
		// With select, every ticked record is deleted; without it, only the current record. Each
		// deletion removes the record from NpcMgr, from the unsaved map and from disk.
		string path = modpath + "/Settings/NPC/Reincarnate";
		if (select)
		{
			if (_SelectData.Count == 0)
			{
				Wnd_Message.Show(TFMgr.Get("未选择需要删除的内容"), Wnd_Message.WindowTypes.Notice);
				return;
			}
			foreach (var item in _SelectData) {
				NpcMgr.Instance.RemoveReincarnateData(item.ID);
				if (_noSaveData.ContainsKey(item.ID))
				{
					_noSaveData.Remove(item.ID);
				}
				//删除轮回者数据
				KLog.Dbg("Dele--" + FileTools.DeleFile(path + "/" + item.ID + ".txt"));
				// Deleting the record that is open also unloads the editor, so later handlers see
				// null data and return early.
				if (_currReincarnateData != null && _currReincarnateData.ID == item.ID) {
					_currReincarnateData = null;
					_currNpcData = null;
					ClearNPCData();
				}
			}
			_SelectData.Clear();
		}else
		{
			if (_currReincarnateData == null)
				return;
			NpcMgr.Instance.RemoveReincarnateData(_currReincarnateData.ID);
			if (_noSaveData.ContainsKey(_currReincarnateData.ID))
			{
				_noSaveData.Remove(_currReincarnateData.ID);
			}
			if (_SelectData.Contains(_currReincarnateData)) {
				_SelectData.Remove(_currReincarnateData);
			}
			//删除轮回者数据
			KLog.Dbg("Dele--" + FileTools.DeleFile(path + "/" + _currReincarnateData.ID + ".txt"));
			_currReincarnateData = null;
			_currNpcData = null;
			ClearNPCData();
		}
		// After any deletion, the local mod description is rebuilt from every remaining saved
		// record. This uses the same fixed id and FormatContent listing as CreatEnd, with a
		// different title.
		string txt = "[align=center]\r\n";
		var backs = NpcMgr.Instance.GetCreatReincarnatesValues();
		foreach (var item in backs) {
			txt += FormatContent(item.Value);
		}
		txt += "[/align]";
		Wnd_CustomEditorMgr.UploadModData(1000000, modpath, new List<string> { WorkShopTag.OtherWorld.ToString(), WorkShopTag.Reincarnation.ToString()}, TFMgr.Get("本地轮回者"), txt);
		Wnd_Message.Show(string.Format(TFMgr.Get("删除成功")), Wnd_Message.WindowTypes.Notice);
		RefreshReincarnateList();
	}
	
	
	/// <summary>
	/// 刷新数据列表
	/// </summary>
	private bool RefreshReincarnateList()
	{
		// Rebuilds the rows from pooled items, so handlers added with onClick.Add are re-added on
		// each refresh.
		_reincarnationGenerate.m_n93.m_list.RemoveChildrenToPool();
		
		resort.Clear();
		datas.Clear();
		var backs = NpcMgr.Instance.GetCreatReincarnatesValues();
		// Walks the existing order; an unsaved version takes precedence over a saved one. Matched
		// keys are removed from backs, so the later loop only appends saved records that are new
		// to _sort. With _sort [5,9], saved {9,12} and unsaved {5,7}, the result is 5 (unsaved), 9
		// (saved), then 12, then 7.
		foreach (var item in _sort) {
			ReincarnateData data = null;
			if (backs.ContainsKey(item))
			{
				data = backs[item];
				backs.Remove(item);
			}
			if (_noSaveData.ContainsKey(item))
			{
				data = _noSaveData[item];
			}
			if (data != null) {
				datas.Add(data);
			}else {
				resort.Add(item);
			}
		}
		
		// IDs left without any record, such as deleted ones, are dropped from the order.
		foreach (var item in resort) {
			_sort.Remove(item);
		}
		
		foreach (var item in backs) {
			datas.Add(item.Value);
			_sort.Add(item.Key);
		}
		
		foreach (var item in _noSaveData) {
			if (!_sort.Contains(item.Key)) {
				datas.Add(item.Value);
				_sort.Add(item.Key);
			}
		}
		
		// Ticked records that are no longer shown are removed from the selection, so batch actions
		// never see them.
		List<XiaWorld.ReincarnateData> hide = new List<ReincarnateData>();
		foreach (var item in _SelectData) {
			if (!datas.Contains(item)) {
				hide.Add(item);
			}
		}
		foreach (var item in hide) {
			_SelectData.Remove(item);
		}
		foreach (var item in datas) {
			UI_CSaveListItem smbtn = _reincarnationGenerate.m_n93.m_list.AddItemFromPool() as UI_CSaveListItem;
			// data2 = true marks a real record row for OpenReinBtn. The asterisk marks an unsaved
			// record.
			smbtn.m_n0.title = item.LastName+item.FristName+(_noSaveData.ContainsKey(item.ID) ? "*" : null);
			smbtn.m_n0.data = item;
			smbtn.m_n0.data2 = true;
			smbtn.m_n1.visible = true;
			smbtn.m_n1.data = item;
			smbtn.m_n1.selected = _SelectData.Contains(item);
			smbtn.m_n1.onClick.Add(SelectData);
			// Highlights the row whose ID matches the current record. IDs are compared because the
			// current record is a copy, not the listed instance.
			if (_currReincarnateData != null && item.ID == _currReincarnateData.ID) {
				smbtn.m_n0.m_select.selectedIndex = 1;
			}else {
				smbtn.m_n0.m_select.selectedIndex = 0;
			}
			smbtn.m_n0.onClick.Add(OpenReinBtn);
		}
		
		// The trailing "+" row has data2 = false and no checkbox; clicking it creates a new
		// record.
		UI_CSaveListItem item1 = _reincarnationGenerate.m_n93.m_list.AddItemFromPool() as UI_CSaveListItem;
		item1.m_n0.title = "+";
		item1.m_n0.data2 = false;
		item1.m_n1.visible = false;
		item1.m_n0.m_select.selectedIndex = 0;
		item1.m_n0.onClick.Add(OpenReinBtn);
		
		// Open uses the return value to decide between loading the first row and creating a fresh
		// record.
		return NpcMgr.Instance.GetCreatReincarnatesValues().Count > 0 || _noSaveData.Count > 0;
	}
	
	/// <summary>
	/// Loads a listed record as a copy, so edits stay out of NpcMgr until saved, or creates a new
	/// record when the "+" row is clicked.
	/// </summary>
	private void OpenReinBtn(EventContext context)
	{
		UI_CSave sm = context.sender as UI_CSave;
		if ((bool)sm.data2)
		{
			RefreshReincarnateData(GetReincarnateCopy(sm.data as ReincarnateData));
			RefreshReincarnateList();
		}else {
			CreatReincarnateData();
		}
	}
	
	/// <summary>
	/// Duplicates a record with fresh Features, Experiences and Relations collections, so editing
	/// the copy's lists leaves the source untouched. Those three collections must be non-null,
	/// because the List and Dictionary copy constructors throw on null.
	/// </summary>
	private ReincarnateData GetReincarnateCopy(ReincarnateData oldData)
	{
		return new ReincarnateData()
		{
			ID = oldData.ID,
			Sex = oldData.Sex,
			Age = oldData.Age,
			BackStory1 = oldData.BackStory1,
			BackStory2 = oldData.BackStory2,
			BackStory3 = oldData.BackStory3,
			ClothesStuff= oldData.ClothesStuff,
			Desc = oldData.Desc,
			BodyType = oldData.BodyType,
			FristName = oldData.FristName,
			Hair = oldData.Hair,
			Beard = oldData.Beard,
			IsHide = oldData.IsHide,
			BodyColor = oldData.BodyColor,
			LastName = oldData.LastName,
			Features = new List<string>(oldData.Features),
			Experiences = new List<string>(oldData.Experiences),
			Relations = new Dictionary<int, string>(oldData.Relations),
			IsCreat = oldData.IsCreat,
			Seed = oldData.Seed
		};
	}
	
	/// <summary>
	/// Keeps _SelectData in step with a row checkbox without adding duplicates. The checkbox's data
	/// is the listed record instance.
	/// </summary>
	private void SelectData(EventContext context)
	{
		UI_CCheckbox sm = (UI_CCheckbox)context.sender;
		if (sm.selected)
		{
			if (!_SelectData.Contains((ReincarnateData)sm.data)) {
				_SelectData.Add((ReincarnateData)sm.data);
			}
		}else {
			if (_SelectData.Contains((ReincarnateData)sm.data)) {
				_SelectData.Remove((ReincarnateData)sm.data);
			}
		}
	}
	
	/// <summary>
	/// 选择年龄
	/// </summary>
	private void UpAgeSelect()
	{
		if (_currNpcData == null) {
			return;
		}
		// Age dropdown covers GenerateMinAge up to MaxAge - 1. For example, a minimum of 16 and a
		// MaxAge of 80 give 64 items, "16" through "79".
		_reincarnationGenerate.m_n92.m_Age.items = new string[(int)_currNpcData.PropertyMgr.GetProperty("MaxAge")-(int)_raceDef.GenerateMinAge];
		int index = 0;
		for (int i = (int)_raceDef.GenerateMinAge; i < (int)_currNpcData.PropertyMgr.GetProperty("MaxAge"); i++) {
			_reincarnationGenerate.m_n92.m_Age.items[index] = i.ToString();
			index++;
		}
		// The record's age is taken back from the generated Npc, rounded. It is set to MaxAge - 1
		// only when it exceeds MaxAge.
		_currReincarnateData.Age = (int)Mathf.Round(_currNpcData.Age);
		if (_currReincarnateData.Age > (int)_currNpcData.PropertyMgr.GetProperty("MaxAge")) {
			_currReincarnateData.Age = (int)_currNpcData.PropertyMgr.GetProperty("MaxAge")-1;
		}
	}
	
	/// <summary>
	/// 年龄变化
	/// </summary>
	private void SetAge()
	{
		// Beard options depend on age, so UpHuziSelect runs before the preview is regenerated.
		_currReincarnateData.Age = int.Parse(_reincarnationGenerate.m_n92.m_Age.text);
		IsModify = true;
		UpHuziSelect();
		RefreshReincarnateData();
	}
	
	/// <summary>
	/// 性别变化
	/// </summary>
	private void SexChange()
	{
		if (_currNpcData == null) {
			return;
		}
		// Ignores a change event when the dropdown already matches the preview's sex, for example
		// when RefreshIdentityInfo sets the value.
		if (_reincarnationGenerate.m_n92.m_Sex.value == _currNpcData.Sex.ToString()) {
			return;
		}
		
		_currReincarnateData.Sex = (g_emNpcSex)Enum.Parse(typeof(g_emNpcSex), _reincarnationGenerate.m_n92.m_Sex.value);
		// Clears any backstory slot, setting it to 0 (none), whose story is restricted to the
		// other sex. Index i maps to BackStory1/2/3.
		for (int i = 0; i < _currNpcData.PropertyMgr.BackStory.Length; i++)
		{
			NpcBackstoryData storyData = _currNpcData.PropertyMgr.BackStory[i];
			if ((storyData != null) && (storyData.Sex != g_emNpcSex.None) && (storyData.Sex != _currReincarnateData.Sex)) {
				if (i == 0) {
					_currReincarnateData.BackStory1 = 0;
				}
				if (i == 1) {
					_currReincarnateData.BackStory2 = 0;
				}
				if (i == 2) {
					_currReincarnateData.BackStory3 = 0;
				}
			}
		}
		// Hair and beard choices depend on sex and may clamp the stored values, so they are
		// updated before marking and regenerating.
		UpHairSelect();
		UpHuziSelect();
		IsModify = true;
		RefreshReincarnateData();
	}
	
	/// <summary>
	/// 设置名字
	/// </summary>
	private void SetName()
	{
		if (_currNpcData == null) {
			return;
		}
		// Rejects the name when GameUlt.WordCheck flags the combined text. Otherwise f becomes
		// LastName and l becomes FristName, and the preview is rebuilt with the current names
		// prefilled in the dialog.
		Wnd_InputNpc.Instance.InputName((f, l, n, sex) => {
		                                	if(GameUlt.WordCheck(f + l)){
		                                		Wnd_Message.Show(TFMgr.Get("文中含有敏感词汇，请斟酌后重书。"), Wnd_Message.WindowTypes.Notice);
		                                		return;
		                                	}
		                                	_currReincarnateData.LastName = f;
		                                	_currReincarnateData.FristName = l;
		                                	IsModify = true;
		                                	RefreshReincarnateData();
		                                }, _currReincarnateData.LastName, _currReincarnateData.FristName);
	}
	
	/// <summary>
	/// 设置肤色
	/// </summary>
	private void SetSkinColor()
	{
		if (_currNpcData == null) {
			return;
		}
		// The dropdown value is the colour index string set up in Init.
		_currReincarnateData.BodyColor = int.Parse(_reincarnationGenerate.m_n92.m_Skin_color.value);
		IsModify = true;
		RefreshReincarnateData();
	}
	
	/// <summary>
	/// 设置生理形态
	/// </summary>
	private void SetBodyType()
	{
		if (_currNpcData == null) {
			return;
		}
		// The dropdown value is the body-type number set up in Init.
		_currReincarnateData.BodyType = (g_emNpcBodyType)int.Parse(_reincarnationGenerate.m_n92.m_Body.value);
		IsModify = true;
		RefreshReincarnateData();
	}
	
	/// <summary>
	/// 头发
	/// </summary>
	private void UpHairSelect()
	{
		if (_currReincarnateData == null)
			return;

		// Males get hair 1 to 11, everyone else 1 to 6. A female record with hair 9 is clamped to
		// 6 so the dropdown value stays among its items.
		if (_currReincarnateData.Sex == g_emNpcSex.Male)
		{
			_reincarnationGenerate.m_n92.m_Hair.items = new string[] { "1","2", "3", "4", "5", "6", "7", "8", "9", "10", "11" };
			_reincarnationGenerate.m_n92.m_Hair.values = new string[] { "1","2", "3", "4", "5", "6", "7", "8", "9", "10", "11" };
		}else {
			_reincarnationGenerate.m_n92.m_Hair.items = new string[] { "1","2", "3", "4", "5", "6" };
			_reincarnationGenerate.m_n92.m_Hair.values = new string[] { "1","2", "3", "4", "5", "6" };
			_currReincarnateData.Hair = _currReincarnateData.Hair > 6 ? 6 : _currReincarnateData.Hair;
		}
		// The value is assigned after the item list is replaced, so it selects within the new
		// options.
		_reincarnationGenerate.m_n92.m_Hair.value = _currReincarnateData.Hair.ToString();
	}
	
	
	/// <summary>
	/// 设置头发
	/// </summary>
	private void SetHari()
	{
		if (_currNpcData == null) {
			return;
		}
		// Stores the chosen hair number and regenerates the preview.
		_currReincarnateData.Hair = int.Parse(_reincarnationGenerate.m_n92.m_Hair.value);
		IsModify = true;
		RefreshReincarnateData();
	}
	
	/// <summary>
	/// 胡子
	/// </summary>
	private void UpHuziSelect()
	{
		if (_currReincarnateData == null)
			return;
		// A beard is allowed only for males aged 30 or more. Otherwise the value is forced to 0
		// and the control disabled, so a 29-year-old male keeps beard 0.
		if (_currReincarnateData.Sex == g_emNpcSex.Male && _currReincarnateData.Age >= 30)
		{
			_reincarnationGenerate.m_n92.m_Beard.items = new string[] { "0", "1", "2", "3", "4", "5", "6" };
			_reincarnationGenerate.m_n92.m_Beard.values = new string[] { "0", "1", "2", "3", "4", "5", "6" };
			_reincarnationGenerate.m_n92.m_Beard.enabled = true;
		}else {
			_reincarnationGenerate.m_n92.m_Beard.items = new string[] { "0" };
			_reincarnationGenerate.m_n92.m_Beard.values = new string[] { "0" };
			_currReincarnateData.Beard = 0;
			_reincarnationGenerate.m_n92.m_Beard.enabled = false;
		}
		_reincarnationGenerate.m_n92.m_Beard.value = _currReincarnateData.Beard.ToString();
	}
	
	/// <summary>
	/// 设置胡子
	/// </summary>
	private void SetHuzi()
	{
		if (_currNpcData == null) {
			return;
		}
		// Stores the chosen beard number and regenerates the preview.
		_currReincarnateData.Beard = int.Parse(_reincarnationGenerate.m_n92.m_Beard.value);
		IsModify = true;
		RefreshReincarnateData();
	}
	
	/// <summary>
	/// 设置服装影响原材料
	/// </summary>
	private void SetClothsStuff()
	{
		if (_currNpcData == null) {
			return;
		}
		// An empty value means no specific cloth material.
		string old = _reincarnationGenerate.m_n92.m_ClothsStuff.value;
		IsModify = true;
		_currReincarnateData.ClothesStuff = old;
		RefreshReincarnateData();
	}
	
	/// <summary>
	/// 设置背景故事
	/// </summary>
	/// <param name="npcBackstoryData"></param>
	public void SetBackStory(NpcBackstoryData npcBackstoryData)
	{
		if (_currNpcData == null) {
			return;
		}
		// Callback from the backstory picker. The story's grade decides which of the three record
		// slots receives its ID.
		switch (npcBackstoryData.Grades)
		{
			case g_emBackstoryGrades.Childhood:
				_currReincarnateData.BackStory1 = npcBackstoryData.ID;
				break;
			case g_emBackstoryGrades.Adult:
				_currReincarnateData.BackStory2 = npcBackstoryData.ID;
				break;
			case g_emBackstoryGrades.Event:
				_currReincarnateData.BackStory3 = npcBackstoryData.ID;
				break;
		}
		// The preview is regenerated first; IsModify then stores the record and redraws the list.
		RefreshReincarnateData();
		IsModify = true;
	}
	
	/// <summary>
	/// Grade of the slot last clicked; OpenStorySelect passes it to the picker.
	/// </summary>
	g_emBackstoryGrades _StorySelectState;
	private void OpenStorySelect()
	{
		if (_currNpcData == null) {
			return;
		}
		// Passes the preview Npc's sex and the Npc itself so the picker can filter stories, and
		// SetBackStory as the result callback.
		Wnd_CustomBackStorySelect.OpenBackStorySelect(_StorySelectState, _currNpcData.Sex, SetBackStory, _currNpcData);
	}
	
	/// <summary>
	/// Features the user chose that no current backstory grants. It is sent to the picker as the
	/// editable set.
	/// </summary>
	List<string> Have = new List<string>();
	/// <summary>
	/// Features granted by the preview Npc's backstories. UpFeatureList and RefreshFeature use it
	/// to tell added features from story features.
	/// </summary>
	List<string> StoryF = new List<string>();
	List<string> Mutex = new List<string>();
	
	/// <summary>
	/// 选择特性
	/// </summary>
	private void UpFeatureList()
	{
		if (_currNpcData == null) {
			return;
		}
		
		// Splits the record's features into story-granted ones and user-added ones before opening
		// the picker.
		Have.Clear();
		StoryF.Clear();
		
		foreach (var item in _currNpcData.PropertyMgr.BackStory)
		{
			if (item == null)
				continue;
			
			foreach (var f in item.Features)
			{
				if (string.IsNullOrEmpty(f))
					continue;
				StoryF.Add(f);
			}
		}
		
		foreach (var item in _currReincarnateData.Features) {
			if (!StoryF.Contains(item)) {
				Have.Add(item);
			}
		}
		// Allows up to 3 user features; DoCreat writes at most three feature columns.
		Wnd_CustomFeatureSelect.OpenFeatureSelect(Have, StoryF,_currReincarnateData.Sex, 3,BackFeatures, _currNpcData);
	}
	
	
	
	/// <summary>
	/// 返回选择结果
	/// </summary>
	/// <param name="arg1"></param>
	private void BackFeatures(List<string> arg1) {
		// Replaces the record's feature list wholesale with the picker's result.
		_currReincarnateData.Features.Clear();
		foreach (var item in arg1) {
			_currReincarnateData.Features.Add(item);
		}
		IsModify = true;
		RefreshReincarnateData();
	}
	
	/// <summary>
	/// 删除特性
	/// </summary>
	/// <param name="context"></param>
	private void DeleFeature(EventContext context)
	{
		// The delete button's data is the feature definition set in RefreshFeature; the record
		// stores features by Name.
		UI_WindowCloseButton btn = context.sender as UI_WindowCloseButton;
		NpcFeatureDef data = btn.data as NpcFeatureDef;
		
		_currReincarnateData.Features.Remove(data.Name);
		IsModify = true;
		RefreshReincarnateData();
	}
	
	/// <summary>
	/// 打开
	/// </summary>
	public void Open(bool formMain = true)
	{
		// Opening always starts on tab 0 with an empty selection.
		_SelectData.Clear(); 
		_mainCustom.m_ReincarnationEditor.m_state.selectedIndex = 0;
		_mainCustom.m_ReincarnationEditor.m_editdesc.visible = true;
		// Opening from the main menu resets the order, plays the intro transition, then either
		// loads the first row by invoking its click or creates a fresh record when none exist.
		// Reopening from the sub-tab keeps the order and the current record and just redraws.
		if (formMain)
		{
			_sort.Clear();
			_reincarnationGenerate.m_n92.GetTransition("ExpAni").Play();
			_sort.Clear();
			if (RefreshReincarnateList())
			{
				(((_reincarnationGenerate.m_n93.m_list).GetChildAt(0)) as XiaWorld.UI.InGame.UI_CSaveListItem).m_n0.onClick.Call();
			}else {
				CreatReincarnateData();
			}
		}else {
			RefreshReincarnateList();
			RefreshReincarnateData();
		}
		_mainCustom.m_ReincarnationEditor.m_n149.selectedIndex = 0;
		_mainCustom.m_customstate.selectedIndex = 1;
	}
	
	/// <summary>
	/// Running total of Point over the experiences the preview Npc holds. UpdateExperience
	/// recomputes it, and OnExperienceClickItem adjusts it per toggle.
	/// </summary>
	int EPoint;
	
	/// <summary>
	/// 清除界面的数据
	/// </summary>
	private void ClearNPCData()
	{
		// Unloads the editor display: hides the preview model, empties the skill, feature and
		// experience lists, zeroes all six hexagon values, blanks the story slots and hides the
		// description controls.
		if (_ModView != null)
		{
			_ModView.SetVisable(false);
		}
		
		_reincarnationGenerate.m_n92.m_n11.RemoveChildrenToPool();
		_reincarnationGenerate.m_n92.m_n176.RemoveChildrenToPool();
		_reincarnationGenerate.m_n92.m_n143.m_n149.RemoveChildrenToPool();
		
		if (_SoDObj) {
			_SoDObj.UpdateData(new float[6], null);
		}
		
		foreach (var item in _backStoryItems) {
			item.title = string.Empty;
			item.tooltips = null;
		}
		
		_reincarnationGenerate.m_n92.m_n32.text = string.Empty;
		_reincarnationGenerate.m_n92.m_Age.text = string.Empty;
		_reincarnationGenerate.m_n92.m_n167.visible = false;
		_reincarnationGenerate.m_n92.m_Desc.visible = false;
		_mainCustom.m_ReincarnationEditor.m_editdesc.visible = false;
		_reincarnationGenerate.m_ReinDesc.visible = false;
	}
	
	/// <summary>
	/// 创建一个新轮回者数据
	/// </summary>
	private void CreatReincarnateData()
	{
		// The new ID is the hash of a fresh GUID string, taken through Math.Abs to make it
		// non-negative.
		string guid = System.Guid.NewGuid().ToString("N");
		int newID = guid.GetHashCode();
		// Reseeds the shared world RNG from the current time, so the random choices below differ
		// between creations.
		World.SetRandomSeed(DateTime.Now.GetHashCode());
		XiaWorld.ReincarnateData addData = new XiaWorld.ReincarnateData();
		addData.ID = Math.Abs(newID);
		addData.Sex = (g_emNpcSex)World.RandomRange(1, 3);
		addData.Age = World.RandomRange((int)_raceDef.GenerateMinAge, (int)_raceDef.GenerateMaxAge);
		// Childhood and adult stories are drawn at random for the chosen sex, and 0 is stored when
		// none is found. The event slot starts empty.
		NpcBackstoryData back = NpcMgr.Instance.GetRandomStory(g_emBackstoryGrades.Childhood, addData.Sex, "Human", false);
		addData.BackStory1 = back == null ? 0 : back.ID;
		back = NpcMgr.Instance.GetRandomStory(g_emBackstoryGrades.Adult, addData.Sex, "Human", false);
		addData.BackStory2 = back == null ? 0 : back.ID;
		addData.BackStory3 = 0;
		addData.ClothesStuff = string.Empty;
		addData.Desc = string.Empty;
		addData.BodyType = g_emNpcBodyType.Normal;
		addData.FristName = NpcMgr.Instance.GetRandomSuffixName("Human", addData.Sex);
		// Hair and beard are drawn from the same ranges that UpHairSelect and UpHuziSelect offer,
		// and a beard only for males aged 30 or more.
		addData.Hair = addData.Sex == g_emNpcSex.Male ? World.RandomRange(1, 11) : World.RandomRange(1, 6);
		addData.Beard = addData.Age >= 30 && addData.Sex == g_emNpcSex.Male ? World.RandomRange(0, 6) : 0;
		addData.IsHide = 0;
		addData.BodyColor = World.RandomRange(0, 3);
		addData.LastName = NpcMgr.Instance.GetRandomPrefixName("Human", addData.Sex);
		addData.Features = new List<string>();
		addData.Experiences = new List<string>();
		addData.Relations = new Dictionary<int, string>();
		// The seed is derived from the name and sex. RefreshReincarnateData and FormatContent both
		// pass it to NpcRandomMechine.RandomNpc.
		addData.Seed = (addData.LastName + addData.FristName + addData.Sex).GetHashCode();
		RefreshReincarnateData(addData);
		
		// Registered as unsaved only after it is loaded, so the list refresh finds it current and
		// marks it with an asterisk.
		_noSaveData[addData.ID] = addData;
		RefreshReincarnateList();
	}
	
	/// <summary>
	/// 刷新轮回者数据
	/// </summary>
	/// <param name="reincarnateData"></param>
	private void RefreshReincarnateData(ReincarnateData reincarnateData = null)
	{
		// With no argument, the current record is re-rendered; this is how every field handler
		// refreshes.
		if (reincarnateData != null) {
			_currReincarnateData = reincarnateData;
		}
		
		if (_currReincarnateData == null)
		{
			return;
		}
		
		_reincarnationGenerate.m_n92.m_n167.visible = true;
		_reincarnationGenerate.m_n92.m_Desc.visible = true;
		_mainCustom.m_ReincarnationEditor.m_editdesc.visible = true;
		_reincarnationGenerate.m_ReinDesc.visible = false;
		// These may clamp Hair and Beard, so they run before the Npc is generated from the record.
		UpHairSelect();
		UpHuziSelect();
		// The preview Npc is rebuilt from scratch from the record and its seed on every refresh.
		_currNpcData = NpcRandomMechine.RandomNpc("Human", _currReincarnateData.Sex, _currReincarnateData.Seed, null, _currReincarnateData.LastName, _currReincarnateData.FristName,true, 0, _currReincarnateData);
		// Needs the new Npc's MaxAge, so it runs after generation.
		UpAgeSelect();
		RefreshViweInfo();
	}
	
	/// <summary>
	/// Redraws every panel from the regenerated preview Npc. RefreshExperience runs before the
	/// skill and feature panels, so experiences are applied to the Npc first.
	/// </summary>
	private void RefreshViweInfo()
	{
		RefreshIdentityInfo();
		RefreshExperience();
		RefreshFiveInfo();
		RefreshBackStory();
		RefreshNPCViwe();
		RefreshSkill();
		RefreshFeature();
	}
	
	private void RefreshIdentityInfo()
	{
		_reincarnationGenerate.m_n92.m_n32.text = _currReincarnateData.LastName + _currReincarnateData.FristName;
		_reincarnationGenerate.m_n92.m_Age.text = _currReincarnateData.Age.ToString();
		_reincarnationGenerate.m_n92.m_Sex.value = _currReincarnateData.Sex.ToString();
		_reincarnationGenerate.m_n92.m_Body.value = ((int)_currReincarnateData.BodyType).ToString();
		_reincarnationGenerate.m_n92.m_Skin_color.value = _currReincarnateData.BodyColor.ToString();
		_reincarnationGenerate.m_n92.m_Hair.value = _currReincarnateData.Hair.ToString();
		_reincarnationGenerate.m_n92.m_Beard.value = _currReincarnateData.Beard.ToString();
		_reincarnationGenerate.m_n92.m_ClothsStuff.value = _currReincarnateData.ClothesStuff;
		// Reseeds the world RNG with the Npc's seed so that the same record draws the same
		// clothing each time.
		World.SetRandomSeed(_currNpcData.Seed);
		// A top is equipped for females, when the base temperature is 25 or lower, or otherwise
		// with an 80% chance. Trousers are always equipped, both using the record's ClothesStuff
		// material.
		if (_currNpcData.Sex == g_emNpcSex.Female || _currNpcData.world.Weather.GetBaseTemperature() <= 25f || World.RandomRate(0.8f))
		{
			_currNpcData.EquipItem(ItemRandomMachine.RandomItem(g_emItemLable.Clothes, 0, 12, 0f, _currNpcData.world.Weather.GetSeason(), _currReincarnateData.ClothesStuff), g_emEquipType.None);
		}
		_currNpcData.EquipItem(ItemRandomMachine.RandomItem(g_emItemLable.Trousers, 0, 12, 0f, _currNpcData.world.Weather.GetSeason(), _currReincarnateData.ClothesStuff), g_emEquipType.None);
	}
	
	private void RefreshFeature()
	{
		foreach (NpcBackstoryData item in _currNpcData.PropertyMgr.BackStory)
		{
			if (item == null)
				continue;
			
			foreach (var f in item.Features)
			{
				if (string.IsNullOrEmpty(f))
					continue;
				StoryF.Add(f);
			}
		}
		
		_reincarnationGenerate.m_n92.m_n176.RemoveChildrenToPool();
		
		// The first entry is the "+" button that opens the feature picker.
		UI_CSFItem item1 = _reincarnationGenerate.m_n92.m_n176.AddItemFromPool() as UI_CSFItem;
		item1.m_add.title = "+";
		item1.tooltips = TFMgr.Get("添加特性");
		item1.m_Mode.selectedIndex = 2;
		item1.m_state.selectedIndex = 0;
		item1.onClick.Add(UpFeatureList);
		
		// Features with HideInUI above 0 are not shown.
		for (int i = 0; i < _currNpcData.PropertyMgr.FeatureList.Count; i++) {
			NpcFeatureDef item = _currNpcData.PropertyMgr.FeatureList[i];
			if (item.HideInUI > 0)
				continue;
			
			UI_CSFItem item2 = _reincarnationGenerate.m_n92.m_n176.AddItemFromPool() as UI_CSFItem;
			item2.m_add.title = item.DisplayName;
			item2.tooltips = GameDefine.GetFixedStory(_currNpcData, item.Desc);
			item2.m_Mode.selectedIndex = 0;
			item2.onClick.Remove(UpFeatureList);
			
			// Only features the user added, not ones granted by a backstory, get a working delete
			// button.
			if (_currReincarnateData.Features.Contains(item.Name) && !StoryF.Contains(item.Name)) {
				item2.m_state.selectedIndex = 1;
				item2.m_dele.data = item;
				item2.m_dele.onClick.Add(DeleFeature);
			}else {
				item2.m_state.selectedIndex = 0;
			}
		}
		
		// Each relation key is mapped to its Opposite definition to label the other Npc's role.
		// Hidden relations are skipped, and each non-null related Npc gets its own entry.
		foreach (var item in _currNpcData.PropertyMgr.RelationData.m_mapRelationShips) {
			NpcRelationDef relationDef = NpcMgr.Instance.GetRelationDef(item.Key);
			relationDef = NpcMgr.Instance.GetRelationDef(relationDef.Opposite);
			if (relationDef.Hide > 0)
				continue;
			
			for (int i = 0; i < item.Value.Count; i++) {
				Npc oldnpc = item.Value[i];
				if (oldnpc == null)
					continue;
				UI_CSFItem item2 = _reincarnationGenerate.m_n92.m_n176.AddItemFromPool() as UI_CSFItem;
				item2.m_add.title = string.Format(TFMgr.Get("{0}的{1}"), oldnpc.GetName(), relationDef.GetRelationName(oldnpc, _currNpcData));
				item2.tooltips = _currNpcData.GetName()+TFMgr.Get("是")+item2.title;
				item2.m_Mode.selectedIndex = 1;
				item2.onClick.Remove(UpFeatureList);
			}
		}
	}
	
	/// <summary>
	/// 刷新搜索故事数据
	/// </summary>
	private void RefreshBackStory()
	{
		// A filled slot shows the story's name, its description with line breaks restored, and its
		// logic text; an empty slot shows a placeholder title.
		for (int i = 0; i < _currNpcData.PropertyMgr.BackStory.Length; i++) {
			if (_currNpcData.PropertyMgr.BackStory[i] != null) {
				NpcBackstoryData item = _currNpcData.PropertyMgr.BackStory[i];
				_backStoryItems[i].m_title.text = item.Name;
				_backStoryItems[i].tooltips = GameDefine.GetFixedStory(_currNpcData, string.IsNullOrEmpty(item.Desc) ? string.Empty : item.Desc.Replace(@"\n", "\n")) + GameDefine.GetBackStoryLogicDesc(item);
				_backStoryItems[i].data = item;
				_backStoryItems[i].enabled = true;
			}else {
				_backStoryItems[i].m_title.text = TFMgr.Get("无");
				_backStoryItems[i].tooltips = string.Empty;
				_backStoryItems[i].enabled = true;
			}
		}
		
		// Below age 16 the adult slot is disabled and labelled, overriding whatever the loop set.
		if (_currNpcData.PropertyMgr.Age < 16f) {
			_backStoryItems[1].m_title.text = TFMgr.Get("年龄不足");
			_backStoryItems[1].tooltips = string.Empty;
			_backStoryItems[1].enabled = false;
		}
	}
	
	/// <summary>
	/// 刷新五行数据
	/// </summary>
	private void RefreshFiveInfo()
	{
		// The first five chart values are the base properties divided by 10, so a value of 7.5
		// plots as 0.75. The sixth is the potential, converted by GameDefine.Potential2UiValue.
		float[] vs = new float[6];
		_reincarnationGenerate.m_n92.m_n32.color = GameUlt.HtmlString2Color("#9e6404");
		
		var UI_np = _reincarnationGenerate.m_n92.m_n80;
		var FiveVal = new []{
			UI_np.m_n91, UI_np.m_n92, UI_np.m_n93, UI_np.m_n94, UI_np.m_n95, UI_np.m_n96
		};
		for (int i=0; i<5; ++i)
		{
			var t = (g_emNpcBasePropertyType)i;
			var val = _currNpcData.PropertyMgr.BaseData.GetValue(t);
			vs[i] = val / 10;
		}
		var p = _currNpcData.PropertyMgr.Practice.Potential;
		vs[5] = GameDefine.Potential2UiValue(p);
		// The loop stops one short of the six widgets because the sixth tooltip shows total
		// potential with its base and bonus parts.
		for (int i=0; i<FiveVal.Length-1; ++i)
		{
			var t = (g_emNpcBasePropertyType)i;
			var val = _currNpcData.PropertyMgr.BaseData.GetValue(t);
			FiveVal[i].tooltips = string.Format("{1}:{2:F2}\n{0}", 
			                                    GameDefine.BasePDesc[i],
			                                    GameDefine.GetBasePropertyName(t),
			                                    val
			                                   );
		}
		FiveVal[5].tooltips = string.Format(TFMgr.Get("{1}:{2:F2}\n(先天:{3:F2} 后天:{4:F2})\n{0}"), 
		                                    GameDefine.BasePDesc[5],
		                                    TFMgr.Get("总值"),
		                                    p,
		                                    _currNpcData.PropertyMgr.Practice.PotentialBase,
		                                    _currNpcData.GetProperty("PotentialOfBasepracticeAddValue")
		                                   );
		// The hexagon is created once, scaled by 65 and attached to the graph placeholder; later
		// refreshes only update its data.
		if (_SoDObj == null)
		{
			_SoDObj = StarofDavid.NewView(new Color32(255,142,0,230), 1);
			
			_SoDObj.transform.localPosition = Vector3.zero;
			_SoDObj.transform.localScale = Vector3.one * 65;
			GoWrapper goWrapper = new GoWrapper(_SoDObj.gameObject);
			_reincarnationGenerate.m_n92.m_n80.m_FiveBase.asGraph.SetNativeObject(goWrapper);
		}
		
		_SoDObj.UpdateData(vs, null);
	}
	
	/// <summary>
	/// 刷新经历
	/// </summary>
	private void RefreshExperience()
	{
		// Applies each experience named in the record to the regenerated Npc, skipping empty names
		// and names with no definition.
		int num = 5 + (int)_currNpcData.GetProperty("LeadExperienceAddtion");
		foreach (var item in _currReincarnateData.Experiences) {
			if (string.IsNullOrEmpty(item))
				continue;
			NpcExperienceDef npcExperienceData = NpcMgr.Instance.ExperienceMgr.GetDef(item.ToString());
			if (npcExperienceData != null)
			{
				_currNpcData.PropertyMgr.AddExperience(item.ToString());
				num -= npcExperienceData.Point;
			}
		}
		UpdateExperience();
	}
	
	private void UpdateExperience()
	{
		// Rebuilds the experience buttons from every definition. Hidden ones appear only when the
		// Npc already holds them, and definitions with IsMod equal to 1 are left out.
		EPoint = 0;
		_reincarnationGenerate.m_n92.m_n143.m_n149.RemoveChildrenToPool();
		foreach (KeyValuePair<string, NpcExperienceDef> item in NpcMgr.Instance.ExperienceMgr.m_mapcExperienceDefs)
		{
			NpcExperienceDef npcExperienceData = NpcMgr.Instance.ExperienceMgr.GetDef(item.Key);
			
			if (npcExperienceData.Hide > 0 && !_currNpcData.PropertyMgr.ExperienceList.Contains(npcExperienceData))
			{
				continue;
			}
			if (npcExperienceData.IsMod == 1)
			{
				continue;
			}
			
			UI_BntExperience item2 = _reincarnationGenerate.m_n92.m_n143.m_n149.AddItemFromPool() as UI_BntExperience;
			item2.onRightClick.Clear();
			item2.title = npcExperienceData.DisplayName;
			item2.data = npcExperienceData.Name;
			// Mode 1 marks experiences that cost points (Point of 0 or more), mode 2 those that
			// give points back. The cost is shown green when negative and red otherwise.
			item2.m_Mode.selectedIndex = ((npcExperienceData.Point >= 0) ? 1 : 2);
			item2.m_n25.text = string.Format("{0}", npcExperienceData.Point);
			item2.m_n25.color = (((npcExperienceData.Point < 0)) ? Color.green : Color.red);
			item2.m_n48.visible = (npcExperienceData.Recommend > 0);
			
			
			item2.onRollOver.Add(OnExpBntTouchBegin);
			item2.onRollOut.Add(OnExpBntTouchEnd);
			
			string descfrm = GameDefine.GetFixedStory(_currNpcData,npcExperienceData.Desc);
			// Lists the display names of mutually exclusive experiences in the tooltip.
			if (npcExperienceData.Mutex != null)
			{
				descfrm = descfrm + TFMgr.Get("\n\n[color=#9e6404]不能共存：[/color]");
				foreach (var v in npcExperienceData.Mutex) {
					NpcExperienceDef npd = NpcMgr.Instance.ExperienceMgr.GetDef(v);
					descfrm = descfrm + "\n" + npd.DisplayName;
				}
			}
			if (npcExperienceData.Recommend > 0)
			{
				descfrm = TFMgr.Get("[新手推荐]\n") + descfrm;
			}
			item2.tooltips = descfrm;
			// Held experiences start selected and add their points to EPoint.
			if (_currNpcData.PropertyMgr.ExperienceList.Contains(npcExperienceData))
			{
				EPoint = EPoint + npcExperienceData.Point;
				item2.selected = true;
			}
		}
		
		UpdateExperienceState();
	}
	
	private void OnExpBntTouchBegin(EventContext context)
	{
		// On hover, lights every button in the same Group as the hovered one; experiences without
		// a group do nothing.
		UI_BntExperience exp = context.sender as UI_BntExperience;
		NpcExperienceDef def = NpcMgr.Instance.ExperienceMgr.GetDef(exp.data.ToString());
		if (string.IsNullOrEmpty(def.Group))
		{
			return;
		}
		foreach (UI_BntExperience item in _reincarnationGenerate.m_n92.m_n143.m_n149.GetChildren())
		{
			NpcExperienceDef def2 = NpcMgr.Instance.ExperienceMgr.GetDef(item.data.ToString());
			if (def2.Group == def.Group)
			{
				item.m_Light.selectedIndex = 1;
			}
		}
	}

	private void OnExpBntTouchEnd(EventContext context)
	{
		// Clears the group highlight set by OnExpBntTouchBegin.
		UI_BntExperience exp = context.sender as UI_BntExperience;
		NpcExperienceDef def = NpcMgr.Instance.ExperienceMgr.GetDef(exp.data.ToString());
		if (string.IsNullOrEmpty(def.Group))
		{
			return;
		}
		foreach (UI_BntExperience item in _reincarnationGenerate.m_n92.m_n143.m_n149.GetChildren())
		{
			NpcExperienceDef def2 = NpcMgr.Instance.ExperienceMgr.GetDef(item.data.ToString());
			if (def2.Group == def.Group)
			{
				item.m_Light.selectedIndex = 0;
			}
		}
	}
	
	private void UpdateExperienceState()
	{
		// An entry is greyed when the Npc can't take it and doesn't hold it, when it costs more
		// than the remaining budget, or when removing a held negative entry would need more than
		// the remaining budget. With a budget of 5 and EPoint 4, a Point 3 entry can't be added,
		// and a held Point -2 entry can't be removed.
		int maxExpPoint = GetMaxExpPoint();
		for (int i = 0; i < _reincarnationGenerate.m_n92.m_n143.m_n149.numItems; i++)
		{
			UI_BntExperience experience = _reincarnationGenerate.m_n92.m_n143.m_n149.GetChildAt(i) as UI_BntExperience;
			string expName = experience.data.ToString();
			NpcExperienceDef def = NpcMgr.Instance.ExperienceMgr.GetDef(expName);
			experience.grayed = false;
			if (!_currNpcData.PropertyMgr.CheckExperienceVaild(def.Name) && !_currNpcData.PropertyMgr.ExperienceList.Contains(def))
			{
				experience.grayed = true;
			}else {
				experience.grayed = false;
			}
			
			if (!experience.grayed && def.Point > 0 && def.Point > maxExpPoint - EPoint && !_currNpcData.PropertyMgr.ExperienceList.Contains(def))
			{
				experience.grayed = true;
			}
			if (!experience.grayed && def.Point < 0 && -def.Point > maxExpPoint - EPoint && _currNpcData.PropertyMgr.ExperienceList.Contains(def))
			{
				experience.grayed = true;
			}
		}
		// Shows the remaining budget, maxExpPoint - EPoint.
		_reincarnationGenerate.m_n92.m_n143.m_n147.text = (maxExpPoint - EPoint).ToString();
		// Rewrites the record's experience names from the Npc, so after each state update the
		// record matches what the Npc holds.
		_currReincarnateData.Experiences.Clear();
		foreach (var item in _currNpcData.PropertyMgr.ExperienceList)
		{
			_currReincarnateData.Experiences.Add(item.Name);
		}
	}
	
	private void OnExperienceClickItem(EventContext context)
	{
		// The button has already toggled when this runs, so a click on a greyed entry is undone by
		// flipping it back.
		UI_BntExperience comp = context.data as UI_BntExperience;
		if (comp.grayed)
		{
			comp.selected = !comp.selected;
			return;
		}
		NpcExperienceDef def = NpcMgr.Instance.ExperienceMgr.GetDef(comp.data.ToString());
		// Selecting adds the experience and its points; deselecting removes both. The greyed
		// states are then recomputed against the new total.
		if (comp.selected)
		{
			_currNpcData.PropertyMgr.AddExperience(comp.data.ToString());
			EPoint += def.Point;
		}
		else
		{
			_currNpcData.PropertyMgr.RemoveExperience(comp.data.ToString());
			EPoint -= def.Point;
		}
		IsModify = true;
		UpdateExperienceState();
	}
	
	private int GetMaxExpPoint()
	{
		// Budget is 5 plus the Npc's LeadExperienceAddtion property; a property value of 2 gives 7
		// points.
		return 5 + (int)_currNpcData.GetProperty("LeadExperienceAddtion");
	}
	
	
	
	
	/// <summary>
	/// 关闭
	/// </summary>
	public void Close()
	{
		// Discards unsaved records and the selection and returns to customstate 0. _sort is kept
		// until the next Open from the main menu.
		_noSaveData.Clear();
		_SelectData.Clear();
		_mainCustom.m_customstate.selectedIndex = 0;
		_currNpcData = null;
		_currReincarnateData = null;
	}
	
	/// <summary>
	/// 刷新NPC显示外观
	/// </summary>
	private void RefreshNPCViwe()
	{
		// The loading indicator stays up until OnRenderFinished hides it.
		_reincarnationGenerate.m_loading.visible = true;
		// The NpcShow prefab is instantiated once, its camera is pointed at NpcViewTex (the
		// texture shown in Init), and OnRenderFinished is subscribed.
		if (_ModView == null)
		{
			GameObject prefab = UnityEngine.Object.Instantiate(Resources.Load("NpcShow")) as GameObject;
		        
			prefab.transform.localPosition = Vector3.zero;
			prefab.transform.localScale = Vector3.one;
			          
			Camera camera = prefab.GetComponentInChildren<Camera>();
			
			//渲染到预置texture上
			camera.targetTexture = RenderPool.Instance.NpcViewTex;
			
			_ModView = prefab.AddComponent<NpcView>();
			_ModView.OnRenderFinished += OnRenderFinished;
			_ModView.JustShow = true;
			_ModView.RotHandle = _ModView.transform;
			_ModView.ShadowHandle = _ModView.transform;
		}
		// The model is hidden while the new Npc is assigned and flagged for rebuilding;
		// OnRenderFinished makes it visible again.
		_ModView.SetVisable(false);
		
		_ModView.transform.localScale = Vector3.one * _currNpcData.Scale;

		_ModView.npc = _currNpcData;
		_ModView.SetLayer(0);
		_ModView.needUpdateMod = true;
	}
	
	private void OnRenderFinished()
	{
		// Plays the idle animation, sets the animator float IsF to 1 for a logically female Npc
		// and 0 otherwise, and resets skin material colours to white.
		_ModView.SetVisable(true);
		
		int isf = _ModView.npc.GetLogicSex() == g_emNpcSex.Female ? 1:0;
		
		_ModView.DoPlayAnimation("Idle");
		_ModView.SetAniFloat("IsF", isf);
		_ModView.ForeachSkinRenders(r => {
		                            	r.sharedMaterial.color = Color.white;
		                            });
		
		_reincarnationGenerate.m_loading.visible = false;
	}
	
	/// <summary>
	/// 显示技能面板
	/// </summary>
	private void RefreshSkill()
	{
		// Adds one bar per entry of skills, in that order. Disciples get the four work skills in
		// WorkNotHave hidden.
		_reincarnationGenerate.m_n92.m_n11.RemoveChildrenToPool();
		
		float[] avg = new float[3];
		for (int i1 = 0; i1 < skills.Length; i1++)
		{
			g_emNpcSkillType index = skills[i1];
			UI_SkillProgressBarDouble const_Evaluate = _reincarnationGenerate.m_n92.m_n11.AddItemFromPool() as UI_SkillProgressBarDouble;
			
			if (_currNpcData.Rank == g_emNpcRank.Disciple && WorkNotHave.Contains(index)) {
				const_Evaluate.visible = false;
			}else {
				const_Evaluate.visible = true;
				
				Vector2 sk = _currNpcData.PropertyMgr.SkillData.GetSkillEvaluate(index);
				NpcSkillData.NpcSkillUnit skill = _currNpcData.PropertyMgr.SkillData.GetSkill(index);
				// A skill with no data keeps its visible bar unfilled and adds nothing to the
				// group sums.
				if (skill == null) {
					continue;
				}
				// Skill positions 0-3, 4-7 and 8-11 add their evaluations into avg[0], avg[1] and
				// avg[2]; these are sums, not averages.
				avg[(int)(i1 / 4)] += sk.y;
				
				// Both bars use a scale of 50; the second bar shows the level as a 0-1 fraction
				// clamped at the ends.
				const_Evaluate.max = 50;
				const_Evaluate.value = sk.y;
				
				const_Evaluate.m_bar2.scaleX = Mathf.Clamp(sk.x / 50, 0, 1);
				
				string str = string.Format("SkillAbility_{0}", index);
				const_Evaluate.SetTooltip(GetTip, index);
				const_Evaluate.m_level.text = string.Format("{0:N0}", sk.x);
				const_Evaluate.m_text.text = GameDefine.GetSkillName(index, _currNpcData.Rank == g_emNpcRank.Disciple);
				const_Evaluate.m_Love.SetSelectedIndex(skill.Love);
				const_Evaluate.m_icon.url = GameDefine.GetSkillIcon(index);
				const_Evaluate.m_Ban.SetSelectedIndex(skill.Ban ? 1 : 0);
				
				if (GNpcSkillMaxScore != null)
				{
					const_Evaluate.m_G.selectedIndex = 1;
					const_Evaluate.m_globle.value = GNpcSkillMaxScore[index];
				}else {
					const_Evaluate.m_G.selectedIndex = 0;
				}
				
				// Banned skills show no preference, a zero value and "-" as level.
				if (skill.Ban) {
					const_Evaluate.m_Love.SetSelectedIndex(0);
					const_Evaluate.value = 0;
					const_Evaluate.m_level.text = "-";
				}
			}
			
		}
		
		//更新 体质显示
		_reincarnationGenerate.m_n92.m_Gl0.m_Level.selectedIndex = 0;
		_reincarnationGenerate.m_n92.m_Gl1.m_Level.selectedIndex = 0;
		_reincarnationGenerate.m_n92.m_Gl2.m_Level.selectedIndex = 0;
		// Highlights only the group whose sum is strictly greater than both others. Sums of 30, 30
		// and 10 highlight none.
		if (avg [0] > avg [1] && avg [0] > avg [2]) {
			_reincarnationGenerate.m_n92.m_Gl0.m_Level.selectedIndex = 1;
		}else if (avg [1] > avg [0] && avg [1] > avg [2]) {
			_reincarnationGenerate.m_n92.m_Gl1.m_Level.selectedIndex = 1;
		} else if (avg [2] > avg [0] && avg [2] > avg [1]) {
			_reincarnationGenerate.m_n92.m_Gl2.m_Level.selectedIndex = 1;
		}
		
		//不可以的工作
		bool isBanJob = false;
		_reincarnationGenerate.m_n92.m_n45.RemoveChildrenToPool();
		// Lists each banned work kind with a value above 0; the "can't do" header is shown only
		// when at least one exists.
		foreach (var each in _currNpcData.PropertyMgr.BanJobMap)
		{
			if (each.Value <= 0)
			{
				continue;
			}
			isBanJob = true;
			UI_NpcInfoListItem btn = _reincarnationGenerate.m_n92.m_n45.AddItemFromPool() as UI_NpcInfoListItem;
			g_emBehaviourWorkKind workType = each.Key;
			btn.title = GameDefine.GetWorkName(workType);
			btn.tooltips = string.Empty;
		}
		_reincarnationGenerate.m_n92.m_CantDo.visible = isBanJob;
	}
	
	private string GetTip(GObject gobj, object obj)
	{
		// Tooltip callback registered by SetTooltip; obj is the skill type passed there.
		if (_currNpcData == null)
			return null;
		
		g_emNpcSkillType index = (g_emNpcSkillType)obj;
		String value = GameDefine.GetSkillDesc(index, _currNpcData);
		
		return value;
	}
	
	#endregion
	/// <summary>
	/// With select, every ticked record is validated and saved; without it, only the current
	/// record. Any failed name or description check stops before anything is written.
	/// </summary>
	IEnumerator Creat(bool select = true)
	{
		saveErr.Clear();
		descNull.Clear();
		if (select)
		{
			if (_SelectData.Count == 0)
			{
				Wnd_Message.Show(TFMgr.Get("未选择需要保存的内容"), Wnd_Message.WindowTypes.Notice);
				yield break;
			}
			foreach (var item in _SelectData) {
				XiaWorld.ReincarnateData reincarnate = NpcMgr.Instance.GetReincarnateDataByName(item.LastName+item.FristName, item.Sex);
				if (reincarnate != null && reincarnate.ID != item.ID) {
					saveErr.Add(item.LastName+item.FristName+ " " +(item.Sex == g_emNpcSex.Female ? "女" : "男"));
				}
				
				if (string.IsNullOrEmpty(item.Desc)) {
					descNull.Add(item.LastName+item.FristName+ " " +(item.Sex == g_emNpcSex.Female ? "女" : "男"));
				}
			}
			if (saveErr.Count > 0) {
				string saveErrText = string.Empty;
				foreach (var item in saveErr) {
					if (saveErrText == string.Empty) {
						saveErrText += item;
					}else {
						saveErrText += " , " + item;
					}
				}
				Wnd_Message.Show(string.Format(TFMgr.Get("轮回者：{0} \n相同性别名字的轮回者已存在，无法保存"), saveErrText), Wnd_Message.WindowTypes.Notice);
				yield break;
			}
			
			if (descNull.Count > 0) {
				string descNullText = string.Empty;
				foreach (var item in descNull) {
					if (descNullText == string.Empty) {
						descNullText += item;
					}else {
						descNullText += " , " + item;
					}
				}
				Wnd_Message.Show(string.Format(TFMgr.Get("轮回者：{0} \n缺少描述，无法保存"), descNullText), Wnd_Message.WindowTypes.Notice);
				yield break;
			}
			
			// Only ticked records with an unsaved entry are written; ticked records already saved
			// and unchanged are skipped.
			foreach (var item in _SelectData) {
				if (_noSaveData.ContainsKey(item.ID)) {
					yield return GameMain.Instance.StartCoroutine(DoCreat(_noSaveData[item.ID]));
				}
			}
			_SelectData.Clear();
		}else
		{
			if (_currReincarnateData == null)
				yield break;
			XiaWorld.ReincarnateData reincarnate = NpcMgr.Instance.GetReincarnateDataByName(_currReincarnateData.LastName+_currReincarnateData.FristName, _currReincarnateData.Sex);
			if (reincarnate != null && reincarnate.ID != _currReincarnateData.ID) {
				Wnd_Message.Show(string.Format(TFMgr.Get("轮回者：{0} \n相同性别名字的轮回者已存在，无法保存"), _currReincarnateData.LastName+reincarnate.FristName + " "  +(_currReincarnateData.Sex == g_emNpcSex.Female ? "女" : "男")), Wnd_Message.WindowTypes.Notice);
				yield break;
			}
			
			if (string.IsNullOrEmpty(_currReincarnateData.Desc)) {
				Wnd_Message.Show(string.Format(TFMgr.Get("轮回者：{0} \n缺少描述，无法保存"), _currReincarnateData.LastName+_currReincarnateData.FristName + " "  +(_currReincarnateData.Sex == g_emNpcSex.Female ? "女" : "男")), Wnd_Message.WindowTypes.Notice);
				yield break;
			}
			// The current record is written only if it has unsaved changes.
			if (_noSaveData.ContainsKey(_currReincarnateData.ID)) {
				yield return GameMain.Instance.StartCoroutine(DoCreat(_noSaveData[_currReincarnateData.ID]));
			}
		}
		// The success notice and the description rebuild run even when nothing needed writing.
		Wnd_Message wnd = Wnd_Message.Show(string.Format(TFMgr.Get("保存成功")), Wnd_Message.WindowTypes.Notice);
		CreatEnd();
		RefreshReincarnateList();
		
	}
	
	public void CreatEnd()
	{
		// Describes every saved record with FormatContent and registers the local save folder
		// under a fixed id with this listing.
		string txt = "[align=center]\r\n";
		var backs = NpcMgr.Instance.GetCreatReincarnatesValues();
		foreach (var item in backs) {
			txt += FormatContent(item.Value);
		}
		txt += "[/align]";
		Wnd_CustomEditorMgr.UploadModData(1000000, modpath, new List<string> { WorkShopTag.OtherWorld.ToString(), WorkShopTag.Reincarnation.ToString()}, TFMgr.Get("自制轮回者"), txt);
	}
	
	public static string FormatContent(ReincarnateData rdata)
	{
		// Builds one <NpcInfo ...> tag by regenerating the Npc from the record's seed. Gender is
		// the sex value minus 1, and Desc must be non-null for the Replace call.
		List<string> names = new List<string>();
		string content = string.Empty;
		string s = "<NpcInfo";
		
			Npc currNpcData = NpcRandomMechine.RandomNpc("Human", rdata.Sex, rdata.Seed, null, rdata.LastName, rdata.FristName,true, 0, rdata);
			s += string.Format("  Name = \"{0}\"  ", rdata.LastName + rdata.FristName);
			s += string.Format("  Age = \"{0}\"  ", rdata.Age);
			s += string.Format("  Gender = \"{0}\"  ", (int)(rdata.Sex)-1);
			s += string.Format("  Desc = \"{0}\"  ", rdata.Desc.Replace("\\n", "\n"));
			content = string.Empty;
			
			// Property holds the five base values joined by commas, followed by the potential to
			// two decimals, for example "6,7,5,8,4,3.25".
			for (int i = 0; i < 5; i++) {
				float num2 = currNpcData.PropertyMgr.BaseData.GetValue((g_emNpcBasePropertyType)i, null);
			
				if (string.IsNullOrEmpty(content)) {
					content = string.Format("  Property = \"{0}", num2);
				}else {
					content += string.Format(",{0}", num2);
				}
			}
		
			content += string.Format(",{0:F2}", currNpcData.PropertyMgr.Practice.Potential);
			content += "\"";
			s += content;
			
			content = string.Empty;
		
			// Skill holds "level,preference" per skill in the skills order, separated by "|", with
			// preference -1 for a banned skill.
			for (int i = 0; i < skills.Length; i++) {
				g_emNpcSkillType index = skills[i];
				NpcSkillData.NpcSkillUnit skill = currNpcData.PropertyMgr.SkillData.GetSkill(index);
				if (string.IsNullOrEmpty(content)) {
					content = string.Format("  Skill = \"{0},{1}", skill.Level, (skill.Ban ? -1 : skill.Love));
				}else {
					content += string.Format("|{0},{1}", skill.Level, (skill.Ban ? -1 : skill.Love));
				}
			}
		
			content += "\"";
			s += content;
		
			content = "  Story = \"";
			// Story joins the names of filled slots with "|". An empty first slot makes the text
			// start with "|".
			NpcBackstoryData storyData = currNpcData.PropertyMgr.BackStory[0];
			if (storyData != null) {
				content += string.Format("{0}", storyData.Name);
			}
		
			storyData = currNpcData.PropertyMgr.BackStory[1];
			if (storyData != null) {
				content += string.Format("|{0}", storyData.Name);
			}
		
			storyData = currNpcData.PropertyMgr.BackStory[2];
			if (storyData != null) {
				content += string.Format("|{0}", storyData.Name);
			}
			content += "\"";
			s += content;
			
			content = string.Empty;
			names.Clear();
			
			// Feature lists each display name once, even if several features share it.
			foreach (var item in currNpcData.PropertyMgr.FeatureList) {
				if (names.Contains(item.DisplayName))
					continue;
				
				if (string.IsNullOrEmpty(content)) {
					content = string.Format("  Feature = \"{0}", item.DisplayName);
				}else {
					content += string.Format("|{0}", item.DisplayName);
				}
				names.Add(item.DisplayName);
			}
			content += "\"";
			s += content;
			
			s += ">";
		
		return s;
	}

	
	/// <summary>
	/// 写入数据
	/// </summary>
	/// <param name="uploadReincarnate"></param>
	/// <param name="mpath"></param>
	/// <param name="needCreat"></param>
	/// <returns></returns>
	IEnumerator DoCreat(ReincarnateData uploadReincarnate = null, string mpath = null, bool needCreat = true)
	{
		// Writes the given record, or the current one when none is given.
		ReincarnateData rdata;
		if (uploadReincarnate != null)
		{
			rdata = uploadReincarnate;
		}else {
			rdata = _currReincarnateData;
		}
		
		// The progress message is closed at the end or when needCreat is false, and replaced by an
		// error text when a write fails.
		Wnd_Message wnd = Wnd_Message.Show(string.Format(TFMgr.Get("轮回者 {0} 数据写入中..."),  rdata.LastName+rdata.FristName), Wnd_Message.WindowTypes.NoWnd);
		
		yield return new WaitForSeconds(0.2f);
		// Each file holds two header rows, column names and their descriptions, and one
		// tab-separated data row. IsHide is written as 0.
		string content = "ID\tIsHide\tLastName\tFristName\tDesc\tSex\tAge\tBodyType\tHair\tBeard\tClothesStuff\tBodyColor\tBackStory1\tBackStory2\tBackStory3\tFeature1\tFeature2\tFeature3\tExperience1\tExperience2\tExperience3\tExperience4\tRelation1\tRelation2\tRelation3\tSeed\tIsCreat\n";
		content += "ID\t是否隐藏1 不参与随机但参与创建\n2 不参与随机也不参与创建\t姓\t名\t轮回者来源\t性别(1男2女)\t年龄\t身体类型(1正常2壮3胖)\t头发ID\t胡须ID\t衣服主材料\t肤色(正常0白1黑2黄3)\t背景故事1\t背景故事2\t背景故事3\t附加特性1\t附加特性2\t附加特性3\t经历1\t经历2\t经历3\t经历4\t关系1(ID|NAME)\t关系2(ID|NAME)\t关系3(ID|NAME)\t创建方式\n";
		
		content+=rdata.ID+"\t";
		content+="0"+"\t";
		content+=rdata.LastName+"\t";
		content+=rdata.FristName+"\t";
		
		// Real line breaks in Desc are stored as literal backslash-n, the reverse of what the
		// description editor does.
		content += rdata.Desc.Replace("\n", @"\n")+"\t";
		
		content+=(int)rdata.Sex+"\t";
		content+=rdata.Age+"\t";
		content+=(int)rdata.BodyType+"\t";
		content+=rdata.Hair+"\t";
		content+=rdata.Beard+"\t";
		content+=rdata.ClothesStuff+"\t";
		content+=rdata.BodyColor+"\t";
		// A backstory ID of 0 is written as an empty column.
		content+=(rdata.BackStory1 != 0 ? (""+rdata.BackStory1) : null)+"\t";
		content+=(rdata.BackStory2 != 0 ? (""+rdata.BackStory2) : null)+"\t";
		content+=(rdata.BackStory3 != 0 ? (""+rdata.BackStory3) : null)+"\t";
		// Only the first three features and first four experiences fit the columns; further
		// entries are not written.
		content+=(rdata.Features.Count >=1 ? rdata.Features[0] : null)+"\t";
		content+=(rdata.Features.Count >=2 ? rdata.Features[1] : null)+"\t";
		content+=(rdata.Features.Count >=3 ? rdata.Features[2] : null)+"\t";
		content+=(rdata.Experiences.Count >=1 ? rdata.Experiences[0] : null)+"\t";
		content+=(rdata.Experiences.Count >= 2 ? rdata.Experiences[1] : null)+"\t";
		content+=(rdata.Experiences.Count >= 3 ? rdata.Experiences[2] : null)+"\t";
		content+=(rdata.Experiences.Count >= 4 ? rdata.Experiences[3] : null)+"\t";
		// Relations are read by dictionary keys 0, 1 and 2, when the count allows.
		content+=(rdata.Relations.Count >=1 ? rdata.Relations[0] : null)+"\t";
		content+=(rdata.Relations.Count >=2 ? rdata.Relations[1] : null)+"\t";
		content+=(rdata.Relations.Count >=3 ? rdata.Relations[2] : null)+"\t";
		// The row ends after Seed with a trailing tab; the IsCreat column is filled only in the
		// local copy below.
		content+=rdata.Seed+"\t";
		
		string r = string.Empty;
		// With mpath, used for upload staging, the row is written without an IsCreat value.
		// FileTools.Write returns a non-empty error text on failure, which ends the coroutine.
		if (!string.IsNullOrEmpty(mpath)) {
			r = FileTools.Write(content, mpath+"/Settings/NPC/Reincarnate/", rdata.ID.ToString()+".txt");
			if (!string.IsNullOrEmpty(r)) {
				wnd.UpdateShow("Save Fail:"+r);
				yield break;
			}
			
			//保存背景故事
			NpcBackstoryData ndata = null;
			
			// Custom backstories (IsCreat not 0) referenced by the record are written beside it
			// into the same folder.
			if (rdata.BackStory1 != 0) {
				ndata = NpcMgr.Instance.GetStory(rdata.BackStory1);
				if (ndata != null && ndata.IsCreat != 0)
					yield return BackStoriesMgr.Instance.DoCreat(ndata, mpath);
			}
			if (rdata.BackStory2 != 0) {
				ndata = NpcMgr.Instance.GetStory(rdata.BackStory2);
				if (ndata != null && ndata.IsCreat != 0)
					yield return BackStoriesMgr.Instance.DoCreat(ndata, mpath);
			}
			if (rdata.BackStory3 != 0) {
				ndata = NpcMgr.Instance.GetStory(rdata.BackStory3);
				if (ndata != null && ndata.IsCreat != 0)
					yield return BackStoriesMgr.Instance.DoCreat(ndata, mpath);
			}
		}
		
		// With needCreat false, the staging copy is the only output.
		if (!needCreat)
		{
			wnd.Close();
			yield break;
		}
		
		// Appending 1 fills the IsCreat column in the local copy.
		r = FileTools.Write(content+1, modpath+"/Settings/NPC/Reincarnate/", rdata.ID.ToString()+".txt");
		if (!string.IsNullOrEmpty(r)) {
			wnd.UpdateShow("Save Fail:"+r);
			yield break;
		}
		
		// The record is flagged as created, a copy is registered with NpcMgr, and the unsaved
		// entry is dropped, so the list loses its asterisk.
		rdata.IsCreat = 1;
		
		NpcMgr.Instance.AddReincarnateData(GetReincarnateCopy(rdata));
		
		if (_noSaveData != null)
			_noSaveData.Remove(rdata.ID);
		
		
		//保存背景故事
		NpcBackstoryData storyData = null;
		// Custom backstories are saved to the local folder as well.
		if (rdata.BackStory1 != 0) {
			storyData = NpcMgr.Instance.GetStory(rdata.BackStory1);
			if (storyData != null && storyData.IsCreat != 0)
				yield return BackStoriesMgr.Instance.DoCreat(storyData);
		}
		if (rdata.BackStory2 != 0) {
			storyData = NpcMgr.Instance.GetStory(rdata.BackStory2);
			if (storyData != null && storyData.IsCreat != 0)
				yield return BackStoriesMgr.Instance.DoCreat(storyData);
		}
		if (rdata.BackStory3 != 0) {
			storyData = NpcMgr.Instance.GetStory(rdata.BackStory3);
			if (storyData != null && storyData.IsCreat != 0)
				yield return BackStoriesMgr.Instance.DoCreat(storyData);
		}
		
		wnd.Close();
	}
	
	/// <summary>
	/// 退出清除所有物体
	/// </summary>
	public void Quit()
	{
		// Destroys the preview model and drops the singleton, so the next Instance access creates
		// a new manager and runs Init again.
		if (_ModView != null)
			UnityEngine.Object.Destroy(_ModView.gameObject);
		instance = null;
	}
}
