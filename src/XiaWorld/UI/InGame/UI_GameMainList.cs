/*
 * Gives typed access to the GameMainList component. CreateInstance asks the InGame package for it
 * by name, and ConstructFromXML fetches its two controllers and ten children by position after the
 * base class has built them from XML.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_GameMainList : FairyGUI.GComponent
    {
        public FairyGUI.Controller m_Mode;
        public FairyGUI.Controller m_Stuff;
        public UI_mainlist_bg m_n7;
        public FairyGUI.GList m_ListType;
        public FairyGUI.GList m_List;
        public FairyGUI.GImage m_n8;
        public FairyGUI.GGroup m_n13;
        public FairyGUI.GImage m_n9;
        public FairyGUI.GTextField m_n10;
        public FairyGUI.GList m_StuffList;
        public FairyGUI.GGroup m_n12;
        public UI_Panel_ThingInfo m_thinginfo;
        public const string URL = "ui://0xrxw6g7el231z";

        public UI_GameMainList()
        {
        }

        public static UI_GameMainList CreateInstance()
        {
            return (UI_GameMainList)global::FairyGUI.UIPackage.CreateObject("InGame", "GameMainList");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            // Controllers are numbered apart from children, so controller 0 and child 0 are
            // different objects; both lists follow the order saved in the package.
            m_Mode = GetControllerAt(0);
            m_Stuff = GetControllerAt(1);
            // Each cast assumes the package order. Moving a child in the layout shifts the
            // indices, and a cast to a mismatched type throws.
            m_n7 = (UI_mainlist_bg)GetChildAt(0);
            m_ListType = (FairyGUI.GList)GetChildAt(1);
            m_List = (FairyGUI.GList)GetChildAt(2);
            m_n8 = (FairyGUI.GImage)GetChildAt(3);
            m_n13 = (FairyGUI.GGroup)GetChildAt(4);
            m_n9 = (FairyGUI.GImage)GetChildAt(5);
            m_n10 = (FairyGUI.GTextField)GetChildAt(6);
            m_StuffList = (FairyGUI.GList)GetChildAt(7);
            m_n12 = (FairyGUI.GGroup)GetChildAt(8);
            m_thinginfo = (UI_Panel_ThingInfo)GetChildAt(9);
        }
    }
}
