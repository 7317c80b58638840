/*
 * Wraps the InGame CreatUpdate component. It holds a frame, a list, a preview loader with a button
 * to change it, two UI_StoryInput fields for name and intro, and two UI_WndBnt buttons, up and
 * cancel. ConstructFromXML binds all thirteen children by index after the base has built them, so
 * every field refers to a live child once it returns.
 */
namespace XiaWorld.UI.InGame
{
    public class UI_CreatUpdate : FairyGUI.GComponent
    {
        public UI_WindowFrame m_frame;
        public FairyGUI.GImage m_n163;
        public FairyGUI.GList m_n164;
        public FairyGUI.GTextField m_n174;
        public FairyGUI.GImage m_n170;
        public FairyGUI.GGraph m_n167;
        public FairyGUI.GLoader m_preview;
        public UI_ModPreviewBtn m_changePreview;
        public UI_StoryInput m_name;
        public UI_StoryInput m_intro;
        public UI_WndBnt m_up;
        public FairyGUI.GTextField m_n165;
        public UI_WndBnt m_cancel;
        public const string URL = "ui://0xrxw6g7tifuvnr";

        public UI_CreatUpdate()
        {
        }

        public static UI_CreatUpdate CreateInstance()
        {
            return (UI_CreatUpdate)FairyGUI.UIPackage.CreateObject("InGame", "CreatUpdate");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_frame = (UI_WindowFrame)this.GetChildAt(0);
            this.m_n163 = (FairyGUI.GImage)this.GetChildAt(1);
            this.m_n164 = (FairyGUI.GList)this.GetChildAt(2);
            this.m_n174 = (FairyGUI.GTextField)this.GetChildAt(3);
            this.m_n170 = (FairyGUI.GImage)this.GetChildAt(4);
            this.m_n167 = (FairyGUI.GGraph)this.GetChildAt(5);
            // m_preview is a GLoader, so setting its url changes the image it shows.
            this.m_preview = (FairyGUI.GLoader)this.GetChildAt(6);
            this.m_changePreview = (UI_ModPreviewBtn)this.GetChildAt(7);
            this.m_name = (UI_StoryInput)this.GetChildAt(8);
            this.m_intro = (UI_StoryInput)this.GetChildAt(9);
            // m_up and m_cancel share the type UI_WndBnt and differ only by index, 10 and 12.
            this.m_up = (UI_WndBnt)this.GetChildAt(10);
            this.m_n165 = (FairyGUI.GTextField)this.GetChildAt(11);
            this.m_cancel = (UI_WndBnt)this.GetChildAt(12);
        }
    }
}
