/*
 * Exposes the shared Wnd_GetDisciple window, fetched from UILogicMgr, through a static Instance
 * property.
 */
using FairyGUI;
using System.Xml.Serialization;
using XiaWorld;
using XiaWorld.UI.InGame;
using UnityEngine;

public class Wnd_GetDisciple : Window
{
    public static Wnd_GetDisciple Instance
    {
        get { return UILogicMgr.GetWindow<Wnd_GetDisciple>(); }
    }
}
