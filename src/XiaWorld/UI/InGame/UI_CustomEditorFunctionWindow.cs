/*
 * Exposes a window component that holds five UI_CustomEditorFunction buttons, a group, a
 * UI_ReincarnationEditor and three images. CreateInstance builds it by package and item name.
 * ConstructFromXML then binds each field to the child at a fixed position in the display list, so
 * the field order must match the child order of the package item.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
    public class UI_CustomEditorFunctionWindow : GComponent
    {
        public Controller m_customstate;
        public GImage m_n83;
        public GImage m_n136;
        public UI_CustomEditorFunction m_ReincarnationFunction;
        public UI_CustomEditorFunction m_ReincarnationFunction2;
        public UI_CustomEditorFunction m_ReincarnationFunction3;
        public UI_CustomEditorFunction m_ReincarnationFunction4;
        public UI_CustomEditorFunction m_Quit;
        public GGroup m_Main;
        public UI_ReincarnationEditor m_ReincarnationEditor;
        public GImage m_n141;
        public const string URL = "ui://0xrxw6g7q9xpn2";

        public static UI_CustomEditorFunctionWindow CreateInstance()
        {
            // If the created object is non-null but of another type, this cast throws
            // InvalidCastException.
            return (UI_CustomEditorFunctionWindow)UIPackage.CreateObject("InGame","CustomEditorFunctionWindow");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_customstate = GetControllerAt(0);
            m_n83 = (GImage)GetChildAt(0);
            m_n136 = (GImage)GetChildAt(1);
            m_ReincarnationFunction = (UI_CustomEditorFunction)GetChildAt(2);
            m_ReincarnationFunction2 = (UI_CustomEditorFunction)GetChildAt(3);
            m_ReincarnationFunction3 = (UI_CustomEditorFunction)GetChildAt(4);
            m_ReincarnationFunction4 = (UI_CustomEditorFunction)GetChildAt(5);
            m_Quit = (UI_CustomEditorFunction)GetChildAt(6);
            // A GGroup is a display-list child like any other object, so it takes an index between
            // the buttons and the editor.
            m_Main = (GGroup)GetChildAt(7);
            m_ReincarnationEditor = (UI_ReincarnationEditor)GetChildAt(8);
            m_n141 = (GImage)GetChildAt(9);
        }
    }
}
