/*
 * Asks for an NPC's two name parts and sex, then hands them to a callback when OK is pressed. Show
 * opens it empty; InputName prefills both names and switches m_Mode to 1. Input rules depend on
 * language, and OK stays disabled until both fields hold text.
 */
using FairyGUI;
using System.Xml.Serialization;
using XiaWorld;
using XiaWorld.UI.InGame;
using UnityEngine;
using System;

public class Wnd_InputNpc : Window
{
    private UI_Wnd_InputNpc UIInfo;
    Action<string, string, string,g_emNpcSex> cb;
    public static Wnd_InputNpc Instance
    {
        get { return UILogicMgr.GetWindow<Wnd_InputNpc>(); }
    }

    protected override void OnInit()
    {
        UIInfo = UI_Wnd_InputNpc.CreateInstance();
        contentPane = UIInfo;
        UIInfo.opaque = false;
        modal = true;
        closeButton = UIInfo.m_frame.m_n5;

        UIInfo.m_L.m_title.inputTextField.ValidateJumpTab = false;
        UIInfo.m_F.m_title.inputTextField.ValidateJumpTab = false;
        // Enter and Tab in m_F both move focus to m_L.
        UIInfo.m_F.m_title.onSubmit.Add(() => { UIInfo.m_L.m_title.RequestFocus();});
        UIInfo.m_F.m_title.onKeyDown.Add((context) => 
        {
            if (context.inputEvent.keyCode == KeyCode.Tab) 
            {
                UIInfo.m_L.m_title.RequestFocus();
            }
        });
        UIInfo.m_ok.onClick.Add(() => 
        {
            // The third argument is always null and the sex is selectedIndex plus one, so index 0
            // maps to enum value 1.
            if(cb != null)cb(UIInfo.m_F.text,UIInfo.m_L.text,null,(g_emNpcSex)(UIInfo.m_sex.selectedIndex+1));
            Hide();
        });
    }

    public void Show(Action<string, string, string,g_emNpcSex> callback)
    {
        cb = callback;
        ShowOrUpdate();
    }
    public void InputName(Action<string, string, string,g_emNpcSex> callback,string f,string l)
    {
        cb = callback;
        ShowOrUpdate(f, l);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        // Outside "cn" any characters are allowed, up to 10; in "cn" each part is limited to 3
        // characters from a CJK ideograph range.
        if(TFMgr.Instance.Language != "cn")
        {
            UIInfo.m_L.m_title.restrict = null;
            UIInfo.m_L.m_title.maxLength = 10;
            UIInfo.m_F.m_title.restrict = null;
            UIInfo.m_F.m_title.maxLength = 10;
        }
        else
        {
            UIInfo.m_L.m_title.restrict = @"[一-龥]";
            UIInfo.m_L.m_title.maxLength = 3;
            UIInfo.m_F.m_title.restrict = @"[一-龥]";
            UIInfo.m_F.m_title.maxLength = 3;
        }
        
        UIInfo.m_L.text = null;
        UIInfo.m_F.text = null;
        UIInfo.m_sex.selectedIndex = 0;
        UIInfo.m_Mode.selectedIndex = 0;
        // Only InputName passes values; objs[0] is the part for m_F and objs[1] the part for m_L.
        if (objs.Length>0)
        {
            UIInfo.m_F.text = (string)objs[0];
            UIInfo.m_L.text = (string)objs[1];
            UIInfo.m_Mode.selectedIndex = 1;
        }
        Center();
    }
    protected override void OnUpdate()
    {
        // Recomputed every frame, so OK is disabled whenever either field is empty.
        UIInfo.m_ok.enabled = false;
        if (string.IsNullOrEmpty( UIInfo.m_F.text)) return;
        if (string.IsNullOrEmpty(UIInfo.m_L.text)) return;
        UIInfo.m_ok.enabled = true;
        base.OnUpdate();
    }

    protected override void OnHide()
    {
    }
}
