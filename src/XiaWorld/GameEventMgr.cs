/*
 * Runs the world's random event schedule and holds the event, driver and weather definitions it
 * draws on. Init sets Instance and fills static tables from settings files, loading drivers, then
 * events with a language overlay, then weather; Start then subscribes OnDayChange to the
 * day-change event. On each new day, OnDayChange may pick an event type by driver weights.
 * RandomEvent then picks an event id of that kind by weight, and AddEvent queues [id, due time,
 * save-data id] in Data.Events, sorted by due time. Step expires weight modifiers and fires the
 * first due event through TriggerEvent, retrying other ids of the same kind on failure. Data is
 * the saved state, and WeightAddtion is a per-id sum rebuilt from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
using XiaWorld;
using XiaWorld.EventDriver;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	public class GameEventMgr : IManagerModule
	{
		/// <summary>
		/// Set by Init (and again by InitWeather) and cleared by Destroy; OnDayChange reaches the
		/// current driver through it.
		/// </summary>
		public static GameEventMgr Instance { get; private set; }

		public override bool PreInit
		{
			get
			{
				return true;
			}
		}

		public override string Desc
		{
			get
			{
				return TFMgr.Get("世界运转");
			}
		}

		public override void Save(SL_GAME data)
		{
			data.EventDriver = this.Data;
		}

		public override IEnumerator Load(SL_GAME data)
		{
			// A save without driver data keeps the fresh Data the field was created with.
			if (data.EventDriver != null)
			{
				this.Data = data.EventDriver;
			}
			// A save may lack the EventData dictionary, so an empty one is made to let AddEvent
			// and TriggerEvent index it.
			bool flag = this.Data.EventData == null;
			if (flag)
			{
				this.Data.EventData = new Dictionary<int, GameEventMgr.EventSaveData>();
			}
			// WeightAddtion is not saved, so it is rebuilt from the saved modifiers.
			this.WeightAddtion.Clear();
			// Example: modifiers {IDs [7], Value 2} and {IDs [7, 9], Value 3} rebuild to 7 → 5 and
			// 9 → 3.
			foreach (GameEventMgr.WeightModifier weightModifier in this.Data.WeightModifiers)
			{
				bool flag2 = weightModifier == null;
				if (!flag2)
				{
					foreach (int num in weightModifier.IDs)
					{
						float num2 = 0f;
						this.WeightAddtion.TryGetValue(num, out num2);
						this.WeightAddtion[num] = num2 + weightModifier.Value;
					}
				}
			}
			return base.Load(data);
		}

		public DifficultyMgr.DifficultyPack GetDifPack()
		{
			return this.Data.DifPack;
		}

		/// <summary>
		/// Rebuilds the cached driver at once, so the new pack applies from the next day change.
		/// </summary>
		public void SetDifPack(DifficultyMgr.DifficultyPack pack)
		{
			this.Data.DifPack = pack;
			this.CurDriver = DifficultyMgr.Instance.MakeDriver(this.Data.DifPack);
		}

		/// <summary>
		/// Built lazily and cached in CurDriver. A difficulty pack takes priority over the named
		/// Data.Driver, which must be present in m_mapDrives or GetDriverDef's assertion fires.
		/// </summary>
		public EventDriverDef GetCurDriver()
		{
			bool flag = this.CurDriver == null;
			if (flag)
			{
				bool flag2 = this.Data.DifPack != null;
				if (flag2)
				{
					this.CurDriver = DifficultyMgr.Instance.MakeDriver(this.Data.DifPack);
				}
				else
				{
					this.CurDriver = this.GetDriverDef(this.Data.Driver);
				}
			}
			return this.CurDriver;
		}

		public override void AfterLoad(SL_GAME data)
		{
			// The whole pending queue is dropped when all of these hold: LoadVersion is positive
			// and not above the fixed threshold, the world has reached day 3000, and more than ten
			// events are queued.
			bool flag = GameWatch.Instance.LoadVersion <= 0.94902f && GameWatch.Instance.LoadVersion > 0f && World.Instance.DayCount >= 3000 && this.Data.Events != null && this.Data.Events.Count > 10;
			if (flag)
			{
				this.Data.Events.Clear();
			}
			base.AfterLoad(data);
		}

		/// <summary>
		/// Class names are resolved in the XiaWorld.EventDriver namespace, ignoring case, and
		/// Type.GetType throws if none matches. Each class is created once through its
		/// parameterless constructor and reused for every later Check and Enter on this manager.
		/// </summary>
		public EventBase GetEventClass(string name)
		{
			EventBase eventBase = null;
			bool flag = !this.mapEventClass.TryGetValue(name, out eventBase);
			if (flag)
			{
				Type type = Type.GetType("XiaWorld.EventDriver." + name, true, true);
				eventBase = (EventBase)Activator.CreateInstance(type);
				this.mapEventClass[name] = eventBase;
			}
			return eventBase;
		}

		public override void Init()
		{
			// Copies the chosen driver name and difficulty pack from GameWatch into the saved
			// Data, which GetCurDriver builds from.
			this.Data.Driver = GameWatch.Instance.DriverName;
			this.Data.DifPack = GameWatch.Instance.DifPack;
			bool flag = GameMain.Instance != null;
			if (flag)
			{
				GameMain.Instance.EventDriver = GameWatch.Instance.DriverName;
			}
			// Instance must be set before the loaders run and before Start's handler can fire.
			GameEventMgr.Instance = this;
			this.InitDriver();
			this.InitEvents();
			this.InitWeather();
		}

		public float[] GetRandomWillHappen()
		{
			// Returns one queued entry chosen uniformly, or null when nothing is queued. The entry
			// is the stored array itself, so writing into it changes the queue.
			bool flag = this.Data.Events.Count == 0;
			float[] result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = this.Data.Events[World.RandomRange(0, this.Data.Events.Count)];
			}
			return result;
		}

		private void InitWeather()
		{
			GameEventMgr.Instance = this;
			// The static tables load once and are reused by later managers unless ReloadSettings
			// asks for a reload.
			bool flag = GameEventMgr.m_mapWeathers == null || GameWatch.Instance.ReloadSettings;
			if (flag)
			{
				KLog.Log(KLogLevel.Mod, "Load WeatherDef", new object[0]);
				GameEventMgr.m_mapWeathers = new Dictionary<string, WeatherDef>();
				ModsMgr.Instance.LoadXmlDefs<WeatherDefs>("Settings/Weather", delegate(WeatherDefs weathers, string path)
				{
					foreach (WeatherDef weatherDef in weathers.Weathers)
					{
						// A later weather definition with the same Name replaces the earlier one;
						// for events, by contrast, the first ID loaded is kept.
						bool flag2 = !GameEventMgr.m_mapWeathers.ContainsKey(weatherDef.Name);
						if (flag2)
						{
							GameEventMgr.m_mapWeathers.Add(weatherDef.Name, weatherDef);
						}
						else
						{
							GameEventMgr.m_mapWeathers[weatherDef.Name] = weatherDef;
						}
					}
				}, "*.xml", null);
				ModsMgr.Instance.DoXmlDefsLanguage<WeatherDef>("Settings/Weather", GameEventMgr.m_mapWeathers);
				KLog.Log(KLogLevel.Mod, "Load WeatherDef Count:" + GameEventMgr.m_mapWeathers.Count, new object[0]);
			}
		}

		public GameEventMgr.EventData GetEventData(int id)
		{
			// The dictionary indexer throws KeyNotFoundException for an id that was not loaded.
			return GameEventMgr.m_mapEvents[id];
		}

		private void InitEvents()
		{
			bool flag = GameEventMgr.m_mapEvents == null || GameWatch.Instance.ReloadSettings;
			if (flag)
			{
				GameEventMgr.m_mapEvents = new Dictionary<int, GameEventMgr.EventData>();
				GameEventMgr.m_mapKind2Ids = new Dictionary<string, List<int>>();
				ModsMgr.Instance.LoadTable("Settings/World/Events/", delegate(KTabObject tab, string index, string filepath)
				{
					// Reads rows 3 through tab.Row inclusive, and skips a row whose ID reads as 0.
					for (int num = 3; num <= tab.Row; num++)
					{
						try
						{
							GameEventMgr.EventData eventData = new GameEventMgr.EventData();
							eventData.ID = tab.GetValue<int>(num, "ID", 0);
							bool flag1 = eventData.ID == 0;
							if (!flag1)
							{
								eventData.Kind = tab.GetValue<string>(num, "Kind", null);
								eventData.Name = tab.GetValue<string>(num, "Name", null);
								eventData.UnLockLevel = tab.GetValue<int>(num, "UnLockLevel", 0);
								eventData.WorldFlag = tab.GetValue<g_emWorldFlag>(num, "WorldFlag", g_emWorldFlag.None);
								eventData.Desc = tab.GetValue<string>(num, "Desc", null);
								eventData.Weight = tab.GetValue<float>(num, "Weight", 0f);
								eventData.Poptip = (tab.GetValue<int>(num, "PopTip", 0) > 0);
								eventData.ClassName = tab.GetValue<string>(num, "ClassName", null);
								eventData.fParam1 = tab.GetValue<float>(num, "fParam1", 0f);
								eventData.sParam1 = tab.GetValue<string>(num, "sParam1", null);
								eventData.fParam2 = tab.GetValue<float>(num, "fParam2", 0f);
								eventData.sParam2 = tab.GetValue<string>(num, "sParam2", null);
								// The first row with a given ID wins and later duplicates are
								// ignored. Each kept ID is appended under its Kind in load order,
								// which is the order RandomEvent walks.
								bool flag2 = !GameEventMgr.m_mapEvents.ContainsKey(eventData.ID);
								if (flag2)
								{
									GameEventMgr.m_mapEvents[eventData.ID] = eventData;
									bool flag3 = !GameEventMgr.m_mapKind2Ids.ContainsKey(eventData.Kind);
									if (flag3)
									{
										GameEventMgr.m_mapKind2Ids[eventData.Kind] = new List<int>();
									}
									GameEventMgr.m_mapKind2Ids[eventData.Kind].Add(eventData.ID);
								}
							}
						}
						catch (Exception ex)
						{
							// A bad row is logged with its file and row number and then skipped,
							// so the rest of the table still loads.
							KLog.Err(string.Concat(new object[]
							{
								filepath,
								"\nROW:",
								num,
								"\n",
								ex.ToString()
							}), new object[0]);
						}
					}
				}, null);
				// The language overlay runs after all event tables and touches only IDs already
				// loaded. Name and Desc default to their current text, while sParam1 and sParam2
				// are replaced only by non-empty values.
				KTabObject ktabObject = ModsMgr.Instance.OpenTableLanguage("Settings/World/EventList.txt", Encoding.UTF8);
				bool flag4 = ktabObject != null;
				if (flag4)
				{
					for (int i = 3; i <= ktabObject.Row; i++)
					{
						try
						{
							int value = ktabObject.GetValue<int>(i, "ID", 0);
							bool flag5 = value == 0;
							if (!flag5)
							{
								GameEventMgr.EventData eventData2 = null;
								bool flag6 = GameEventMgr.m_mapEvents.TryGetValue(value, out eventData2);
								if (flag6)
								{
									eventData2.Name = ktabObject.GetValue<string>(i, "Name", eventData2.Name);
									eventData2.Desc = ktabObject.GetValue<string>(i, "Desc", eventData2.Desc);
									string value2 = ktabObject.GetValue<string>(i, "sParam1", null);
									bool flag7 = !string.IsNullOrEmpty(value2);
									if (flag7)
									{
										eventData2.sParam1 = value2;
									}
									string value3 = ktabObject.GetValue<string>(i, "sParam2", null);
									bool flag8 = !string.IsNullOrEmpty(value3);
									if (flag8)
									{
										eventData2.sParam2 = value3;
									}
								}
							}
						}
						catch (Exception ex2)
						{
							KLog.Err(string.Concat(new object[]
							{
								"Settings/World/EventList.txt\nROW:",
								i,
								"\n",
								ex2.ToString()
							}), new object[0]);
						}
					}
				}
			}
		}

		private void InitDriver()
		{
			bool flag = GameEventMgr.m_mapDrives == null || GameWatch.Instance.ReloadSettings;
			if (flag)
			{
				KLog.Log(KLogLevel.Mod, "Load GameEventDrivers", new object[0]);
				GameEventMgr.m_mapDrives = new Dictionary<string, EventDriverDef>();
				// An empty file leaves m_mapDrives empty and logs no count.
				string text = GFileUtil.ReadTXT(GFileUtil.LocateFile("Settings/World/EventDriver.xml"), true);
				bool flag2 = text.Length == 0;
				if (!flag2)
				{
					try
					{
						XmlSerializer xmlSerializer = new XmlSerializer(typeof(EventDriverDefs));
						EventDriverDefs eventDriverDefs = (EventDriverDefs)xmlSerializer.Deserialize(new StringReader(text));
						foreach (EventDriverDef eventDriverDef in eventDriverDefs.Drivers)
						{
							// Dictionary.Add throws on a repeated Name. The catch logs the error
							// and the loop stops there, so drivers after the duplicate are not
							// registered.
							GameEventMgr.m_mapDrives.Add(eventDriverDef.Name, eventDriverDef);
						}
					}
					catch (Exception ex)
					{
						KLog.Err(ex.ToString(), new object[0]);
					}
					KLog.Log(KLogLevel.Mod, "Load GameEventDrivers Count:" + GameEventMgr.m_mapDrives.Count, new object[0]);
				}
			}
		}

		/// <summary>
		/// Starts from a new EventDriverDef and runs InheritClass against the named driver, which
		/// is itself resolved first through its Parent chain; the result is flagged _Init.
		/// </summary>
		public EventDriverDef GetNewDriverDef(string pname)
		{
			EventDriverDef eventDriverDef = new EventDriverDef();
			EventDriverDef @base = EventDriverDef._Base;
			@base = this.GetDriverDef(pname);
			eventDriverDef = GameUlt.InheritClass<EventDriverDef>(eventDriverDef, @base, null);
			eventDriverDef._Init = true;
			return eventDriverDef;
		}

		public EventDriverDef GetDriverDef(string name)
		{
			// Asserts the name is loaded. On first use, the definition is resolved through
			// InheritClass against its Parent (recursively) or against _Base when it has none, and
			// the result is flagged _Init.
			GException.G_Assert(GameEventMgr.m_mapDrives.ContainsKey(name), null);
			EventDriverDef eventDriverDef = GameEventMgr.m_mapDrives[name];
			bool flag = !eventDriverDef._Init;
			if (flag)
			{
				EventDriverDef eventDriverDef2 = EventDriverDef._Base;
				bool flag2 = !string.IsNullOrEmpty(eventDriverDef.Parent);
				if (flag2)
				{
					eventDriverDef2 = this.GetDriverDef(eventDriverDef.Parent);
				}
				eventDriverDef = GameUlt.InheritClass<EventDriverDef>(eventDriverDef, eventDriverDef2, null);
				eventDriverDef._Init = true;
			}
			return eventDriverDef;
		}

		public WeatherDef GeWeatherDef(string name)
		{
			// A null or empty name yields null; any other name resolves the same way as
			// GetDriverDef, through Parent or _Base.
			bool flag = string.IsNullOrEmpty(name);
			WeatherDef result;
			if (flag)
			{
				result = null;
			}
			else
			{
				GException.G_Assert(GameEventMgr.m_mapWeathers.ContainsKey(name), null);
				WeatherDef weatherDef = GameEventMgr.m_mapWeathers[name];
				bool flag2 = !weatherDef._Init;
				if (flag2)
				{
					WeatherDef @base = WeatherDef._Base;
					bool flag3 = !string.IsNullOrEmpty(weatherDef.Parent);
					if (flag3)
					{
						@base = this.GeWeatherDef(weatherDef.Parent);
					}
					weatherDef = GameUlt.InheritClass<WeatherDef>(weatherDef, @base, null);
					weatherDef._Init = true;
				}
				result = weatherDef;
			}
			return result;
		}

		public void Start()
		{
			// Pairs with Destroy, which removes the same handler.
			EventMgr.Instance.RegisterEvent(g_emEvent.DayChange, new EventMgr.EventHandler(this.OnDayChange));
		}

		private void OnDayChange(Thing t, object[] objs)
		{
			bool flag = GameMain.Instance.NoEvent;
			if (!flag)
			{
				int dayCount = World.Instance.DayCount;
				EventDriverDef curDriver = GameEventMgr.Instance.GetCurDriver();
				// Nothing is tried until AverageTimePerEvent days have passed since the last try.
				// For example, with LastTryDay 40 and AverageTimePerEvent 5, days 41 to 44 are
				// skipped and day 45 proceeds.
				bool flag2 = dayCount - this.Data.LastTryDay < curDriver.AverageTimePerEvent;
				if (!flag2)
				{
					// DoubleRate is rolled first, and TripleRate only if that roll fails, giving
					// one, two or three rolls for the day.
					int num = 1;
					bool flag3 = World.RandomRate(curDriver.DoubleRate);
					if (flag3)
					{
						num = 2;
					}
					else
					{
						bool flag4 = World.RandomRate(curDriver.TripleRate);
						if (flag4)
						{
							num = 3;
						}
					}
					for (int i = 0; i < num; i++)
					{
						string text = string.Empty;
						// LastTryDay moves forward even when the roll picks nothing, which
						// restarts the wait.
						this.Data.LastTryDay = dayCount;
						Dictionary<string, float> dictionary = new Dictionary<string, float>();
						// The empty-string key is the "nothing happens" outcome, weighted by
						// BlankWeight.
						dictionary.Add(string.Empty, curDriver.BlankWeight);
						float num2 = curDriver.BlankWeight;
						List<string> list = new List<string>();
						foreach (EventDriverTypeData eventDriverTypeData in curDriver.Types)
						{
							// A type is left out before its ProtectTime day or while the school's
							// UnLockLevel is below its own.
							bool flag5 = dayCount < eventDriverTypeData.ProtectTime || SchoolMgr.Instance.UnLockLevel < eventDriverTypeData.UnLockLevel;
							if (!flag5)
							{
								int num3 = this.Data.GetLastHappen(eventDriverTypeData.Name);
								// The clamp measures intervals from ProtectTime at the earliest.
								// Because a chosen type records today via SetLastHappen, a second
								// roll on the same day sees a gap of 0 and excludes that type
								// whenever IntervalMin > 0.
								num3 = Mathf.Max(num3, (int)eventDriverTypeData.ProtectTime);
								bool flag6 = dayCount - num3 < eventDriverTypeData.IntervalMin;
								if (!flag6)
								{
									bool flag7 = dayCount - num3 >= eventDriverTypeData.IntervalMax;
									if (flag7)
									{
										list.Add(eventDriverTypeData.Name);
									}
									dictionary.Add(eventDriverTypeData.Name, eventDriverTypeData.Weight);
									num2 += eventDriverTypeData.Weight;
								}
							}
						}
						bool flag8 = list.Count > 0;
						if (flag8)
						{
							// Overdue types take priority over the weights, and one of them is
							// picked uniformly.
							text = list[World.RandomRange(0, list.Count)];
						}
						bool flag9 = string.IsNullOrEmpty(text);
						if (flag9)
						{
							// Cumulative weighted pick. For example, with entries enumerated as
							// blank 5, A 3, B 2 (total 10) and a roll of 6, the sums run 5 then 8,
							// so A is chosen.
							float num4 = World.RandomRange(0f, num2);
							float num5 = 0f;
							foreach (KeyValuePair<string, float> keyValuePair in dictionary)
							{
								num5 += keyValuePair.Value;
								bool flag10 = num5 >= num4;
								if (flag10)
								{
									text = keyValuePair.Key;
									break;
								}
							}
						}
						bool flag11 = !string.IsNullOrEmpty(text);
						if (flag11)
						{
							KLog.Dbg(text + " happen " + dayCount, new object[0]);
							// RandomEvent returns -1 when no event of that kind qualifies; the
							// type still records today as its last happening.
							int num6 = this.RandomEvent(text);
							bool flag12 = num6 >= 0;
							if (flag12)
							{
								// The delay is about 2.1 to 2.9 times 600, i.e. 1260 to 1740
								// seconds from now.
								float num7 = (World.RandomRange(0.1f, 0.9f) + 2f) * 600f;
								GameEventMgr.EventData eventData = this.AddEvent(num6, World.Instance.TolSecond + num7, null);
								// When the Magic_Prophesy flag is set, the delay and event name
								// are shown both as a popup and as a message.
								bool flag13 = eventData != null && World.Instance.GetFlag(g_emWorldFlag.Magic_Prophesy) > 0;
								if (flag13)
								{
									Wnd_StorySelect.Select(TFMgr.Get("周天神算"), string.Format(TFMgr.Get("{0}可能会发生事件:\n[color=#D06508]{1}[/color]"), GameUlt.Second2String(num7), eventData.Name), null, null, null, null);
									bool useOldMessage = MessageMgr.UseOldMessage;
									if (useOldMessage)
									{
										MsgMgr.Instance.AddMsg(57, null, string.Format("{0}[{1}]", GameUlt.Second2String(num7), eventData.Name), 0, true, false);
									}
									else
									{
										MessageMgr.Instance.AddMessage(44, null, string.Format("{0}[{1}]", GameUlt.Second2String(num7), eventData.Name), -1, 0, 0);
									}
								}
							}
							this.Data.SetLastHappen(text, dayCount);
						}
					}
				}
			}
		}

		public GameEventMgr.EventData AddEvent(int id, float t, GameEventMgr.EventSaveData sdata = null)
		{
			// Slot 2 holds 0 when there is no save data; TriggerEvent treats only ids above 0 as
			// linked.
			int num = 0;
			bool flag = sdata != null;
			if (flag)
			{
				Dictionary<int, GameEventMgr.EventSaveData> eventData = this.Data.EventData;
				SL_EVENTDRIVER data = this.Data;
				// Save-data ids come from an incrementing counter kept in Data, so each linked
				// entry gets its own key.
				int eventDataID = data.EventDataID + 1;
				data.EventDataID = eventDataID;
				eventData.Add(eventDataID, sdata);
				num = this.Data.EventDataID;
			}
			// Entries are float arrays [event id, due TolSecond, save-data id]. Floats hold
			// integers exactly only up to 16,777,216.
			float[] item = new float[]
			{
				(float)id,
				t,
				(float)num
			};
			this.Data.Events.Add(item);
			// The queue is kept sorted by due time so that Step, scanning from the front, meets
			// the earliest entry first. List.Sort is unstable, so entries with equal times may
			// swap.
			this.Data.Events.Sort(delegate(float[] vs1, float[] vs2)
			{
				return vs1[1].CompareTo(vs2[1]);
			});
			GameEventMgr.EventData eventData2 = GameEventMgr.m_mapEvents[id];
			KLog.Dbg(string.Format("after{0} happen {1}", item[1] - World.Instance.TolSecond, eventData2.Name), new object[0]);
			return eventData2;
		}

		/// <summary>
		/// Adds value to each id's running total in WeightAddtion, or subtracts it when remove is
		/// set, and drops any total that lands exactly on 0. Only an add records a WeightModifier
		/// lasting keeptime seconds, which Step later reverses. For example, +3 to id 7 twice gives
		/// 6, and expiring both brings it back to 0 and removes the key.
		/// </summary>
		public void SetWeightModifier(List<int> ids, float value, float keeptime, bool remove = false)
		{
			bool flag = remove;
			if (flag)
			{
				value *= -1f;
			}
			foreach (int num in ids)
			{
				// Each id is looked up first, so an id missing from the event table throws before
				// its own weight changes.
				GameEventMgr.EventData eventData = GameEventMgr.m_mapEvents[num];
				bool flag2 = !this.WeightAddtion.ContainsKey(num);
				if (flag2)
				{
					this.WeightAddtion[num] = value;
				}
				else
				{
					Dictionary<int, float> weightAddtion = this.WeightAddtion;
					int key = num;
					weightAddtion[key] += value;
				}
				bool flag3 = this.WeightAddtion[num] == 0f;
				if (flag3)
				{
					this.WeightAddtion.Remove(num);
				}
			}
			bool flag4 = !remove;
			if (flag4)
			{
				// The caller's ids list is stored rather than copied, so later changes to that
				// list alter what expiry subtracts.
				this.Data.WeightModifiers.Add(new GameEventMgr.WeightModifier
				{
					IDs = ids,
					Value = value,
					EndTime = World.Instance.TolSecond + keeptime
				});
			}
		}

		public Wnd_StorySelect PopEvent(int id, Npc npc = null, string txt = null)
		{
			// Ids of 0 or below show nothing and return null. Otherwise the event's name and story
			// text are shown without running its class or its checks.
			bool flag = id <= 0;
			Wnd_StorySelect result;
			if (flag)
			{
				result = null;
			}
			else
			{
				GameEventMgr.EventData eventData = GameEventMgr.m_mapEvents[id];
				Wnd_StorySelect wnd_StorySelect = Wnd_StorySelect.Select(eventData.Name, GameDefine.GetFixedStory(npc, eventData.Desc, null, txt, null), null, null, null, null);
				result = wnd_StorySelect;
			}
			return result;
		}

		public bool TriggerEvent(int id, Npc npc = null, string txt = null, Func<int, string> cb = null, bool jsutpop = false, int sdataid = 0)
		{
			// In Build mode, events report success without running, so Step still dequeues them.
			bool flag = World.Instance.GameMode == g_emGameMode.Build;
			bool result;
			if (flag)
			{
				result = true;
			}
			else
			{
				try
				{
					KLog.Dbg("EventID:" + id, new object[0]);
					bool flag2 = !GameEventMgr.m_mapEvents.ContainsKey(id);
					if (flag2)
					{
						result = false;
					}
					else
					{
						GameEventMgr.EventData eventData = GameEventMgr.m_mapEvents[id];
						GameEventMgr.EventSaveData eventSaveData = null;
						bool flag3 = sdataid > 0;
						if (flag3)
						{
							// Linked save data is removed from Data before the event runs, so it
							// is used up even if the event then fails. Its txt fills in when no
							// text was passed.
							eventSaveData = this.Data.EventData[sdataid];
							this.Data.EventData.Remove(sdataid);
							bool flag4 = string.IsNullOrEmpty(txt);
							if (flag4)
							{
								txt = eventSaveData.txt;
							}
						}
						bool flag5 = !string.IsNullOrEmpty(eventData.ClassName);
						if (flag5)
						{
							EventBase eventBase = this.GetEventClass(eventData.ClassName);
							// Enter runs only after Check passes, and both must succeed; only then
							// is the story popup shown, with cb attached.
							bool flag6 = eventBase.Check(eventData) && eventBase.Enter(eventData, eventSaveData);
							bool flag7 = !flag6;
							if (flag7)
							{
								result = false;
							}
							else
							{
								bool poptip = eventData.Poptip;
								if (poptip)
								{
									Wnd_StorySelect.Select(eventData.Name, GameDefine.GetFixedStory(npc, eventData.Desc, null, txt, null), cb, null, null, null);
								}
								result = true;
							}
						}
						else
						{
							// An event with no class always succeeds, showing its popup only when
							// Poptip is set.
							bool poptip2 = eventData.Poptip;
							if (poptip2)
							{
								Wnd_StorySelect.Select(eventData.Name, GameDefine.GetFixedStory(npc, eventData.Desc, null, txt, null), null, null, null, null);
							}
							result = true;
						}
					}
				}
				catch (Exception ex)
				{
					// Any exception is logged along with the event id and reported as a failure.
					KLog.Err(ex.ToString() + string.Format("\n{0}", id), new object[0]);
					result = false;
				}
			}
			return result;
		}

		public override void Step(float dt)
		{
			// Expired modifiers are collected first and removed afterwards, because removing from
			// a List inside its own foreach would throw.
			foreach (GameEventMgr.WeightModifier weightModifier in this.Data.WeightModifiers)
			{
				bool flag = weightModifier != null && weightModifier.EndTime <= World.Instance.TolSecond;
				if (flag)
				{
					this.lisremove.Add(weightModifier);
				}
			}
			foreach (GameEventMgr.WeightModifier weightModifier2 in this.lisremove)
			{
				bool flag2 = weightModifier2 == null;
				if (!flag2)
				{
					// Reversal passes the stored Value with remove set, which undoes exactly what
					// was added.
					this.SetWeightModifier(weightModifier2.IDs, weightModifier2.Value, 0f, true);
					this.Data.WeightModifiers.Remove(weightModifier2);
				}
			}
			this.lisremove.Clear();
			// At most one due event fires per Step, because the loop breaks after the first.
			for (int i = 0; i < this.Data.Events.Count; i++)
			{
				float[] array = this.Data.Events[i];
				bool flag3 = World.Instance.TolSecond >= array[1];
				if (flag3)
				{
					GameEventMgr.EventData eventData = GameEventMgr.m_mapEvents[(int)array[0]];
					string kind = eventData.Kind;
					// When TriggerEvent fails, up to five replacement ids of the original kind are
					// tried, and a -1 from RandomEvent simply fails the next try. The entry is
					// removed whether or not any try succeeded, and an event with an empty Kind
					// gets no retry.
					int num = 5;
					while (!this.TriggerEvent((int)array[0], null, null, null, false, (array.Length > 2) ? ((int)array[2]) : 0) && num > 0 && !string.IsNullOrEmpty(kind))
					{
						array[0] = (float)this.RandomEvent(kind);
						num--;
					}
					this.Data.Events.RemoveAt(i);
					break;
				}
			}
		}

		private int RandomEvent(string kind)
		{
			List<int> list = null;
			// An unknown kind returns -1.
			bool flag = !GameEventMgr.m_mapKind2Ids.TryGetValue(kind, out list);
			int result;
			if (flag)
			{
				result = -1;
			}
			else
			{
				List<float[]> list2 = new List<float[]>();
				float num = 0f;
				foreach (int num2 in list)
				{
					GameEventMgr.EventData eventData = GameEventMgr.m_mapEvents[num2];
					// A candidate must be unlocked, have its WorldFlag set when it names one, and
					// pass its class Check. Its weight is the table Weight plus any WeightAddtion.
					bool flag2 = eventData.UnLockLevel > SchoolMgr.Instance.UnLockLevel;
					if (!flag2)
					{
						bool flag3 = eventData.WorldFlag != g_emWorldFlag.None && World.Instance.GetFlag(eventData.WorldFlag) == 0;
						if (!flag3)
						{
							bool flag4 = !string.IsNullOrEmpty(eventData.ClassName) && !this.GetEventClass(eventData.ClassName).Check(eventData);
							if (!flag4)
							{
								float num3 = eventData.Weight;
								bool flag5 = this.WeightAddtion.ContainsKey(num2);
								if (flag5)
								{
									num3 += this.WeightAddtion[num2];
								}
								num += num3;
								list2.Add(new float[]
								{
									num3,
									(float)num2
								});
							}
						}
					}
				}
				// Example: candidates id 10 with weight 4 and id 11 with weight 6, and a roll of
				// 5, give sums of 4 then 10, so 11 is picked. With no candidates the loop never
				// runs and -1 is returned.
				float num4 = World.RandomRange(0f, num);
				float num5 = 0f;
				int result2 = -1;
				foreach (float[] array in list2)
				{
					num5 += array[0];
					bool flag6 = num5 >= num4;
					if (flag6)
					{
						result2 = (int)array[1];
						break;
					}
				}
				result = result2;
			}
			return result;
		}

		public override void Destroy()
		{
			// The static tables stay loaded; only the instance and its day-change handler are
			// released.
			GameEventMgr.Instance = null;
			EventMgr.Instance.RemoveEvent(g_emEvent.DayChange, new EventMgr.EventHandler(this.OnDayChange));
		}

		/// <summary>
		/// Event table keyed by ID. It is static, so it is shared across manager instances and
		/// survives Destroy.
		/// </summary>
		private static Dictionary<int, GameEventMgr.EventData> m_mapEvents;

		/// <summary>
		/// Maps each Kind to its event IDs in load order, for RandomEvent.
		/// </summary>
		private static Dictionary<string, List<int>> m_mapKind2Ids;

		public static Dictionary<string, EventDriverDef> m_mapDrives = null;

		private static Dictionary<string, WeatherDef> m_mapWeathers;

		/// <summary>
		/// Cache for GetCurDriver, replaced by SetDifPack.
		/// </summary>
		private EventDriverDef CurDriver;

		/// <summary>
		/// Per-event sum of the active modifier values. It is never saved; Load rebuilds it from
		/// Data.WeightModifiers.
		/// </summary>
		private Dictionary<int, float> WeightAddtion = new Dictionary<int, float>();

		/// <summary>
		/// One shared EventBase per class name, created on first use.
		/// </summary>
		private Dictionary<string, EventBase> mapEventClass = new Dictionary<string, EventBase>();

		/// <summary>
		/// All persisted scheduling state: the queue, linked save data, weight modifiers, the last
		/// try day and the last-happen days.
		/// </summary>
		private SL_EVENTDRIVER Data = new SL_EVENTDRIVER();

		/// <summary>
		/// Scratch list for Step, cleared after each use.
		/// </summary>
		private List<GameEventMgr.WeightModifier> lisremove = new List<GameEventMgr.WeightModifier>();

		/// <summary>
		/// One row of the event table, filled by InitEvents. Kind groups ids for RandomEvent, and
		/// ClassName names the EventBase type whose Check and Enter run the event.
		/// </summary>
		public class EventData
		{
			public int ID;

			public string Kind;

			public string Name;

			public string Desc;

			public float Weight;

			public bool Poptip;

			public int UnLockLevel;

			public g_emWorldFlag WorldFlag;

			public string ClassName;

			public float fParam1;

			public string sParam1;

			public float fParam2;

			public string sParam2;
		}

		/// <summary>
		/// EndTime is measured in World TolSecond seconds; once it is reached, Step reverses Value
		/// on every id in IDs and drops the modifier.
		/// </summary>
		public class WeightModifier
		{
			public float Value;

			public float EndTime;

			public List<int> IDs = new List<int>();
		}

		/// <summary>
		/// Payload for a queued event, keyed by the id in slot 2 of its queue entry. TriggerEvent
		/// passes it to Enter and uses txt as the default story text.
		/// </summary>
		public class EventSaveData
		{
			public string txt;

			public int param1;
		}
	}
}
