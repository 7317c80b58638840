/*
 * Runs a modal window for browsing, voting on and subscribing to online mods through Steamworks
 * (ST mode) or the rail API (WG mode), chosen by GameWatch.gmod. Sort, tag, type, search, page and
 * refresh controls all lead to LinkCloud. LinkCloud either sends a platform query or, in WG mode,
 * filters and pages a cached dictionary itself, then passes the results to GetBack. GetBack merges
 * them into the static mods dictionary, filters again and builds one row per mod for the current
 * page. Row checkboxes go through SubMod and DoSubMob, which run one download at a time via
 * StartDown and queue the rest in downlist; the platform's DownBack callback starts the next one.
 * OnUpdate polls progress and applies a 20-second stall timeout, and Close and OpenCustom ask for
 * confirmation while anything is still downloading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using Newtonsoft.Json;
using rail;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_OnlineContentUI : Window
{
	private static Wnd_OnlineContentUI instance;

	/// <summary>
	/// Created on first access and reused after that, so its fields (queue, tags, current page)
	/// persist across Hide/Show.
	/// </summary>
	public static Wnd_OnlineContentUI Instance
	{
		get
		{
			bool flag = instance == null;
			if (flag)
			{
				instance = new Wnd_OnlineContentUI();
			}
			return instance;
		}
	}

	/// <summary>
	/// The setter also writes the number into the page label, so assigning it before OnInit has
	/// built OnlineContent would fail.
	/// </summary>
	public int Pagenum
	{
		get
		{
			return pagenum;
		}
		set
		{
			pagenum = value;
			OnlineContent.m_pagenum.title = value.ToString();
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		OnlineContent = (UI_OnlineContent)UIPackage.CreateObject("InGame", "OnlineContent");
		base.contentPane = OnlineContent;
		// Confirm closes the window through Close, which checks for pending downloads first.
		OnlineContent.m_confirm.onClick.Add(new EventCallback1(Close));
		OnlineContent.m_make.onClick.Add(new EventCallback1(OpenCustom));
		OnlineContent.m_search.onClick.Add(new EventCallback0(Search));
		// The local and owned toggles re-query from page 1 with no search text. GetBack reads
		// their selected state to filter rows.
		OnlineContent.m_loacl.m_n180.onClick.Add(delegate()
		{
			LinkCloud(null, true);
		});
		OnlineContent.m_owned.m_n180.onClick.Add(delegate()
		{
			LinkCloud(null, true);
		});
		OnlineContent.m_sortorder.visible = true;
		// items are the visible labels and values are the keys "0", "1" and "2" that SortorChange,
		// LinkCloud and GetBack switch on.
		OnlineContent.m_sortorder.items = new string[] {
			TFMgr.Get("评价最好"),
			TFMgr.Get("订阅最多"),
			TFMgr.Get("最新上传")
		};
		OnlineContent.m_sortorder.values = new string[] {
			"0",
			"1",
			"2"
		};
		OnlineContent.m_sortorder.onChanged.Add(new EventCallback1(SortorChange));
		OnlineContent.m_uppage.onClick.Add(delegate()
		{
			bool flag2 = Pagenum > 1;
			if (flag2)
			{
				Pagenum--;
				LinkCloud(searchtxt, false);
			}
		});
		OnlineContent.m_downpage.onClick.Add(delegate()
		{
			// Paging forward is only allowed when the current page is full, which means pagemax
			// (12) rows were built into m_moddic. A page holding 7 rows blocks it.
			bool flag2 = m_moddic.Count >= pagemax;
			if (flag2)
			{
				Pagenum++;
				LinkCloud(searchtxt, false);
			}
		});
		OnlineContent.m_tagslist.RemoveChildrenToPool();
		// Adds a filter checkbox for each WorkShopTag value from 1 to 11. The numeric tag is
		// stored in data and cast back in TagsChange.
		for (int i = 1; i < 12; i++)
		{
			UI_ModTagSelect item = (UI_ModTagSelect)OnlineContent.m_tagslist.AddItemFromPool();
			item.title = Wnd_WorkShopUIManager.GetTagStr(((WorkShopTag)i).ToString());
			item.m_n180.data = i;
			item.m_n180.onClick.Add(new EventCallback1(TagsChange));
		}
		// The Language tag filter is only offered in ST mode.
		bool flag = GameWatch.Instance.gmod == GameWatch.GMode.ST;
		if (flag)
		{
			UI_ModTagSelect item2 = (UI_ModTagSelect)OnlineContent.m_tagslist.AddItemFromPool();
			item2.title = Wnd_WorkShopUIManager.GetTagStr(WorkShopTag.Language.ToString());
			item2.m_n180.data = WorkShopTag.Language;
			item2.m_n180.onClick.Add(new EventCallback1(TagsChange));
		}
		OnlineContent.m_refresh.onClick.Add(new EventCallback0(Refresh));
		// Opens the Steam overlay on the author's profile. This only happens in ST mode, and only
		// when the selected mod is known in mods.
		OnlineContent.m_modactor.onClick.Add(delegate()
		{
			bool flag2 = mods.ContainsKey(currmod) && GameWatch.Instance.gmod == GameWatch.GMode.ST;
			if (flag2)
			{
				SteamFriends.ActivateGameOverlayToUser("steamid", new CSteamID(mods[currmod].uAuthor));
			}
		});
		OnlineContent.m_good.onClick.Add(new EventCallback1(DoGoodVote));
		OnlineContent.m_bad.onClick.Add(new EventCallback1(DoBadVote));
		// Modal and centered. OnShown does the per-show reset and the first query.
		base.modal = true;
		base.Center();
	}

	/// <summary>
	/// Maps the sort key to both platforms' orderings. It also clears the search text and reloads
	/// from page 1, so changing the sort drops any active search. OnShown calls it on purpose to
	/// run the first query.
	/// </summary>
	private void SortorChange(EventContext context)
	{
		string value = OnlineContent.m_sortorder.value;
		string a = value;
		if (!(a == "0"))
		{
			if (!(a == "1"))
			{
				if (a == "2")
				{
					WGworkOrderBy = EnumRailSpaceWorkOrderBy.kRailSpaceWorkOrderByLastUpdateTime;
					STSortOrder = EUGCQuery.k_EUGCQuery_RankedByPublicationDate;
				}
			}
			else
			{
				WGworkOrderBy = EnumRailSpaceWorkOrderBy.kRailSpaceWorkOrderByDownloadCount;
				STSortOrder = EUGCQuery.k_EUGCQuery_RankedByTotalUniqueSubscriptions;
			}
		}
		else
		{
			WGworkOrderBy = EnumRailSpaceWorkOrderBy.kRailSpaceWorkOrderByScore;
			STSortOrder = EUGCQuery.k_EUGCQuery_RankedByVotesUp;
		}
		searchtxt = string.Empty;
		LinkCloud(null, true);
	}

	/// <summary>
	/// The buttons are flipped right away as a guess. VoteBack confirms or clears them once the
	/// platform answers.
	/// </summary>
	private void DoBadVote(EventContext context)
	{
		OnlineContent.m_good.selected = false;
		OnlineContent.m_bad.selected = true;
		bool flag = GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized;
		if (flag)
		{
			WeGameUserSpeceDown.Instance.AsyncVoteSpaceWork(currmod, false, new Action<bool, ulong, bool>(VoteBack));
		}
		bool flag2 = GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized;
		if (flag2)
		{
			SteamWorkShopDown.Instance.SetUserItemVote(currmod, false, new Action<bool, ulong, bool>(VoteBack));
		}
	}

	private void DoGoodVote(EventContext context)
	{
		OnlineContent.m_good.selected = true;
		OnlineContent.m_bad.selected = false;
		bool flag = GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized;
		if (flag)
		{
			WeGameUserSpeceDown.Instance.AsyncVoteSpaceWork(currmod, true, new Action<bool, ulong, bool>(VoteBack));
		}
		bool flag2 = GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized;
		if (flag2)
		{
			SteamWorkShopDown.Instance.SetUserItemVote(currmod, true, new Action<bool, ulong, bool>(VoteBack));
		}
	}

	/// <summary>
	/// MyVote uses 1 for a good vote, 2 for a bad vote and 0 for none. The buttons are only touched
	/// when the answer is for the mod still shown in the detail pane, because the user may have
	/// clicked another row meanwhile.
	/// </summary>
	private void VoteBack(bool suc, ulong id, bool good)
	{
		bool flag = suc;
		if (flag)
		{
			bool flag2 = mods.ContainsKey(id);
			if (flag2)
			{
				mods[id].MyVote = ((!good) ? 2 : 1);
			}
			bool flag3 = id == currmod;
			if (flag3)
			{
				OnlineContent.m_good.selected = good;
				OnlineContent.m_bad.selected = !good;
			}
		}
		else
		{
			// On failure the cached vote goes back to 0. ClickOnlineContent will then ask the
			// platform again the next time this mod is opened.
			Wnd_Message.Show(TFMgr.Get("投票失败！"), 1, null, true, null, 0, 0, string.Empty);
			bool flag4 = mods.ContainsKey(id);
			if (flag4)
			{
				mods[id].MyVote = 0;
			}
			bool flag5 = id == currmod;
			if (flag5)
			{
				OnlineContent.m_good.selected = false;
				OnlineContent.m_bad.selected = false;
			}
		}
	}

	/// <summary>
	/// The checkbox data carries a WorkShopTag (an int cast in OnInit, or the enum value for
	/// Language). Ticking adds the tag to Tags, unticking removes one occurrence, and the list is
	/// re-queried from page 1 with the search text cleared.
	/// </summary>
	private void TagsChange(EventContext context)
	{
		UI_ModCreatCheckbox ui_ModCreatCheckbox = (UI_ModCreatCheckbox)context.sender;
		bool selected = ui_ModCreatCheckbox.selected;
		if (selected)
		{
			Tags.Add((WorkShopTag)ui_ModCreatCheckbox.data);
		}
		else
		{
			Tags.Remove((WorkShopTag)ui_ModCreatCheckbox.data);
		}
		searchtxt = string.Empty;
		LinkCloud(null, true);
	}

	/// <summary>
	/// The page is reset to 1 before the input dialog opens. The entered text becomes searchtxt,
	/// which GetBack also uses to filter rows.
	/// </summary>
	private void Search()
	{
		Pagenum = 1;
		Wnd_Message.Show(string.Empty, 1, delegate(string rs)
		{
			searchtxt = rs;
			LinkCloud(rs, true);
		}, true, TFMgr.Get("搜索"), 1, 0, string.Empty);
	}

	/// <summary>
	/// Keeps the current page and search text, unlike the other triggers that pass init=true.
	/// </summary>
	private void Refresh()
	{
		LinkCloud(searchtxt, false);
	}

	/// <summary>
	/// Central query step. rs is the search text, and init=true resets to page 1. Every path ends
	/// in GetBack, either directly or through a platform callback.
	/// </summary>
	private void LinkCloud(string rs, bool init = true)
	{
		// In WG mode nothing is queried while a download runs: GetBack receives an empty
		// dictionary and rebuilds the list from what mods already holds.
		bool flag = GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized && isDownloading;
		if (flag)
		{
			GetBack(new Dictionary<ulong, ModsMgr.ModData>());
		}
		else
		{
			// Shows the loading indicator and blanks the detail pane so data from the previous
			// selection is not left beside the new list.
			OnlineContent.m_loading.visible = true;
			OnlineContent.m_modlist.RemoveChildrenToPool();
			OnlineContent.m_vote.visible = false;
			OnlineContent.m_modtitle.text = string.Empty;
			OnlineContent.m_modtypename.text = string.Empty;
			OnlineContent.m_modtype.text = string.Empty;
			OnlineContent.m_modsubname.text = string.Empty;
			OnlineContent.m_modsub.text = string.Empty;
			OnlineContent.m_modactorname.text = string.Empty;
			OnlineContent.m_modactor.title = string.Empty;
			OnlineContent.m_modvotename.text = string.Empty;
			OnlineContent.m_modvote.text = string.Empty;
			OnlineContent.m_modcontent.m_title.title = string.Empty;
			OnlineContent.m_modactor.m_down.text = string.Empty;
			// State 0 is online and state 1 is offline. When offline the method stops here and the
			// list stays empty.
			OnlineContent.m_state.selectedIndex = (GameWatch.Instance.Online ? 0 : 1);
			bool flag2 = !GameWatch.Instance.Online;
			if (!flag2)
			{
				bool flag3 = init;
				if (flag3)
				{
					Pagenum = 1;
				}
				List<string> list = new List<string>();
				using (List<WorkShopTag>.Enumerator enumerator = Tags.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						WorkShopTag workShopTag = enumerator.Current;
						list.Add(workShopTag.ToString());
					}
				}
				bool flag4 = GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized;
				if (flag4)
				{
					// The value passed depends on the page: with pagemax 12, page 3 gives 3*12/12
					// = 3. Any search text makes it 0.
					uint num = (!string.IsNullOrEmpty(rs)) ? 0U : ((uint)(pagenum * pagemax / 12));
					// Outside wanjietiangong mode, a second list holding only the OtherWorld tag
					// is passed to the query. In that mode it is null.
					List<string> tags2 = wanjietiangong ? null : new List<string>
					{
						WorkShopTag.OtherWorld.ToString()
					};
					// The owned toggle switches to the user's subscribed list sorted by vote
					// score. That query takes no search text or sort order.
					bool selected = OnlineContent.m_owned.m_n180.selected;
					if (selected)
					{
						SteamWorkShopDown.Instance.CreateQueryUserUGCRequest(new Action<Dictionary<ulong, ModsMgr.ModData>>(GetBack), num, list, tags2, EUserUGCListSortOrder.k_EUserUGCListSortOrder_VoteScoreDesc, EUserUGCList.k_EUserUGCList_Subscribed);
					}
					else
					{
						SteamWorkShopDown.Instance.CreateQueryAllUGCRequest(new Action<Dictionary<ulong, ModsMgr.ModData>>(GetBack), num, list, tags2, rs, STSortOrder);
					}
				}
				bool flag5 = GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized;
				if (flag5)
				{
					IOrderedEnumerable<KeyValuePair<ulong, ModsMgr.ModData>> orderedEnumerable = null;
					// mods is pointed at the cached WG dictionary itself, not a copy. Later merges
					// in GetBack therefore write into WeGameDataDeal's data.
					Dictionary<ulong, ModsMgr.ModData> dictionary = (!wanjietiangong) ? WeGameDataDeal.nmods : WeGameDataDeal.otherworkmods;
					mods = dictionary;
					string value2 = OnlineContent.m_sortorder.value;
					string a = value2;
					if (!(a == "2"))
					{
						if (!(a == "1"))
						{
							if (a == "0")
							{
								// Negating the value in OrderBy gives a descending sort, so the
								// highest score comes first.
								orderedEnumerable = dictionary.OrderBy((KeyValuePair<ulong, ModsMgr.ModData> d) => -d.Value.Score);
							}
						}
						else
						{
							orderedEnumerable = dictionary.OrderBy((KeyValuePair<ulong, ModsMgr.ModData> d) => (float)(-(float)d.Value.SubNum));
						}
					}
					else
					{
						orderedEnumerable = dictionary.OrderBy((KeyValuePair<ulong, ModsMgr.ModData> d) => (float)(-(float)d.Value.UpdateTime));
					}
					List<ulong> list2 = new List<ulong>();
					// Start and end match counts for the page. On page 2 with 40 entries, num2 is
					// 12 and num3 is 24.
					int num2 = (pagenum - 1) * pagemax;
					int num3 = (pagemax * Pagenum > dictionary.Count) ? dictionary.Count : (pagemax * Pagenum);
					int num4 = 0;
					foreach (KeyValuePair<ulong, ModsMgr.ModData> keyValuePair in orderedEnumerable)
					{
						// A mod matches only if its Desc plus DisplayName contain the search text
						// (when there is one) and its Tags contain every selected tag. A mod with
						// null Tags fails as soon as any tag is selected.
						bool flag6 = Tags != null;
						if (!string.IsNullOrEmpty(rs))
						{
							flag6 = (keyValuePair.Value.Desc + keyValuePair.Value.DisplayName).Contains(rs);
						}
						bool flag7 = flag6;
						if (flag7)
						{
							foreach (WorkShopTag workShopTag2 in Tags)
							{
								bool flag8 = keyValuePair.Value.Tags == null || !keyValuePair.Value.Tags.Contains(workShopTag2.ToString());
								if (flag8)
								{
									flag6 = false;
									break;
								}
							}
						}
						bool flag9 = !flag6;
						if (!flag9)
						{
							// Matches before num2 are counted but skipped. Collection starts at
							// counter num2 and stops once the counter goes past num3.
							bool flag10 = num4 >= num2;
							if (flag10)
							{
								list2.Add(keyValuePair.Key);
							}
							num4++;
							bool flag11 = num4 > num3;
							if (flag11)
							{
								break;
							}
						}
					}
					// Only the ids on the page are sent for full info. If none match, GetBack runs
					// with an empty result so the list still refreshes.
					bool flag12 = list2.Count > 0;
					if (flag12)
					{
						WeGameUserSpeceDown.Instance.GetModsInfos(list2, new Action<Dictionary<ulong, ModsMgr.ModData>>(GetBack));
					}
					else
					{
						GetBack(new Dictionary<ulong, ModsMgr.ModData>());
					}
				}
			}
		}
	}

	/// <summary>
	/// Fills the detail pane from the row's ModData. It also sets currmod, which the vote buttons,
	/// the author button and the async callbacks check against.
	/// </summary>
	private void ClickOnlineContent(EventContext context)
	{
		UI_CreatModBtn ui_CreatModBtn = (UI_CreatModBtn)context.sender;
		ModsMgr.ModData modData = ui_CreatModBtn.data as ModsMgr.ModData;
		OnlineContent.m_modtitle.text = GameUlt.GetNewWord(modData.DisplayName);
		OnlineContent.m_modtypename.text = TFMgr.Get("类型:");
		// The type text comes from m_type.data, which holds the full tag list. The row itself may
		// show a shortened version.
		OnlineContent.m_modtype.text = ui_CreatModBtn.m_type.data.ToString();
		OnlineContent.m_modsubname.text = TFMgr.Get("订阅数:");
		OnlineContent.m_modsub.text = modData.SubNum.ToString();
		OnlineContent.m_modactorname.text = TFMgr.Get("作者:");
		OnlineContent.m_modactor.title = TFMgr.Get("读取中...");
		OnlineContent.m_modvotename.text = TFMgr.Get("评分:");
		OnlineContent.m_modvote.text = modData.Score.ToString();
		string text = string.IsNullOrEmpty(modData.Desc) ? string.Empty : modData.Desc;
		bool local = modData.Local;
		string text3;
		if (!local)
		{
			bool flag = GameWatch.Instance.gmod == GameWatch.GMode.ST;
			if (flag)
			{
				// In ST mode voting needs bit 1 of IsSub to be set. In WG mode it needs IsSub to
				// be nonzero and the mod to be installed.
				OnlineContent.m_vote.visible = ((modData.IsSub & 1U) > 0U);
			}
			else
			{
				OnlineContent.m_vote.visible = (modData.IsSub > 0U && modData.IsInstall);
			}
			bool flag2 = GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized;
			if (flag2)
			{
				OnlineContent.m_modactor.enabled = false;
				bool flag3 = modData.uAuthor != 0UL;
				if (flag3)
				{
					// Author names are cached in infodics. On a cache miss the name is requested,
					// and personinfo fills the title later if this mod is still selected.
					bool flag4 = infodics.ContainsKey(modData.uAuthor);
					if (flag4)
					{
						OnlineContent.m_modactor.title = infodics[modData.uAuthor].name;
					}
					else
					{
						WeGameUserSpeceDown.Instance.GetPersonalInfo(new List<ulong>
						{
							modData.uAuthor
						}, new Action<List<UsersInfoData>>(personinfo), string.Empty);
					}
				}
				else
				{
					OnlineContent.m_modactor.title = modData.Author;
				}
			}
			bool flag5 = GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized;
			if (flag5)
			{
				OnlineContent.m_modactor.enabled = true;
				// The author defaults to the numeric id. If the description has the author marker
				// before the last intro marker, the text between them replaces it. When the author
				// marker is missing, LastIndexOf gives -1 and num2 becomes 9.
				OnlineContent.m_modactor.title = modData.uAuthor.ToString();
				int num = text.LastIndexOf(TFMgr.Get("\r\n[简介]"));
				int num2 = text.LastIndexOf(TFMgr.Get("[作者]\r\n")) + 10;
				string text2 = string.Empty;
				bool flag6 = num > num2;
				if (flag6)
				{
					text2 = text.Substring(num2, num - num2);
					OnlineContent.m_modactor.title = text2;
				}
				string text4 = string.Empty;
				// Builds an underline for the author button with two underscores per character of
				// the shown name.
				for (int i = 0; i < OnlineContent.m_modactor.title.Length; i++)
				{
					text4 += "__";
				}
				OnlineContent.m_modactor.m_down.text = text4;
			}
			// Text after the intro marker (starting just past it) becomes the body; without the
			// marker the whole description is used.
			int num3 = text.IndexOf(TFMgr.Get("[简介]"));
			string text5 = string.Empty;
			bool flag7 = num3 != -1;
			if (flag7)
			{
				num3 += TFMgr.Get("[简介]").Length;
				text5 = text.Substring(num3, text.Length - num3);
			}
			else
			{
				text5 = text;
			}
			text3 = text5;
		}
		else
		{
			// Local mods cannot be voted on, and the current player's own name is shown as author.
			OnlineContent.m_vote.visible = false;
			OnlineContent.m_modactor.enabled = false;
			bool flag8 = GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized;
			if (flag8)
			{
				string text6 = string.Empty;
				rail.rail_api.RailFactory().RailPlayer().GetPlayerName(out text6);
				OnlineContent.m_modactor.title = text6;
			}
			bool flag9 = GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized;
			if (flag9)
			{
				OnlineContent.m_modactor.title = SteamFriends.GetPersonaName();
			}
			text3 = text;
		}
		string text7 = string.IsNullOrEmpty(modData.PreviewUrl) ? null : modData.PreviewUrl;
		string text8 = text3;
		bool flag10 = !string.IsNullOrEmpty(text7);
		if (flag10)
		{
			// When a preview URL exists, an image tag follows the description. The run of newlines
			// after it gives the image vertical room in the scrolled text.
			text8 = string.Format("{1}\n\n\n<img width=\"200\" src=\"{0}\" mode=\"ScaleMatchWidth\" />\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n", text7, text8);
		}
		// Each quoted fragment of the text is replaced by GameUlt.GetNewWord's result for it.
		// Empty fragments are skipped.
		string[] stringForSymbols = DataTools_l.GetStringForSymbols(text8, new char[]
		{
			'"'
		});
		foreach (string text9 in stringForSymbols)
		{
			bool flag11 = !string.IsNullOrEmpty(text9);
			if (flag11)
			{
				text8 = text8.Replace(text9, GameUlt.GetNewWord(text9));
			}
		}
		OnlineContent.m_modcontent.m_title.title = text8;
		OnlineContent.m_modcontent.m_title.scrollPane.ScrollTop();
		currmod = modData.uID;
		// When no vote is cached, both buttons are cleared. In ST mode the stored vote is also
		// requested, and uservoteinfo applies it.
		bool flag12 = modData.MyVote == 0;
		if (flag12)
		{
			bool flag13 = GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized;
			if (flag13)
			{
				SteamWorkShopDown.Instance.GetUserItemVote(modData.uID, new Action<bool, ulong, int>(uservoteinfo));
			}
			OnlineContent.m_good.selected = false;
			OnlineContent.m_bad.selected = false;
		}
		else
		{
			OnlineContent.m_good.selected = (modData.MyVote == 1);
			OnlineContent.m_bad.selected = (modData.MyVote == 2);
		}
	}

	/// <summary>
	/// Stores the fetched vote in mods. The buttons and the row's score are refreshed only if the
	/// mod is still the one in the detail pane.
	/// </summary>
	private void uservoteinfo(bool suc, ulong id, int vote)
	{
		bool flag = suc;
		if (flag)
		{
			bool flag2 = mods.ContainsKey(id);
			if (flag2)
			{
				mods[id].MyVote = vote;
			}
			bool flag3 = currmod == id;
			if (flag3)
			{
				bool flag4 = m_moddic.ContainsKey(id) && mods.ContainsKey(id);
				if (flag4)
				{
					m_moddic[id].m_n101.m_vote.text = mods[id].Score.ToString();
				}
				OnlineContent.m_good.selected = (vote == 1);
				OnlineContent.m_bad.selected = (vote == 2);
			}
		}
		else
		{
			KLog.Dbg(TFMgr.Get("未拉取到投票信息"), new object[0]);
		}
	}

	/// <summary>
	/// Caches every returned user by id, then shows the current mod's author if that author is now
	/// in the cache.
	/// </summary>
	private void personinfo(List<UsersInfoData> obj)
	{
		foreach (UsersInfoData usersInfoData in obj)
		{
			infodics[usersInfoData.id] = usersInfoData;
		}
		bool flag = infodics.ContainsKey(mods[currmod].uAuthor);
		if (flag)
		{
			OnlineContent.m_modactor.title = infodics[mods[currmod].uAuthor].name;
		}
	}

	/// <summary>
	/// Entry point for showing the window. w selects wanjietiangong mode, which starts with only
	/// the OtherWorld tag selected. Otherwise the tag filter starts empty.
	/// </summary>
	public void ShownLineMod(bool w)
	{
		wanjietiangong = w;
		Tags.Clear();
		bool flag = w;
		if (flag)
		{
			Tags.Add(WorkShopTag.OtherWorld);
		}
		base.Show(new object[0]);
	}

	/// <summary>
	/// Runs on every show. isinit stays true until the first GetBack finishes, and it keeps
	/// OnUpdate from polling downloads during that time.
	/// </summary>
	protected override void OnShown(params object[] objs)
	{
		base.OnShown(objs);
		OnlineContent.m_search.enabled = true;
		OnlineContent.m_downpage.enabled = true;
		OnlineContent.m_uppage.enabled = true;
		OnlineContent.m_tagslist.enabled = true;
		OnlineContent.m_sortorder.enabled = true;
		OnlineContent.m_owned.enabled = true;
		OnlineContent.m_loacl.enabled = true;
		OnlineContent.m_refresh.enabled = true;
		isinit = true;
		isModify = false;
		OnlineContent.m_type.selectedIndex = ((!wanjietiangong) ? 1 : 0);
		OnlineContent.m_downstate.text = string.Empty;
		bool flag = GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized;
		if (flag)
		{
			// ST starts sorted by key "0" and WG by key "1". The onChanged.Call further down
			// applies this and runs the first query.
			OnlineContent.m_sortorder.value = "0";
			// DownBack is registered as the download callback with whichever platform is active.
			SteamWorkShopDown.Instance.SetDownBack(new Action<ulong, bool>(DownBack));
		}
		bool flag2 = GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized;
		if (flag2)
		{
			OnlineContent.m_sortorder.value = "1";
			WeGameUserSpeceDown.Instance.SetDonwBack(new Action<ulong, bool>(DownBack));
		}
		OnlineContent.m_typelist.RemoveChildrenToPool();
		// Outside wanjietiangong mode there is a single "all" entry. TypeChange is removed from
		// it, so clicking it does nothing.
		bool flag3 = !wanjietiangong;
		if (flag3)
		{
			UI_ModType ui_ModType = (UI_ModType)OnlineContent.m_typelist.AddItemFromPool();
			ui_ModType.title = TFMgr.Get("全部");
			ui_ModType.onClick.Remove(new EventCallback1(TypeChange));
		}
		else
		{
			// In wanjietiangong mode there are seven entries: index 0 is "all" and 1 to 6 are
			// WorkShopTag values. Only indices 0 and 1 are enabled. The index is stored in data
			// and cast to WorkShopTag by TypeChange.
			for (int i = 0; i < 7; i++)
			{
				UI_ModType ui_ModType2 = (UI_ModType)OnlineContent.m_typelist.AddItemFromPool();
				ui_ModType2.title = ((i == 0) ? TFMgr.Get("全部") : Wnd_WorkShopUIManager.GetTagStr(((WorkShopTag)i).ToString()));
				bool flag4 = i >= 2;
				if (flag4)
				{
					ui_ModType2.enabled = false;
				}
				else
				{
					ui_ModType2.enabled = true;
				}
				ui_ModType2.data = i;
				ui_ModType2.onClick.Add(new EventCallback1(TypeChange));
			}
		}
		OnlineContent.m_sortorder.onChanged.Call();
		// Shows a notice when neither platform reports itself valid. The window still opens.
		bool flag5 = !SteamManager.IsVaild && !RailManager.IsVaild;
		if (flag5)
		{
			Wnd_Message.Show(TFMgr.Get("模组只在WeGame和Steam平台提供。\n开发不易，请支持正版。感谢！"), 1, null, true, null, 0, 0, string.Empty);
		}
	}

	/// <summary>
	/// Replaces all tag filters with OtherWorld plus the chosen type (unless it is None), then
	/// reloads from page 1 without the search text.
	/// </summary>
	private void TypeChange(EventContext context)
	{
		UI_ModType ui_ModType = (UI_ModType)context.sender;
		WorkShopTag workShopTag = (WorkShopTag)ui_ModType.data;
		Tags.Clear();
		Tags.Add(WorkShopTag.OtherWorld);
		bool flag = workShopTag != WorkShopTag.None;
		if (flag)
		{
			Tags.Add(workShopTag);
		}
		searchtxt = string.Empty;
		LinkCloud(null, true);
	}

	/// <summary>
	/// In WG mode, callbacks for any id other than ModDownloading are logged and ignored, because
	/// only one download runs at a time.
	/// </summary>
	private void DownBack(ulong obj, bool suc)
	{
		bool flag = GameWatch.Instance.gmod == GameWatch.GMode.WG && ModDownloading != obj;
		if (flag)
		{
			KLog.Dbg(obj + "  取消下载", new object[0]);
		}
		else
		{
			bool flag2 = suc;
			if (flag2)
			{
				// A successful WG download marks the mod as subscribed and installed in both
				// dictionaries. If it is shown in the detail pane, the vote panel appears with the
				// cached vote.
				bool flag3 = GameWatch.Instance.gmod == GameWatch.GMode.WG && showmods.ContainsKey(obj);
				if (flag3)
				{
					showmods[obj].IsSub = 1U;
					mods[obj].IsSub = 1U;
					showmods[obj].IsInstall = true;
					mods[obj].IsInstall = true;
					bool flag4 = currmod == obj;
					if (flag4)
					{
						OnlineContent.m_vote.visible = true;
						OnlineContent.m_good.selected = (mods[obj].MyVote == 1);
						OnlineContent.m_bad.selected = (mods[obj].MyVote == 2);
					}
				}
			}
			else
			{
				bool flag5 = GameWatch.Instance.gmod == GameWatch.GMode.ST;
				if (flag5)
				{
					Wnd_Message.Show(string.Format(TFMgr.Get("{0} 下载失败，请检查网络连接是否稳定，同时移至Steam下载界面恢复下载"), mods[obj].DisplayName), 1, null, true, null, 0, 0, string.Empty);
				}
				bool flag6 = mods.ContainsKey(obj);
				if (flag6)
				{
					bool flag7 = GameWatch.Instance.gmod == GameWatch.GMode.WG;
					if (flag7)
					{
						Wnd_Message.Show(mods[obj].DisplayName + TFMgr.Get("\n下载失败，请尝试重新下载"), 1, null, true, null, 0, 0, string.Empty);
					}
					// On failure the row's checkbox is unticked and its progress reset. SubNum is
					// then lowered to undo the +1 that DoSubMob added when the subscription was
					// requested.
					bool flag8 = m_moddic.ContainsKey(obj);
					if (flag8)
					{
						m_moddic[obj].m_sub.selected = false;
						m_moddic[obj].m_n101.m_down.value = 0.0;
						m_moddic[obj].m_n101.m_num.text = mods[obj].SubNum.ToString();
					}
					mods[obj].SubNum -= 1UL;
				}
			}
			bool flag9 = m_moddic.ContainsKey(obj);
			if (flag9)
			{
				m_moddic[obj].m_n101.m_down.value = 0.0;
				m_moddic[obj].m_sub.enabled = true;
				m_moddic[obj].m_sub.m_Loading.selectedIndex = 0;
			}
			// Download state is reset before the queue is checked. The StartDown call below sets
			// isDownloading again, so the count shown next includes the new active item.
			fristerr = false;
			ModDownloading = 0UL;
			isDownloading = false;
			OnlineContent.m_search.enabled = true;
			OnlineContent.m_downpage.enabled = true;
			OnlineContent.m_uppage.enabled = true;
			OnlineContent.m_tagslist.enabled = true;
			OnlineContent.m_sortorder.enabled = true;
			OnlineContent.m_owned.enabled = true;
			OnlineContent.m_loacl.enabled = true;
			OnlineContent.m_refresh.enabled = true;
			OnlineContent.m_downstate.text = string.Empty;
			bool flag10 = downlist.Count > 0;
			if (flag10)
			{
				StartDown(downlist[0]);
			}
			OnlineContent.m_downnum.text = TFMgr.Get("正在下载 ：") + (downlist.Count + (isDownloading ? 1 : 0)).ToString();
		}
	}

	/// <summary>
	/// Starts one download and makes it the active one. Callers must only call this when nothing
	/// else is downloading, because ModDownloading can track just one id.
	/// </summary>
	private void StartDown(ulong id)
	{
		OnlineContent.m_downstate.text = "下载 " + mods[id].DisplayName + " : 等待服务器响应";
		bool flag = GameWatch.Instance.gmod == GameWatch.GMode.ST;
		if (flag)
		{
			SteamWorkShopDown.Instance.SubscribeItem(new PublishedFileId_t(id));
			SteamWorkShopDown.Instance.DownItem(new PublishedFileId_t(id), true, null);
			mods[id].IsSub = 5U;
		}
		bool flag2 = GameWatch.Instance.gmod == GameWatch.GMode.WG;
		if (flag2)
		{
			// In WG mode the browsing controls are locked during the download. DownBack unlocks
			// them.
			WeGameUserSpeceDown.Instance.SubscribeMod(new List<SpaceWorkID>
			{
				new SpaceWorkID(id)
			}, true, null);
			WeGameUserSpeceDown.Instance.DownItem(id);
			OnlineContent.m_downpage.enabled = false;
			OnlineContent.m_uppage.enabled = false;
			OnlineContent.m_tagslist.enabled = false;
			OnlineContent.m_sortorder.enabled = false;
			OnlineContent.m_search.enabled = false;
			OnlineContent.m_owned.enabled = false;
			OnlineContent.m_loacl.enabled = false;
			OnlineContent.m_refresh.enabled = false;
			mods[id].IsSub = 1U;
		}
		// The id is removed from the queue and the stall timer restarts from zero.
		ModDownloading = id;
		downlist.Remove(id);
		isDownloading = true;
		downtimer = 0f;
		bool flag3 = m_moddic.ContainsKey(id);
		if (flag3)
		{
			m_moddic[id].m_sub.enabled = false;
		}
	}

	/// <summary>
	/// Handles every query result, both platform replies and the empty dictionaries from LinkCloud.
	/// Replies that arrive after the window is hidden are dropped.
	/// </summary>
	private void GetBack(Dictionary<ulong, ModsMgr.ModData> obj)
	{
		bool flag = !base.isShowing;
		if (!flag)
		{
			m_moddic.Clear();
			showmods.Clear();
			doshow.Clear();
			OnlineContent.m_modlist.RemoveChildrenToPool();
			OnlineContent.m_loading.visible = false;
			// Finds the smallest and largest Index in the new results and shifts every cached
			// entry at or above that smallest value up by the block size, to make room. For
			// example, new indices 5 to 9 move existing index 5 to 10.
			int num = int.MaxValue;
			int num2 = -1;
			foreach (KeyValuePair<ulong, ModsMgr.ModData> keyValuePair in obj)
			{
				num = Mathf.Min(keyValuePair.Value.Index, num);
				num2 = Mathf.Max(keyValuePair.Value.Index, num2);
			}
			foreach (KeyValuePair<ulong, ModsMgr.ModData> keyValuePair2 in mods)
			{
				bool flag2 = keyValuePair2.Value.Index >= num;
				if (flag2)
				{
					keyValuePair2.Value.Index += num2 - num + 1;
				}
			}
			foreach (KeyValuePair<ulong, ModsMgr.ModData> keyValuePair3 in obj)
			{
				bool flag3 = mods.ContainsKey(keyValuePair3.Key);
				if (flag3)
				{
					ModsMgr.ModData modData = mods[keyValuePair3.Key];
					ModsMgr.ModData value = keyValuePair3.Value;
					// num3 is the part of the stored vote total that comes from the user's own
					// vote: 5 for a good vote and 2 for a bad one. For example, stored 10 with
					// MyVote 1 and an incoming 0 gives 10-5 = 5, not 0, so the stored 10 is kept.
					// Otherwise the incoming total wins.
					uint num3 = 0U;
					bool flag4 = modData.MyVote != 0;
					if (flag4)
					{
						num3 = (uint)((modData.MyVote == 1) ? 5 : 2);
					}
					bool flag5 = modData.Vote - num3 != value.Vote && value.Vote == 0UL;
					if (flag5)
					{
						value.Vote = modData.Vote;
					}
					else
					{
						modData.Vote = value.Vote;
					}
					ulong voteplay = modData.Voteplay;
					// Works the same way for the voter count, with the user's own vote counting as
					// 1.
					int num4 = (modData.MyVote != 0) ? 1 : 0;
					bool flag6 = (long)voteplay - num4 != (long)value.Voteplay && value.Voteplay == 0U;
					if (flag6)
					{
						value.Voteplay = modData.Voteplay;
					}
					else
					{
						modData.Voteplay = value.Voteplay;
					}
					modData.Desc = value.Desc;
					modData.DisplayName = value.DisplayName;
					value.Name = modData.Name;
					value.MyVote = modData.MyVote;
					// The cached entry is replaced by the incoming object, which keeps the cached
					// Name and MyVote.
					mods[keyValuePair3.Key] = value;
				}
				else
				{
					mods.Add(keyValuePair3.Key, keyValuePair3.Value);
				}
			}
			IOrderedEnumerable<KeyValuePair<ulong, ModsMgr.ModData>> orderedEnumerable = null;
			bool flag7 = GameWatch.Instance.gmod == GameWatch.GMode.WG;
			if (flag7)
			{
				string value2 = OnlineContent.m_sortorder.value;
				string a = value2;
				if (!(a == "2"))
				{
					if (!(a == "1"))
					{
						if (a == "0")
						{
							orderedEnumerable = mods.OrderBy((KeyValuePair<ulong, ModsMgr.ModData> d) => -d.Value.Score);
						}
					}
					else
					{
						orderedEnumerable = mods.OrderBy((KeyValuePair<ulong, ModsMgr.ModData> d) => (float)(-(float)d.Value.SubNum));
					}
				}
				else
				{
					orderedEnumerable = mods.OrderBy((KeyValuePair<ulong, ModsMgr.ModData> d) => (float)(-(float)d.Value.UpdateTime));
				}
			}
			else
			{
				// Only WG re-sorts by the chosen key here. Other modes keep the order from Index.
				orderedEnumerable = mods.OrderBy((KeyValuePair<ulong, ModsMgr.ModData> d) => d.Value.Index);
			}
			bool flag8 = orderedEnumerable == null;
			if (!flag8)
			{
				foreach (KeyValuePair<ulong, ModsMgr.ModData> keyValuePair4 in orderedEnumerable)
				{
					// A mod becomes a row only if it passes several checks: when the owned toggle
					// is on, bit 1 of IsSub must be set; outside wanjietiangong mode, local,
					// inside-created and OtherWorld mods are excluded; every selected tag must be
					// present; and searchtxt must occur in Desc plus DisplayName. An empty
					// searchtxt matches everything.
					bool flag9 = OnlineContent.m_owned.m_n180.selected && (keyValuePair4.Value.IsSub & 1U) <= 0U;
					if (!flag9)
					{
						List<string> list = (keyValuePair4.Value.Tags != null) ? new List<string>(keyValuePair4.Value.Tags) : new List<string>();
						bool flag10 = !wanjietiangong && (keyValuePair4.Value.IsInsideCreat || keyValuePair4.Value.Local);
						if (!flag10)
						{
							bool flag11 = !wanjietiangong && list.Contains(WorkShopTag.OtherWorld.ToString());
							if (!flag11)
							{
								bool flag12 = Tags != null;
								if (flag12)
								{
									foreach (WorkShopTag workShopTag in Tags)
									{
										bool flag13 = keyValuePair4.Value.Tags == null || !keyValuePair4.Value.Tags.Contains(workShopTag.ToString());
										if (flag13)
										{
											flag12 = false;
											break;
										}
									}
								}
								bool flag14 = (keyValuePair4.Value.Desc + keyValuePair4.Value.DisplayName).Contains(searchtxt) && flag12;
								if (flag14)
								{
									showmods[keyValuePair4.Key] = keyValuePair4.Value;
								}
							}
						}
					}
				}
				// When the local toggle is off and the window is in wanjietiangong mode, the
				// user's own local inside-created mods are added as well. They need tags that
				// either include OtherWorld or number more than one, and a name containing
				// searchtxt. They go into doshow before the online results, so they appear first.
				bool flag15 = !OnlineContent.m_loacl.m_n180.selected;
				if (flag15)
				{
					foreach (KeyValuePair<int, ModsMgr.ModData> keyValuePair5 in ModsMgr.Instance.GetModsForIDClone())
					{
						ModsMgr.ModData value3 = keyValuePair5.Value;
						List<string> tags = (value3.Tags == null) ? new List<string>() : new List<string>(value3.Tags);
						bool flag16 = !tags.Contains(WorkShopTag.OtherWorld.ToString()) && tags.Count <= 1;
						if (!flag16)
						{
							bool flag17 = !value3.Local;
							if (!flag17)
							{
								bool flag18 = !value3.IsInsideCreat;
								if (!flag18)
								{
									bool flag19 = value3.Tags == null;
									if (!flag19)
									{
										bool flag20 = !value3.DisplayName.Contains(searchtxt);
										if (!flag20)
										{
											bool flag21 = !wanjietiangong;
											if (!flag21)
											{
												doshow.Add(value3);
											}
										}
									}
								}
							}
						}
					}
				}
				foreach (KeyValuePair<ulong, ModsMgr.ModData> keyValuePair6 in showmods)
				{
					doshow.Add(keyValuePair6.Value);
				}
				string text = string.Empty;
				// Rows for the current page only. For example, page 2 with 30 entries builds rows
				// 12 to 23, and page 3 builds 24 to 29.
				int num5 = (Pagenum - 1) * pagemax;
				int num6 = (num5 + pagemax > doshow.Count) ? doshow.Count : (num5 + pagemax);
				for (int j = num5; j < num6; j++)
				{
					ModsMgr.ModData modData2 = doshow[j];
					List<string> list2 = (modData2.Tags != null) ? new List<string>(modData2.Tags) : new List<string>();
					UI_CreatMod ui_CreatMod = (UI_CreatMod)OnlineContent.m_modlist.AddItemFromPool();
					ui_CreatMod.m_n101.title = modData2.DisplayName;
					text = string.Empty;
					// The type label joins the tag names with commas, leaving out OtherWorld and
					// ExcludeRealmsHeaven. It is cut to 6 characters plus "..." while the full
					// text stays in data.
					for (int k = 0; k < list2.Count; k++)
					{
						bool flag22 = list2[k] == WorkShopTag.OtherWorld.ToString();
						if (!flag22)
						{
							bool flag23 = list2[k] == WorkShopTag.ExcludeRealmsHeaven.ToString();
							if (!flag23)
							{
								bool flag24 = string.IsNullOrEmpty(text);
								if (flag24)
								{
									text += Wnd_WorkShopUIManager.GetTagStr(list2[k]);
								}
								else
								{
									text = text + "," + Wnd_WorkShopUIManager.GetTagStr(list2[k]);
								}
							}
						}
					}
					ui_CreatMod.m_n101.m_type.data = text;
					ui_CreatMod.m_n101.m_type.text = ((text.Length > 6) ? (text.Substring(0, 6) + "...") : text);
					ui_CreatMod.m_n101.m_num.text = modData2.SubNum.ToString();
					ui_CreatMod.m_n101.data = modData2;
					ui_CreatMod.m_n101.onClick.Add(new EventCallback1(ClickOnlineContent));
					ui_CreatMod.m_n101.m_vote.text = modData2.Score.ToString();
					ui_CreatMod.m_sub.enabled = true;
					ui_CreatMod.m_sub.m_Loading.selectedIndex = 0;
					ui_CreatMod.m_sub.data = modData2;
					m_moddic[modData2.uID] = ui_CreatMod;
					ui_CreatMod.m_n101.m_down.value = 0.0;
					// The user's own local inside-created mods show a ticked checkbox that cannot
					// be changed, and get no SubMod handler.
					bool flag25 = modData2.IsInsideCreat && modData2.Local;
					if (flag25)
					{
						ui_CreatMod.m_sub.enabled = false;
						ui_CreatMod.m_sub.selected = true;
					}
					else
					{
						bool flag26 = GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized;
						if (flag26)
						{
							EItemState itemSubType = (EItemState)modData2.IsSub;
							// A row is ticked when its mod is subscribed, queued, or downloading.
							// It is locked only while it is the active download. Loading index 1
							// marks queued or active items.
							ui_CreatMod.m_sub.selected = ((itemSubType & EItemState.k_EItemStateSubscribed) > EItemState.k_EItemStateNone || downlist.Contains(modData2.uID) || ModDownloading == modData2.uID);
							ui_CreatMod.m_sub.enabled = (ModDownloading != modData2.uID);
							ui_CreatMod.m_sub.m_Loading.selectedIndex = (((ModDownloading == modData2.uID || downlist.Contains(modData2.uID)) ? 1 : 0));
						}
						bool flag27 = GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized;
						if (flag27)
						{
							ui_CreatMod.m_sub.selected = (modData2.IsSub > 0U || downlist.Contains(modData2.uID) || ModDownloading == modData2.uID);
							ui_CreatMod.m_sub.enabled = (ModDownloading != modData2.uID);
							ui_CreatMod.m_sub.m_Loading.selectedIndex = (((ModDownloading == modData2.uID || downlist.Contains(modData2.uID)) ? 1 : 0));
						}
						ui_CreatMod.m_sub.onChanged.Add(new EventCallback1(SubMod));
					}
				}
				// Clearing isinit lets OnUpdate poll downloads from now on.
				isinit = false;
				OnlineContent.m_uppage.enabled = (Pagenum > 1);
				// Next page is enabled while the filtered count reaches Pagenum*pagemax, for
				// example 24 or more matches on page 2.
				OnlineContent.m_downpage.enabled = ((ulong)((long)showmods.Count) >= (ulong)((long)Pagenum * (long)((ulong)pagemax)));
				OnlineContent.m_modlist.scrollPane.ScrollTop();
				OnlineContent.m_downnum.text = TFMgr.Get("正在下载 ：") + (downlist.Count + (isDownloading ? 1 : 0)).ToString();
			}
		}
	}

	/// <summary>
	/// isModify records that subscriptions changed, so Close reloads the mod manager.
	/// </summary>
	private void SubMod(EventContext context)
	{
		UI_ModCreatCheckbox ui_ModCreatCheckbox = (UI_ModCreatCheckbox)context.sender;
		ModsMgr.ModData modData = ui_ModCreatCheckbox.data as ModsMgr.ModData;
		isModify = true;
		ui_ModCreatCheckbox.m_Loading.selectedIndex = (ui_ModCreatCheckbox.selected ? 1 : 0);
		DoSubMob(ui_ModCreatCheckbox.selected, modData.uID);
	}

	/// <summary>
	/// Subscribing adds 1 to SubNum and either starts the download or queues it behind the active
	/// one. Unsubscribing a queued mod just removes it from the queue; otherwise the platform is
	/// told to unsubscribe.
	/// </summary>
	private void DoSubMob(bool sub, ulong id)
	{
		bool flag = GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized;
		if (flag)
		{
			bool flag2 = sub;
			if (flag2)
			{
				mods[id].SubNum += 1UL;
				bool flag3 = !isDownloading;
				if (flag3)
				{
					StartDown(id);
				}
				else
				{
					downlist.Add(id);
				}
			}
			else
			{
				bool flag4 = !downlist.Contains(id);
				if (flag4)
				{
					SteamWorkShopDown.Instance.UnsubscribeItem(new PublishedFileId_t(id));
				}
				else
				{
					downlist.Remove(id);
				}
				// Local state is only rolled back, and installed files deleted, when the mod is in
				// showmods, mods and m_moddic. Otherwise the method returns here and skips the
				// final row update.
				bool flag5 = !showmods.ContainsKey(id);
				if (flag5)
				{
					return;
				}
				bool flag6 = !mods.ContainsKey(id);
				if (flag6)
				{
					return;
				}
				bool flag7 = !m_moddic.ContainsKey(id);
				if (flag7)
				{
					return;
				}
				showmods[id].IsSub = 0U;
				mods[id].IsSub = 0U;
				m_moddic[id].m_n101.m_down.value = 0.0;
				mods[id].SubNum -= 1UL;
				// GetItemInstallInfo fills the SizeOnDisk, Folder and TimeStamp fields, with
				// FolderSize as the buffer size. Folder is deleted only when the item is reported
				// as installed.
				bool itemInstallInfo = SteamUGC.GetItemInstallInfo(new PublishedFileId_t(id), out SizeOnDisk, out Folder, FolderSize, out TimeStamp);
				if (itemInstallInfo)
				{
					FileTools.DeleDirectory(Folder);
				}
			}
		}
		bool flag8 = GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized;
		if (flag8)
		{
			bool flag9 = sub;
			if (flag9)
			{
				mods[id].SubNum += 1UL;
				bool flag10 = !isDownloading;
				if (flag10)
				{
					StartDown(id);
				}
				else
				{
					downlist.Add(id);
				}
			}
			else
			{
				bool flag11 = !downlist.Contains(id);
				if (flag11)
				{
					WeGameUserSpeceDown.Instance.SubscribeMod(new List<SpaceWorkID>
					{
						new SpaceWorkID(id)
					}, false, null);
				}
				else
				{
					downlist.Remove(id);
				}
				bool flag12 = !showmods.ContainsKey(id);
				if (flag12)
				{
					return;
				}
				bool flag13 = !mods.ContainsKey(id);
				if (flag13)
				{
					return;
				}
				bool flag14 = !m_moddic.ContainsKey(id);
				if (flag14)
				{
					return;
				}
				showmods[id].IsSub = 0U;
				mods[id].IsSub = 0U;
				showmods[id].IsInstall = false;
				mods[id].IsInstall = false;
				m_moddic[id].m_n101.m_down.value = 0.0;
				mods[id].SubNum -= 1UL;
				bool flag15 = WeGameUserSpeceDown.Instance.CheckItemDowned(id);
				if (flag15)
				{
					bool flag16 = GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized;
					if (flag16)
					{
						FileTools.DeleDirectory(mods[id].Path);
					}
					else
					{
						FileTools.DeleDirectory(Folder);
					}
				}
			}
		}
		// Updates the row's subscriber count and the pending download count.
		bool flag17 = !m_moddic.ContainsKey(id);
		if (!flag17)
		{
			m_moddic[id].m_n101.m_num.text = mods[id].SubNum.ToString();
			OnlineContent.m_downnum.text = TFMgr.Get("正在下载 ：") + (downlist.Count + (isDownloading ? 1 : 0)).ToString();
		}
	}

	/// <summary>
	/// Polls the active download each frame. Nothing happens while the list is loading, while
	/// nothing is downloading, or while ModDownloading is 0.
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();
		bool flag = isinit;
		if (!flag)
		{
			bool flag2 = !isDownloading;
			if (!flag2)
			{
				bool flag3 = ModDownloading == 0UL;
				if (!flag3)
				{
					// After 20 seconds the stall fires once per download, guarded by fristerr. ST
					// only shows a message. WG cancels, unsubscribes and runs the failure path,
					// which advances the queue.
					bool flag4 = downtimer >= 20f && !fristerr;
					if (flag4)
					{
						downtimer = 0f;
						fristerr = true;
						bool flag5 = GameWatch.Instance.gmod == GameWatch.GMode.ST;
						if (flag5)
						{
							Wnd_Message.Show(string.Format(TFMgr.Get("{0} 下载超时，请检查网络连接，或移至Steam下载界面恢复下载"), mods[ModDownloading].DisplayName), 1, null, true, null, 0, 0, string.Empty);
						}
						bool flag6 = GameWatch.Instance.gmod == GameWatch.GMode.WG;
						if (flag6)
						{
							WeGameUserSpeceDown.Instance.CancelDown(ModDownloading, null);
							DoSubMob(false, ModDownloading);
							DownBack(ModDownloading, false);
						}
					}
					// The timer only runs while both counters are equal, which holds before any
					// progress is reported (both 0) or after completion. This check uses the
					// values from the previous frame's poll.
					bool flag7 = punBytesTotal == punBytesDownloaded;
					if (flag7)
					{
						downtimer += Time.deltaTime;
					}
					bool flag8 = GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized && SteamWorkShopDown.Instance.GetDownItemInfo(new PublishedFileId_t(ModDownloading), out punBytesDownloaded, out punBytesTotal);
					if (flag8)
					{
						bool flag9 = punBytesDownloaded == 0UL;
						if (flag9)
						{
							// When nothing has arrived yet, the bar is set to 5% (total/20) so it
							// shows some progress.
							punBytesDownloaded = punBytesTotal / 20UL;
						}
						else
						{
							string text = "0B";
							// Sizes are converted to whole kilobytes first. For example, 3,145,728
							// bytes is 3072 KB, which is over 1024, so it shows as "3.00Mb".
							float num = (float)(punBytesTotal / 1024UL);
							bool flag10 = num > 1024f;
							if (flag10)
							{
								text = (num / 1024f).ToString("f2") + "Mb";
							}
							else
							{
								text = num.ToString("f2") + "Kb";
							}
							OnlineContent.m_downstate.text = string.Concat(new string[]
							{
								"下载 ",
								mods[ModDownloading].DisplayName,
								" : 总大小:",
								text,
								"  当前进度:",
								((float)punBytesDownloaded / (float)punBytesTotal * 100f).ToString("f2"),
								"%"
							});
						}
						bool flag11 = m_moddic.ContainsKey(ModDownloading);
						if (flag11)
						{
							m_moddic[ModDownloading].m_n101.m_down.value = (float)punBytesDownloaded / (float)punBytesTotal * 100f;
						}
					}
					bool flag12 = GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized;
					if (flag12)
					{
						bool flag13 = WeGameUserSpeceDown.Instance.GetSyncProgress(ModDownloading, out punBytesDownloaded, out punBytesTotal);
						if (flag13)
						{
							bool flag14 = punBytesDownloaded == 0UL;
							if (flag14)
							{
								punBytesDownloaded = punBytesTotal / 20UL;
							}
							else
							{
								string text2 = "0B";
								float num2 = (float)(punBytesTotal / 1024UL);
								bool flag15 = num2 > 1024f;
								if (flag15)
								{
									text2 = (num2 / 1024f).ToString("f2") + "Mb";
								}
								else
								{
									text2 = num2.ToString("f2") + "Kb";
								}
								OnlineContent.m_downstate.text = string.Concat(new string[]
								{
									"下载 ",
									mods[ModDownloading].DisplayName,
									" : 总大小:",
									text2,
									"  当前进度:",
									((float)punBytesDownloaded / (float)punBytesTotal * 100f).ToString("f2"),
									"%"
								});
							}
							bool flag16 = m_moddic.ContainsKey(ModDownloading);
							if (flag16)
							{
								m_moddic[ModDownloading].m_n101.m_down.value = (float)punBytesDownloaded / (float)punBytesTotal * 100f;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Switching to the custom editor is immediate when idle. Otherwise, after confirmation, the
	/// active download is unsubscribed and the queue is cleared before the scene loads.
	/// </summary>
	private void OpenCustom(EventContext context)
	{
		bool flag = downlist.Count == 0 && !isDownloading;
		if (flag)
		{
			Wnd_MainMenu._DoModsClose(false);
			GameWatch.Instance.Mode = g_emGameMode.Custom;
			GameWatch.Instance.LoadFile = string.Empty;
			SceneManager.LoadScene("CustomEditor");
		}
		else
		{
			Wnd_Message.Show(TFMgr.Get("有资源未下载完成，退出将被取消，确定要退出吗？"), 2, delegate(string rs)
			{
				bool flag2 = rs == "1";
				if (flag2)
				{
					bool isDownloading2 = isDownloading;
					if (isDownloading2)
					{
						DoSubMob(false, ModDownloading);
					}
					ModDownloading = 0UL;
					isDownloading = false;
					downlist.Clear();
					Wnd_MainMenu._DoModsClose(false);
					GameWatch.Instance.LoadFile = string.Empty;
					GameWatch.Instance.Mode = g_emGameMode.Custom;
					SceneManager.LoadScene("CustomEditor");
				}
			}, true, null, 0, 0, string.Empty);
		}
	}

	/// <summary>
	/// When idle, the window hides. If subscriptions changed, the mod manager is marked
	/// uninitialized and then reinitialized, or the main menu settings are reset in wanjietiangong
	/// mode. If nothing changed, only the workshop info list is refreshed.
	/// </summary>
	private void Close(EventContext context)
	{
		bool flag = downlist.Count == 0 && !isDownloading;
		if (flag)
		{
			Hide();
			bool flag2 = isModify;
			if (flag2)
			{
				ModsMgr.Instance.inited = false;
				bool isShowing = Wnd_WorkShopUIManager.Instance.isShowing;
				if (isShowing)
				{
					Wnd_WorkShopUIManager.Instance.CloseMod(false);
				}
				bool flag3 = wanjietiangong;
				if (flag3)
				{
					Wnd_MainMenu.Instance.ResetSettings();
				}
				else
				{
					ModsMgr.Instance.Init();
				}
			}
			else
			{
				Wnd_WorkShopUIManager.Instance.ResWorkShopInfoList(false);
			}
		}
		else
		{
			// With downloads pending, the same close steps run after confirmation. The active
			// download is then cancelled (in WG mode) and unsubscribed, and the queue is emptied.
			Wnd_Message.Show(TFMgr.Get("有资源未下载完成，退出将被取消，确定要退出吗？"), 2, delegate(string rs)
			{
				bool flag2 = rs == "1";
				if (flag2)
				{
					Hide();
					bool flag3 = isModify;
					if (flag3)
					{
						ModsMgr.Instance.inited = false;
						bool isShowing = Wnd_WorkShopUIManager.Instance.isShowing;
						if (isShowing)
						{
							Wnd_WorkShopUIManager.Instance.CloseMod(false);
						}
						bool flag4 = wanjietiangong;
						if (flag4)
						{
							Wnd_MainMenu.Instance.ResetSettings();
						}
						else
						{
							ModsMgr.Instance.Init();
						}
					}
					bool isDownloading2 = isDownloading;
					if (isDownloading2)
					{
						bool flag5 = GameWatch.Instance.gmod == GameWatch.GMode.WG;
						if (flag5)
						{
							WeGameUserSpeceDown.Instance.CancelDown(ModDownloading, null);
						}
						DoSubMob(false, ModDownloading);
					}
					ModDownloading = 0UL;
					isDownloading = false;
					downlist.Clear();
				}
			}, true, null, 0, 0, string.Empty);
		}
	}

	private UI_OnlineContent OnlineContent;

	/// <summary>
	/// Selected tag filters. LinkCloud passes them to the query, and GetBack requires every one of
	/// them on a mod.
	/// </summary>
	private List<WorkShopTag> Tags = new List<WorkShopTag>();

	/// <summary>
	/// The active search text. It is empty when no search is set, and an empty string matches every
	/// name.
	/// </summary>
	private string searchtxt = string.Empty;

	/// <summary>
	/// True from OnShown until the first GetBack completes, and it keeps OnUpdate idle during that
	/// time.
	/// </summary>
	private bool isinit;

	private int pagenum;

	/// <summary>
	/// Rows of the current page keyed by mod id. It is rebuilt on each GetBack, and its count
	/// decides whether paging forward is allowed.
	/// </summary>
	private Dictionary<ulong, UI_CreatMod> m_moddic = new Dictionary<ulong, UI_CreatMod>();

	/// <summary>
	/// Mod ids waiting to download after the active one, in the order they were requested.
	/// </summary>
	private List<ulong> downlist = new List<ulong>();

	/// <summary>
	/// Static, so the merged mod data outlives the window. In WG mode LinkCloud points it at
	/// WeGameDataDeal's dictionary.
	/// </summary>
	public static Dictionary<ulong, ModsMgr.ModData> mods = new Dictionary<ulong, ModsMgr.ModData>();

	/// <summary>
	/// Rows per page. Page offsets, the next-page checks and the ST query page value all use it.
	/// </summary>
	private int pagemax = 12;

	private bool isModify;

	private Dictionary<ulong, UsersInfoData> infodics = new Dictionary<ulong, UsersInfoData>();

	/// <summary>
	/// Id of the mod in the detail pane. Async vote and author callbacks compare against it.
	/// </summary>
	private ulong currmod;

	private bool isDownloading;

	/// <summary>
	/// Id of the active download, or 0 when none is running.
	/// </summary>
	private ulong ModDownloading;

	private EnumRailSpaceWorkOrderBy WGworkOrderBy;

	private EUGCQuery STSortOrder;

	private bool wanjietiangong;

	/// <summary>
	/// Online mods that passed GetBack's filters. doshow appends them after any local entries and
	/// is paged from there.
	/// </summary>
	private Dictionary<ulong, ModsMgr.ModData> showmods = new Dictionary<ulong, ModsMgr.ModData>();

	private List<ModsMgr.ModData> doshow = new List<ModsMgr.ModData>();

	private ulong SizeOnDisk;

	private string Folder;

	/// <summary>
	/// Buffer size passed to GetItemInstallInfo when reading the install folder path.
	/// </summary>
	private uint FolderSize = 1000U;

	private uint TimeStamp;

	/// <summary>
	/// Last progress reported by the platform. OnUpdate compares the two values to decide whether
	/// the stall timer runs.
	/// </summary>
	private ulong punBytesDownloaded;

	private ulong punBytesTotal;

	private float downtimer;

	/// <summary>
	/// Set once the stall timeout has fired for the active download, so the message appears only
	/// once. DownBack clears it.
	/// </summary>
	private bool fristerr;
}
