/*
 * Holds every live command, indexed both by command type and by owner thing ID, creates new ones
 * from XML type definitions, and answers searches from npcs looking for work. Init parses the
 * definitions into a static table and may start a background worker; AddCommand builds a command
 * by reflection, applies the Single and SingleInKind rules and indexes it twice. Step retires
 * commands flagged for removal or no longer valid, either inline or through a two-phase handshake
 * with the worker over CheckStep, ThreadCmds and lisRemoves. Saving uses a flat list plus the ID
 * counter; loading re-indexes that list before the two AfterLoad passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Threading;
using Newtonsoft.Json;

namespace XiaWorld
{
	public class CommandMgr : IManagerModule
	{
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
				return TFMgr.Get("命令与行为");
			}
		}
		public override bool PauseUpdate
		{
			get
			{
				return true;
			}
		}
		public CommandMgr()
		{
		}
		public static CommandMgr Instance { get; private set; }
		/// <summary>
		/// Sets the singleton, then rebuilds the static definition table only when it is still null
		/// or a settings reload is requested, so a later Init on a new manager reuses the parsed
		/// XML.
		/// </summary>
		public override void Init()
		{
			CommandMgr.Instance = this;
			bool flag = CommandMgr.m_mapCMDTypes == null || GameWatch.Instance.ReloadSettings;
			if (flag)
			{
				CommandMgr.m_mapCMDTypes = new Dictionary<string, CommandTypeDef>();
				// Every .xml file under Settings/CommandDef and its subfolders is parsed as a
				// CommandTypeDefs list.
				string[] files = Directory.GetFiles(GFileUtil.LocateFile("Settings/CommandDef"), "*.xml", SearchOption.AllDirectories);
				for (int i = 0; i < files.Length; i++)
				{
					try
					{
						string text = GFileUtil.ReadTXT(files[i].Replace("\\", "/"), true);
						// Empty files are skipped without any log entry.
						bool flag2 = text.Length == 0;
						if (!flag2)
						{
							XmlSerializer xmlSerializer = new XmlSerializer(typeof(CommandTypeDefs));
							CommandTypeDefs commandTypeDefs = (CommandTypeDefs)xmlSerializer.Deserialize(new StringReader(text));
							foreach (CommandTypeDef commandTypeDef in commandTypeDefs.types)
							{
								// Dictionary.Add throws on a duplicate Name; the catch below logs
								// it and skips the rest of that file, while types added before it
								// stay and later files still load.
								CommandMgr.m_mapCMDTypes.Add(commandTypeDef.Name, commandTypeDef);
							}
						}
					}
					catch (Exception e)
					{
						KLog.Err(files[i] + "\n" + e.ToString(), new object[0]);
					}
				}
				KLog.Log(KLogLevel.Default, "Load CMDTypes Count:" + CommandMgr.m_mapCMDTypes.Count, new object[0]);
			}
			// Rebuilt on each Init from the table: the names of all types whose Class is
			// CommandMoveThingTo.
			this.MoveThingToCmd = new List<string>();
			foreach (KeyValuePair<string, CommandTypeDef> keyValuePair in CommandMgr.m_mapCMDTypes)
			{
				bool flag3 = keyValuePair.Value.Class == "CommandMoveThingTo";
				if (flag3)
				{
					this.MoveThingToCmd.Add(keyValuePair.Value.Name);
				}
			}
			this.InitThread();
		}
		/// <summary>
		/// Flattens the type index into one list; the per-thing index is not saved because
		/// AddCommand rebuilds it from each command's m_nOwnerID on load.
		/// </summary>
		public SaveLoad.SL_CMDs GetSaveData()
		{
			SaveLoad.SL_CMDs sl_CMDs = new SaveLoad.SL_CMDs();
			sl_CMDs.id = this.sID;
			foreach (KeyValuePair<string, List<Command>> keyValuePair in this.m_mapCommands)
			{
				foreach (Command item in keyValuePair.Value)
				{
					sl_CMDs.CMDs.Add(item);
				}
			}
			return sl_CMDs;
		}
		public void LoadSaveData(SaveLoad.SL_CMDs tdata)
		{
			// Restoring the counter first makes MakeNewCommand continue from the saved value
			// instead of restarting at 100000.
			this.sID = tdata.id;
			foreach (Command cmd in tdata.CMDs)
			{
				this.AddCommand(cmd);
			}
		}
		/// <summary>
		/// Runs each command's OnAfterLoad; a command that throws is logged and finished with
		/// FinishCommand(false, false) so the remaining commands still get their hook.
		/// </summary>
		public void AfterLoad()
		{
			foreach (KeyValuePair<string, List<Command>> keyValuePair in this.m_mapCommands)
			{
				foreach (Command command in keyValuePair.Value)
				{
					try
					{
						command.OnAfterLoad();
					}
					catch (Exception ex)
					{
						KLog.Err(ex.ToString(), new object[0]);
						command.FinishCommand(false, false);
					}
				}
			}
		}
		/// <summary>
		/// Second load pass with the same per-command error handling as AfterLoad.
		/// </summary>
		public void AfterLoad2()
		{
			foreach (KeyValuePair<string, List<Command>> keyValuePair in this.m_mapCommands)
			{
				foreach (Command command in keyValuePair.Value)
				{
					try
					{
						command.OnAfterLoad2();
					}
					catch (Exception ex)
					{
						KLog.Err(ex.ToString(), new object[0]);
						command.FinishCommand(false, false);
					}
				}
			}
		}
		/// <summary>
		/// Re-indexes a loaded command: null commands and ones without a CommandType are dropped,
		/// and the per-thing index is filled only when m_nOwnerID is nonzero, so an ownerless
		/// command lives in the type index alone.
		/// </summary>
		private void AddCommand(Command cmd)
		{
			bool flag = cmd == null || string.IsNullOrEmpty(cmd.CommandType);
			if (!flag)
			{
				List<Command> list;
				bool flag2 = !this.m_mapCommands.TryGetValue(cmd.CommandType, out list);
				if (flag2)
				{
					list = new List<Command>();
					this.m_mapCommands[cmd.CommandType] = list;
				}
				list.Add(cmd);
				bool flag3 = cmd.m_nOwnerID != 0;
				if (flag3)
				{
					int m_nOwnerID = cmd.m_nOwnerID;
					Dictionary<string, List<Command>> dictionary;
					bool flag4 = !this.m_mapThingCommands.TryGetValue(m_nOwnerID, out dictionary);
					if (flag4)
					{
						dictionary = new Dictionary<string, List<Command>>();
						this.m_mapThingCommands[m_nOwnerID] = dictionary;
					}
					List<Command> list2;
					bool flag5 = !dictionary.TryGetValue(cmd.CommandType, out list2);
					if (flag5)
					{
						list2 = new List<Command>();
						dictionary[cmd.CommandType] = list2;
					}
					list2.Add(cmd);
				}
			}
		}
		/// <summary>
		/// Asserts that the name is known before reading the table.
		/// </summary>
		public CommandTypeDef GetDef(string classname)
		{
			GException.G_Assert(CommandMgr.m_mapCMDTypes.ContainsKey(classname), null);
			return CommandMgr.m_mapCMDTypes[classname];
		}
		/// <summary>
		/// The type name is the def's Class prefixed with the XiaWorld namespace and resolved
		/// case-insensitively; Type.GetType throws if no such type exists. Each call takes the next
		/// ID, so IDs start at 100000 and rise by one.
		/// </summary>
		private Command MakeNewCommand(string classname)
		{
			GException.G_Assert(CommandMgr.m_mapCMDTypes.ContainsKey(classname), classname);
			CommandTypeDef commandTypeDef = CommandMgr.m_mapCMDTypes[classname];
			Type type = Type.GetType("XiaWorld." + commandTypeDef.Class, true, true);
			Command command = (Command)Activator.CreateInstance(type);
			command.CommandType = classname;
			command.ID = this.sID++;
			command.InitParam(commandTypeDef);
			return command;
		}
		/// <summary>
		/// Returns null for an invalid thing. Otherwise the command is created and initialised
		/// before the Single check, so an ID is used up even when that check later returns null.
		/// </summary>
		public Command AddCommand(string type, Thing thing, params object[] objs)
		{
			bool flag = !thing.IsValid;
			Command result;
			if (flag)
			{
				result = null;
			}
			else
			{
				Command command = this.MakeNewCommand(type);
				command.Init(thing, objs);
				Dictionary<string, List<Command>> dictionary;
				bool flag2 = !this.m_mapThingCommands.TryGetValue(thing.ID, out dictionary);
				if (flag2)
				{
					dictionary = new Dictionary<string, List<Command>>();
					this.m_mapThingCommands[thing.ID] = dictionary;
				}
				List<Command> list;
				bool flag3 = !dictionary.TryGetValue(type, out list);
				if (flag3)
				{
					list = new List<Command>();
					dictionary[type] = list;
				}
				// Single looks only at the first command of this type at the thing. If it is valid
				// and not OnlyWorkOn it is finished to make way; if it is valid and OnlyWorkOn the
				// new command is dropped and null returned; if it is invalid the new one is added
				// beside it.
				bool flag4 = command.def.Single > 0 && list.Count > 0;
				if (flag4)
				{
					Command command2 = dictionary[type][0];
					bool flag5 = command2.IsValid();
					if (flag5)
					{
						bool flag6 = !command2.OnlyWorkOn;
						if (flag6)
						{
							command2.FinishCommand(true, false);
						}
						else
						{
							result = null;
							return result;
						}
					}
				}
				// SingleInKind finishes every command at this thing, of any type, whose def.Kind
				// equals the new one's; this method does not take them out of the indexes.
				bool flag7 = command.def.SingleInKind > 0;
				if (flag7)
				{
					foreach (KeyValuePair<string, List<Command>> keyValuePair in dictionary)
					{
						for (int i = 0; i < keyValuePair.Value.Count; i++)
						{
							Command command3 = keyValuePair.Value[i];
							bool flag8 = command3.def.Kind == command.def.Kind;
							if (flag8)
							{
								command3.FinishCommand(true, false);
							}
						}
					}
				}
				// The new command goes into the per-thing list and the type list; both hold the
				// same object.
				dictionary[type].Add(command);
				List<Command> list2;
				bool flag9 = !this.m_mapCommands.TryGetValue(type, out list2);
				if (flag9)
				{
					list2 = new List<Command>();
					this.m_mapCommands[type] = list2;
				}
				list2.Add(command);
				command.SetIcon();
				result = command;
			}
			return result;
		}
		/// <summary>
		/// Calls FinishCommand(true, debug) on the thing's commands, every type when type is null
		/// or empty, otherwise that type only; it never edits the indexes, which only DoRemove
		/// does.
		/// </summary>
		public void RemoveCommandByThing(Thing t, string type = null, bool debug = false)
		{
			Dictionary<string, List<Command>> dictionary;
			bool flag = !this.m_mapThingCommands.TryGetValue(t.ID, out dictionary) || dictionary == null;
			if (!flag)
			{
				bool flag2 = string.IsNullOrEmpty(type);
				if (flag2)
				{
					foreach (KeyValuePair<string, List<Command>> keyValuePair in dictionary)
					{
						bool flag3 = keyValuePair.Value == null;
						if (!flag3)
						{
							foreach (Command command in keyValuePair.Value)
							{
								command.FinishCommand(true, debug);
							}
						}
					}
				}
				else
				{
					List<Command> list;
					bool flag4 = !dictionary.TryGetValue(type, out list) || list == null;
					if (!flag4)
					{
						foreach (Command command2 in list)
						{
							command2.FinishCommand(true, debug);
						}
					}
				}
			}
		}
		/// <summary>
		/// Linear scan over every type list that returns the first command with a matching ID; an
		/// id of zero or less is never searched.
		/// </summary>
		public Command FindCommandByID(int id, int thingid = 0)
		{
			bool flag = id <= 0;
			Command result;
			if (flag)
			{
				result = null;
			}
			else
			{
				foreach (KeyValuePair<string, List<Command>> keyValuePair in this.m_mapCommands)
				{
					Command command = keyValuePair.Value.Find((Command c) => c.ID == id);
					bool flag2 = command != null;
					if (flag2)
					{
						return command;
					}
				}
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Returns the thing's live list for this type, not a copy, or null when the thing has
		/// none. Unless checkcount is set, a thing that is not Actable yields null.
		/// </summary>
		public List<Command> CheckCommand(string type, Thing t, bool checkcount = false)
		{
			bool flag = !checkcount && !t.Actable;
			List<Command> result;
			if (flag)
			{
				result = null;
			}
			else
			{
				Dictionary<string, List<Command>> dictionary;
				bool flag2 = !this.m_mapThingCommands.TryGetValue(t.ID, out dictionary);
				if (flag2)
				{
					result = null;
				}
				else
				{
					List<Command> list;
					bool flag3 = !dictionary.TryGetValue(type, out list);
					if (flag3)
					{
						result = null;
					}
					else
					{
						result = list;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Null when the thing has no commands, otherwise the thing's live type map.
		/// </summary>
		public Dictionary<string, List<Command>> GetCommandsAtThing(Thing t)
		{
			Dictionary<string, List<Command>> result;
			this.m_mapThingCommands.TryGetValue(t.ID, out result);
			return result;
		}
		/// <summary>
		/// Returns, in insertion order, the first command of the type at the thing that the npc can
		/// take and that is not ActDisable.
		/// </summary>
		public Command FindCommandAtThing(string type, Thing t, Npc npc)
		{
			List<Command> list = this.CheckCommand(type, t, false);
			bool flag = list == null || !t.Actable;
			Command result;
			if (flag)
			{
				result = null;
			}
			else
			{
				for (int i = 0; i < list.Count; i++)
				{
					Command command = list[i];
					bool flag2 = command == null || !command.CheckCouldBeFind(npc) || command.ActDisable;
					if (!flag2)
					{
						return command;
					}
				}
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Collects, in insertion order, commands of a type whose owner is within R of key (squared
		/// distance against R*R), skipping invalid or ActDisable ones, owners that are not Actable
		/// unless DisCheckAct is set and, with checkstory, owners with a nonzero StoryCMD. Those
		/// passing con and CheckCouldBeFind are returned; count above 0 stops after that many,
		/// while 0 means no limit. An unknown type gives null, no match an empty list.
		/// </summary>
		public List<Command> FindCommandList(string type, int key, int R, Npc npc, int count = 0, Func<Command, bool> con = null, bool checkstory = true)
		{
			List<Command> list = new List<Command>();
			bool flag = !this.m_mapCommands.TryGetValue(type, out list);
			List<Command> result;
			if (flag)
			{
				result = null;
			}
			else
			{
				List<Command> list2 = new List<Command>();
				for (int i = 0; i < list.Count; i++)
				{
					Command command = list[i];
					bool flag2 = command == null || !command.IsValid() || command.ActDisable || (command.OwnerThing != null && ((!command.DisCheckAct && !command.OwnerThing.Actable) || (checkstory && command.OwnerThing.StoryCMD != 0)));
					if (!flag2)
					{
						// IsValid above refuses an ownerless order, so OwnerThing is set here.
						int num = GridMgr.Inst.sqrDistance(key, command.OwnerThing.Key);
						bool flag3 = num > R * R;
						if (!flag3)
						{
							bool flag4 = command.OwnerThing != null;
							if (flag4)
							{
								num -= (command.OwnerThing.Priority - 1) * 10000;
							}
							bool flag5 = con == null || con(command);
							if (flag5)
							{
								bool flag6 = command.CheckCouldBeFind(npc);
								if (flag6)
								{
									list2.Add(command);
									bool flag7 = count > 0;
									if (flag7)
									{
										count--;
										bool flag8 = count <= 0;
										if (flag8)
										{
											result = list2;
											return result;
										}
									}
								}
							}
						}
					}
				}
				result = list2;
			}
			return result;
		}
		/// <summary>
		/// False for an unknown type and also for a type whose list was emptied, because DoRemove
		/// keeps empty lists in this index.
		/// </summary>
		public bool HasCommand(string type)
		{
			List<Command> list = new List<Command>();
			bool flag = !this.m_mapCommands.TryGetValue(type, out list);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				result = (list.Count > 0);
			}
			return result;
		}
		/// <summary>
		/// Picks the lowest-scoring command of a type within R of key. Score is squared distance -
		/// (owner Priority - 1) * 10,000,000 + sqraddtion - command Priority * 1,000,000, so owner
		/// priority outweighs command priority, which outweighs distance. Example: squared distance
		/// 25, owner Priority 2, command Priority 1 gives 25 - 10,000,000 - 1,000,000 =
		/// -10,999,975.
		/// </summary>
		public Command FindCommand(string type, int key, int R, Npc npc, Func<Command, bool> con = null, Func<Command, int> sqraddtion = null, bool mustplayerthing = false, bool nocheckcould = false, bool checkstory = true, bool tryfind = false)
		{
			List<Command> list = new List<Command>();
			bool flag = !this.m_mapCommands.TryGetValue(type, out list);
			Command result;
			if (flag)
			{
				result = null;
			}
			else
			{
				// Starts at float.MaxValue so the first passing candidate always becomes the best.
				float num = 3.40282347E+38f;
				Command result2 = null;
				int num2 = 0;
				for (int i = 0; i < list.Count; i++)
				{
					Command command = list[i];
					bool flag2 = command == null || !command.IsValid() || (command.OwnerThing != null && ((!command.DisCheckAct && !command.OwnerThing.Actable) || (checkstory && command.OwnerThing.StoryCMD > 0)));
					if (!flag2)
					{
						// mustplayerthing limits the search to commands whose owner is a player
						// thing.
						bool flag3 = mustplayerthing && !command.OwnerThing.IsPlayerThing;
						if (!flag3)
						{
							int num3 = GridMgr.Inst.sqrDistance(key, command.OwnerThing.Key);
							bool flag4 = num3 > R * R;
							if (!flag4)
							{
								bool flag5 = command.OwnerThing != null;
								if (flag5)
								{
									num3 -= (command.OwnerThing.Priority - 1) * 10000000;
								}
								bool flag6 = sqraddtion != null;
								if (flag6)
								{
									num3 += sqraddtion(command);
								}
								num3 -= command.Priority * 1000000;
								// con and CheckCouldBeFind run only for candidates that would beat
								// the current best, so worse ones never reach them; nocheckcould
								// skips CheckCouldBeFind.
								bool flag7 = (float)num3 < num;
								if (flag7)
								{
									bool flag8 = con == null || con(command);
									if (flag8)
									{
										bool flag9 = nocheckcould || command.CheckCouldBeFind(npc);
										if (flag9)
										{
											num = (float)num3;
											result2 = command;
											num2++;
										}
									}
								}
								// num2 counts improvements of the best, not candidates seen; after
								// 101 improvements the scan stops and keeps the current best.
								bool flag10 = num2 > 100;
								if (flag10)
								{
									break;
								}
							}
						}
					}
				}
				result = result2;
			}
			return result;
		}
		/// <summary>
		/// The worker starts only when the global Threading value (default 1) is positive and no
		/// worker exists; as a background thread it does not keep the process alive.
		/// </summary>
		private void InitThread()
		{
			bool flag = GlobleDataMgr.Instance.GetInt("Threading", 1) <= 0;
			if (!flag)
			{
				bool flag2 = this.UpdateThread != null;
				if (!flag2)
				{
					this.UpdateThread = new Thread(new ThreadStart(this.UpdateThreadMain));
					this.ThreadRuning = true;
					this.UpdateThread.IsBackground = true;
					this.UpdateThread.Start();
				}
			}
		}
		/// <summary>
		/// Worker half of the handshake: while CheckStep is 0 it scans the ThreadCmds snapshot,
		/// queues into lisRemoves each command flagged m_bDebugRemove or both invalid and not
		/// OnlyWorkOn, clears the snapshot and hands over by setting CheckStep to 1. It polls every
		/// 33 ms until Destroy clears ThreadRuning.
		/// </summary>
		private void UpdateThreadMain()
		{
			while (this.ThreadRuning)
			{
				bool flag = this.CheckStep == 0;
				if (flag)
				{
					List<Command> list = this.ThreadCmds;
					lock (list)
					{
						foreach (Command command in this.ThreadCmds)
						{
							try
							{
								bool flag3 = command.m_bDebugRemove || (!command.IsValid() && !command.OnlyWorkOn);
								if (flag3)
								{
									this.lisRemoves.Add(command);
								}
							}
							catch (Exception ex)
							{
								// A command that throws is logged and the scan moves on to the
								// next one.
								KLog.Err(ex.ToString(), new object[0]);
							}
						}
						this.ThreadCmds.Clear();
						this.CheckStep = 1;
					}
				}
				Thread.Sleep(33);
			}
			this.UpdateThread = null;
			KLog.Dbg("CMD ThreadRuning finished", new object[0]);
		}
		/// <summary>
		/// With a worker, a frame does nothing until CheckStep is 1; then it finishes and removes
		/// the queued commands, refills ThreadCmds from every type list and sets CheckStep back to
		/// 0. The first round trip carries an empty snapshot, so removals start from the second.
		/// Without a worker the same test runs inline.
		/// </summary>
		public override void Step(float dt)
		{
			bool flag = this.UpdateThread != null;
			if (flag)
			{
				bool flag2 = this.CheckStep != 1;
				if (flag2)
				{
					return;
				}
				for (int i = 0; i < this.lisRemoves.Count; i++)
				{
					Command command = this.lisRemoves[i];
					bool flag3 = !command.m_bFinished;
					if (flag3)
					{
						// Commands already finished are only removed, not finished again.
						command.FinishCommand(true, false);
					}
					this.DoRemove(command);
				}
				this.lisRemoves.Clear();
				this.ThreadCmds.Clear();
				// The worker enumerates this snapshot, not the lists in m_mapCommands that
				// DoRemove edits.
				foreach (KeyValuePair<string, List<Command>> keyValuePair in this.m_mapCommands)
				{
					foreach (Command item in keyValuePair.Value)
					{
						this.ThreadCmds.Add(item);
					}
				}
				this.CheckStep = 0;
			}
			else
			{
				foreach (KeyValuePair<string, List<Command>> keyValuePair2 in this.m_mapCommands)
				{
					foreach (Command command2 in keyValuePair2.Value)
					{
						bool flag4 = command2.m_bDebugRemove || (!command2.IsValid() && !command2.OnlyWorkOn);
						if (flag4)
						{
							bool flag5 = !command2.m_bFinished;
							if (flag5)
							{
								command2.FinishCommand(true, false);
							}
							this.lisRemoves.Add(command2);
						}
					}
				}
				// Removal waits until enumeration ends because changing a List inside its foreach
				// throws.
				for (int j = 0; j < this.lisRemoves.Count; j++)
				{
					this.DoRemove(this.lisRemoves[j]);
				}
				this.lisRemoves.Clear();
			}
		}
		/// <summary>
		/// Adds a named command at a grid cell through the cell's CMD SpaceThing, creating that
		/// thing if missing. Returns null when the existing thing already has a command of that
		/// name, so each name appears once per cell.
		/// </summary>
		public Command AddSingleCMD(string name, int key, params object[] objs)
		{
			SpaceThing thingAtGrid = World.Instance.map.Things.GetThingAtGrid(key, g_emThingType.CMD) as SpaceThing;
			bool flag = thingAtGrid != null && thingAtGrid.CheckCommand(name, false) != null;
			Command result;
			if (flag)
			{
				result = null;
			}
			else
			{
				bool flag2 = thingAtGrid == null;
				if (flag2)
				{
					thingAtGrid = ThingMgr.Instance.AddCMDThing(key, WorldMgr.Instance.curWorld.map);
				}
				Command command = thingAtGrid.AddSpaceCommand(name, objs);
				result = command;
			}
			return result;
		}
		/// <summary>
		/// Removes from the per-thing index and prunes an emptied type list, then an emptied thing
		/// entry, so a thing ID present in that index still has commands. The type index keeps its
		/// list even when it becomes empty.
		/// </summary>
		private void DoRemove(Command cmd)
		{
			bool flag = cmd.OwnerThing != null && this.m_mapThingCommands.ContainsKey(cmd.OwnerThing.ID) && this.m_mapThingCommands[cmd.OwnerThing.ID].ContainsKey(cmd.CommandType);
			if (flag)
			{
				this.m_mapThingCommands[cmd.OwnerThing.ID][cmd.CommandType].Remove(cmd);
				bool flag2 = this.m_mapThingCommands[cmd.OwnerThing.ID][cmd.CommandType].Count == 0;
				if (flag2)
				{
					this.m_mapThingCommands[cmd.OwnerThing.ID].Remove(cmd.CommandType);
					bool flag3 = this.m_mapThingCommands[cmd.OwnerThing.ID].Count == 0;
					if (flag3)
					{
						this.m_mapThingCommands.Remove(cmd.OwnerThing.ID);
					}
				}
			}
			bool flag4 = this.m_mapCommands.ContainsKey(cmd.CommandType);
			if (flag4)
			{
				this.m_mapCommands[cmd.CommandType].Remove(cmd);
			}
		}
		/// <summary>
		/// A thing with no locks and a Count of 0 has all its commands finished first; the answer
		/// is still read from the per-thing index, which only DoRemove prunes.
		/// </summary>
		public bool ThingHaveCommand(Thing t)
		{
			bool flag = t.Lock.LockCount == 0 && t.Count == 0;
			if (flag)
			{
				this.RemoveCommandByThing(t, null, false);
			}
			return this.m_mapThingCommands.ContainsKey(t.ID);
		}
		public string GetDebugLog()
		{
			string text = "CMDS:\n";
			foreach (KeyValuePair<string, List<Command>> keyValuePair in this.m_mapCommands)
			{
				string key = keyValuePair.Key;
				text = text + key + ":\n";
				foreach (Command command in keyValuePair.Value)
				{
					text = text + command.GetDebugLog() + "\n";
				}
			}
			return text;
		}
		/// <summary>
		/// Clearing ThreadRuning lets the worker loop exit after its current sleep and set
		/// UpdateThread to null.
		/// </summary>
		public override void Destroy()
		{
			this.ThreadRuning = false;
			CommandMgr.Instance = null;
		}
		public List<string> MoveThingToCmd;
		/// <summary>
		/// Static, so the parsed definitions outlive one manager and are shared by all instances.
		/// </summary>
		private static Dictionary<string, CommandTypeDef> m_mapCMDTypes = null;
		/// <summary>
		/// Thing ID to command type to commands; holds the same objects as m_mapCommands.
		/// </summary>
		private Dictionary<int, Dictionary<string, List<Command>>> m_mapThingCommands = new Dictionary<int, Dictionary<string, List<Command>>>();
		private Dictionary<string, List<Command>> m_mapCommands = new Dictionary<string, List<Command>>();
		private Thread UpdateThread;
		private bool ThreadRuning;
		private List<Command> ThreadCmds = new List<Command>();
		private List<Command> lisRemoves = new List<Command>();
		/// <summary>
		/// 0 lets the worker scan, 1 lets Step apply its results.
		/// </summary>
		private int CheckStep;
		/// <summary>
		/// Next ID handed out by MakeNewCommand; saved and restored with the commands.
		/// </summary>
		private int sID = 100000;
	}
}
