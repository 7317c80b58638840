/*
 * Exposes a plain component from the InGame UI package with no controllers. Its eight children
 * (six images, one text field and one list) are bound by index once the base class has built it.
 */
using FairyGUI;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Generated from FairyGUI
    /// </summary>
    public class UI_JuanzouPanel : GComponent
    {
        public GImage m_n143;
        public GImage m_n142;
        public GImage m_n145;
        public GImage m_n146;
        public GTextField m_n147;
        public GImage m_n148;
        public GList m_n149;
        public GImage m_n144;
        public const string URL = "ui://0xrxw6g7rvujjc";

        public UI_JuanzouPanel()
        {
        }

        public static UI_JuanzouPanel CreateInstance()
        {
            return (UI_JuanzouPanel)UIPackage.CreateObject("InGame", "JuanzouPanel");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            
            m_n143 = (GImage)GetChildAt(0);
            m_n142 = (GImage)GetChildAt(1);
            m_n145 = (GImage)GetChildAt(2);
            m_n146 = (GImage)GetChildAt(3);
            m_n147 = (GTextField)GetChildAt(4);
            m_n148 = (GImage)GetChildAt(5);
            // The list is child 6, between images. Inserting a child before it in the layout
            // shifts this index and every index after it.
            m_n149 = (GList)GetChildAt(6);
            m_n144 = (GImage)GetChildAt(7);
        }
    }
}
