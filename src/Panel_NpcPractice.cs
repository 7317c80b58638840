/*
 * Shows an NPC's cultivation state: gong and stage with bottleneck markers, magics, fight skills,
 * per-fabao combat stats and efficiency gauges. UpdateData(Npc) only stores the NPC; the private
 * UpdateData rebuilds the static parts on OnShow and on practice change events for that NPC, while
 * OnUpdate refreshes progress each frame and picks the mode page. Button handlers are wired once
 * in the constructor and read the npc field at click time. ColdDown links the two halves:
 * UpdateData points it at a countdown label and OnUpdate keeps its text current.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.Fight;
using XiaWorld.UI.InGame;

public class Panel_NpcPractice : Panel_Base
{
	private UI_NpcPracticePanel Panel;

	private Npc npc;

	/// <summary>
	/// Scratch list of equipped attack fabao, filled and emptied within each UpdateData call.
	/// </summary>
	private List<ItemThing> fabaoCahce = new List<ItemThing>();

	/// <summary>
	/// The eight bottleneck markers on the stage bar, matched by index to the current stage's
	/// Necks.
	/// </summary>
	private UI_NickItem[] flags;

	/// <summary>
	/// Countdown label of the active bottleneck, or null when none is counting down.
	/// </summary>
	private GObject ColdDown;

	public Panel_NpcPractice(UI_NpcPracticePanel p)
	{
		Panel = p;
		Panel.m_n149.onClick.Add(delegate
		{
			// Promotion is refused when disciples plus those waiting to be received reach the cap,
			// e.g. 9 + 1 against a cap of 10; otherwise the NPC is promoted and the info window
			// closes.
			if (SchoolMgr.Instance.GetSchoolData(g_emSchoolData.NumDisciple) + SchoolMgr.Instance.GetSchoolData(g_emSchoolData.WaitReceive) >= SchoolMgr.Instance.GetDiscipleMax())
			{
				Wnd_Message.Show(string.Format(TFMgr.Get("内门弟子数量达到上限:{0}。\n内门弟子数量受门派规模影响。\n你可以扩大门派规模或者将其他弟子踢出门派。"), SchoolMgr.Instance.GetDiscipleMax()));
			}
			else
			{
				SchoolMgr.Instance.UpNpc2Disciple(npc);
				Wnd_NpcInfo.Instance.Hide();
			}
		});
		flags = new UI_NickItem[8] { Panel.m_n106.m_nick1, Panel.m_n106.m_nick2, Panel.m_n106.m_nick3, Panel.m_n106.m_nick4, Panel.m_n106.m_nick5, Panel.m_n106.m_nick6, Panel.m_n106.m_nick7, Panel.m_n106.m_nick8 };
		Panel.m_gongname.onClick.Add(ShowGong);
		Panel.m_stagename.onClick.Add(ShowGong);
		Panel.m_n249.onClick.Add(delegate
		{
			Wnd_SkillTree.Instance.ShowTree(npc);
		});
		Panel.m_n261.onClick.Add(delegate
		{
			if (npc != null)
			{
				// The checkbox is read after the click, so selected means the flag is off; the
				// dependent m_n263 option is shown only while this one is selected.
				npc.CloseEatP = !Panel.m_n261.selected;
			}
			Panel.m_n263.visible = !npc.CloseEatP;
		});
		Panel.m_n263.onClick.Add(delegate
		{
			if (npc != null)
			{
				npc.CloseDanFrist = !Panel.m_n263.selected;
			}
		});
		Panel.m_n262.onClick.Add(delegate
		{
			if (npc != null)
			{
				npc.HardZJ = Panel.m_n262.selected;
			}
		});
	}

	private void ShowGong()
	{
		// Opens gong selection for this NPC, passing its current gong's name.
		Wnd_SelectGongs2.Instance.Select(npc, null, npc.PropertyMgr.Practice.Gong.Name);
	}

	private void OnSelectMaster(List<int> npcids)
	{
		// Only the first chosen id is used; null or empty choices do nothing.
		if (npcids != null && npcids.Count > 0)
		{
			int target_id = npcids[0];
			npc.PropertyMgr.Practice.PreApprentice(null, ThingMgr.Instance.FindThingByID(target_id) as Npc);
		}
	}

	private void UpdateData()
	{
		// The options are editable only for the player's own NPCs that are not visitors, puppets
		// or zombies.
		Panel.m_n261.enabled = npc.IsPlayerThing && !npc.IsVistor && !npc.IsPuppet && !npc.IsZombie;
		Panel.m_n261.selected = !npc.CloseEatP;
		Panel.m_n263.selected = !npc.CloseDanFrist;
		Panel.m_n263.visible = Panel.m_n261.selected;
		Panel.m_n263.enabled = Panel.m_n261.enabled;
		Panel.m_n262.visible = Panel.m_n261.enabled;
		Panel.m_n262.selected = npc.HardZJ;
		Panel.m_canwu.visible = npc.Race.RaceType == g_emNpcRaceType.Wisdom;
		Panel.m_prank.text = GameDefine.GongStageLevelTxt[npc.PropertyMgr.Practice.GongStateLevel];
		// Cleared first so OnUpdate only refreshes a countdown found in this rebuild.
		ColdDown = null;
		NpcPractice practice = npc.PropertyMgr.Practice;
		if (practice.Gong != null)
		{
			Panel.m_gongelement.m_Fouls.selectedIndex = (int)practice.Gong.ElementKind;
			Panel.m_gongname.title = practice.Gong.DisplayName;
			Panel.m_gongname.tooltips = practice.Gong.Desc;
			if (practice.CurStage != null)
			{
				for (int i = 0; i < flags.Length; i++)
				{
					UI_NickItem nitem = flags[i];
					nitem.visible = false;
					// The clickable side follows the marker's direction: right when m_Dir is 0,
					// left otherwise.
					GButton gButton = ((nitem.m_Dir.selectedIndex == 0) ? nitem.m_right : nitem.m_left).asButton;
					nitem.m_left.grayed = true;
					nitem.m_right.grayed = true;
					// Markers beyond the stage's neck count stay hidden and grayed.
					if (i >= practice.CurStage.Necks.Count)
					{
						continue;
					}
					nitem.visible = true;
					GongStageNeck gongStageNeck = practice.CurStage.Necks[i];
					gButton.title = $"{gongStageNeck.DisplayName}";
					// Location runs from 0 at the bar's bottom to 1 at its top; with the bar at y
					// 0, height 200 and Location 0.25 the marker sits at 150.
					nitem.SetXY(nitem.x, Panel.m_n106.m_bar_v.y + Panel.m_n106.m_bar_v.height - Panel.m_n106.m_bar_v.height * gongStageNeck.Location);
					nitem.tooltips = gongStageNeck.Desc;
					GObject child = gButton.GetChild("ColdDown");
					child.text = string.Empty;
					// Only the marker at NeckIndex is lit and animated, and only while TouchNeck
					// is set and the player's NPC can do magic.
					if (practice.NeckIndex == i && practice.TouchNeck && npc.CanDoMagic() && npc.IsPlayerThing)
					{
						gButton.grayed = false;
						// Clearing first keeps repeated rebuilds from stacking click handlers on
						// the same button.
						gButton.onClick.Clear();
						gButton.GetTransitionAt(0).Play(-1);
						if (npc.IsPlayerThing && !npc.IsVistor)
						{
							gButton.onClick.Add(delegate
							{
								if (!gButton.grayed)
								{
									Wnd_BrokenNeck.Instance.ShowOrUpdate(npc);
								}
							});
						}
						if (gongStageNeck.NeckCountdown > 0f && !npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTICEDIE))
						{
							child.text = GameDefine.Time2String(practice.GetNeckCountdown(), justday: true);
							ColdDown = child;
						}
					}
					else
					{
						gButton.GetTransitionAt(0).Stop();
					}
				}
			}
		}
		// Lists go back to the pool before refilling, so each rebuild starts empty.
		Panel.m_mijis.RemoveChildrenToPool();
		if (npc.PropertyMgr.Practice.Magics != null)
		{
			for (int i = 0; i < npc.PropertyMgr.Practice.Magics.Count; i++)
			{
				string key = npc.PropertyMgr.Practice.Magics[i];
				MagicDef magicDef = PracticeMgr.Instance.GetMagicDef(key);
				UI_ItemMiji obj2 = Panel.m_mijis.AddItemFromPool() as UI_ItemMiji;
				obj2.title = magicDef.DisplayName;
				obj2.tooltips = magicDef.Desc;
				obj2.icon = magicDef.Icon;
			}
		}
		Panel.m_shufa.RemoveChildrenToPool();
		if (npc.FightBody.Skills.Count != 0)
		{
			foreach (KeyValuePair<string, float> skill in npc.FightBody.Skills)
			{
				FightSkillDef fightSkillDef = FightMgr.Instance.GetSkillDef(skill.Key);
				// Skills without a def or with ShowInUI of 0 are not listed.
				if (fightSkillDef != null && fightSkillDef.ShowInUI > 0)
				{
					UI_ItemMiji obj3 = Panel.m_shufa.AddItemFromPool() as UI_ItemMiji;
					obj3.title = fightSkillDef.DisplayName;
					obj3.tooltips = FightDefine.GetSkillDesc(fightSkillDef.Name, npc);
					obj3.icon = fightSkillDef.GetIcon();
				}
			}
		}
		// Labels and formats are indexed by the same stat number k that GetFabaoValue uses, so
		// their order must match its switch.
		string[] array = new string[10]
		{
			TFMgr.Get("法宝战斗强度:"),
			TFMgr.Get("法宝灵气容量:"),
			TFMgr.Get("法宝回灵速度:"),
			TFMgr.Get("法宝攻击间隔:"),
			TFMgr.Get("法宝飞行速度:"),
			TFMgr.Get("法宝转弯速度:"),
			TFMgr.Get("术法伤害加成:"),
			TFMgr.Get("术法冷却缩短:"),
			TFMgr.Get("术法消耗加成:"),
			TFMgr.Get("护盾强度:")
		};
		string[] array2 = new string[10]
		{
			"{0:N0}",
			"{0:N0}",
			TFMgr.Get("{0:F1}/秒"),
			TFMgr.Get("{0:F1}秒"),
			TFMgr.Get("{0:F0}米/秒"),
			TFMgr.Get("{0:F0}度/秒"),
			"{0:P1}",
			"{0:P1}",
			"{0:P1}",
			TFMgr.Get("{0:N2}点/灵气")
		};
		g_emEquipType[] atkFabaoEquipTypes = GameDefine.AtkFabaoEquipTypes;
		foreach (g_emEquipType key2 in atkFabaoEquipTypes)
		{
			ItemThing equip = npc.GetEquip(key2);
			if (equip != null)
			{
				fabaoCahce.Add(equip);
			}
		}
		// Expects m_FightPs to have at most ten children, one per stat.
		for (int k = 0; k < Panel.m_FightPs.numChildren; k++)
		{
			GLabel asLabel = Panel.m_FightPs.GetChildAt(k).asLabel;
			float num = 0f;
			string text = array[k];
			foreach (ItemThing item in fabaoCahce)
			{
				float fabaoValue = GetFabaoValue(item, k, npc);
				num += fabaoValue;
				text += $"\n\t{item.GetName()}:{string.Format(array2[k], fabaoValue)}";
			}
			// Stats 0 to 2 are summed over equipped fabao and 3 to 9 averaged; e.g. attack
			// intervals of 2 and 3 seconds show as 2.5.
			switch (k)
			{
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
				if (fabaoCahce.Count > 0)
				{
					num /= (float)fabaoCahce.Count;
				}
				break;
			}
			asLabel.title = array[k] + string.Format(array2[k], num);
			// Only the first six stats list the per-fabao breakdown in their tooltip.
			if (k >= 6)
			{
				asLabel.tooltips = asLabel.title;
			}
			else
			{
				asLabel.tooltips = text;
			}
		}
		// Emptied so the next rebuild does not count the same fabao twice.
		fabaoCahce.Clear();
	}

	/// <summary>
	/// Stats 0 and 2 to 5 scale a fabao property by 1 plus the NPC's matching bonus, so AttackPower
	/// 100 with bonus 0.2 gives 120; stat 1 is MaxLing, 6 to 8 are bare bonus ratios, and 9 is the
	/// shield rate times 1 plus its bonus, plus a flat equip add. A null fabao gives 0 for stats 0
	/// to 5, and any index outside 0 to 9 gives 0.
	/// </summary>
	public static float GetFabaoValue(ItemThing fabao, int i, Npc npc)
	{
		float num = 0f;
		if (fabao == null && i >= 0 && i <= 5)
		{
			num = 0f;
		}
		else
		{
			switch (i)
			{
			case 0:
				num = fabao.Fabao.GetProperty(g_emFaBaoP.AttackPower) * (1f + fabao.Fabao.GetNpcPropertyFinalValue(npc, "NpcFight_FabaoPowerAddP"));
				break;
			case 1:
				num = fabao.MaxLing;
				break;
			case 2:
				num = fabao.Fabao.GetProperty(g_emFaBaoP.LingRecover) * (1f + fabao.Fabao.GetNpcPropertyFinalValue(npc, "NpcFight_FabaoLingRecoverAddP"));
				break;
			case 3:
				num = fabao.Fabao.GetProperty(g_emFaBaoP.AttackRate) * (1f + fabao.Fabao.GetNpcPropertyFinalValue(npc, "NpcFight_FabaoCoolDownAddP"));
				break;
			case 4:
				num = fabao.Fabao.GetProperty(g_emFaBaoP.FlySpeed) * (1f + fabao.Fabao.GetNpcPropertyFinalValue(npc, "NpcFight_FabaoFlySpeedAddP"));
				break;
			case 5:
				num = fabao.Fabao.GetProperty(g_emFaBaoP.RotSpeed) * (1f + fabao.Fabao.GetNpcPropertyFinalValue(npc, "NpcFight_FabaoTurnSpeedAddP"));
				break;
			case 6:
				num = fabao.Fabao.GetNpcPropertyFinalValue(npc, "NpcFight_SpellPowerAddP");
				break;
			case 7:
				num = fabao.Fabao.GetNpcPropertyFinalValue(npc, "NpcFight_SpellCoolDownAddP");
				break;
			case 8:
				num = fabao.Fabao.GetNpcPropertyFinalValue(npc, "NpcFight_SpellLingCostAddP");
				break;
			case 9:
				num = fabao.Fabao.GetNpcPropertyFinalValue(npc, "NpcFight_ShieldConversionRate") * (1f + fabao.Fabao.GetNpcPropertyFinalValue(npc, "NpcFight_ShieldConversionRateAddP")) + fabao.Fabao.GetNpcPropertyFinalValue(npc, "NpcFight_ShieldConversionEquipAdd");
				break;
			}
		}
		return num;
	}

	public override void OnShow(object[] objs = null)
	{
		// Rebuilds before subscribing; OnHide removes the same handler.
		UpdateData();
		XiaWorld.EventMgr.Instance.RegisterEvent(XiaWorld.g_emEvent.NpcPracticeChange, OnNpcPracticeChange);
	}

	private void OnNpcPracticeChange(XiaWorld.Thing t, object[] objs)
	{
		// Rebuilds only for events about this panel's NPC.
		if (!(t != npc))
		{
			UpdateData();
		}
	}

	public override void OnHide()
	{
		ColdDown = null;
		XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.NpcPracticeChange, OnNpcPracticeChange);
	}

	public override void OnUpdate(float dt)
	{
		NpcPractice practice = npc.PropertyMgr.Practice;
		// Mode is chosen in order, later rules overriding: 1 with a gong and not waiting to be
		// received, else 0; disciples always 1; 0 becomes 3 when school practice is off;
		// WorkBroken forces 2.
		Panel.m_Mode.selectedIndex = ((npc.PropertyMgr.Practice.Gong != null && !npc.HasSpecialFlag(g_emNpcSpecailFlag.WaitReceive)) ? 1 : 0);
		if (npc.IsDisciple)
		{
			Panel.m_Mode.selectedIndex = 1;
		}
		if (Panel.m_Mode.selectedIndex == 0 && !SchoolMgr.Instance.Practice)
		{
			Panel.m_Mode.selectedIndex = 3;
		}
		if (npc.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken))
		{
			Panel.m_Mode.selectedIndex = 2;
		}
		if (Panel.m_Mode.selectedIndex == 1)
		{
			if (practice.Gong == null)
			{
				return;
			}
			Panel.m_n251.visible = npc.PropertyMgr.Practice.TreeActived;
			// Stage progress as a percentage, e.g. StageValue 300 of 1200 gives 25.
			Panel.m_n106.value = practice.StageValue / practice.CurStage.Value * 100f;
			Panel.m_n126.text = $"{practice.StageValue:0}/{practice.CurStage.Value}";
			Panel.m_stagename.title = practice.CurStage.DisplayName;
			Panel.m_stagename.tooltips = practice.CurStage.Desc;
			// MasterRank is zero-based, so rank 0 is shown as generation one.
			Panel.m_masterrank.text = string.Format(TFMgr.Get("{0}代弟子"), GameUlt.Num2Chinese(practice.MasterRank + 1));
			// Without a next stage the label shows a fixed text, or the GodCount when that is
			// nonzero.
			if (practice.NextStage != null)
			{
				Panel.m_nextstage.title = practice.NextStage.DisplayName;
				Panel.m_nextstage.tooltips = practice.NextStage.Desc;
			}
			else if (npc.PropertyMgr.Practice.GodCount == 0)
			{
				Panel.m_nextstage.tooltips = string.Empty;
				Panel.m_nextstage.title = TFMgr.Get("无");
			}
			else
			{
				Panel.m_nextstage.tooltips = TFMgr.Get("飞升滞留次数");
				Panel.m_nextstage.title = string.Format(TFMgr.Get("滞留{0}次"), npc.PropertyMgr.Practice.GodCount);
			}
			Panel.m_n127.value = npc.Needs.GetNeedValue(g_emNeedType.MindState);
			int needLevel = npc.Needs.GetNeedLevel(g_emNeedType.MindState);
			Panel.m_n119.text = GameDefine.MindState2Txt[needLevel];
			if (npc.PropertyMgr.Practice.Master != null)
			{
				Panel.m_master.visible = true;
				Panel.m_master.text = TFMgr.Get("师父:") + npc.PropertyMgr.Practice.Master.GetName();
			}
			else
			{
				Panel.m_master.visible = false;
			}
			// A positive GoldLevel switches from the body view to the gold view.
			if (practice.GoldLevel > 0)
			{
				Panel.m_Body.visible = false;
				Panel.m_Gold.visible = true;
				Panel.m_n155.text = string.Format(TFMgr.Get("{0}品"), GameUlt.Num2BigString(practice.GoldLevel));
				Panel.m_n226.tooltips = string.Format(TFMgr.Get("金丹灵气：{0:N0}\n根本灵气：{1:F0}\n炼精化气：{2:F0}\n上品金丹(1-3)：丹成上品，此世有成仙之契机。\n中品金丹(4-6):丹成中品，修成元婴已是极限，若想飞升，倍加艰难。\n下品金丹(7-9):丹成下品，想修成元婴也将阻难重重。"), practice.GoldLing, practice.GoldLing * 0.015f, practice.AccumulativeLing);
			}
			else
			{
				Panel.m_Gold.visible = false;
				Panel.m_n155.text = string.Empty;
				Panel.m_Body.visible = true;
				string[] array = GameDefine.DingLu2DescTxt[npc.PropertyMgr.Practice.GetDingLuLevel()];
				Panel.m_n267.text = array[0];
				Panel.m_n269.tooltips = string.Format(TFMgr.Get("鼎炉\n鼎炉之限：{0:F0}\n炼精化气：{1:F0}/{0:F0}\n阶段：{2}\n{3}\n\n[color=#D06508]炼精化气：修炼时消耗精元并提高灵气最大值。\n鼎炉之限：肉身所能承担炼精化气的最大数值，由先天潜力决定。[/color]"), npc.PropertyMgr.Practice.GetMaxAccumulativeLing(), npc.PropertyMgr.Practice.AccumulativeLing, array[0], array[1]);
			}
			Panel.m_Neck.selectedIndex = (practice.TouchNeck ? 1 : 0);
			// Keeps the countdown label chosen by UpdateData current each frame.
			if (ColdDown != null)
			{
				ColdDown.text = GameDefine.Time2String(practice.GetNeckCountdown(), justday: true);
			}
			Panel.m_tianqian.text = $"     {npc.PropertyMgr.Practice.GetPenalty():F0}";
			UpdataSpeed();
		}
		else if (Panel.m_Mode.selectedIndex == 0)
		{
			// Foundation progress against a fixed 25000, so 12500 fills half the bar.
			Panel.m_zhuji.value = practice.ZhuJiValue / 25000f * 100f;
			Panel.m_n125.text = $"{practice.ZhuJiValue:0}/{25000f}";
			Panel.m_n149.visible = npc.PropertyMgr.Practice.IsZhuJi;
			// While disabled, the text says which job the master is doing, with a default when the
			// master has none, or a separate text when there is no master.
			Panel.m_n149.enabled = !npc.PropertyMgr.Practice.IsWaitReceive() && npc.CanDoAction;
			if (!Panel.m_n149.enabled)
			{
				Npc master = npc.PropertyMgr.Practice.Master;
				if (master != null)
				{
					string text = TFMgr.Get("发呆");
					if (master.JobEngine.CurJob != null)
					{
						text = master.JobEngine.CurJob.jobdef.DisplayName;
					}
					Panel.m_n156.text = string.Format(TFMgr.Get("等待师父{1}完成{0}。"), text, master.GetName());
				}
				else
				{
					Panel.m_n156.text = TFMgr.Get("正在感悟天地");
				}
			}
			else
			{
				Panel.m_n156.text = string.Empty;
			}
		}
		else if (Panel.m_Mode.selectedIndex == 2)
		{
			if (!World.Instance.IsRealMode)
			{
				// Outside real mode progress is UnderstandV out of 500, so 250 gives 50 and shows
				// about 50%; in real mode it stays hidden.
				Panel.m_broken.value = practice.UnderstandV / 500f * 100f;
				Panel.m_n163.text = $"{Panel.m_broken.value / 100.0:P0}";
			}
			else
			{
				Panel.m_broken.value = 0.0;
				Panel.m_n163.text = TFMgr.Get("未知");
			}
		}
		base.OnUpdate(dt);
	}

	/// <summary>
	/// Sets each efficiency gauge from one factor through GetPlusFlag, reusing the local variable
	/// for each factor in turn.
	/// </summary>
	private void UpdataSpeed()
	{
		float npcFiveBaseEfficiency = npc.PropertyMgr.Practice.GetFiveBaseEfficiency();
		Panel.m_n215.m_Mode.selectedIndex = GetPlusFlag(npcFiveBaseEfficiency);
		npcFiveBaseEfficiency = 1f;
		// Element efficiency stays 1 when ElementKind is 0, otherwise it is mapped from the
		// element power at the NPC's cell.
		if (npc.PropertyMgr.Practice.Gong.ElementKind != 0)
		{
			float elementPower = npc.map.GetElementPower(npc.Key, npc.PropertyMgr.Practice.Gong.ElementKind);
			npcFiveBaseEfficiency = GameDefine.GetValueByMap(GameDefine.ElementPower2PracticeEfficiency, elementPower);
		}
		Panel.m_n212.m_Mode.selectedIndex = GetPlusFlag(npcFiveBaseEfficiency);
		npcFiveBaseEfficiency = npc.PropertyMgr.Practice.GetMasterEffect();
		Panel.m_n213.m_Mode.selectedIndex = GetPlusFlag(npcFiveBaseEfficiency);
		npcFiveBaseEfficiency = 1f;
		// The location factor is the building's effectiveness inside one, else the terrain's at
		// the NPC's cell, judged from 1 in steps of 0.3.
		if (npc.InBuilding != null)
		{
			npcFiveBaseEfficiency = npc.InBuilding.PracticeEffectiveness;
		}
		else
		{
			TerrainDef terrain = npc.map.Terrain.GetTerrain(npc.Key);
			npcFiveBaseEfficiency = terrain.PracticeEffectiveness;
		}
		Panel.m_n208.m_Mode.selectedIndex = GetPlusFlag(npcFiveBaseEfficiency, 1f, 0.3f);
		float ling = npc.map.GetLing(npc.Key);
		// The spirit factor comes from the cell's ling, centred on 1.2; ling 100 gives 2.2, capped
		// at five steps above.
		npcFiveBaseEfficiency = 0.2f + ling / 50f;
		Panel.m_n209.m_Mode.selectedIndex = GetPlusFlag(npcFiveBaseEfficiency, 1.2f, 0.1f);
		npcFiveBaseEfficiency = npc.GetProperty("EmotionEfficiency");
		Panel.m_n210.m_Mode.selectedIndex = GetPlusFlag(npcFiveBaseEfficiency, 0.9f);
		npcFiveBaseEfficiency = GameDefine.MindState2PracticeSpeed[npc.Needs.GetNeedLevel(g_emNeedType.MindState)];
		Panel.m_n211.m_Mode.selectedIndex = GetPlusFlag(npcFiveBaseEfficiency);
		npcFiveBaseEfficiency = npc.PropertyMgr.Practice.Season2Practice();
		Panel.m_n259.m_Mode.selectedIndex = GetPlusFlag(npcFiveBaseEfficiency, 1f, 0.06f);
	}

	/// <summary>
	/// Maps v to a gauge index from 0 to 10 where 5 means v equals b; each started step of offset
	/// moves one index, capped at five either way. With defaults, v 1.25 gives ceil(2.5) = 3, so 8,
	/// and v 0.85 gives 2 below, so 3.
	/// </summary>
	private int GetPlusFlag(float v, float b = 1f, float offset = 0.1f)
	{
		int num = 0;
		int num2 = 1;
		if (v >= b)
		{
			v -= b;
			num = Mathf.Clamp(Mathf.CeilToInt(v / offset), 0, 5);
		}
		else
		{
			v = b - v;
			num = Mathf.Clamp(Mathf.CeilToInt(v / offset), 0, 5);
			num2 = -1;
		}
		return num * num2 + 5;
	}

	/// <summary>
	/// Only stores the NPC; it must be set before OnShow and OnUpdate, which read it directly.
	/// </summary>
	public void UpdateData(Npc me)
	{
		npc = me;
	}
}
