/*
 * Hosts the XLua environment that runs the game's Lua layer and the mods' scripts. Init installs a
 * file-system loader, removes io.popen and os, and calls LoadAll. LoadAll runs Scripts/main.lua,
 * copies the GameMain table's functions into delegates, then runs the *.lua files that ModsMgr
 * lists under Scripts. Step, Render, Save, Load, AfterLoad and Destroy forward to those delegates,
 * so InitGloble and the per-frame calls rely on Init having loaded scripts outside Custom mode.
 * NpcDoLua and NpcDoLuaWithResult bind 'me' and extra globals around one chunk and set them to nil
 * afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.SaveLoad;
using XLua;

namespace XiaWorld
{
	public class LuaMgr : IManagerModule
	{
		public static LuaMgr Instance { get; private set; }

		public LuaEnv Env
		{
			get
			{
				return this.luaEnv;
			}
		}

		private byte[] Loader(ref string path)
		{
			return null;
		}

		/// <summary>
		/// In Custom mode only Instance is set, so no scripts load and the GameMain delegates stay
		/// null.
		/// </summary>
		public override void Init()
		{
			LuaMgr.Instance = this;
			if (GameWatch.Instance.Mode == g_emGameMode.Custom)
			{
				return;
			}
			LuaEnv luaEnv = this.luaEnv;
			// The loader delegate is static and built once, then added to each new environment.
			if (LuaMgr.fsCustomLoader == null)
			{
				LuaMgr.fsCustomLoader = new LuaEnv.CustomLoader(LuaMgr.FsLoader);
			}
			luaEnv.AddLoader(LuaMgr.fsCustomLoader);
			// io.popen and os are removed before main.lua and the mod scripts run; os also from
			// package.loaded, so require('os') does not give it back.
			this.DoString("io.popen=nil");
			this.DoString("os=nil");
			this.DoString("package.loaded.os=nil");
			this.LoadAll();
			// Re-links the Lua hotkey handler to InputMgr after LoadAll, which cleared it; calling
			// LoadAll on its own leaves that link null.
			if (InputMgr.Instance != null)
			{
				InputMgr.Instance._inputKeyEvent = this.luaHotKey;
			}
		}

		public void LoadAll()
		{
			// Clearing every delegate first means a reload never keeps a handler from an earlier
			// main.lua.
			this.luaOnDestroy = null;
			this.luaUpdate = null;
			this.luaRender = null;
			this.luaStart = null;
			this.luaSave = null;
			this.luaLoad = null;
			this.luaAfterload = null;
			this.luaHotKey = null;
			if (InputMgr.Instance != null)
			{
				InputMgr.Instance._inputKeyEvent = null;
			}
			this.luaEnv.DoString("require('Scripts/main.lua')", "chunk", null);
			LuaEnv luaEnv = this.luaEnv;
			LuaTable luaTable = luaEnv.Global.Get<LuaTable>("GameMain");
			luaTable.Get<string, Action<float>>("Render", out this.luaRender);
			luaTable.Get<string, Action<float>>("Step", out this.luaUpdate);
			luaTable.Get<string, Action>("Init", out this.luaStart);
			luaTable.Get<string, Action>("Destroy", out this.luaOnDestroy);
			KLog.Dbg("luaOnDestroy", new object[0]);
			luaTable.Get<string, Func<string>>("Save", out this.luaSave);
			luaTable.Get<string, Action<string>>("Load", out this.luaLoad);
			luaTable.Get<string, Action>("AfterLoad", out this.luaAfterload);
			luaTable.Get<string, Action<string, string>>("HotKey", out this.luaHotKey);
			luaTable.Dispose();
			luaTable = null;
			ModsMgr.Instance.GetFiles("Scripts", delegate(string path, string mod)
			{
				// Each file runs with its mod name as the chunk name; an error is logged with the
				// file path and the remaining files still run.
				try
				{
					string chunk = GFileUtil.ReadTXT(path, true);
					this.luaEnv.DoString(chunk, mod, null);
				}
				catch (Exception ex)
				{
					KLog.Err(ex.ToString() + "\n" + path, new object[0]);
				}
			}, "*.lua");
		}

		public void DoString(string name)
		{
			this.luaEnv.DoString(name, "chunk", null);
		}

		/// <summary>
		/// Exposes the world helpers and runs GameMain.Init (io.popen and os were removed in Init).
		/// </summary>
		public void InitGloble()
		{
			WorldLuaHelper worldLuaHelper = new WorldLuaHelper();
			this.SetGlobal("world", worldLuaHelper);
			this.SetGlobal("WorldLua", worldLuaHelper);
			this.luaStart.Invoke();
			InputMgr.Instance.LoadInputKeys();
		}

		public override void Destroy()
		{
			// The Lua Destroy hook runs before the delegates are cleared and the environment is
			// disposed, while the Lua state still exists.
			Action action = this.luaOnDestroy;
			if (action != null)
			{
				action();
			}
			this.luaOnDestroy = null;
			KLog.Dbg("luaOnDestroy = null", new object[0]);
			this.luaUpdate = null;
			this.luaStart = null;
			this.luaRender = null;
			this.luaSave = null;
			this.luaLoad = null;
			this.luaHotKey = null;
			if (InputMgr.Instance != null)
			{
				InputMgr.Instance._inputKeyEvent = null;
			}
			this.luaAfterload = null;
			LuaMgr.Instance = null;
			this.luaEnv.Dispose();
			this.luaEnv = null;
		}

		public override void Step(float dt)
		{
			this.luaUpdate(dt);
			// Ticks the environment at most about once a second, using the timestamp shared
			// through LuaBehaviour.lastGCTime.
			if (Time.time - LuaBehaviour.lastGCTime > 1f)
			{
				this.luaEnv.Tick();
				LuaBehaviour.lastGCTime = Time.time;
			}
		}

		public void Render(float dt)
		{
			Action<float> action = this.luaRender;
			if (action != null)
			{
				action(dt);
			}
			// On every render frame, each bound key that GetInputKey reports is passed to the Lua
			// HotKey handler with the tag 'state'.
			if (this.luaHotKey != null && InputMgr.Instance != null)
			{
				foreach (KeyValuePair<string, InputMgr.InputKeyData> keyValuePair in InputMgr.Instance.m_InputKeyDic)
				{
					if (InputMgr.Instance.GetInputKey(keyValuePair.Key))
					{
						this.luaHotKey(keyValuePair.Key, "state");
					}
				}
			}
		}

		public override void Save(SL_GAME data)
		{
			// The string returned by Lua Save travels in the game save as ModSave and is handed
			// back to Lua Load when the game is loaded.
			data.ModSave = this.luaSave();
			base.Save(data);
		}

		public override System.Collections.IEnumerator Load(SL_GAME data)
		{
			this.luaLoad(data.ModSave);
			return base.Load(data);
		}

		public override void AfterLoad(SL_GAME data)
		{
			this.luaAfterload();
			base.AfterLoad(data);
		}

		public void SetGlobal(string name, object obj)
		{
			this.luaEnv.Global.Set<string, object>(name, obj);
		}

		/// <summary>
		/// The text is wrapped in a table constructor so a list of expressions can be evaluated,
		/// and only the first value is returned. Example: txt '1, 2' builds {1, 2} and gives 1.
		/// </summary>
		public object NpcDoLuaWithResult(Npc npc, string txt, Dictionary<string, object> Gs = null)
		{
			if (npc != null)
			{
				this.luaEnv.Global.Set<string, NpcLuaHelper>("me", npc.LuaHelper);
			}
			if (Gs != null)
			{
				foreach (KeyValuePair<string, object> keyValuePair in Gs)
				{
					this.luaEnv.Global.Set<string, object>(keyValuePair.Key, keyValuePair.Value);
				}
			}
			object[] array = this.luaEnv.DoString("return {" + txt + "}", "chunk", null);
			object result;
			if (array[0] is LuaTable)
			{
				result = (array[0] as LuaTable).Get<int, object>(1);
			}
			else
			{
				result = array[0];
			}
			// After the chunk runs, 'me' and every key in Gs are set to nil, which also clears any
			// global of the same name that existed before the call.
			this.luaEnv.Global.Set<string, object>("me", null);
			if (Gs != null)
			{
				foreach (KeyValuePair<string, object> keyValuePair2 in Gs)
				{
					this.luaEnv.Global.Set<string, object>(keyValuePair2.Key, null);
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same binding and clean-up as NpcDoLuaWithResult, but discards the chunk's
		/// results.
		/// </summary>
		public void NpcDoLua(Npc npc, string txt, Dictionary<string, object> Gs = null)
		{
			if (npc != null)
			{
				this.luaEnv.Global.Set<string, NpcLuaHelper>("me", npc.LuaHelper);
			}
			if (Gs != null)
			{
				foreach (KeyValuePair<string, object> keyValuePair in Gs)
				{
					this.luaEnv.Global.Set<string, object>(keyValuePair.Key, keyValuePair.Value);
				}
			}
			this.luaEnv.DoString(txt, "chunk", null);
			this.luaEnv.Global.Set<string, object>("me", null);
			if (Gs != null)
			{
				foreach (KeyValuePair<string, object> keyValuePair2 in Gs)
				{
					this.luaEnv.Global.Set<string, object>(keyValuePair2.Key, null);
				}
			}
		}

		/// <summary>
		/// Reads script bytes for require through GFileUtil.
		/// </summary>
		private static byte[] FsLoader(ref string path)
		{
			return GFileUtil.ReadBytes(path, false);
		}

		private const float GCInterval = 1f;

		private float lastGCTime;

		private static LuaEnv.CustomLoader fsCustomLoader;

		private LuaEnv luaEnv = new LuaEnv();

		private Action luaStart;

		private Action<float> luaUpdate;

		private Action<float> luaRender;

		private Action luaOnDestroy;

		private Func<string> luaSave;

		private Action<string> luaLoad;

		private Action luaAfterload;

		private Action<string, string> luaHotKey;
	}
}
