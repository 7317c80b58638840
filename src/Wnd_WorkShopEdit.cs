/*
 * Edits a local mod's metadata before a workshop upload, through one shared window instance.
 * ReadyUpLoadMod keeps a clone of the mod data alongside the live object and shows the window, and
 * OnShown fills the fields and tag list from the live object. The last tag item opens a checkbox
 * panel whose choices EditTags writes back into the live object. UpLoadMod checks the fields,
 * writes them into the object and starts a coroutine whose callback, _Back, either restores the
 * clone and the old preview image or re-registers the edited mod.
 */
using XiaWorld;
using XiaWorld.UI.InGame;
using FairyGUI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

public class Wnd_WorkShopEdit : Window
{

	private UI_EditModInfoWindow EditModInfoWindow;
	private ModsMgr.ModData currWorkShopInfo;
	/// <summary>
	/// Clone taken before any edits, so _Back can restore the mod when the upload fails.
	/// </summary>
	private ModsMgr.ModData oldWorkShopInfo;
	/// <summary>
	/// Path of a temporary copy of the mod's Preview.png, made in SetPreview; deleted and cleared
	/// on cancel and after every upload callback.
	/// </summary>
	private string oldPreview;
	/// <summary>
	/// Created on first access to Instance.
	/// </summary>
	private static Wnd_WorkShopEdit instance;



	public Wnd_WorkShopEdit()
	{

	}

	public static Wnd_WorkShopEdit Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new Wnd_WorkShopEdit();
			}
			return instance;
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		EditModInfoWindow = UIPackage.CreateObject("InGame","EditModInfoWindow") as UI_EditModInfoWindow;
		contentPane = EditModInfoWindow;
		// The upload button passes the live object, so UpLoadMod edits it in place.
		EditModInfoWindow.m_n136.onClick.Add(() =>
		{
			UpLoadMod(currWorkShopInfo);
		});
		// Cancel discards the temporary preview copy and closes the window.
		EditModInfoWindow.m_n161.onClick.Add(() =>
		{
			FileTools.DeleFile(oldPreview);
			oldPreview = string.Empty;
			Hide();
		});
		EditModInfoWindow.m_n166.onClick.Add(SetPreview);
		// Confirming the tag panel switches the window back to controller state 0 and applies the
		// checkbox choices.
		EditModInfoWindow.m_n179.onClick.Add(() =>
		{
			EditModInfoWindow.GetController("c1").selectedIndex = 0;
			EditTags();
		});
		modal = true;
	}

	public void ReadyUpLoadMod(ModsMgr.ModData modData)
	{
		oldWorkShopInfo = ModsMgr.ModData.GetWorkShopInfoClone(modData);
		currWorkShopInfo = modData;
		Show();



	}


	/// <summary>
	/// 显示创意工坊的内容信息
	/// </summary>
	protected override void OnShown(params object[] objs)
	{
		base.OnShown(objs);
		ResettingTags();
		// Desc must not be null here, or IndexOf throws.
		string oldStr = currWorkShopInfo.Desc;
		// Skips the section header added on upload, using the length of the translated header
		// plus its line break.
		int index = oldStr.IndexOf(TFMgr.Get("[简介]"));
		string ShowStr = string.Empty;
		if (index != -1)
		{
			// Anything before the header, such as the author block UpLoadMod adds, is dropped: for
			// Desc "A\r\n[H]\r\nBody", where [H] is the translated header, only "Body" is shown.
			index = index + TFMgr.Get("[简介]\r\n").Length;
			ShowStr = oldStr.Substring(index, oldStr.Length - index);
		}
		else
		{
			ShowStr = oldStr;
		}
		EditModInfoWindow.m_title.m_title.text = GameUlt.GetNewWord(currWorkShopInfo.DisplayName);
		EditModInfoWindow.m_author.m_title.text = currWorkShopInfo.Author;
		// Suggests the next version: a stored 0 shows 1, and a stored 1.2 shows about 1.3.
		EditModInfoWindow.m_version.m_title.text = (currWorkShopInfo.Version == 0 ? 1 : currWorkShopInfo.Version + 0.1f).ToString();
		EditModInfoWindow.m_gameVersion.m_title.text = GameWatch.AppVersion.ToString();
		EditModInfoWindow.m_desc.m_title.text = GameUlt.GetNewWord(ShowStr);
		EditModInfoWindow.m_increasedDesc.m_title.text = GameUlt.GetNewWord(currWorkShopInfo.IncreasedDesc);
		// The preview is read from the mod folder, with backslashes turned into slashes for the
		// file URL.
		EditModInfoWindow.m_preview.url = ("file://" + currWorkShopInfo.Path + "\\Preview.png").Replace("\\", "/");
	}

	/// <summary>
	/// Rebuilds the tag list from a copy of Tags, then appends an add button whose data holds that
	/// copy for OpenTags.
	/// </summary>
	private void ResettingTags()
	{
		EditModInfoWindow.m_tags.RemoveChildrenToPool();
		List<string> newTags = null;
		if (currWorkShopInfo.Tags != null)
		{
			newTags = new List<string>(currWorkShopInfo.Tags);
		}
		else
		{
			newTags = new List<string>();
		}
		foreach (var item in newTags)
		{
			if (string.IsNullOrEmpty(item))
				continue;
			// This tag is added automatically on upload, so it is kept out of view.
			if (item == WorkShopTag.ExcludeRealmsHeaven.ToString())
				continue;
			UI_ModTag  tag = EditModInfoWindow.m_tags.AddItemFromPool() as UI_ModTag;
			tag.GetController("c1").selectedIndex = 0;
			tag.title = Wnd_WorkShopUIManager.GetTagStr(item);

		}
		UI_ModTag tag1 = EditModInfoWindow.m_tags.AddItemFromPool() as UI_ModTag;
		tag1.GetController("c1").selectedIndex = 1;
		tag1.data = newTags;
		tag1.tooltips = TFMgr.Get("添加新标签");
		tag1.onClick.Add(OpenTags);
	}

	private void OpenTags(EventContext context)
	{
		UI_ModTag tag = context.sender as UI_ModTag;
		EditModInfoWindow.GetController("c1").selectedIndex = 1;
		List<string> newTags = tag.data as List<string>;
		EditModInfoWindow.m_n174.RemoveChildrenToPool();
		// Offers enum values 1 to 11 as checkboxes, checked when the mod already has that tag;
		// each box stores its enum value so EditTags can turn it back into a string.
		for (var i = 1; i < 12; i++)
		{
			UI_ModTagSelect modTag = EditModInfoWindow.m_n174.AddItemFromPool() as UI_ModTagSelect;
			modTag.m_title.text = Wnd_WorkShopUIManager.GetTagStr(((WorkShopTag)i).ToString());
			modTag.m_n180.data = (WorkShopTag)i;
			modTag.m_n180.selected = newTags.Contains(((WorkShopTag)i).ToString());
		}
		// The Language tag is only offered in ST mode.
		if (GameWatch.Instance.gmod == GameWatch.GMode.ST)
		{
			UI_ModTagSelect modTag = EditModInfoWindow.m_n174.AddItemFromPool() as UI_ModTagSelect;
			modTag.m_title.text = Wnd_WorkShopUIManager.GetTagStr(WorkShopTag.Language.ToString());
			modTag.m_n180.data = WorkShopTag.Language;
			modTag.m_n180.selected = newTags.Contains(WorkShopTag.Language.ToString());
		}
	}


	/// <summary>
	/// Replaces Tags with exactly the checked values, so unchecking removes a tag and any tag not
	/// offered in the panel is dropped.
	/// </summary>
	private void EditTags()
	{
		List<string> newTags = new List<string>();
		for (var i = 0; i < EditModInfoWindow.m_n174.numChildren; i++)
		{
			UI_ModTagSelect modTag = EditModInfoWindow.m_n174.GetChildAt(i)as UI_ModTagSelect ;
			if (modTag.m_n180.selected)
			{
				newTags.Add(modTag.m_n180.data.ToString());
			}
		}
		currWorkShopInfo.Tags = new List<string>(newTags);
		ResettingTags();
	}

	public void UpLoadMod(ModsMgr.ModData uploadmod)
	{
		float outVersion;
		// The version field and the game-version field must both parse.
		if (!float.TryParse(EditModInfoWindow.m_version.m_title.text, out outVersion))
		{
			Wnd_Message.Show(TFMgr.Get("版本号请使用浮点数"), 1, null, true, null, 0, 0, string.Empty);
			return;
		}
		// outVersion now holds the required game version, which the next check compares against
		// the running game.
		if (!float.TryParse(EditModInfoWindow.m_gameVersion.m_title.text, out outVersion))
		{
			Wnd_Message.Show(TFMgr.Get("版本号请使用浮点数"), 1, null, true, null, 0, 0, string.Empty);
			return;
		}
		if (outVersion > GameWatch.AppVersion)
		{
			Wnd_Message.Show(TFMgr.Get("设置的所需游戏版本比当前游戏版本更高，请确认"), 1, null, true, null, 0, 0, string.Empty);
			return;
		}
		uploadmod.DisplayName = GameUlt.GetNewWord(EditModInfoWindow.m_title.m_title.text);
		uploadmod.Author = GameUlt.GetNewWord(EditModInfoWindow.m_author.m_title.text);
		// Parse gets the same text TryParse just accepted, so it does not fail here.
		uploadmod.Version = float.Parse(EditModInfoWindow.m_version.m_title.text);
		uploadmod.GameVersion = float.Parse(EditModInfoWindow.m_gameVersion.m_title.text);
		string desc = string.Empty;
		// The author block is added only in ST mode with Steam initialized, and goes before the
		// header that OnShown searches for.
		if (GameWatch.Instance.gmod == GameWatch.GMode.ST)
		{
			if (SteamManager.Initialized)
			{
				string name = Steamworks.SteamFriends.GetPersonaName();
				desc = TFMgr.Get("[作者]\r\n    ") + name + "\r\n";
			}
		}
		desc = desc + TFMgr.Get("[简介]\r\n");
		uploadmod.Desc = desc + GameUlt.GetNewWord(EditModInfoWindow.m_desc.m_title.text);
		uploadmod.IncreasedDesc = GameUlt.GetNewWord(EditModInfoWindow.m_increasedDesc.m_title.text);
		// The fields above are written before the checks below, so a rejected upload still leaves
		// the edited values on the object.
		uploadmod.Tags = uploadmod.Tags == null ? new List<string>() : uploadmod.Tags;
		// Needs either a Preview.png in the mod folder or a newly picked local image.
		if (!File.Exists((uploadmod.Path + "\\Preview.png").Replace("\\", "/")) && string.IsNullOrEmpty(uploadmod.PreviewLoacl))
		{
			Wnd_Message.Show(TFMgr.Get("不存在预览图！"), 1, null, true, null, 0, 0, string.Empty);
			return;
		}
		if (uploadmod.Tags.Count == 0)
		{
			Wnd_Message.Show(TFMgr.Get("请设定标签！"), 1, null, true, null, 0, 0, string.Empty);
			return;
		}
		// Added on every upload and hidden again by ResettingTags.
		if (!uploadmod.Tags.Contains(WorkShopTag.ExcludeRealmsHeaven.ToString()))
			uploadmod.Tags.Add(WorkShopTag.ExcludeRealmsHeaven.ToString());
		GameWatch.Instance.StartCoroutine(Wnd_WorkShopUIManager.DoUpLoadMod(uploadmod, _Back, true,false));
	}

	private void _Back(ModsMgr.ModData obj, bool suc)
	{

		// On failure the old image goes back into the mod folder if a backup exists, and the
		// clone, with its local preview path cleared, is passed to UpdateFile.
		if (!suc)
		{

			if (File.Exists(oldPreview))
			{
				FileTools.DeleFile(obj.Path + "/Preview.png");
				System.IO.File.Copy(oldPreview, obj.Path + "/Preview.png");
			}
			obj = oldWorkShopInfo;
			obj.PreviewLoacl = string.Empty;
			Wnd_WorkShopUIManager.UpdateFile(obj);
		}
		else
		{
			// On success the entry under the old hash is removed and the mod is added again under
			// its current hash.
			ModsMgr.Instance.AllMods.Remove(oldWorkShopInfo.Modhash);
			ModsMgr.Instance.AllMods.Add(obj.Modhash, obj);
		}
		// The backup is removed in both cases.
		FileTools.DeleFile(oldPreview);
		oldPreview = string.Empty;
		Wnd_WorkShopUIManager.Instance.CallBackSubscribedList(new Dictionary<ulong, ModsMgr.ModData>());
		Wnd_WorkShopUIManager.Instance.OpenModContent(obj);
		Hide();
		return;
	}

	private void SetPreview(EventContext context)
	{
		try
		{
			GLoader image = EditModInfoWindow.m_preview;
			OpenFileName ofn = new OpenFileName();
			// The structure is sized for the native open-file dialog; the 256 and 64 character
			// buffers receive the chosen path and title.
			ofn.structSize = Marshal.SizeOf(ofn);
			// The filter puts a null character between the description and the pattern list.
			ofn.filter = TFMgr.Get("图片(*.png;*.jpg)\0*.png;*.jpg");

			ofn.file = new string(new char[256]);
			ofn.maxFile = ofn.file.Length;
			ofn.fileTitle = new string(new char[64]);
			ofn.maxFileTitle = ofn.fileTitle.Length;

			ofn.initialDir = Application.streamingAssetsPath.Replace('/', '\\');
			ofn.title = TFMgr.Get("选择预览图");
			var OFN_FILEMUSTEXIST = 0x00001000; // 检查文件是否存在  
			var OFN_PATHMUSTEXIST = 0x00000800; // 检查路径是否存在  
			var OFN_ALLOWMULTISELECT = 0x00000200; // 多选  
			var OFN_EXPLORER = 0x00080000; // 新样式
			var OFN_NOCHANGEDIR = 0x00000008;
			ofn.flags = OFN_ALLOWMULTISELECT | OFN_EXPLORER | OFN_FILEMUSTEXIST | OFN_PATHMUSTEXIST | OFN_NOCHANGEDIR;
			// Copies the current preview before the dialog opens, so _Back can put it back if the
			// upload fails.
			oldPreview = GFileUtil.LocateFile("Mods") + "/__temporary.png";
			if (File.Exists(currWorkShopInfo.Path + "/Preview.png"))
			{
				if (File.Exists(oldPreview))
				{
					File.Delete(oldPreview);
				}
				File.Copy(currWorkShopInfo.Path + "/Preview.png", oldPreview);
			}
			if (SelectDialogForWindows.GetFileName(ofn))
			{
				// Only the loader URL and PreviewLoacl change here; Preview.png in the mod folder
				// is not touched.
				image.url = "file://" + ofn.file;
				currWorkShopInfo.PreviewLoacl = ofn.file;
			}
		}
		catch (Exception e)
		{
			// Any exception from the dialog or the file copy is logged, and the window stays open.
			KLog.Err(TFMgr.Get("请确认comdlg32.ocx是否丢失！_{0}"), e.Message);
		}
	}
}
