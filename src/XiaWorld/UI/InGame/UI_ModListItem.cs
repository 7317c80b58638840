/*
 * Exposes a component from the InGame UI package that nests other generated classes: a UI_ModBtn,
 * a UI_ModCheckbox and two UI_ModMoveBtn named up and down. It also holds a group, two text fields
 * and three controllers named move, local and remote, all bound by index.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_ModListItem : GComponent
    {
        public Controller m_move;
        public Controller m_local;
        public Controller m_remote;
        public UI_ModBtn m_n4;
        public UI_ModCheckbox m_n1;
        public UI_ModMoveBtn m_up;
        public UI_ModMoveBtn m_down;
        public GGroup m_n8;
        public GTextField m_n9;
        public GTextField m_n10;
        public const string URL = "ui://0xrxw6g7a1h9mj";

        public UI_ModListItem()
        {
        }

        public static UI_ModListItem CreateInstance()
        {
            return (UI_ModListItem)UIPackage.CreateObject("InGame", "ModListItem");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_move = GetControllerAt(0);
            m_local = GetControllerAt(1);
            m_remote = GetControllerAt(2);
            // Each nested cast needs that child to be built as the matching generated class.
            // Otherwise the cast throws InvalidCastException.
            m_n4 = (UI_ModBtn)GetChildAt(0);
            m_n1 = (UI_ModCheckbox)GetChildAt(1);
            m_up = (UI_ModMoveBtn)GetChildAt(2);
            m_down = (UI_ModMoveBtn)GetChildAt(3);
            // The group sits at index 4, between the move buttons and the two text fields.
            m_n8 = (GGroup)GetChildAt(4);
            m_n9 = (GTextField)GetChildAt(5);
            m_n10 = (GTextField)GetChildAt(6);
        }
    }
}
