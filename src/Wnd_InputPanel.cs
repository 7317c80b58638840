/*
 * Lets the player rebind hotkeys, two bindings per action, grouped by type from InputMgr. Clicking
 * a binding button starts capture: the button blinks, InputMgr feeds each pressed key to
 * SettingCurrKeys and then calls SetKeysComplete, which either rejects the combination and
 * restarts capture or stores it via ModifyKeyData. Right-click clears a binding. One button
 * captures at a time, held in _CurrSwitchBtn with its old caption in data3.
 */
using FairyGUI;
using System.Collections.Generic;
using System.Xml.Serialization;
using XiaWorld;
using XiaWorld.UI.InGame;
using UnityEngine;

public class Wnd_InputPanel : Window
{
    private static Wnd_InputPanel _Instance;
    private UI_InputWindow _InputWindow;
    private UI_SwitchBtn _CurrSwitchBtn;
    private float Timer;
    private List<int> _CurrKeys = new List<int>();
    private float HideTime = 1f;
    public static Wnd_InputPanel Instance
    {
        get { return UILogicMgr.GetWindow<Wnd_InputPanel>(); }
    }

    protected override void OnInit()
    {
        _InputWindow = UI_InputWindow.CreateInstance();
        contentPane = _InputWindow;
        _InputWindow.m_NeedEPoint.visible = false;
        _InputWindow.m_CloseBtn.onClick.Add(CancleSetKeys);
        _InputWindow.m_InitKeys.onClick.Add(() => 
        {
            Wnd_Message.Show(TFMgr.Get("确定重置所有的快捷键吗？"),2, (string rs) => 
            {
                if (rs == "1")
                    DoInitKeys();
            }, true, TFMgr.Get("重置快捷键"));
        });
        Center();

    }
    private void InitKeysList()
    {
        _InputWindow.m_n1.RemoveChildrenToPool();
        // One group per entry of m_InputKeyDicForType; the key is the group title and the value
        // lists its bindings.
        foreach (var item in InputMgr.Instance.m_InputKeyDicForType)
        {
            UI_InputComponent _Item = _InputWindow.m_n1.AddItemFromPool() as UI_InputComponent;
            _Item.m_n3.RemoveChildrenToPool();
            _Item.m_n4.text = item.Key;
            _Item.m_n3.needChangeScrollPos = false;
            foreach (var key in item.Value)
            {
                UI_InputItem _key = _Item.m_n3.AddItemFromPool() as UI_InputItem; 
                _key.m_n9.text = key._Name;
                // Locked bindings show their description, and both slot buttons are disabled with
                // no handlers attached.
                if (key._Lock)
                {
                    _key.m_n18.m_title.text = key._Des;
                    _key.m_n18.enabled = false;
                    _key.m_n19.enabled = false;                 
                    continue;
                }
                string caption = string.Empty;
                List<int> _keys = null;
                _keys = key._NewKey1;
                // Joins KeyToCaption of each key with "+", so two keys give "X+Y" and none give an
                // empty caption.
                for (int i = 0; i < _keys.Count; i++)
                {
                    if (i == 0)
                        caption += InputMgr.KeyToCaption((KeyCode)_keys[i]);
                    else
                        caption = caption + "+" + InputMgr.KeyToCaption((KeyCode)_keys[i]);
                }
                _key.m_n18.m_title.text = caption;
                // data holds the binding ID and data2 the slot, 1 or 2, which ClearKeys and
                // SetKeysComplete read back.
                _key.m_n18.data = key._ID;
                _key.m_n18.data2 = 1;
                _key.m_n18.onClick.Add(SetKeys);
                _key.m_n18.onRightClick.Add(ClearKeys);
                caption = string.Empty;
                _keys = key._NewKey2;
                for (int i = 0; i < _keys.Count; i++)
                {
                    if (i == 0)
                        caption += InputMgr.KeyToCaption((KeyCode)_keys[i]);
                    else
                        caption = caption + "+" + InputMgr.KeyToCaption((KeyCode)_keys[i]);
                }
                _key.m_n19.m_title.text = caption;
                _key.m_n19.data = key._ID;
                _key.m_n19.data2 = 2;
                _key.m_n19.onClick.Add(SetKeys);
                _key.m_n19.onRightClick.Add(ClearKeys);
            }
            _Item.m_n3.ResizeToFit(_Item.m_n3.GetChildren().Length);
        }
    }

    protected override void OnUpdate()
    {
        if (_InputWindow.m_NeedEPoint.visible)
        {
            Timer += Time.deltaTime;
            // Hides the warning once Timer accumulates HideTime (1 second); ResetSet and LogWaring
            // restart Timer at 0.
            if (Timer >= HideTime)
            {
                Timer = 0;
                _InputWindow.m_NeedEPoint.visible = false;
            }
        }
        base.OnUpdate();
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        InitKeysList();
        // _OpenState stays true while the panel is open and is set false by CancleSetKeys.
        InputMgr.Instance._OpenState = true;
        base.OnShowUpdate(objs);
    }
    private void CancleSetKeys(EventContext context)
    {
        ClearCurrSwitchBtn();
        InputMgr.Instance.StopSetKeys();
        InputMgr.Instance._OpenState = false;
        Hide();
    }

    private void ClearKeys(EventContext context)
    { 
        UI_SwitchBtn switBtn = (UI_SwitchBtn)context.sender;
        // Ends any other capture first so its caption is restored before this binding is cleared.
        ClearCurrSwitchBtn();
        var keyData = GetKeyDataForSwitchBtn(switBtn);
        switch ((int)switBtn.data2)
        {
            case 1:
                // keyData carries only the ID and this slot's list.
                keyData._NewKey1 = new List<int>();
                break;
            case 2:
                keyData._NewKey2 = new List<int>();
                break;
        }
        switBtn.m_title.text = string.Empty;
        // Cleared so a later ClearCurrSwitchBtn does not restore the old caption.
        switBtn.data3 = null;
        InputMgr.Instance.ModifyKeyData(keyData);
    }

    private void ClearCurrSwitchBtn()
    {
        if(_CurrSwitchBtn != null) 
        {
            _CurrSwitchBtn.GetTransition("t1").Stop();
            // data3 holds the caption from before capture; when present it replaces the prompt.
            if (_CurrSwitchBtn.data3 != null)
            {
                _CurrSwitchBtn.m_title.text = (string)_CurrSwitchBtn.data3;
            }
        }
        _CurrSwitchBtn = null;
    }

    private void SetKeys(EventContext context)
    {
        UI_SwitchBtn switBtn = (UI_SwitchBtn)context.sender;
        StartSetKeys(switBtn);
    }
    private void StartSetKeys(UI_SwitchBtn switchBtn)
    {
        ClearCurrSwitchBtn();
        _CurrSwitchBtn = switchBtn;
        // Saves the caption shown now so ClearCurrSwitchBtn can restore it if capture ends without
        // a result.
        _CurrSwitchBtn.data3 = _CurrSwitchBtn.m_title.text;
        InputMgr.Instance._Setting = true;
        _CurrKeys.Clear();
        _CurrSwitchBtn.m_title.text = TFMgr.Get("请输入任意按键");
        _CurrSwitchBtn.GetTransition("t1").Play(-1);
        InputMgr.Instance.StartSetKeys(SettingCurrKeys, SetKeysComplete);
    }
    private void DoInitKeys()
    {
        ClearCurrSwitchBtn();
        InputMgr.Instance.InitKeys();
        InitKeysList();
    }
    private void SettingCurrKeys(int key)
    {
        // After the first key, a press is kept only while every key captured so far lies in
        // 303–308 as a KeyCode value. E.g. [306] then 65 gives two keys, but a third press is
        // dropped.
        if (_CurrKeys.Count != 0)
        {
            for (int i = 0; i < _CurrKeys.Count; i++)
            {
                if ((_CurrKeys[i]) < 303 || (_CurrKeys[i]) > 308)
                {
                    return;
                }
            }
        }
        if (_CurrKeys.Count == 0)
            _CurrSwitchBtn.m_title.text = InputMgr.KeyToCaption((KeyCode)key);
        else
            _CurrSwitchBtn.m_title.text += "+" + InputMgr.KeyToCaption((KeyCode)key);
        _CurrKeys.Add(key);
    }
    private void SetKeysComplete()
    {
        // With nothing captured, nothing is stored and the button stays in capture state.
        if (_CurrKeys.Count == 0)
            return;
        var _CurrKeyData = InputMgr.Instance.GetInputKeyData((string)_CurrSwitchBtn.data);
        // Single keys 49–57, 308, 304 and 306 are refused unless the binding's _Type equals the
        // translated category; a two-key combination of 306 then 49–57 is refused for every type.
        if (_CurrKeys.Count == 1 && _CurrKeyData._Type != TFMgr.Get("历练"))
        {
            if (_CurrKeys[0] >= 49 && _CurrKeys[0] <= 57)
            {
                ResetSet();
                return;
            }
            else if (_CurrKeys[0] == 308)
            {
                ResetSet();
                return;
            }
            else if (_CurrKeys[0] == 304)
            {
                ResetSet();
                return;
            }
            else if (_CurrKeys[0] == 306)
            {
                ResetSet();
                return;
            }
        }
        else if (_CurrKeys.Count == 2)
        {
            if (_CurrKeys[0] == 306 && _CurrKeys[1] >= 49 && _CurrKeys[1] <= 57)
            {
                ResetSet();
                return;
            }
        }
        InputMgr.Instance.StopSetKeys();
        var keyData = GetKeyDataForSwitchBtn(_CurrSwitchBtn);
        // data3 is cleared so ClearCurrSwitchBtn below keeps the new caption instead of restoring
        // the old one.
        _CurrSwitchBtn.data3 = null;
        // Copies the captured keys into a new list for the slot in data2, so later clears of
        // _CurrKeys do not alter it.
        switch ((int)_CurrSwitchBtn.data2)
        {
            case 1:
                keyData._NewKey1 = new List<int>();
                foreach (var key in _CurrKeys)
                {
                    keyData._NewKey1.Add(key);
                }
                break;
            case 2:
                keyData._NewKey2 = new List<int>();
                foreach (var key in _CurrKeys)
                {
                    keyData._NewKey2.Add(key);
                }
                break;
        }
        InputMgr.Instance.ModifyKeyData(keyData);

        ClearCurrSwitchBtn();
    }

    private void ResetSet()
    {
        // Restarting capture first restores the pre-capture caption via ClearCurrSwitchBtn, then
        // shows the prompt again on the same button.
        StartSetKeys(_CurrSwitchBtn);
        _InputWindow.m_NeedEPoint.visible = true;
        _InputWindow.m_n12.text = TFMgr.Get("该热键已被系统锁定");
        Timer = 0;
    }

    public void LogWaring()
    {
        _InputWindow.m_NeedEPoint.visible = true;
        _InputWindow.m_n12.text = TFMgr.Get("该热键存在重复注册");
        Timer = 0;
    }

    private InputMgr.InputKeyData GetKeyDataForSwitchBtn(UI_SwitchBtn switchBtn)
    {
        // Only _ID is filled; callers set the slot's key list before passing it to ModifyKeyData.
        return new InputMgr.InputKeyData() {
            _ID = (string)switchBtn.data,
        };
    }
}
