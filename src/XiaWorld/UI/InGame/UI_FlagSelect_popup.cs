/*
 * Binds the FlagSelect_popup component of the InGame package to typed fields. CreateInstance
 * builds it from the package by name, and ConstructFromXML stores child 0 as a graph and child 1
 * as a list once the base class has built them.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_FlagSelect_popup : FairyGUI.GComponent
    {
        public FairyGUI.GGraph m_n0;
        public FairyGUI.GList m_list;
        public const string URL = "ui://0xrxw6g7iqu5ovoa";

        public UI_FlagSelect_popup()
        {
        }

        public static UI_FlagSelect_popup CreateInstance()
        {
            return (UI_FlagSelect_popup)global::FairyGUI.UIPackage.CreateObject("InGame", "FlagSelect_popup");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            m_n0 = (FairyGUI.GGraph)GetChildAt(0);
            m_list = (FairyGUI.GList)GetChildAt(1);
        }
    }
}
