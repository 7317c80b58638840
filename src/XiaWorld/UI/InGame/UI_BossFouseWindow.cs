/*
 * Wraps the InGame BossFouseWindow component, a GLabel, and binds no controllers. After the base
 * builds it, thirteen children are cached: a UI_WindowFrame, three images, three GLists, a
 * UI_WindowCloseButton, a UI_NormalSlider and four text fields.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BossFouseWindow : GLabel
    {
        public UI_WindowFrame m_frame;
        public GImage m_n125;
        public GImage m_n124;
        public GImage m_n122;
        public GList m_fabaoLingList;
        public UI_WindowCloseButton m_close;
        public GRichTextField m_name;
        public GTextField m_state;
        public GTextField m_stateDes;
        public GList m_bloodlist;
        public GList m_buffs;
        public UI_NormalSlider m_Ling;
        public GTextField m_level;
        public const string URL = "ui://0xrxw6g7gnb4vmw";

        public static UI_BossFouseWindow CreateInstance()
        {
            return (UI_BossFouseWindow)UIPackage.CreateObject("InGame", "BossFouseWindow");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_n125 = (GImage)GetChildAt(1);
            m_n124 = (GImage)GetChildAt(2);
            m_n122 = (GImage)GetChildAt(3);
            m_fabaoLingList = (GList)GetChildAt(4);
            m_close = (UI_WindowCloseButton)GetChildAt(5);
            // m_name is a GRichTextField, not a GTextField, so child 6 must be the rich text type
            // for this cast to succeed.
            m_name = (GRichTextField)GetChildAt(6);
            m_state = (GTextField)GetChildAt(7);
            m_stateDes = (GTextField)GetChildAt(8);
            m_bloodlist = (GList)GetChildAt(9);
            m_buffs = (GList)GetChildAt(10);
            // The slider sits between the lists and the level text, at child 11.
            m_Ling = (UI_NormalSlider)GetChildAt(11);
            m_level = (GTextField)GetChildAt(12);
        }
    }
}
