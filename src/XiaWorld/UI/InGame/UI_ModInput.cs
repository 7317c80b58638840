/*
 * Exposes a label from the InGame UI package whose title child is a text input. It also binds an
 * image named desc. Both are bound by index after base construction.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_ModInput : GLabel
    {
        public GImage m_desc;
        public GTextInput m_title;
        public const string URL = "ui://0xrxw6g7fnugmw";

        public UI_ModInput()
        {
        }

        public static UI_ModInput CreateInstance()
        {
            return (UI_ModInput)UIPackage.CreateObject("InGame", "ModInput");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_desc = (GImage)GetChildAt(0);
            // The title is cast to GTextInput, so child 1 must be an input field.
            m_title = (GTextInput)GetChildAt(1);
        }
    }
}
