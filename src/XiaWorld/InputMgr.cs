/*
 * Loads keyboard bindings from a settings table, polls Unity's keyboard state once per frame and
 * tells listeners which bound actions are held, pressed or released. Init fills m_InputKeyDic (by
 * ID) and m_InputKeyDicForType (by type) with the same InputKeyData objects, and LoadInputKeys
 * then overlays saved bindings on them. Each Render snapshots held, pressed and released key codes
 * into three lists. The GetInputKey* queries match a binding's two key lists against those
 * snapshots and reject stray modifier keys. StartSetKeys switches Render into a capture mode for
 * rebinding until StopSetKeys, and ModifyKeyData or InitKeys write the result and persist it
 * through GlobleDataMgr.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using FairyGUI;
using FairyGUI.Utils;
using XLua;
namespace XiaWorld
{
    /// <summary>     
    /// 输入管理类.     
    /// </summary>
    [LuaCallCSharp(GenFlag.No)]
    public class InputMgr : IManagerModule
	{
		#region 成员
		// 单例对象.  
		public static InputMgr Instance;

        /// <summary>
        /// Called from Render with an ID from _inputKeyEventTriggers and one of "stay", "down" or
        /// "up". One ID can produce several calls in the same frame, for example "stay" and "down"
        /// together on the frame its trigger key goes down.
        /// </summary>
        public Action<string, string> _inputKeyEvent;

        /// <summary>
        /// Main lookup of bindings by ID. m_InputKeyDicForType holds the same objects grouped by
        /// their _Type, so both must be updated together whenever entries are added or removed.
        /// </summary>
        public Dictionary<string, InputKeyData> m_InputKeyDic = new Dictionary<string, InputKeyData>();

		public Dictionary<string, List<InputKeyData>> m_InputKeyDicForType = new Dictionary<string, List<InputKeyData>>();

		/// <summary>
		/// IDs that Render checks every frame and reports through _inputKeyEvent; an ID listed here
		/// with no entry in m_InputKeyDic never matches.
		/// </summary>
		public List<string> _inputKeyEventTriggers = new List<string>();

		/// <summary>
		/// Per-frame snapshots filled by Render: key codes held, codes that went down this frame,
		/// and codes that went up this frame. The GetInputKey* queries read only these, so their
		/// answers reflect the latest Render that reached the polling step.
		/// </summary>
		List<int> _keyDicList = new List<int>();
        List<int> _keyDownDicList = new List<int>();
        List<int> _keyUpDicList = new List<int>();

        private List<string> removeList = new List<string>();

        private bool openState = false;

        /// <summary>
        /// Changing the value calls MainManager.Instance.Pause(true) when it becomes true and Play
        /// when it becomes false. Assigning the current value again returns early, so Pause and
        /// Play are not repeated. While true, Render skips polling entirely.
        /// </summary>
        public bool _OpenState
        {
            get
            {
                return openState;
            }

            set
            {
                if (openState == value) return;
                openState = value;
                if (openState)
                {
                    MainManager.Instance.Pause(true);
                }
                else {
                    MainManager.Instance.Play(0f, true);
                }
            }
        }

        /// <summary>
        /// Cached once because Enum.GetValues builds a new array on each call. The values come back
        /// in ascending numeric order, which the Mouse0 cut-off in Render relies on.
        /// </summary>
        Array keyCodes = Enum.GetValues(typeof(KeyCode));

        /// <summary>
        /// While true, Render only passes raw key codes to _SettingAction on press and calls
        /// _SetOverAction on release, for rebinding. StartSetKeys sets it and StopSetKeys clears
        /// it.
        /// </summary>
        public bool _Setting = false;
        public Action<int> _SettingAction;
        public Action _SetOverAction;
        #endregion

        /// <summary>
        /// Returns the binding for an ID, or null when the ID is unknown. A null key throws from
        /// the dictionary lookup.
        /// </summary>
        public InputKeyData GetInputKeyData(string key)
		{
			if (m_InputKeyDic == null) return null;
			InputKeyData res = null;
			if (m_InputKeyDic.TryGetValue(key, out res))
			{
				return res;
            }
            else
            {
                return res;
            }

        }

        #region 方法
        public override bool PauseUpdate
        {
            get { return true; }
        }
        /// <summary>
        /// Instance is assigned before the table is read. The UBB handler lets rich text replace
        /// keycode tags with the current binding caption.
        /// </summary>
        public override void Init()
        {
            Instance = this;
            UBBParser.inst.RegisterHandler("keycode", onTag_Keycode);
            InitMessageAttribute();
        }

        /// <summary>
        /// Reads InputSetting.txt into a tab table and builds one InputKeyData per row from row 3
        /// onward. Key columns hold KeyCode names joined by '+'; for example "LeftControl+S"
        /// becomes the codes for LeftControl then S. Each parsed code goes into both the initial
        /// list and the editable _NewKey list, so the initial copy can later restore defaults. Any
        /// exception in a row is logged with the file path and row number, and the loop moves on.
        /// An unknown key name rejected by Enum.Parse is one such exception.
        /// </summary>
        private void InitMessageAttribute()
        {
            string path = GFileUtil.LocateFile("Settings/Input/InputSetting.txt");
            string content = GFileUtil.ReadTXT(path.Replace("\\", "/"), true);
            KTabObject tab = KTabReader.OpenString(content, System.Text.Encoding.UTF8);
            for (int row = 3; row <= tab.Row; row++)
            {
                try
                {
                    InputKeyData keyData = new InputKeyData();
                    keyData._ID = tab.GetValue<string>(row, "ID", null);
                    // Rows without an ID are skipped before anything is registered.
                    if (keyData._ID == null) continue;
                    keyData._Name = tab.GetValue<string>(row, "Name", null);
                    keyData._Des = tab.GetValue<string>(row, "Des", null);
                    keyData._Type = tab.GetValue<string>(row, "Type", null);
                    // The entry joins its type group before the key columns are parsed. A row that
                    // throws later therefore stays in m_InputKeyDicForType but never reaches
                    // m_InputKeyDic. A null _Type makes this lookup throw, and the catch below
                    // logs it.
                    List<InputKeyData> inputKeyDatas = null;
                    if (!m_InputKeyDicForType.TryGetValue(keyData._Type, out inputKeyDatas))
                    {
                        inputKeyDatas = new List<InputKeyData>();
                        m_InputKeyDicForType[keyData._Type] = inputKeyDatas;
                    }
                    inputKeyDatas.Add(keyData);

                    string[] keyArray = null;
                    string keyStr = tab.GetValue<string>(row, "InitialKey1", null);
                    // _NewKey1 and _NewKey2 are created even for empty columns, because the
                    // matching code reads their Count without checking for null.
                    keyData._NewKey1 = new List<int>();
                    if (!string.IsNullOrEmpty(keyStr))
                    {
                        keyArray = DataTools_l.GetStringForSymbols(keyStr, '+');
                        for (int i = 0; i < keyArray.Length; i++)
                        {
                            keyData._InitialKey1.Add((int)(Enum.Parse(typeof(KeyCode), keyArray[i])));
                            keyData._NewKey1.Add((int)(Enum.Parse(typeof(KeyCode), keyArray[i])));
                        }
                    }
                    keyStr = tab.GetValue<string>(row, "InitialKey2", null);
                    keyData._NewKey2 = new List<int>();
                    if (!string.IsNullOrEmpty(keyStr))
                    {
                        keyArray = DataTools_l.GetStringForSymbols(keyStr, '+');
                        for (int i = 0; i < keyArray.Length; i++)
                        {
                            keyData._InitialKey2.Add((int)(Enum.Parse(typeof(KeyCode), keyArray[i])));
                            keyData._NewKey2.Add((int)(Enum.Parse(typeof(KeyCode), keyArray[i])));
                        }
                    }
                    keyStr = tab.GetValue<string>(row, "IgnoreCombinationkeys", null);
                    if (!string.IsNullOrEmpty(keyStr))
                    {
                        keyArray = DataTools_l.GetStringForSymbols(keyStr, '+');
                        for (int i = 0; i < keyArray.Length; i++)
                        {
                            keyData._IgnoreCombinationkeys.Add((int)(Enum.Parse(typeof(KeyCode), keyArray[i])));
                        }
                    }
                    // Any Lock value above zero counts as locked; a missing value or zero gives
                    // false.
                    keyData._Lock = tab.GetValue<int>(row, "Lock", 0) > 0;
                    m_InputKeyDic[keyData._ID] = keyData;
                }
                catch (Exception e)
                {
                    KLog.Err(path + "\nROW:" + row + "\n" + e.ToString());
                }
            }
        }

        /// <summary>
        /// One bindable action. _InitialKey1 and _InitialKey2 hold the default combinations, while
        /// _NewKey1 and _NewKey2 hold the current ones used for matching. In each list the last
        /// code is the trigger key, and every earlier code must be held at the same time.
        /// </summary>
        public class InputKeyData
        {
            public string _ID;
            public string _Name;
            public string _Des;
            public List<int> _InitialKey1 = new List<int>();
            public List<int> _InitialKey2 = new List<int>();
            /// <summary>
            /// Modifier key codes that may be held without blocking this binding; CompositeKey
            /// reads this list.
            /// </summary>
            public List<int> _IgnoreCombinationkeys = new List<int>();

            public List<int> _NewKey1;
            public List<int> _NewKey2;
            public string _Other;
            public bool _Lock;
            public string _Type;
            /// <summary>
            /// Builds a readable caption from both current combinations. Captions within a
            /// combination are joined by "+", and the translated " 或 " separator goes between the
            /// two combinations only when both are non-empty. Example: _NewKey1 = [LeftControl, S]
            /// and _NewKey2 = [F5] give "LCtrl+S", the separator, then "F5". With _NewKey2 empty
            /// the result is just "LCtrl+S". When both lists are empty, concatenating two null
            /// strings yields an empty string, not null.
            /// </summary>
            public string GetKeyCodeStr()
            {
                string res = null;
                string keycode_1 = null;
                string keycode_2 = null;
                for (int i = 0; i < _NewKey1.Count; i++)
                {
                    if (i == 0)
                    {
                        keycode_1 = keycode_1 + KeyToCaption((KeyCode)_NewKey1[i]);
                    }
                    else
                        keycode_1 = keycode_1 + "+" + KeyToCaption((KeyCode)_NewKey1[i]);

                }
                for (int i = 0; i < _NewKey2.Count; i++)
                {
                    if (i == 0)
                    {
                        keycode_2 = keycode_2 + KeyToCaption((KeyCode)_NewKey2[i]);
                    }
                    else
                        keycode_2 = keycode_2 + "+" + KeyToCaption((KeyCode)_NewKey2[i]);
                }

                // A combination string stays null only when its list is empty, so this test
                // decides whether the separator is needed.
                if (keycode_1 != null && keycode_2 != null)
                {
                    res = keycode_1 + TFMgr.Get(" 或 ") + keycode_2;
                }
                else { res = keycode_1 + keycode_2; }
                return res;
            }
        }

        /// <summary>
        /// Runs once per frame. In capture mode it reports raw keys and returns. When _OpenState is
        /// true it returns before touching the snapshots, which then keep their previous contents.
        /// Otherwise it rebuilds the held, down and up snapshots and raises _inputKeyEvent for each
        /// registered trigger ID that matches.
        /// </summary>
        public override void Render(float dt)
        {

            if (_Setting)
            {
                foreach (KeyCode key in keyCodes)
                {
                    // The loop walks KeyCode values in ascending order and stops at Mouse0. Mouse0
                    // and every code numbered after it, including mouse and joystick buttons, are
                    // therefore never reported.
                    if (key == KeyCode.Mouse0) break;
                    if (Input.GetKeyDown(key))
                    {
                        if (_SettingAction != null)
                        {
                            _SettingAction((int)key);
                        }
                    }
                    if (Input.GetKeyUp(key))
                    {
                        if (_SetOverAction != null)
                        {
                            _SetOverAction();
                        }
                    }
                }
                return;
            }

            if (_OpenState) return;
            // Clearing first limits each snapshot to this frame; without it, codes would pile up
            // across frames.
            _keyDicList.Clear();
			_keyDownDicList.Clear();
            _keyUpDicList.Clear();
            foreach (KeyCode key in keyCodes)
            {
                if (key == KeyCode.Mouse0) break;
                if (Input.GetKey(key))
                {
                    _keyDicList.Add((int)key);
                }
                if (Input.GetKeyDown(key))
                {
					_keyDownDicList.Add((int)key);
                }
                if (Input.GetKeyUp(key))
                {
                    _keyUpDicList.Add((int)key);
                }
            }

            foreach (string str in _inputKeyEventTriggers)
			{
				if(GetInputKey(str)) _inputKeyEvent(str, "stay");
				if(GetInputKeyDown(str)) _inputKeyEvent(str, "down");
				if(GetInputKeyUp(str)) _inputKeyEvent(str, "up");
			}
        }

        /// <summary>
        /// Returns true when either of the binding's current combinations fires a key-down this
        /// frame. For each non-empty list, CompositeKey first rejects it if an unlisted,
        /// non-ignored modifier is held. CheckDo then requires every code except the last to be
        /// held, and finally the last code must be in the down snapshot. Example: binding
        /// [LeftControl, S] with LeftControl held and S pressed this frame returns true. The same
        /// press with LeftShift also held returns false, unless LeftShift is in
        /// _IgnoreCombinationkeys. Unknown IDs return false.
        /// </summary>
        public bool GetInputKeyDown(string inputKey)
        {
            InputKeyData keyData;
            if (m_InputKeyDic.TryGetValue(inputKey, out keyData))
            {
                bool isDo = true;
                List<int> keyCodeList = null;
                keyCodeList = keyData._NewKey1;
                isDo = keyCodeList.Count > 0;
                if (isDo)
                {
                    isDo = CompositeKey(keyCodeList, keyData._IgnoreCombinationkeys);
                }
                if (isDo)
                {
                    isDo = CheckDo(isDo, keyCodeList);
                }
                // Only the last code has to go down this frame. The earlier codes may have been
                // pressed on any earlier frame, as long as they are still held.
                if (isDo && _keyDownDicList.Contains(keyCodeList[keyCodeList.Count - 1]))
                {
                    return true;
                }

                // The second combination goes through the same three checks, so either one can
                // trigger the action.
                keyCodeList = keyData._NewKey2;
                isDo = keyCodeList.Count > 0;
                if (isDo)
                {
                    isDo = CompositeKey(keyCodeList, keyData._IgnoreCombinationkeys);
                }
                if (isDo)
                {
                    isDo = CheckDo(isDo, keyCodeList);
                }
                if (isDo && _keyDownDicList.Contains(keyCodeList[keyCodeList.Count - 1]))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Same matching as GetInputKeyDown, except the last code only needs to be in the held
        /// snapshot. The result stays true on every frame the whole combination is kept down.
        /// </summary>
        public bool GetInputKey(string inputKey)
        {
            InputKeyData keyData;
            if (m_InputKeyDic.TryGetValue(inputKey, out keyData))
            {
                bool isDo = true;
                List<int> keyCodeList = null;
                keyCodeList = keyData._NewKey1;
                isDo = keyCodeList.Count > 0;
                if (isDo)
                {
                    isDo = CompositeKey(keyCodeList, keyData._IgnoreCombinationkeys);
                }
                if (isDo)
                {
                    isDo = CheckDo(isDo, keyCodeList);
                }
                if (isDo && _keyDicList.Contains(keyCodeList[keyCodeList.Count - 1]))
                {
                    return true;
                }

                keyCodeList = keyData._NewKey2;
                isDo = keyCodeList.Count > 0;
                if (isDo)
                {
                    isDo = CompositeKey(keyCodeList, keyData._IgnoreCombinationkeys);
                }
                if (isDo)
                {
                    isDo = CheckDo(isDo, keyCodeList);
                }
                if (isDo && _keyDicList.Contains(keyCodeList[keyCodeList.Count - 1]))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Same matching as GetInputKeyDown, except the last code must be released this frame while
        /// the earlier codes are still held. A combination whose modifier was let go before the
        /// trigger key is therefore not reported as up.
        /// </summary>
        public bool GetInputKeyUp(string inputKey)
        {
            InputKeyData keyData;
            if (m_InputKeyDic.TryGetValue(inputKey, out keyData))
            {
                bool isDo = true;
                List<int> keyCodeList = null;
                keyCodeList = keyData._NewKey1;
                isDo = keyCodeList.Count > 0;
                if (isDo)
                {
                    isDo = CompositeKey(keyCodeList, keyData._IgnoreCombinationkeys);
                }
                if (isDo)
                {
                    isDo = CheckDo(isDo, keyCodeList);
                }
                if (isDo && _keyUpDicList.Contains(keyCodeList[keyCodeList.Count - 1]))
                {
                    return true;
                }

                keyCodeList = keyData._NewKey2;
                isDo = keyCodeList.Count > 0;
                if (isDo)
                {
                    isDo = CompositeKey(keyCodeList, keyData._IgnoreCombinationkeys);
                }
                if (isDo)
                {
                    isDo = CheckDo(isDo, keyCodeList);
                }
                if (isDo && _keyUpDicList.Contains(keyCodeList[keyCodeList.Count - 1]))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 组合键
        /// </summary>
        /// <param name="keyArray">需要的键列表</param>
        /// <param name="IgnoreCombinationkeys">组合键的忽略列表</param>
        bool CompositeKey(List<int> keyArray, List<int> IgnoreCombinationkeys)
        {
            // Only the six left and right Alt, Shift and Control keys are tested. A modifier
            // blocks the combination when it is held, is not part of keyArray and is not in the
            // ignore list. Example: a plain [S] binding fails while LeftControl is held, so Ctrl+S
            // does not also fire S, unless LeftControl is ignored.
            if (!keyArray.Contains((int)KeyCode.LeftAlt) && _keyDicList.Contains((int)KeyCode.LeftAlt) && !IgnoreCombinationkeys.Contains((int)KeyCode.LeftAlt)) return false;
            if (!keyArray.Contains((int)KeyCode.LeftShift) && _keyDicList.Contains((int)KeyCode.LeftShift) && !IgnoreCombinationkeys.Contains((int)KeyCode.LeftShift)) return false;
            if (!keyArray.Contains((int)KeyCode.LeftControl) && _keyDicList.Contains((int)KeyCode.LeftControl) && !IgnoreCombinationkeys.Contains((int)KeyCode.LeftControl)) return false;
            if (!keyArray.Contains((int)KeyCode.RightAlt) && _keyDicList.Contains((int)KeyCode.RightAlt) && !IgnoreCombinationkeys.Contains((int)KeyCode.RightAlt)) return false;
            if (!keyArray.Contains((int)KeyCode.RightShift) && _keyDicList.Contains((int)KeyCode.RightShift) && !IgnoreCombinationkeys.Contains((int)KeyCode.RightShift)) return false;
            if (!keyArray.Contains((int)KeyCode.RightControl) && _keyDicList.Contains((int)KeyCode.RightControl) && !IgnoreCombinationkeys.Contains((int)KeyCode.RightControl)) return false;

            return true;
        }

        /// <summary>
        /// 检测（组合）按键是否被激活
        /// </summary>
        /// <param name="isDo">是否可激活/是否被激活</param>
        /// <param name="keyArray">按键列表</param>
        bool CheckDo(bool isDo, List<int> keyArray)
        {
            // With a single-key list the loop is skipped and isDo comes back unchanged. For longer
            // lists, every code except the last must be in the held snapshot; for example
            // [LeftControl, LeftShift, S] needs both modifiers held. The caller checks the last
            // code against whichever snapshot it needs.
            if (keyArray.Count > 1)
            {
                for (int i = 0; i < keyArray.Count - 1; i++)
                {
                    if (!_keyDicList.Contains(keyArray[i]))
                    {
                        isDo = false;
                        break;
                    }
                }
            }
            return isDo;
        }

        /// <summary>
        /// Enters capture mode. From the next Render on, each key pressed is passed as its int code
        /// to SettingAction, each key released calls SetKeyOver, and normal action matching stops
        /// until StopSetKeys.
        /// </summary>
        public void StartSetKeys(Action<int> SettingAction, Action SetKeyOver)
        {
            _Setting = true;
            _SettingAction = SettingAction;
            _SetOverAction = SetKeyOver;
        }

        /// <summary>
        /// 修改键位设置
        /// </summary>
        /// <param name="keyData">重新设定好的键位数据</param>
        public void ModifyKeyData(InputKeyData keyData)
        {
            // A null list in keyData leaves that slot unchanged. Each non-null list is first
            // checked by CheckSame, then copied element by element into the stored entry's
            // existing list, so other holders of that list object see the new keys. CheckSame only
            // shows a warning, so the copy still happens after a clash. The stored entry is then
            // saved through GlobleDataMgr; an unknown ID changes nothing.
            InputKeyData editKeyData = null;
            if (m_InputKeyDic.TryGetValue(keyData._ID, out editKeyData))
            {
                if (keyData._NewKey1 != null)
                {
                    CheckSame(keyData, 1);
                    editKeyData._NewKey1.Clear();
                    foreach (int key in keyData._NewKey1)
                    {
                        editKeyData._NewKey1.Add(key);
                    }
                }
                if (keyData._NewKey2 != null)
                {
                    CheckSame(keyData, 2);
                    editKeyData._NewKey2.Clear();
                    foreach (int key in keyData._NewKey2)
                    {
                        editKeyData._NewKey2.Add(key);
                    }
                }

                GlobleDataMgr.Instance.SetInputKey(keyData._ID, editKeyData);
            }
        }
        /// <summary>
        /// Looks for any binding slot whose current keys match the chosen list of editKeyData, as
        /// judged by DataTools_l.ContrastTwoList. At the first match it shows one warning on the
        /// input panel and stops. A match with the same ID's own slot of the same number is
        /// excused, so re-saving an unchanged binding does not warn. Example: setting slot 1 of ID
        /// "A" to [F5] while slot 2 of ID "B" is [F5] gives a warning.
        /// </summary>
        private void CheckSame(InputKeyData editKeyData, int listnum)
        {
            List<int> keyCodeList = null;
            switch (listnum)
            {
                case 1:
                    keyCodeList = editKeyData._NewKey1;
                    break;
                case 2:
                    keyCodeList = editKeyData._NewKey2;
                    break;
            }
            bool isOwnership = false;
            foreach (KeyValuePair<string, InputKeyData> keyvalue in m_InputKeyDic)
            {
                isOwnership = editKeyData._ID == keyvalue.Value._ID;
                if (DataTools_l.ContrastTwoList<int>(keyCodeList, keyvalue.Value._NewKey1))
                {
                    if (!(isOwnership && listnum == 1))
                    {
                        Wnd_InputPanel.Instance.LogWaring();
                        return;
                    }
                }
                if (DataTools_l.ContrastTwoList<int>(keyCodeList, keyvalue.Value._NewKey2))
                {
                    if (!(isOwnership && listnum == 2))
                    {
                        Wnd_InputPanel.Instance.LogWaring();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Leaves capture mode and drops both callbacks, so Render returns to normal polling on its
        /// next call.
        /// </summary>
        public void StopSetKeys()
        {
            _SetOverAction = null;
            _SettingAction = null;
            _Setting = false;
        }

        /// <summary>
        /// Restores each binding to its initial lists, taken from the table or from
        /// AddNewInputKeyData. Each entry gets fresh copies, so later edits cannot alter the
        /// defaults. The saved bindings in GlobleDataMgr are then cleared.
        /// </summary>
        public void InitKeys()
        {
            foreach (KeyValuePair<string, InputKeyData> keyvalue in m_InputKeyDic)
            {
                keyvalue.Value._NewKey1 = new List<int>();
                foreach (int key in keyvalue.Value._InitialKey1)
                {
                    keyvalue.Value._NewKey1.Add(key);
                }
                keyvalue.Value._NewKey2 = new List<int>();
                foreach (int key in keyvalue.Value._InitialKey2)
                {
                    keyvalue.Value._NewKey2.Add(key);
                }
            }
            GlobleDataMgr.Instance.ClearInputKeys();
        }

        /// <summary>
        /// Only the singleton reference is cleared; the dictionaries and callbacks stay on the
        /// instance.
        /// </summary>
        public override void Destroy()
        {
            Instance = null;
        }
        /// <summary>
        /// Overlays saved bindings onto the defaults, so it must run after Init has filled
        /// m_InputKeyDic. When nothing is saved, an empty dictionary is created for GlobleDataMgr
        /// and the defaults stay. Saved IDs missing from m_InputKeyDic are ignored, and a null
        /// saved list keeps the default for that slot. The saved lists are assigned by reference,
        /// so ModifyKeyData later edits the same list objects that GlobleDataMgr holds.
        /// </summary>
        public void LoadInputKeys()
        {
            if (GlobleDataMgr.Instance.InputKeyDatas == null)
            {
                GlobleDataMgr.Instance.InputKeyDatas = new Dictionary<string, InputKeyData>();
                return;
            }
            foreach (KeyValuePair<string, InputKeyData> keyvalue in GlobleDataMgr.Instance.InputKeyDatas)
            {
                if (m_InputKeyDic.ContainsKey(keyvalue.Key))
                {
                    if (keyvalue.Value._NewKey1 != null)
                    {
                        m_InputKeyDic[keyvalue.Key]._NewKey1 = keyvalue.Value._NewKey1;
                    }
                    if (keyvalue.Value._NewKey2 != null)
                    {
                        m_InputKeyDic[keyvalue.Key]._NewKey2 = keyvalue.Value._NewKey2;
                    }
                }
            }
        }

        /// <summary>
        /// Registers a new binding from KeyCode names. An ID already in use is logged as an error
        /// and ignored, and the call also returns early when Type and ID are both empty. Each name
        /// goes through Enum.Parse, which throws for names that are not KeyCode members. The
        /// current lists start as copies of the initial ones, and the entry goes into both
        /// dictionaries. It is not added to _inputKeyEventTriggers here.
        /// </summary>
        public void AddNewInputKeyData(string ID, string Name, string Type, List<string> InitialKey1 = null, List<string> InitialKey2 = null, List<string> IgnoreCombinationkeys = null)
        {
            if (m_InputKeyDic.ContainsKey(ID))
            {
                KLog.Err(TFMgr.Get("键位的编码已被使用，请更换编码！"));
                return;
            }
            if (string.IsNullOrEmpty(Type) && string.IsNullOrEmpty(ID))
            {
				KLog.Dbg(TFMgr.Get("类型或ID不能为空！"));
				return;
            }
            InputKeyData newinputKeyData = new InputKeyData();
            newinputKeyData._InitialKey1 = new List<int>();
            if (InitialKey1 != null)
            {
                foreach (string keystr in InitialKey1)
                {
                    newinputKeyData._InitialKey1.Add((int)(Enum.Parse(typeof(KeyCode), keystr)));
                }
            }
            newinputKeyData._InitialKey2 = new List<int>();
            if (InitialKey2 != null)
            {
                foreach (string keystr in InitialKey2)
                {
                    newinputKeyData._InitialKey2.Add((int)(Enum.Parse(typeof(KeyCode), keystr)));
                }
            }
            // Without an ignore list the entry keeps the empty list from the InputKeyData field
            // initializer, so no modifier is ignored.
            if (IgnoreCombinationkeys != null)
            {
                newinputKeyData._IgnoreCombinationkeys = new List<int>();
                foreach (string str in IgnoreCombinationkeys)
                {
                    newinputKeyData._IgnoreCombinationkeys.Add((int)(Enum.Parse(typeof(KeyCode), str)));
                }
            }
            newinputKeyData._NewKey1 = new List<int>();
            foreach (int key in newinputKeyData._InitialKey1)
            {
                newinputKeyData._NewKey1.Add(key);
            }
            newinputKeyData._NewKey2 = new List<int>();
            foreach (int key in newinputKeyData._InitialKey2)
            {
                newinputKeyData._NewKey2.Add(key);
            }
            newinputKeyData._ID = ID;
            newinputKeyData._Type = Type;
            newinputKeyData._Name = Name;
            m_InputKeyDic[newinputKeyData._ID] = newinputKeyData;
            List<InputKeyData> inputKeyDatas = null;
            if (!m_InputKeyDicForType.TryGetValue(newinputKeyData._Type, out inputKeyDatas))
            {
                inputKeyDatas = new List<InputKeyData>();
                m_InputKeyDicForType[newinputKeyData._Type] = inputKeyDatas;
            }
            inputKeyDatas.Add(newinputKeyData);
        }

        /// <summary>
        /// 以字符串形式添加新的键位数据
        /// </summary>
        /// <param name="InitialKey1">按键1,组合键以"+"分隔</param>
        /// <param name="InitialKey2">按键2,组合键以"+"分隔</param>
        /// <param name="IgnoreCombinationkeys">忽略组合键,以"+"分隔</param>
        public void AddNewInputKeyData(string ID, string Name, string Type, string InitialKey1, string InitialKey2, string IgnoreCombinationkeys, bool toEvent = true)
        {
            // Splits each '+'-joined string into KeyCode names and hands them to the list
            // overload; for example InitialKey1 "LeftControl+S" becomes ["LeftControl", "S"]. The
            // duplicate check also runs here, so nothing is split for an ID already in use. Empty
            // key strings become null lists, which the list overload treats as having no keys.
            if (m_InputKeyDic.ContainsKey(ID))
            {
                KLog.Err(TFMgr.Get("键位的编码已被使用，请更换编码！"));
                return;
            }

            List<string> key1List = null;
            if (!string.IsNullOrEmpty(InitialKey1))
            {
                key1List = new List<string>();
                string[] key1Array = DataTools_l.GetStringForSymbols(InitialKey1, '+');
                foreach (string keystr in key1Array)
                {
                    key1List.Add(keystr);
                }

            }
            List<string> key2List = null;
            if (!string.IsNullOrEmpty(InitialKey2))
            {
                key2List = new List<string>();
                string[] key2Array = DataTools_l.GetStringForSymbols(InitialKey2, '+');
                foreach (string keystr in key2Array)
                {
                    key2List.Add(keystr);
                }
            }
            List<string> IgnoreKeyList = null;
            if (IgnoreCombinationkeys != null)
            {
                IgnoreKeyList = new List<string>();
                string[] IgnoreKeyArray = DataTools_l.GetStringForSymbols(IgnoreCombinationkeys, '+');
                foreach (string keystr in IgnoreKeyArray)
                {
                    IgnoreKeyList.Add(keystr);
                }
            }
            AddNewInputKeyData(ID, Name, Type, key1List, key2List, IgnoreKeyList);
            // With toEvent, the ID joins the triggers Render polls, so _inputKeyEvent reports it
            // on each frame it matches.
            if (toEvent)
            {
                _inputKeyEventTriggers.Add(ID);
            }

        }

        /// <summary>
        /// RemoveInputKeyData also removes the ID from _inputKeyEventTriggers, so Render stops
        /// polling that ID.
        /// </summary>
        public void RemoveInputKeyData(string ID){
			// The entry is fetched before removal so its type group can still be found afterwards.
			// The dictionary and trigger removals run before the null check, so an unknown ID
			// still clears any matching trigger.
			InputKeyData keydata =  GetInputKeyData(ID);
			m_InputKeyDic.Remove(ID);
			_inputKeyEventTriggers.Remove(ID);
			if (keydata == null) return;
			List<InputKeyData> inputKeyDatas=null;
			if(m_InputKeyDicForType.TryGetValue(keydata._Type, out inputKeyDatas))
			{
				inputKeyDatas.Remove(keydata);
			}
			
		}
        /// <summary>
        /// Handler for the UBB "keycode" tag that Init registers. On the opening tag it reads the
        /// tag's text as a binding ID and returns that binding's caption from GetKeyCodeStr. It
        /// returns null for the closing tag, missing text, an unknown ID or an empty caption.
        /// </summary>
        private string onTag_Keycode(string tagName, bool end, string attr)
        {
            if (end)
            {
                return null;
            }
            string inputKeyName = null;
            inputKeyName = UBBParser.inst.GetTagText(true);
            if (inputKeyName == null)
            {
                return null;
            }
            InputKeyData keyData = GetInputKeyData(inputKeyName);
            if (keyData != null)
            {
                if (!string.IsNullOrEmpty(m_InputKeyDic[inputKeyName].GetKeyCodeStr()))
                {
                    return m_InputKeyDic[inputKeyName].GetKeyCodeStr();
                }
            }
            return null;
        }
        /// <summary>
        /// Maps a KeyCode to the short caption used in GetKeyCodeStr. KeyCode.None returns null,
        /// which drops out when GetKeyCodeStr concatenates it. Codes without a case fall back to
        /// their enum name.
        /// </summary>
        public static string KeyToCaption(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.None: return null;
                case KeyCode.Backspace: return "Backspace";
                case KeyCode.Tab: return "Tab";
                case KeyCode.Clear: return "Clear";
                case KeyCode.Return: return "Enter";
                case KeyCode.Pause: return "Pause";
                case KeyCode.Escape: return "Esc";
                case KeyCode.Space: return "Space";
                case KeyCode.Exclaim: return "!";
                case KeyCode.DoubleQuote: return "\"";
                case KeyCode.Hash: return "#";
                case KeyCode.Dollar: return "$";
                case KeyCode.Ampersand: return "&";
                case KeyCode.Quote: return "'";
                case KeyCode.LeftParen: return "(";
                case KeyCode.RightParen: return ")";
                case KeyCode.Asterisk: return "*";
                case KeyCode.Plus: return "+";
                case KeyCode.Comma: return ",";
                case KeyCode.Minus: return "-";
                case KeyCode.Period: return ".";
                case KeyCode.Slash: return "/";
                case KeyCode.Alpha0: return "0";
                case KeyCode.Alpha1: return "1";
                case KeyCode.Alpha2: return "2";
                case KeyCode.Alpha3: return "3";
                case KeyCode.Alpha4: return "4";
                case KeyCode.Alpha5: return "5";
                case KeyCode.Alpha6: return "6";
                case KeyCode.Alpha7: return "7";
                case KeyCode.Alpha8: return "8";
                case KeyCode.Alpha9: return "9";
                case KeyCode.Colon: return ":";
                case KeyCode.Semicolon: return ";";
                case KeyCode.Less: return "<";
                case KeyCode.Equals: return "=";
                case KeyCode.Greater: return ">";
                case KeyCode.Question: return "?";
                case KeyCode.At: return "@";
                case KeyCode.LeftBracket: return "[";
                case KeyCode.Backslash: return "\\";
                case KeyCode.RightBracket: return "]";
                case KeyCode.Caret: return "^";
                case KeyCode.Underscore: return "_";
                case KeyCode.BackQuote: return "`";
                case KeyCode.A: return "A";
                case KeyCode.B: return "B";
                case KeyCode.C: return "C";
                case KeyCode.D: return "D";
                case KeyCode.E: return "E";
                case KeyCode.F: return "F";
                case KeyCode.G: return "G";
                case KeyCode.H: return "H";
                case KeyCode.I: return "I";
                case KeyCode.J: return "J";
                case KeyCode.K: return "K";
                case KeyCode.L: return "L";
                case KeyCode.M: return "M";
                case KeyCode.N: return "N";
                case KeyCode.O: return "O";
                case KeyCode.P: return "P";
                case KeyCode.Q: return "Q";
                case KeyCode.R: return "R";
                case KeyCode.S: return "S";
                case KeyCode.T: return "T";
                case KeyCode.U: return "U";
                case KeyCode.V: return "V";
                case KeyCode.W: return "W";
                case KeyCode.X: return "X";
                case KeyCode.Y: return "Y";
                case KeyCode.Z: return "Z";
                case KeyCode.Delete: return "Del";
                case KeyCode.Keypad0: return "Num0";
                case KeyCode.Keypad1: return "Num1";
                case KeyCode.Keypad2: return "Num2";
                case KeyCode.Keypad3: return "Num3";
                case KeyCode.Keypad4: return "Num4";
                case KeyCode.Keypad5: return "Num5";
                case KeyCode.Keypad6: return "Num6";
                case KeyCode.Keypad7: return "Num7";
                case KeyCode.Keypad8: return "Num8";
                case KeyCode.Keypad9: return "Num9";
                case KeyCode.KeypadPeriod: return "NumDel";
                case KeyCode.KeypadDivide: return "Num/";
                case KeyCode.KeypadMultiply: return "Num*";
                case KeyCode.KeypadMinus: return "Num-";
                case KeyCode.KeypadPlus: return "Num+";
                case KeyCode.KeypadEnter: return "NumEnter";
                case KeyCode.KeypadEquals: return "Num=";
                case KeyCode.UpArrow: return "↑";
                case KeyCode.DownArrow: return "↓";
                case KeyCode.RightArrow: return "→";
                case KeyCode.LeftArrow: return "←";
                case KeyCode.Insert: return "Ins";
                case KeyCode.Home: return "Home";
                case KeyCode.End: return "End";
                case KeyCode.PageUp: return "PageUp";
                case KeyCode.PageDown: return "PageDown";
                case KeyCode.F1: return "F1";
                case KeyCode.F2: return "F2";
                case KeyCode.F3: return "F3";
                case KeyCode.F4: return "F4";
                case KeyCode.F5: return "F5";
                case KeyCode.F6: return "F6";
                case KeyCode.F7: return "F7";
                case KeyCode.F8: return "F8";
                case KeyCode.F9: return "F9";
                case KeyCode.F10: return "F10";
                case KeyCode.F11: return "F11";
                case KeyCode.F12: return "F12";
                case KeyCode.F13: return "F13";
                case KeyCode.F14: return "F14";
                case KeyCode.F15: return "F15";
                case KeyCode.Numlock: return "NmLK";
                case KeyCode.CapsLock: return "CapsLocK";
                case KeyCode.ScrollLock: return "ScrLK";
                case KeyCode.RightShift: return "RShift";
                case KeyCode.LeftShift: return "LShift";
                case KeyCode.RightControl: return "RCtrl";
                case KeyCode.LeftControl: return "LCtrl";
                case KeyCode.RightAlt: return "RAlt";
                case KeyCode.LeftAlt: return "LAlt";
                case KeyCode.Mouse0: return "Mouse0";
                case KeyCode.Mouse1: return "Mouse1";
                case KeyCode.Mouse2: return "Mouse2";
                case KeyCode.Mouse3: return "Mouse3";
                case KeyCode.Mouse4: return "Mouse4";
                case KeyCode.Mouse5: return "Mouse5";
                case KeyCode.Mouse6: return "Mouse6";
                case KeyCode.JoystickButton0: return "(A)";
                case KeyCode.JoystickButton1: return "(B)";
                case KeyCode.JoystickButton2: return "(X)";
                case KeyCode.JoystickButton3: return "(Y)";
                case KeyCode.JoystickButton5: return "(RB)";
                case KeyCode.JoystickButton4: return "(LB)";
                case KeyCode.JoystickButton6: return "(Back)";
                case KeyCode.JoystickButton7: return "(Start)";
                case KeyCode.JoystickButton8: return "(LS)";
                case KeyCode.JoystickButton9: return "(RS)";
                case KeyCode.JoystickButton10: return "J10";
                case KeyCode.JoystickButton11: return "J11";
                case KeyCode.JoystickButton12: return "J12";
                case KeyCode.JoystickButton13: return "J13";
                case KeyCode.JoystickButton14: return "J14";
                case KeyCode.JoystickButton15: return "J15";
                case KeyCode.JoystickButton16: return "J16";
                case KeyCode.JoystickButton17: return "J17";
                case KeyCode.JoystickButton18: return "J18";
                case KeyCode.JoystickButton19: return "J19";
                default: return key.ToString();
            }
        }
#endregion
    }
}
