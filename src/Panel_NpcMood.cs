/*
 * Shows an NPC's mood as a gauge plus one list row per mood modifier. UpdateData sets the NPC and
 * rebuilds the list, while OnUpdate redraws the gauge every frame from that NPC, so UpdateData
 * must run first. Between OnShow and OnHide, mood modifier events rebuild the list only when they
 * concern this NPC.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.Fight;
using XiaWorld.UI.InGame;

public class Panel_NpcMood : Panel_Base
{
	private UI_Panel_NpcMood Panel;

	private Npc npc;

	public Panel_NpcMood(UI_Panel_NpcMood p)
	{
		Panel = p;
	}

	public override void OnShow(object[] objs = null)
	{
		XiaWorld.EventMgr.Instance.RegisterEvent(XiaWorld.g_emEvent.ModifierMood, UpdateMood);
	}

	public override void OnHide()
	{
		XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.ModifierMood, UpdateMood);
	}

	public override void OnUpdate(float dt)
	{
		// The bar shows the real mood and its flag marker the current mood; the tooltip shows both
		// as real(current).
		Panel.m_n76.value = npc.PropertyMgr.MoodData.RealMoodValue;
		Panel.m_n76.m_Flag.value = npc.PropertyMgr.MoodData.CurMoodValue;
		Panel.m_n76.tooltips = $"{npc.PropertyMgr.MoodData.RealMoodValue}({npc.PropertyMgr.MoodData.CurMoodValue})";
		// Direction index is 1 when current is below real, 0 when equal and 2 when above; e.g.
		// current 40 and real 55 give 1.
		if (npc.PropertyMgr.MoodData.CurMoodValue < npc.PropertyMgr.MoodData.RealMoodValue)
		{
			Panel.m_n76.m_Dir.selectedIndex = 1;
		}
		else if (npc.PropertyMgr.MoodData.CurMoodValue == npc.PropertyMgr.MoodData.RealMoodValue)
		{
			Panel.m_n76.m_Dir.selectedIndex = 0;
		}
		else
		{
			Panel.m_n76.m_Dir.selectedIndex = 2;
		}
	}

	private void UpdateMood(Thing t, object[] objs)
	{
		// The event fires for any Thing, so those for other NPCs are ignored.
		if (t != npc)
		{
			return;
		}
		UpdateData(npc);
	}

	public void UpdateData(Npc n)
	{
		npc = n;
		Panel.m_n77.RemoveChildrenToPool();
		ListFix listFix = new ListFix(true);
		bool flag = false;
		foreach (KeyValuePair<string, List<NpcMoodMgr.NpcMood>> item in npc.PropertyMgr.MoodData.MoodList)
		{
			for (int i = 0; i < item.Value.Count; i++)
			{
				NpcMoodDef def = item.Value[i].def;
				// Each mood adds max(Stack,1) × Value × StackRatio^i, so later entries under one
				// key shrink; e.g. Stack 2, Value 10, StackRatio 0.5 at i = 1 gives 10, and Stack
				// 0 still counts once.
				listFix.AddItem(def.DisplayName, Mathf.Max(item.Value[i].Stack, 1) * def.Value * Mathf.Pow(def.StackRatio, i), null, item.Value[i]);
				// Any Temperature mood of -25 or lower shows mini help 22 once, after the loop.
				if (def.Group == "Temperature" && def.Value <= -25)
				{
					flag = true;
				}
			}
		}
		if (flag)
		{
			UILogicMgr.Instance.ShowMiniHelp(22);
		}
		listFix.ItemDid(delegate(string name, float value, string des, List<object> d)
		{
			UI_InfoListItem uI_InfoListItem = Panel.m_n77.AddItemFromPool() as UI_InfoListItem;
			uI_InfoListItem.m_Mode.selectedIndex = 0;
			// Rows at -10 or below take mode 3, at 10 or above mode 4, others keep 0.
			if (value < 0f && value <= -10f)
			{
				uI_InfoListItem.m_Mode.selectedIndex = 3;
			}
			else if (value > 0f && value >= 10f)
			{
				uI_InfoListItem.m_Mode.selectedIndex = 4;
			}
			// Non-negative values get a plus sign and all are rounded to whole numbers, so 7.6
			// shows as name+8.
			uI_InfoListItem.title = string.Format("{0}{1}{2:N0}", name, (value >= 0f) ? "+" : string.Empty, value);
			uI_InfoListItem.SetTooltip(GetTip, d);
		});
	}

	private string GetTip(GObject gobj, object obj)
	{
		List<object> list = obj as List<object>;
		string text = string.Empty;
		foreach (object item in list)
		{
			NpcMoodMgr.NpcMood npcMood = item as NpcMoodMgr.NpcMood;
			NpcMoodDef def = npcMood.def;
			string fixedStory = GameDefine.GetFixedStory(npc, def.Desc, null, npcMood.ExDesc);
			// Timed moods append their time left, Duration × 600 minus KeepTime, followed by a
			// blank line.
			if (def.Duration > 0f)
			{
				string str = $"{string.Format(TFMgr.Get("\n剩余: {0}"), GameDefine.Time2String(def.Duration * 600f - npcMood.KeepTime, justday: true))}";
				fixedStory += str;
				text = $"{text}{fixedStory}\n\n";
			}
			else
			{
				text = fixedStory;
			}
		}
		return text;
	}
}
