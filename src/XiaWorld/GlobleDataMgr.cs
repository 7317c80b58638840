/*
 * Holds profile data that outlives any single game save: number and string key-value stores,
 * hardcore save times, save and autosave counters, input bindings, workshop mod entries, NPC and
 * school records, and seen-item lists. Most mutators set the unserialized modifier flag. The
 * static SaveData writes the whole instance to an AES-encrypted JSON file only when that flag is
 * set. LoadData reads either a legacy plain-JSON file, which it migrates and deletes, or the
 * encrypted file, then assigns Instance. If the stored user key belongs to another account, it
 * uses a fresh, dirty instance instead. Instance is assigned only in LoadData, so it must run
 * before the other members are used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Assets.USecurity;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public partial class GlobleDataMgr : IManagerModule
	{
		public static GlobleDataMgr Instance { get; private set; }

		public override void Init()
		{
		}

		public override void Destroy()
		{
		}

		/// <summary>
		/// Returns 0 when the store is null or has no entry for the name.
		/// </summary>
		public float GetFuValue(string name)
		{
			if (this.FuSaves == null)
			{
				return 0f;
			}
			float result = 0f;
			this.FuSaves.TryGetValue(name, out result);
			return result;
		}

		/// <summary>
		/// Keeps only the highest value per name: saving 3 then 2 leaves 3, and a later 5 replaces
		/// it.
		/// </summary>
		public void SaveFuValue(string name, float v)
		{
			if (this.FuSaves == null)
			{
				this.FuSaves = new Dictionary<string, float>();
			}
			if (!this.FuSaves.ContainsKey(name))
			{
				this.FuSaves.Add(name, v);
				return;
			}
			if (v > this.FuSaves[name])
			{
				this.FuSaves[name] = v;
				this.modifier = true;
			}
		}

		/// <summary>
		/// Records a time only in hardcore mode and only for positive ids; a later call with the
		/// same id overwrites the earlier time.
		/// </summary>
		public void SetSaveTime(int id, float tol)
		{
			if (World.Instance.GameMode != g_emGameMode.HardCore)
			{
				return;
			}
			if (id <= 0)
			{
				return;
			}
			if (this.SaveT == null)
			{
				this.SaveT = new Dictionary<int, float>();
			}
			this.SaveT[id] = tol;
			this.modifier = true;
		}

		/// <summary>
		/// The save is rejected only when all three hold: the remote HackCheck flag is on, the game
		/// is hardcore, and the world's UserID differs from the current account key; in every other
		/// case it counts as valid.
		/// </summary>
		public bool CheckSaveVaild()
		{
			return !RemoteSettings.GetBool("HackCheck") || World.Instance.GameMode != g_emGameMode.HardCore || !(World.Instance.UserID != this.GetUserKey());
		}

		/// <summary>
		/// Appends without checking for duplicates, so an id can appear more than once;
		/// CheckMiniHelp only tests presence.
		/// </summary>
		public void SetMiniHelp(int id)
		{
			if (this.MiniHelp == null)
			{
				this.MiniHelp = new List<int>();
			}
			this.MiniHelp.Add(id);
			this.modifier = true;
		}

		public void ClearMiniHelp()
		{
			this.MiniHelp.Clear();
		}

		public bool CheckMiniHelp(int id)
		{
			return this.MiniHelp != null && this.MiniHelp.Contains(id);
		}

		public void CleanFood()
		{
			if (this.NewFood == null)
			{
				return;
			}
			this.NewFood.Clear();
		}

		/// <summary>
		/// Returns true only the first time a name is added; a repeat returns false and leaves the
		/// dirty flag as it was.
		/// </summary>
		public bool AddNewFood(string name)
		{
			if (this.NewFood == null)
			{
				this.NewFood = new List<string>();
			}
			if (this.NewFood.Contains(name))
			{
				return false;
			}
			this.NewFood.Add(name);
			this.modifier = true;
			return true;
		}

		/// <summary>
		/// Always advances at least once, then skips any id already used as a key in SaveT, so a
		/// fresh id never matches a recorded hardcore save time.
		/// </summary>
		/// <summary>
		/// The key of the signed-in account, which ties saves and user data to it: the Rail ID
		/// under WeGame, the Steam ID otherwise; empty when the store is not running.
		/// </summary>
		public string GetUserKey()
		{
			if (GameWatch.Instance != null && GameWatch.Instance.gmod == GameWatch.GMode.WG)
			{
				return RailManager.Initialized ? rail.rail_api.RailFactory().RailPlayer().GetRailID().id_.ToString() : string.Empty;
			}
			return SteamManager.Initialized ? Steamworks.SteamUser.GetSteamID().m_SteamID.ToString() : string.Empty;
		}

		/// <summary>
		/// Example: with SaveID 3 and SaveT holding 4 and 5, the counter steps to 4, then 5, and
		/// returns 6.
		/// </summary>
		public int GetSaveID()
		{
			this.SaveID++;
			while (this.SaveT != null && this.SaveT.ContainsKey(this.SaveID))
			{
				this.SaveID++;
			}
			this.modifier = true;
			return this.SaveID;
		}

		/// <summary>
		/// Cycles through slots 1 to 5: from 5 it steps to 6 and wraps to 1, and from the initial 0
		/// the first slot handed out is 1.
		/// </summary>
		public int GetAutoSaveIndex()
		{
			this.AutoSave++;
			if (this.AutoSave > 5)
			{
				this.AutoSave = 1;
			}
			this.modifier = true;
			return this.AutoSave;
		}

		/// <summary>
		/// Gives the slot GetAutoSaveIndex would return next, with the same wrap, without changing
		/// AutoSave or the dirty flag.
		/// </summary>
		public int GetAutoSaveIndexNoAdd()
		{
			int result = this.AutoSave + 1;
			if (result > 5)
			{
				result = 1;
			}
			return result;
		}

		public void SetInputKey(string k, InputMgr.InputKeyData inputKeyData)
		{
			if (this.InputKeyDatas.ContainsKey(k))
			{
				this.InputKeyDatas[k] = inputKeyData;
			}
			else
			{
				this.InputKeyDatas.Add(k, inputKeyData);
			}
			this.modifier = true;
		}

		/// <summary>
		/// Adds or replaces the entry for the id.
		/// </summary>
		public void AddWorkShopInfo(int k, GlobleDataMgr.ModData moddata)
		{
			if (this.WorkShopInfos == null)
			{
				this.WorkShopInfos = new Dictionary<int, GlobleDataMgr.ModData>();
			}
			this.WorkShopInfos[k] = moddata;
			this.modifier = true;
		}

		public void RemoveWorkShopInfo(int k)
		{
			if (this.WorkShopInfos == null)
			{
				this.WorkShopInfos = new Dictionary<int, GlobleDataMgr.ModData>();
			}
			if (this.WorkShopInfos.ContainsKey(k))
			{
				this.WorkShopInfos.Remove(k);
			}
			this.modifier = true;
		}

		public void ClearWorkShopInfo()
		{
			if (this.WorkShopInfos != null)
			{
				this.WorkShopInfos.Clear();
			}
			this.modifier = true;
		}

		public void ClearInputKeys()
		{
			this.InputKeyDatas.Clear();
			this.modifier = true;
		}

		/// <summary>
		/// Appends a record with the NPC's name, age and event kind; records are never merged, so
		/// the same NPC can appear several times.
		/// </summary>
		public void AddNpcData(Npc npc, GlobleDataMgr.NpcDataEvent kind)
		{
			this.NpcDatas.Add(new GlobleDataMgr.NpcData
			{
				name = npc.PropertyMgr.Name,
				age = npc.Age,
				type = kind
			});
			this.modifier = true;
		}

		/// <summary>
		/// Snapshots the current school under its prefix, so a second call for the same prefix
		/// replaces the earlier record.
		/// </summary>
		public void AddPlayerSchool()
		{
			if (this.PlayerSchools == null)
			{
				this.PlayerSchools = new Dictionary<string, SchoolData>();
			}
			SchoolData schoolData = new SchoolData();
			schoolData.Name = SchoolMgr.Instance.Name;
			schoolData.GMaster = SchoolMgr.Instance.GrandMaster;
			schoolData.Level = SchoolMgr.Instance.Level;
			schoolData.Rank = SchoolMgr.Instance.PrestigeRank;
			// GLevel is a random base from RandomRange(4, 8) plus twice the school level; at level
			// 3 that adds 6 to the random part.
			schoolData.GLevel = World.RandomRange(4, 8) + (int)SchoolMgr.Instance.Level * 2;
			this.PlayerSchools[SchoolMgr.Instance.Prefix] = schoolData;
			this.modifier = true;
		}

		/// <summary>
		/// Numbers share the float dictionary, so an int is stored as a float and GetInt truncates:
		/// 2.9 reads back as 2. Unlike the other setters, this one assigns the dirty flag from the
		/// argument instead of setting it to true.
		/// </summary>
		public void SetInt(string k, int v, bool modifier = false)
		{
			if (this.Datas.ContainsKey(k))
			{
				this.Datas[k] = (float)v;
			}
			else
			{
				this.Datas.Add(k, (float)v);
			}
			this.modifier = modifier;
		}

		public int GetInt(string k, int d = 0)
		{
			float num = 0f;
			if (!this.Datas.TryGetValue(k, out num))
			{
				return d;
			}
			return (int)num;
		}

		public void SetFloat(string k, float v)
		{
			if (this.Datas.ContainsKey(k))
			{
				this.Datas[k] = v;
			}
			else
			{
				this.Datas.Add(k, v);
			}
			this.modifier = true;
		}

		public float GetFloat(string k, float d = 0f)
		{
			float result = 0f;
			if (!this.Datas.TryGetValue(k, out result))
			{
				return d;
			}
			return result;
		}

		public void SetString(string k, string v)
		{
			if (this.Datas_S.ContainsKey(k))
			{
				this.Datas_S[k] = v;
			}
			else
			{
				this.Datas_S.Add(k, v);
			}
			this.modifier = true;
		}

		/// <summary>
		/// Returns the caller's default, null if none is given, when the key is absent.
		/// </summary>
		public string GetString(string k, string d = null)
		{
			string result = null;
			if (!this.Datas_S.TryGetValue(k, out result))
			{
				return d;
			}
			return result;
		}

		/// <summary>
		/// Removes the key from both the string and the number stores, so a string and a number
		/// saved under one name are both removed.
		/// </summary>
		public void DeleteKey(string key)
		{
			this.Datas_S.Remove(key);
			this.Datas.Remove(key);
			this.modifier = true;
		}

		public void RemoveAll(string key)
		{
			this.Datas_S.Clear();
			this.Datas.Clear();
			this.modifier = true;
		}

		/// <summary>
		/// Only [JsonProperty] members are serialized, so modifier itself is never written. Ignore
		/// leaves out nulls and default values, and Populate fills those defaults back in on load.
		/// </summary>
		public static void SaveData()
		{
			if (!GlobleDataMgr.Instance.modifier)
			{
				return;
			}
			// The flag is cleared before writing, so a failed serialization is not retried until
			// another change sets the flag again.
			GlobleDataMgr.Instance.modifier = false;
			Directory.CreateDirectory(GFileUtil.LocateFile(string.Format("/saves", new object[0])));
			string path = GFileUtil.LocateFile(string.Format("/saves/{0}.gsave", GlobleDataMgr.filename));
			string text = string.Empty;
			try
			{
				GlobleDataMgr.Instance.UserKey = GlobleDataMgr.Instance.GetUserKey();
				// With no signed-in account, the application is closed instead of writing a
				// profile without an owner key.
				if (string.IsNullOrEmpty(GlobleDataMgr.Instance.UserKey))
				{
					GameWatch.QuitApplication();
					return;
				}
				JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
				jsonSerializerSettings.NullValueHandling = NullValueHandling.Ignore;
				jsonSerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
				jsonSerializerSettings.DefaultValueHandling = (DefaultValueHandling.Ignore | DefaultValueHandling.Populate);
				text = JsonConvert.SerializeObject(GlobleDataMgr.Instance, jsonSerializerSettings);
			}
			catch (Exception ex)
			{
				KLog.Log(KLogLevel.Crash, ex.ToString(), new object[0]);
			}
			// The file is written only if serialization produced text, and the whole JSON string
			// is encrypted before it is written.
			if (!string.IsNullOrEmpty(text))
			{
				StreamWriter streamWriter = new StreamWriter(path);
				text = AES.Encrypt(text, "SAVE_ENCRYPTION_KEY");
				streamWriter.Write(text);
				streamWriter.Close();
			}
		}

		/// <summary>
		/// Tries the legacy plain-JSON .data file first and reads the encrypted .gsave file only
		/// when the legacy file is absent.
		/// </summary>
		public static void LoadData()
		{
			string text = GFileUtil.LocateFile(string.Format("/saves/{0}.data", "GlobleData"));
			GlobleDataMgr globleDataMgr = null;
			if (File.Exists(text))
			{
				StreamReader streamReader = new StreamReader(text);
				try
				{
					JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
					jsonSerializerSettings.NullValueHandling = NullValueHandling.Ignore;
					jsonSerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
					jsonSerializerSettings.DefaultValueHandling = (DefaultValueHandling.Ignore | DefaultValueHandling.Populate);
					globleDataMgr = JsonConvert.DeserializeObject<GlobleDataMgr>(streamReader.ReadToEnd(), jsonSerializerSettings);
					streamReader.Close();
					streamReader.Dispose();
					// The legacy file is deleted and the number and string stores are reset before
					// the migrated instance is saved in the encrypted format.
					File.Delete(text);
					globleDataMgr.Datas = new Dictionary<string, float>();
					globleDataMgr.Datas_S = new Dictionary<string, string>();
					GlobleDataMgr.Instance = globleDataMgr;
					// The migrated data is marked as changed so it is written right after the old
					// file is deleted.
					globleDataMgr.modifier = true;
					GlobleDataMgr.SaveData();
				}
				catch (Exception ex)
				{
					KLog.Log(KLogLevel.Crash, ex.ToString(), new object[0]);
					streamReader.Close();
					streamReader.Dispose();
				}
			}
			else
			{
				text = GFileUtil.LocateFile(string.Format("/saves/{0}.gsave", GlobleDataMgr.filename));
				if (File.Exists(text))
				{
					StreamReader streamReader2 = new StreamReader(text);
					try
					{
						string text2 = streamReader2.ReadToEnd();
						// The text is decrypted with the same literal that SaveData passes to
						// Encrypt, and only then parsed as JSON.
						text2 = AES.Decrypt2Str(text2, "SAVE_ENCRYPTION_KEY");
						JsonSerializerSettings jsonSerializerSettings2 = new JsonSerializerSettings();
						jsonSerializerSettings2.NullValueHandling = NullValueHandling.Ignore;
						jsonSerializerSettings2.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
						jsonSerializerSettings2.DefaultValueHandling = (DefaultValueHandling.Ignore | DefaultValueHandling.Populate);
						globleDataMgr = JsonConvert.DeserializeObject<GlobleDataMgr>(text2, jsonSerializerSettings2);
						streamReader2.Close();
						streamReader2.Dispose();
					}
					catch (Exception ex2)
					{
						// A read, decrypt or parse error is logged and leaves the result null,
						// which falls through to a fresh instance below.
						KLog.Log(KLogLevel.Crash, ex2.ToString(), new object[0]);
						streamReader2.Close();
						streamReader2.Dispose();
					}
				}
			}
			if (globleDataMgr != null)
			{
				// A profile saved under another account is discarded, and the current account gets
				// a new, dirty instance that is later written under its own key. An empty stored
				// key is accepted as is.
				if (!string.IsNullOrEmpty(globleDataMgr.UserKey) && globleDataMgr.UserKey != globleDataMgr.GetUserKey())
				{
					GlobleDataMgr.Instance = new GlobleDataMgr();
					GlobleDataMgr.Instance.modifier = true;
					return;
				}
				GlobleDataMgr.Instance = globleDataMgr;
				return;
			}
			else
			{
				GlobleDataMgr.Instance = new GlobleDataMgr();
				GlobleDataMgr.Instance.modifier = true;
			}
		}

		[JsonProperty]
		public Dictionary<string, SchoolData> PlayerSchools = new Dictionary<string, SchoolData>();

		/// <summary>
		/// Dirty flag, not serialized; set by most mutators, then checked and cleared by SaveData.
		/// </summary>
		public bool modifier;

		[JsonProperty]
		public int AutoSave;

		[JsonProperty]
		public bool RebornSave;

		[JsonProperty]
		public List<GlobleDataMgr.NpcData> NpcDatas = new List<GlobleDataMgr.NpcData>();

		[JsonProperty]
		public int NewCount;

		[JsonProperty]
		public string UserKey;

		[JsonProperty]
		public List<string> NewFood = new List<string>();

		[JsonProperty]
		private List<int> MiniHelp = new List<int>();

		[JsonProperty]
		public int SaveID;

		[JsonProperty]
		public Dictionary<string, float> Datas = new Dictionary<string, float>();

		[JsonProperty]
		public bool FixSteamA;

		[JsonProperty]
		public Dictionary<string, string> Datas_S = new Dictionary<string, string>();

		[JsonProperty]
		public Dictionary<int, float> SaveT = new Dictionary<int, float>();

		[JsonProperty]
		public Dictionary<string, InputMgr.InputKeyData> InputKeyDatas = new Dictionary<string, InputMgr.InputKeyData>();

		[JsonProperty]
		public bool WegameBug;

		[JsonProperty]
		public Dictionary<string, float> FuSaves = new Dictionary<string, float>();

		[JsonProperty]
		public Dictionary<int, GlobleDataMgr.ModData> WorkShopInfos = new Dictionary<int, GlobleDataMgr.ModData>();

		/// <summary>
		/// Base name of the encrypted profile file under /saves.
		/// </summary>
		private static string filename = "GlobalData";

		public enum NpcDataEvent
		{
			None,
			Kill,
			Help
		}

		public class NpcData
		{
			public string name;

			public float age;

			public GlobleDataMgr.NpcDataEvent type;
		}

		public class ModData
		{
			public bool enble;

			public bool first;

			public int sort;

			public string path;

			public bool local;
		}
	}
}
