/*
 * Shows a delayed hover tooltip for a game Thing (an item, plant, building or puppet Npc) and
 * keeps its text current while it is open. AddBind hooks rollover handlers that look the thing up
 * by its stored ID and pass it to ShowOrUpdate. OnShowUpdate then records the thing, the optional
 * viewing Npc and the stay flag. OnUpdate reveals the panel after a short delay, refreshes it
 * every half second, and hides it when the thing becomes invalid or when the keep countdown runs
 * out on a non-stay show. UpdateData picks a per-type builder, and each builder writes rich text
 * that ends with the block from GetWuTiBaseInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using XiaWorld;
using XiaWorld.ThingStep;
using XiaWorld.UI.InGame;
using XiaWorld.Fight;

public class Wnd_TipPopPanel : Window
{
	private UI_Tip_PopPanel UIInfo;
	/// <summary>
	/// Seconds of unscaled time left before a non-stay tooltip hides itself. Every OnShowUpdate
	/// resets it to 0.1, so such a tooltip closes within about 0.1 s unless it is shown again.
	/// </summary>
	private float keep = 2f;
	/// <summary>
	/// Unscaled seconds since the last hide. The panel stays invisible until this reaches 0.3, or
	/// reveals on the first update when stay is set.
	/// </summary>
	private float waitshow = 0;
	/// <summary>
	/// Countdown to the next periodic UpdateData while the panel is visible. It restarts at 0.5 s
	/// after each refresh.
	/// </summary>
	private float updatawait = 0.5f;
	private Thing thing;
	/// <summary>
	/// When true, the keep countdown is ignored and the reveal delay is skipped, so the tooltip
	/// stays until it is hidden explicitly.
	/// </summary>
	private bool stay = false;
	/// <summary>
	/// Optional viewer passed as the second show argument. Only the esoterica section reads it, to
	/// compare the viewer's realm level against the required one.
	/// </summary>
	private Npc npc;

	public static Wnd_TipPopPanel Instance
	{
		get
		{
			return UILogicMgr.GetWindow<Wnd_TipPopPanel>();
		}
	}

	/// <summary>
	/// Builds the panel once and starts it hidden with pointer input off. Visibility is later
	/// controlled by the waitshow logic in OnUpdate, not by the window show itself.
	/// </summary>
	protected override void OnInit()
	{
		UIInfo = UI_Tip_PopPanel.CreateInstance();
		this.contentPane = UIInfo;
		this.contentPane.visible = false;

		UIInfo.opaque = false;
		UIInfo.touchable = false;
	}

	protected override void OnShowUpdate(params object[] objs)
	{
		// Positions the popup near the pointer through FairyGUI's popup placement on every show or
		// update call.
		xy = GRoot.inst.GetPoupPosition(contentPane);
		// A short keep means a caller must keep re-showing a non-stay tooltip or it closes almost
		// at once.
		keep = 0.1f;

		// Turns off the HUD highlight of the thing that was shown before, before the field is
		// replaced, so a stale thing does not stay highlighted.
		if (thing != null)
		{
			EventMgr.Instance.EventTrigger(g_emEvent.UpdateThingHUD, thing, false);
		}

		// The "as" cast yields null for a non-Thing argument. OnUpdate then hides the window on
		// its next tick.
		thing = objs[0] as Thing;

		// For a thing tagged ItemShelf that holds items, the tip describes the first stored item
		// instead of the shelf itself.
		if (thing != null && thing.TagData.CheckTag("ItemShelf") > 0 && thing.Bag.m_lisItems.Count > 0)
		{
			thing = thing.Bag.m_lisItems[0];
		}

		// Both optional fields are reset first so that values from an earlier show do not carry
		// into a call with fewer arguments.
		npc = null;
		stay = false;

		if (objs.Length > 1)
		{
			npc = (Npc)objs[1];
		}

		if (objs.Length > 2)
		{
			stay = (bool)objs[2];
		}

		// If the panel is already on screen, it refreshes at once. Otherwise the first fill waits
		// for the delayed reveal in OnUpdate.
		if (contentPane.visible)
		{
			EventMgr.Instance.EventTrigger(g_emEvent.UpdateThingHUD, thing, true);
			UpdateData();
		}
	}

	private void UpdateData()
	{
		// At or above this MaxLing the bar is pinned full and only the current value is printed.
		// Below it, LingV 30 with MaxLing 120 gives a bar value of 25 and the text "30/120".
		if (thing.MaxLing >= 9999999f)
		{
			UIInfo.m_Ling.value = 100;
			UIInfo.m_lingtxt.text = string.Format("{0:F0}", thing.LingV);
		}
		else
		{
			UIInfo.m_Ling.value = thing.LingV / thing.MaxLing * 100;
			UIInfo.m_lingtxt.text = string.Format("{0:F0}/{1:F0}", thing.LingV, thing.MaxLing);
		}

		// The layout controller and the fengshui badge are reset on every refresh because only
		// UpdateBuilding turns them on. A ThingType outside the switch keeps whatever the other
		// fields held before.
		UIInfo.m_Type.selectedIndex = 0;
		UIInfo.m_fengshui.visible = false;

		switch (thing.ThingType)
		{
			case g_emThingType.Item:
				UpdateItem();
				break;
			case g_emThingType.Plant:
				UpdatePlant();
				break;
			case g_emThingType.Building:
				UpdateBuilding();
				break;
			case g_emThingType.Npc:
				UpdateNpc();
				break;
		}
	}

	/// <summary>
	/// Builds the shared "[物体]" block used by every builder. Index 7 adds a leading newline when
	/// WrapBegin is set, index 8 adds a trailing newline when WrapEnd is set, and index 10 appends
	/// the Lua GetTipInfo text, falling back to empty when there is no luaclass or the call returns
	/// null.
	/// </summary>
	private string GetWuTiBaseInfo(bool WrapBegin = false, bool WrapEnd = false)
	{
		float addlingspeed = thing.GetAddLingSpeed();
		string st = TFMgr.Get("{7}<font color=#D06508>[物体]</font>\n灵气：{1:N0}（{5}{6:N2}/s）\n聚灵：{4} {9}\n美观：{0}\n品阶：{3}\n品质：{2}{10}{8}");
		st = string.Format(st,
			GetBeautyDesc(thing.Beauty),
			thing.LingV,
			GetQualityDesc(thing.GetQuality()),
			GetRateDesc(thing.Rate),
			GetLingPower(thing.def, thing),
			addlingspeed >=0 ? "+" : string.Empty,
			addlingspeed,
			WrapBegin ? "\n" : string.Empty,
			WrapEnd ? "\n" : string.Empty,
			GetLingRange(thing.def, thing),
			(thing.luaclass != null ?  thing.luaclass.CallFunction<string>("GetTipInfo") : string.Empty) ?? string.Empty
		);

		return st;
	}

	/// <summary>
	/// Describes an Npc thing with a fixed label, then optional source material, author, durability
	/// and the MoveSpeed property, followed by the shared base block. The hp bar is not set here.
	/// </summary>
	private void UpdateNpc()
	{
		Npc def = thing as Npc;
		UIInfo.m_n3.text = GameDefine.BindUBBColor(GameDefine.GetRateColor(def.Rate), def.GetName());
		UIInfo.m_n8.m_Fouls.selectedIndex = (int)def.ElementKind;
		UIInfo.m_Type.selectedIndex = 0;
		UIInfo.m_fengshui.visible = false;
		UIInfo.m_Desc.text = GameDefine.GetFixedStory(null, def.GetDesc());
		UIInfo.m_n11.visible = false;

		UIInfo.m_n10.text = TFMgr.Get("傀儡");

		string desc = string.Empty;
		if (def.StuffDef != null)
		{
			desc += string.Format(TFMgr.Get("<font color=#D06508>[原材料]</font>\n{0}\n"), def.StuffDef.ThingName);
		}
		desc += TFMgr.Get("<font color=#D06508>[傀 儡]</font>\n");
		desc += string.Format(TFMgr.Get("主人：{0}\n"), def.Author);
		desc += string.Format(TFMgr.Get("耐久：{0:F0}/{1:F0}\n"), def.Hp, def.MaxHp);
		desc += string.Format(TFMgr.Get("移动速度：{0:F1}米/秒\n"), def.PropertyMgr.GetProperty("MoveSpeed", true, false));
		desc += GetWuTiBaseInfo();

		UIInfo.m_ThingInfoTxt.text = desc;
	}

	private void UpdateBuilding()
	{
		BuildingThing def = thing as BuildingThing;

		// The fengshui layout (controller index 1) appears only when the world has fengshui
		// enabled and the building has a rank. Otherwise the plain layout is restored.
		if (World.Instance.Fengshui && def.FengShui != g_emFengshuiRank.None)
		{
			UIInfo.m_Type.selectedIndex = 1;
			UIInfo.m_fengshui.m_Fs.selectedIndex = (int)def.FengShui;
			UIInfo.m_fengshui.visible = true;
		}
		else
		{
			UIInfo.m_Type.selectedIndex = 0;
			UIInfo.m_fengshui.visible = false;
		}

		UIInfo.m_n3.text = GameDefine.BindUBBColor(GameDefine.GetRateColor(def.Rate), def.GetName());
		UIInfo.m_n8.m_Fouls.selectedIndex = (int)def.ElementKind;
		UIInfo.m_Desc.text = GameDefine.GetFixedStory(null, def.GetDesc());
		UIInfo.m_n11.visible = false;

		// States ordered before Working in the enum count as unfinished, so the bar shows build
		// progress instead. For example, a BuildPercentage of 0.42 gives a bar value of 42 and the
		// text "42%".
		if (def.BuildingState < g_emBuildingState.Working)
		{
			UIInfo.m_Hp.value = def.BuildPercentage * 100;
			UIInfo.m_hptxt.text = string.Format("{0:N0}%", def.BuildPercentage * 100f);
		}
		else
		{
			UIInfo.m_Hp.value = def.Hp / def.MaxHp * 100;
			UIInfo.m_hptxt.text = string.Format("{0:N0}/{1}", thing.Hp, thing.MaxHp);
		}

		string st = string.Empty;
		// States not listed here leave the status suffix empty.
		switch (def.BuildingState)
		{
			case g_emBuildingState.Stoped:
				st = TFMgr.Get("(停止工作)");
				break;
			case g_emBuildingState.Building:
				st = TFMgr.Get("(建造中)");
				break;
			case g_emBuildingState.WaitBuild:
				st = TFMgr.Get("(等待建造)");
				break;
			case g_emBuildingState.WaitingMats:
				st = TFMgr.Get("(缺乏建造材料)");
				break;
			case g_emBuildingState.WaitMats:
				st = TFMgr.Get("(等待建造材料)");
				break;
			case g_emBuildingState.WaitMove:
				st = TFMgr.Get("(等待被移动)");
				break;
			case g_emBuildingState.WaitMoveHere:
				st = TFMgr.Get("(等待安装)");
				break;
			case g_emBuildingState.Working:
				st = TFMgr.Get("(正常工作)");
				break;
			case g_emBuildingState.Destroied:
				st = TFMgr.Get("(被摧毁)");
				break;
		}

		UIInfo.m_n10.text = TFMgr.Get("建筑") + st;

		st = string.Empty;
		if (def.StuffDef != null)
		{
			st += string.Format(TFMgr.Get("<font color=#D06508>[原材料]</font>\n{0}\n"), def.StuffDef.ThingName);
		}

		// The "[建 筑]" header is appended only if at least one detail line below sets wrap, so a
		// building with no details shows no empty header.
		bool wrap = false;
		string tempstr = TFMgr.Get("<font color=#D06508>[建 筑]</font>");
		if (def.def.Building.NoFengshui <= 0 && World.Instance.Fengshui)
		{
			tempstr += string.Format(TFMgr.Get("[color=#00FF00](风水建筑)[/color]"));
			wrap = true;
		}

		if (def.DriveMachine != null)
		{
			tempstr += string.Format(TFMgr.Get("\n燃料剩余: {0:F0}秒"), def.DriveMachine.Duration);
			wrap = true;
		}

		if (def.def.Name == "WaterTank")
		{
			wrap = true;
			tempstr += string.Format(TFMgr.Get("\n水量: {0}"), def.Bag.GetItemCount("Item_Water"));
		}

		if (def.def.Name == "Building_YiTui")
		{
			wrap = true;
			tempstr += string.Format(TFMgr.Get("\n香火值: {0:F2}"), def.Incense);
		}

		if (def.Owners != null && def.Owners.Count > 0)
		{
			string values = string.Empty;

			// Owner names are joined with a comma after every name, including the last one.
			for (int i = 0; i < def.Owners.Count; i++)
			{
				values += def.Owners[i].Name + ",";
			}

			wrap = true;
			tempstr += string.Format(TFMgr.Get("\n拥有者: {0}"), values);
		}

		if (def.def.Building.ProduceKind != g_emProduceKind.None)
		{
			wrap = true;
			// Maps the produce kind to a work type through ProdeceLinkWork before taking its
			// display name.
			tempstr += string.Format(TFMgr.Get("\n所属工作: {0}"), GameDefine.GetWorkName(GameDefine.ProdeceLinkWork[def.def.Building.ProduceKind]));
		}

		if (wrap)
		{
			st += tempstr;
			st += "\n";
		}

		st += GetWuTiBaseInfo();

		// Debug fields appear only while Left Alt, Left Control and Left Shift are all held when a
		// refresh runs. Because the panel refreshes every 0.5 s, they show up shortly after the
		// keys are pressed.
		if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift))
		{
			st += "\nDEBUG:\n";
			st += string.Format("ID:{2}\nWorkSpace:{0}\nLock:{1}\nWorkCount:{3}\nBurningPoint:{4}\nByMod:{5}", 
			def.CheckWorkSpace(), def.Lock.LockCount, def.ID, def.WorkerCount, def.BurningPoint, def.FromMod);
		}

		UIInfo.m_ThingInfoTxt.text = st;
	}

	private void UpdatePlant()
	{
		PlantThing def = thing as PlantThing;
		UIInfo.m_n3.text = GameDefine.BindUBBColor(GameDefine.GetRateColor(def.Rate), def.GetName());
		UIInfo.m_n8.m_Fouls.selectedIndex = (int)def.ElementKind;
		UIInfo.m_Hp.value = def.Hp / def.MaxHp * 100;
		UIInfo.m_Desc.text = GameDefine.GetFixedStory(null, def.GetDesc());
		UIInfo.m_n11.visible = false;
		UIInfo.m_hptxt.text = string.Format("{0:N0}/{1}", thing.Hp, thing.MaxHp);

		// Every plant tip starts with its selectable state, whatever the plant's kind.
		string st = thing.def.SelectAble > 0 ? TFMgr.Get("<font color=#00FF00>可选中</font>\n") : TFMgr.Get("<font color=#FF0000>不可选中</font>\n");

		string state = string.Empty;

		// The growth section is built only for high and low plants that lack the _LittleRock tag.
		// The state suffix is computed only when growth is not disabled.
		if (def.def.Plant.Kind == g_emPlantKind.HighPlant || def.def.Plant.Kind == g_emPlantKind.LowPlant)
		{
			if (def.TagData.CheckTag("_LittleRock") <= 0)
			{
				if (!def.GrowDisable)
				{
					switch (def.PlantState)
					{
						case g_emPlantState.Growing:
							state = TFMgr.Get("(成长中)");
							break;
						case g_emPlantState.HarvestedDie:
							state = TFMgr.Get("(被收获)");
							break;
						case g_emPlantState.Riped:
							state = TFMgr.Get("(已成熟)");
							break;
						case g_emPlantState.Riping:
							state = TFMgr.Get("(成熟中)");
							break;
						case g_emPlantState.Wither:
							state = TFMgr.Get("(凋谢中)");
							break;
						case g_emPlantState.FireDie:
							state = TFMgr.Get("(被烧毁)");
							break;
					}

					// Later checks override the state from the switch. Zero efficiency replaces it
					// with the stopped text, and a resting plant clears the suffix entirely.
					if (def.GrowEfficiency == 0)
					{
						state = TFMgr.Get("(生长停止)");
					}

					if (def.IsRest)
					{
						state = string.Empty;
					}
				}

				st += string.Format(TFMgr.Get("<font color=#D06508>[植物]</font>\n生长效率:{0:N1}%"), def.GrowEfficiency * 100);

				// 枯萎原因显示
				if (def.WitherReason != g_emPlantWitherReason.None)
                {
					st += string.Format("[color=#FF0000]{0}[/color]", GameDefine.GetWitherReason(def.WitherReason));
				}
				st += string.Format(TFMgr.Get("\n生长百分比:{0:N1}%"), def.GrowProgress);
				st += string.Format(TFMgr.Get("\n成熟百分比:{0:N1}%"), def.HarvestProgress);
			}
		}

		// The category label is chosen independently of the growth section: ore for mines or
		// _LittleRock-tagged things, object for the Object kind, and plant for everything else.
		if (def.def.Plant.Kind == g_emPlantKind.Mine || def.TagData.CheckTag("_LittleRock") > 0)
		{
			UIInfo.m_n10.text = TFMgr.Get("矿石");
		}
		else if (def.def.Plant.Kind == g_emPlantKind.Object)
		{
			UIInfo.m_n10.text = TFMgr.Get("物体");
		}
		else
		{
			UIInfo.m_n10.text = TFMgr.Get("植物");
		}

		UIInfo.m_n10.text += state;

		// This section shows only for a spirit plant with a positive area ID. Index 8 adds "+"
		// only for a non-negative speed, index 9 picks the label from the sign of LingShaValue,
		// and index 10 prints the absolute value.
		if (def.bLingPlant && def.LingPlantAreaID > 0)
		{
			st += string.Format(
				TFMgr.Get("\n\n<font color=#D06508>[灵植]</font>\n{9}：{10:N2}%\n灵煞趋势：{8}{0:N2}/天\n　蕴养加成：{1}\n　天气加成：{2}\n　季节加成：{3}\n　五行加成：{4}\n　交感加成：{5}\n\n当前状态：{6}\n　{7}\n"),
				def.LingPlantAddvSpeed * 600,
				GameDefine.ValueToSymbol(def.YunYangLingShaSpeed, 0.001352f),
				GameDefine.ValueToSymbol(def.WeatherSpeed, 0.0012f),
				GameDefine.ValueToSymbol(def.world.Weather.GetSeasonLingShaIncreaseSpeed(def.ElementKind, def.world.YearDayCount), 0.0012f),
				GameDefine.ValueToSymbol(def.AreaElemPowerAverage, 0.0004f),
				GameDefine.ValueToSymbol(def.JiaoGanIncreaseSpeed, 0.00096f),
				GameDefine.GetValueByMap(GameDefine.LingShaTitle, def.LingShaValue),
				GameDefine.GetValueByMap(GameDefine.LingShaDesc, def.LingShaValue),
				def.LingPlantAddvSpeed < 0 ? string.Empty : "+",
				def.LingShaValue >= 0 ? TFMgr.Get("当前灵性") : TFMgr.Get("当前煞性"),
				Mathf.Abs(def.LingShaValue));
		}

		// WrapBegin puts a blank line between the plant text and the shared base block.
		st += GetWuTiBaseInfo(true);

		if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift))
		{
			st += "\nDEBUG:\n";
			st += string.Format("ID:{1}\nLock:{0}\nBurningPoint:{2}\nByMod:{3}\n", def.Lock.LockCount, def.ID, def.BurningPoint, def.FromMod);

			if (def.SpaceThing != null)
			{
				st += string.Format("SpaceFree:{0}/{1} SpaceLock:{2}", def.SpaceThing.Lock.FreeCount, def.SpaceThing.Lock.ToltalCount, def.SpaceThing.Lock.LockCount);
			}
		}

		UIInfo.m_ThingInfoTxt.text = st;
	}

	/// <summary>
	/// Returns the "none" text when the def has no Ling data or a zero AddionLing. Otherwise it
	/// shows the effective value from GetEffectSourceValue, rounded to a whole number.
	/// </summary>
	private string GetLingPower(ThingDef def, Thing thing)
	{
		if (def.Ling == null || def.Ling.AddionLing == 0)
		{
			return TFMgr.Get("无");
		}

		return string.Format("{0:0}", thing.GetEffectSourceValue(g_emMapEffectKind.LingAddion, def.Ling.AddionLing));
	}

	/// <summary>
	/// Uses the same guard as GetLingPower but returns an empty string, so the range part simply
	/// disappears from the base block.
	/// </summary>
	private string GetLingRange(ThingDef def, Thing thing)
	{
		if (def.Ling == null || def.Ling.AddionLing == 0)
		{
			return string.Empty;
		}

		return string.Format(TFMgr.Get("范围：{0}"), def.Ling.AddionRadius);
	}

	/// <summary>
	/// A negative quality drops the numeric suffix. For example, 0.87 gives "(87)" after the
	/// colored tier name.
	/// </summary>
	private string GetQualityDesc(float p)
	{
		string st = string.Empty;
		if (p >= 0) 
		{
			st = string.Format("({0:N0})", p * 100);
		}
		st = string.Format("[color={1}]{0}[/color]{2}", GameDefine.GetValueByMap(GameDefine.Quality2Txt, p), GameDefine.GetValueByMap(GameDefine.Quality2Color, p), st);
		return st;
	}

	/// <summary>
	/// The "#" is added here because Color2HtmlString's result is used without one, while the
	/// quality and beauty maps supply their colors as they are.
	/// </summary>
	private string GetRateDesc(int p)
	{
		string st = string.Format("[color=#{1}]{0}[/color]({2})", GameDefine.GetValueByMap(GameDefine.Rate2Txt, p), GameUlt.Color2HtmlString(GameDefine.GetRateColor(p)), p);
		return st;
	}

	private string GetBeautyDesc(float p)
	{
		string st = string.Format("[color={1}]{0}[/color]({2})", GameDefine.GetValueByMap(GameDefine.Beauty2Txt, p), GameDefine.GetValueByMap(GameDefine.Beauty2Color, p), p);
		return st;
	}

	/// <summary>
	/// 法宝属性的增减符号
	/// </summary>
	/// <param name="fan">反向,问值越高负面越严重或者正面越弱</param>
	private string GetFabaoValueDesc(float v, float bv, bool fan = false)
	{
		// Compares a value with its base as a ratio. With fan set, the ratio is mirrored around 1,
		// so 13 against 10 (a = 1.3) gives "++" normally and "--" when reversed. A zero base with
		// a positive value gives infinity and so "+++". A NaN ratio such as 0/0 fails every test
		// and returns null.
		float a = v / bv;
		if (fan)
			a = 2 - a;
		if (a < 1)
		{
			if (a <= 0.6f) return "[color=#FF0000]---[/color]";
			if (a <= 0.8f) return "[color=#FF0000]--[/color]";
			if (a < 1) return "[color=#FF0000]-[/color]";
		}
		else
		{
			if (a >= 1.4f) return "[color=#00FF00]+++[/color]";
			if (a >= 1.2f) return "[color=#00FF00]++[/color]";
			if (a >= 1) return "[color=#00FF00]+[/color]";
		}
		return null;
	}

	private void UpdateItem()
	{
		ItemThing def = thing as ItemThing;
		// A stack larger than one prefixes its count, so a stack of 5 shows as "(5)" followed by
		// the name.
		UIInfo.m_n3.text = GameDefine.BindUBBColor(GameDefine.GetRateColor(def.Rate), string.Format("{0}{1}", def.Count > 1 ? string.Format("({0})", def.Count) : string.Empty, def.GetName())); 
		UIInfo.m_n8.m_Fouls.selectedIndex = (int)def.ElementKind;
		UIInfo.m_n10.text = GameDefine.GetItemLalbeName(def.def.Item.Lable);
		UIInfo.m_Hp.value = def.Hp / def.MaxHp * 100;
		UIInfo.m_Desc.text = GameDefine.GetFixedStory(null, def.GetDesc());
		UIInfo.m_hptxt.text = string.Format("{0:N0}/{1}", thing.Hp, thing.MaxHp);

		// An item that is already rotting shows the time left as Hp divided by RotSpeed. One that
		// is not yet rotting, but whose def has a positive rot-start delay, shows the time until
		// rot starts instead.
		if (def.RotSpeed > 0)
		{
			UIInfo.m_n11.text = string.Format(TFMgr.Get("腐朽中({0})"), GameDefine.Time2String(def.Hp / def.RotSpeed, true));
			UIInfo.m_n11.visible = true;
		}
		else if (def.def.Item.Rot != null && def.def.Item.Rot.DaysToRotStart > 0)
		{
			UIInfo.m_n11.text = string.Format(TFMgr.Get("{0}后开始腐朽"), GameDefine.Time2String(def.RotStartDay, true));
			UIInfo.m_n11.visible = true;
		}
		else
		{
			UIInfo.m_n11.visible = false;
		}

		string state = thing.def.SelectAble > 0 ? TFMgr.Get("<font color=#00FF00>可选中</font>") : TFMgr.Get("<font color=#FF0000>不可选中</font>");

		if(def.Bind2Npc<=0)
		{
			state += "\n";
		}
		else
		{
			// A positive Bind2Npc is looked up by ID to show the bound thing's name. That part
			// also adds an extra blank line.
			state += string.Format(TFMgr.Get("  <font color=#00FF00>[绑定：{0}]</font>\n\n"), ThingMgr.Instance.FindThingByID(def.Bind2Npc).GetName());
		}

		if (def.YouPower>0)
		{
			state += string.Format(TFMgr.Get("幽淬次数：{0}次\n"), def.YouPower);
		}

		if (def.LingPower>0)
		{
			state += string.Format(TFMgr.Get("灵淬次数：{0}次\n"), def.LingPower);
		}

		if (def.IsFaBao)
		{
			state += string.Format(TFMgr.Get("<font color=#D06508>[原材料]</font>\n{0}\n"), def.Fabao.OName);
		}
		else if (def.StuffDef != null)
		{
			state += string.Format(TFMgr.Get("<font color=#D06508>[原材料]</font>\n{0}\n"), def.StuffDef.ThingName); 
		}

		// FSItemState 1 is marked unidentified in the code and shows only a placeholder. Any
		// higher value shows the full description. The room check reports outside-room,
		// no-fengshui, matching or not matching.
		if (def.FSItemState > 0)
		{
            FengshuiItemData fsdata = def.FengshuiItem;
            string FsState = string.Empty;
            if (def.AtRoom != null)
            {
                if (def.AtRoom.FengShui == g_emFengshuiRank.None)
                {
                    FsState = TFMgr.Get("<font color=#888888>(无风水)</font>");
                }
                else if(def.FengshuiActive)
                {
                    FsState = TFMgr.Get("<font color=#00FF00>(契合)</font>");
                }
                else
                {
                    FsState = TFMgr.Get("<font color=#FF0000>(不合)</font>");
                }
            }
            else
            {
                FsState = TFMgr.Get("<font color=#888888>(房间外)</font>");
            }

            state += string.Format( TFMgr.Get("<font color=#D06508>[镇物{1}]{0}</font>\n"), FsState, (def.FengshuiItem.Modifiers!=null && def.FengshuiItem.Modifiers.Count > 0 ) ? TFMgr.Get("(通灵)") : string.Empty);

			if (def.FSItemState == 1)//未鉴定
			{
				state += TFMgr.Get("(未鉴定)\n");
			}
			else 
			{
				state += def.GetFengshuiItemDesc(); 
			}
		}

		// Each section below is built in tempstr and appended only if set became true, so a header
		// with no lines under it is discarded. Here set also becomes true as soon as the item has
		// an EquptData collection, even if every entry in it is skipped.
		bool set = false;
		string tempstr = string.Empty;
		// The quality factor scales every equipment number below.
		float QualityValue = def.GetQualityEquipValue();
		if (def.def.Item.Equip != null || def.EquptData!=null)	//物体携带的装备属性
		{
			tempstr += TFMgr.Get("<font color=#D06508>[装备]</font>\n");

			if (def.def.Item.Equip != null && def.def.Item.Equip.Damage > 0 && !def.IsFaBao)
			{
				set = true;
				// Base damage 10, Rate 3 and QualityValue 1 give 10 × (1 + 0.3) = 13.
				float Damage = def.def.Item.Equip.Damage * (1 + def.Rate * 0.1f*QualityValue);
				tempstr += string.Format(TFMgr.Get("伤害强度：{0:N1}\n"), Damage);
			}

			if (def.EquptData!=null)
			{
				set= true;
				foreach (var p in def.EquptData)
				{
					if (string.IsNullOrEmpty(p.name))
						continue;
					PropertyDef def2 = PropertyMgr.Instance.GetDef(p.name);
					// A zero addp means a flat bonus, shown as addv × quality. Otherwise the value
					// is a percentage: addp 0.05 at quality 1 prints "5.00%".
					tempstr += string.Format("{0}: {1:F2}{2}\n", def2.DisplayName, p.addp == 0 ? p.addv * QualityValue : p.addp * QualityValue * 100.0f, p.addp == 0 ? string.Empty : "%");
				}
			}

			// The def's own equipment entries are listed after the instance's entries, so a
			// property present in both appears twice.
			if (def.def.Item.Equip != null && def.def.Item.Equip.EquptData != null)
			{
				set = true;
				foreach (ItemEquptData v in def.def.Item.Equip.EquptData)
				{
					if (string.IsNullOrEmpty(v.name))
						continue;

					PropertyDef def2 = PropertyMgr.Instance.GetDef(v.name);
					tempstr += string.Format("{0}: {1:F2}{2}\n", def2.DisplayName, v.addp == 0 ? v.addv * QualityValue : v.addp * QualityValue * 100.0f, v.addp == 0 ? string.Empty : "%");
				}
			}
		}

		if (def.AttackSpeed > 0)
		{
			set = true;
			tempstr += string.Format(TFMgr.Get("攻击速度：{0:N2}次/秒\n"), def.AttackSpeed);
			tempstr += string.Format(TFMgr.Get("攻击距离：{0:N2}米\n"), def.def.Item.Equip.AttackRange);
		}

		if (def.LingShield > 0)
		{
			set = true;
			tempstr += string.Format(TFMgr.Get("护盾转化加成：{0:N3}/点\n"), def.LingShield*QualityValue);
		}

		if (def.TempMaxAdd != 0)
		{
			set = true;

			tempstr += string.Format(TFMgr.Get("最适温度上限：{1}{0:N2}度\n"), def.TempMaxAdd*QualityValue, (def.TempMaxAdd* QualityValue>0 ? "+" : string.Empty) );
		}

		if (def.TempMinAdd != 0)
		{
			set = true;

			tempstr += string.Format(TFMgr.Get("最适温度下限：{1}{0:N2}度\n"), def.TempMinAdd*QualityValue,(def.TempMinAdd * QualityValue > 0 ? "+" : string.Empty));
		}
		if (set)
		{
			state += tempstr;
		}

		set = false;
		tempstr = string.Empty;
		if (def.def.Item.Food != null)
		{
			FoodData data = def.def.Item.Food;
			tempstr += TFMgr.Get("<font color=#D06508>[食用]</font>\n");
            // The raw-food marker is added to tempstr, but the food section is kept only if at
            // least one of its four values is positive.
            if (data.EatDirectable <= 0)
            {
				tempstr += TFMgr.Get("<font color=#FF0000>(生食)</font>\n");
			}
			if (data.PracticeNutrition > 0)
			{
				tempstr += string.Format(TFMgr.Get("精元：{0}\n"), data.PracticeNutrition);
				set = true;
			}
			if (data.Nutrition > 0)
			{
				tempstr += string.Format(TFMgr.Get("食物：{0}\n"), data.Nutrition);
				set = true;
			}

			if (data.Water > 0)
			{
				tempstr += string.Format(TFMgr.Get("水份：{0}\n"), data.Water);
				set = true;
			}

			if (data.FunAddion > 0)
			{
				tempstr += string.Format(TFMgr.Get("娱乐：{0}\n"), data.FunAddion);
				set = true;
			}
		}
		if (set)
		{
			state += tempstr;
		}

		set = false;
		tempstr = string.Empty;
		if (def.def.Item.Drug != null)
		{
			DrugData data = def.def.Item.Drug;
			tempstr += TFMgr.Get("<font color=#D06508>[药物]</font>\n");
			if (data.Value > 0)
			{
				tempstr += string.Format(TFMgr.Get("治疗效率：{0:N2}\n"), data.Value);
				set = true;
			}
			if (data.Duration > 0)
			{
				tempstr += string.Format(TFMgr.Get("持续时间：{0:N2}天\n"), data.Duration);
				set = true;
			}
			// The body-part line does not set the flag, so it is shown only when the drug also has
			// a positive Value or Duration.
			if (data.Parts != null)
			{
				tempstr += string.Format(TFMgr.Get("作用部位："));
				foreach (var p in data.Parts)
				{
					if (p != g_emBodyPartKind.None)
					{
						tempstr += GameDefine.BodyPartTxt[p] + " ";
					}
				}
				tempstr += "\n";
			}
		}
		if (set)
		{
			state += tempstr;
		}

		set = false;
		tempstr = string.Empty;

		if(def.IsEsoterica)
        {
			EsotericaData esdata = EsotericaMgr.Instance.GetEsoterica(def.EsotericaID);
			EsotericaDef temp = EsotericaMgr.Instance.GetEsotericaTemplate(esdata.TID);
			tempstr += TFMgr.Get("<font color=#D06508>[秘籍]</font>\n");
			tempstr += TFMgr.Get("[color=#00FF00][装备后可参悟][/color]\n");
			tempstr += string.Format(TFMgr.Get("提高道行:{0}\n"), esdata.Difficulty);
			// The whole esoterica section, including its header and content, is kept only when a
			// realm requirement exists. With a viewer Npc, the viewer's own realm is shown next to
			// the requirement, plus a warning when it is lower.
			if (esdata.GLevel > g_emGongStageLevel.None)
			{
				set = true;
				if (npc != null)
				{
					tempstr += string.Format(TFMgr.Get("需求境界：{0}({1})\n"), GameDefine.GongStageLevelTxt[esdata.GLevel], GameDefine.GongStageLevelTxt[npc.PropertyMgr.Practice.GongStateLevel]);
					if (npc.PropertyMgr.Practice.GongStateLevel < esdata.GLevel)
					{
						tempstr += TFMgr.Get("<font color=#FF0000>(境界不够，无法修炼)</font>\n");
					}
				}
				else
				{
					tempstr += string.Format(TFMgr.Get("需求境界：{0}\n"), GameDefine.GongStageLevelTxt[esdata.GLevel]);
				}
			}
			tempstr += TFMgr.Get("秘籍内容:\n");
			tempstr += string.Format("<font color=#9e6404>{0}</font>\n", GameDefine.GetFixedStory(null, temp.GetEffectDesc(esdata, null)));
		}
		if (set)
		{
			state += tempstr;
		}
		
		set = false;
		tempstr = string.Empty;

		// The elixir section writes straight into state, so its header appears even when none of
		// the values below is positive.
		if (def.def.Item.Elixir != null)
		{
			ElixirData data = def.def.Item.Elixir;
			state += TFMgr.Get("<font color=#D06508>[丹药]</font>\n");
			if (data.RecoveryValue > 0)
			{
				state += string.Format(TFMgr.Get("治疗效率：{0:N2}\n"), data.RecoveryValue);
			}

			if (data.RecoveryDuration > 0)
			{
				state += string.Format(TFMgr.Get("持续时间：{0:N2}天\n"), data.RecoveryDuration);
			}

			if (data.Ling > 0)
			{
				state += string.Format(TFMgr.Get("灵气：{0}\n"), data.Ling);
			}

			if (data.ZhuJi > 0)
			{
				state += string.Format(TFMgr.Get("筑基值：{0}\n"), data.ZhuJi);
			}

			if (data.TreeExp > 0)
			{
				state += string.Format(TFMgr.Get("参悟经验：{0}\n"), data.TreeExp);
			}

			// A resistance factor other than 1 is shown as 1 minus the factor. For example, 0.9
			// prints as "10.00%".
			if (data.Fesistance != 1)
			{
				state += string.Format(TFMgr.Get("耐药性：{0:P2}\n"), 1 - data.Fesistance);
			}
		}

		if (def.IsFaBao)	//法宝
		{
			FabaoData data = def.Fabao;

			state += TFMgr.Get("<font color=#D06508>[法宝]</font>\n");
			if (def.Fabao.Kind == g_emItemLable.FightFabao)
			{
				state += string.Format(TFMgr.Get("天劫洗练：{0}次\n"), data.GodCount);
			}
			// Each property's display template comes from TxtFabaoP and receives the value as
			// index 0. Fight fabao also get a symbol comparing the value with its base, and
			// AttackRate is judged in reverse.
			foreach (var kv in data.PS)
			{
				float value = data.GetProperty((g_emFaBaoP)kv.Key);
				if (def.Fabao.Kind == g_emItemLable.FightFabao)
				{
					float basevalue = data.GetBaseValue((g_emFaBaoP)kv.Key);
					state += string.Format(FightDefine.TxtFabaoP[(g_emFaBaoP)kv.Key] + " ({1})\n", value, GetFabaoValueDesc(value, basevalue, kv.Key == (int)g_emFaBaoP.AttackRate));
				}
				else
				{
					state += string.Format(FightDefine.TxtFabaoP[(g_emFaBaoP)kv.Key] + "\n", value);
				}
			}
			switch (data.PSModifierName)
			{
				case "SysFabao_Positive": state += TFMgr.Get("五行：相生\n"); break;
				case "SysFabao_Same": state += TFMgr.Get("五行：相同\n"); break;
				case "SysFabao_Negative": state += TFMgr.Get("五行：相克\n"); break;
			}
		}

		// WrapEnd adds the newline that separates the base block from the hatch progress and
		// author lines that follow.
		state += GetWuTiBaseInfo(false, true);

		if(def.CheckNoStackFlag(0))
        {
			//孵化的物品
			EggBirthStep step = def.GetStep<EggBirthStep>();
			if (step != null)
            {
				// Progress is clamped to the range 0 to 1 before scaling. A run time of 30 against
				// a total of 120 shows "25%".
				state += string.Format(TFMgr.Get("孵化进度：{0:N0}%\n"), Mathf.Clamp01(step.RunPregnentTime / step.PregnentTime) * 100);
            }
		}

		if (!string.IsNullOrEmpty(def.Author))
		{
			state = state + TFMgr.Get("制作者：") + def.Author;
		}

		if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift))
		{
			state += "\nDEBUG:\n";
			state += string.Format("ID:{2}\nFree:{0}\nLock:{1}\nStuff:{3}\nBurningPoint:{4}\nPutDown:{5}\nByMod:{6}\n", 
			def.FreeCount, def.Lock.LockCount, def.ID, def.StuffDef!=null ? def.StuffDef.Name:string.Empty, def.BurningPoint,def.CreateTime, def.FromMod);

			if (def.SpaceThing != null)
			{
				state += string.Format("SpaceFree:{0}/{1} SpaceLock:{2}\n", def.SpaceThing.Lock.FreeCount, def.SpaceThing.Lock.ToltalCount, def.SpaceThing.Lock.LockCount);
			}
		}

		UIInfo.m_ThingInfoTxt.text = state;
	}

	/// <summary>
	/// Stores IDs rather than object references on the component. data2 holds the thing ID as an
	/// int, and data3 holds the owner ID only when an owner is given. The rollover handler looks
	/// both up again each time.
	/// </summary>
	public void AddBind(GComponent ct, Thing t, Npc owner = null)
	{
		ct.onRollOver.Add(OnBindRollOver);
		ct.onRollOut.Add( OnBindRollOut);
		ct.data2 = t.ID;
		if (owner != null)
		{
			ct.data3 = owner.ID;
		}
	}

	/// <summary>
	/// Unhooks the same handlers and clears both data slots so the component no longer triggers the
	/// tooltip.
	/// </summary>
	public void RemoveBind(GComponent ct)
	{
		ct.onRollOver.Remove(OnBindRollOver);
		ct.onRollOut.Remove(OnBindRollOut);
		ct.data2 = null;
		ct.data3 = null;
	}

	private void OnBindRollOver(EventContext context)
	{
		int _thing = (int)(context.sender as GComponent).data2;
		object _owner = (context.sender as GComponent).data3;

		// The arguments follow the order that OnShowUpdate reads from objs: thing, then Npc, then
		// stay. Passing true keeps the tip open until OnBindRollOut hides it.
		ShowOrUpdate(ThingMgr.Instance.FindThingByID(_thing), _owner != null ? ThingMgr.Instance.FindThingByID((int)_owner) : null, true);
	}

	private void OnBindRollOut(EventContext context)
	{
		Hide();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		// A missing or invalid thing closes the tip before any timer or refresh work runs.
		if (thing == null || !thing.IsValid)
		{
			Hide();
			return;
		}

		if (!stay)
		{
			if (keep > 0)
			{
				keep -= Time.unscaledDeltaTime;

				if (keep <= 0)
				{
					Hide();
				}
			}
		}

		//稍微等一会再显示
		if (waitshow < 0.3f)
		{
			waitshow += Time.unscaledDeltaTime;
			if (waitshow >= 0.3f || stay)
			{
				UpdateData();
				this.contentPane.visible = true;
			}
		}

		// While the panel is visible, the contents are rebuilt every 0.5 s of unscaled time so
		// that changing values such as ling and hp stay current.
		if (this.contentPane.visible)
		{
			if (updatawait > 0)
			{
				updatawait -= Time.unscaledDeltaTime;
			}

			if (updatawait <= 0)
			{
				UpdateData();
				updatawait = 0.5f;
			}
		}
	}

	/// <summary>
	/// Clears the HUD highlight and resets stay and waitshow so the next show starts hidden and
	/// waits through the delay again. The thing field itself is kept.
	/// </summary>
	protected override void OnHide()
	{
		EventMgr.Instance.EventTrigger(g_emEvent.UpdateThingHUD, thing, false);

		stay = false;
		waitshow = 0;
		this.contentPane.visible = false;
	}

	/// <summary>
	/// 将数值的变化转换为 +/- 符号的数量
	/// </summary>
	private string ValueToSymbol(float value, float step, int max = 5)
	{
		// A zero value yields "x" with no color markup.
		if (value == 0)
			return "x";

		string color;
		char symbol;
		if (value > 0)
		{
			color = "009900";
			symbol = '+';
		}
		else
		{
			color = "FF0000";
			symbol = '-';
		}
		// The symbol count is the ceiling of |value| / step, clamped to the range 1 to max. For
		// example, 0.0025 with a step of 0.001 gives a ceiling of 2.5, which is 3, so the result
		// is "+++" in green.
		int count = Mathf.Clamp(Mathf.CeilToInt(Mathf.Abs(value) / step), 1, max);

		return string.Format("[color=#{1}]{0}[/color]", string.Empty.PadLeft(count, symbol), color);
	}
}
