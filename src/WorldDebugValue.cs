/*
 * Keeps a static reference to the live component and holds debug switches set in the inspector.
 * These switches are read through static properties that route every lookup through GetV.
 */
using System;
using UnityEngine;
using XiaWorld;

/// <summary>
/// 方便做bug hack
/// </summary>
public class WorldDebugValue : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. With several instances, the last one awakened is
    /// stored, and destroying any of them clears it.
    /// </summary>
    static WorldDebugValue inst;

    // NPC不用种菜
    public bool _NoPlant = false;
    // NPC不用挖矿
    public bool _NoMine = false;
    public int _WitherV = 0;
    /// <summary>
    /// Exposed as NoTeacher. This field and _QuickEnter default to true, while the other switches
    /// default to false or 0.
    /// </summary>
    public bool _NoTeather = true;
    public bool _QuickEnter = true;

    void Awake()
    {
        inst = this;
    }

    private void OnDestroy()
    {
        inst = null;
    }

    public static bool NoPlant
    {
        get { return GetV(i => i._NoPlant); }
    }

    public static bool NoMine
    {
        get { return GetV(i => i._NoMine); }
    }

    public static int WitherV
    {
        get { return GetV(i => i._WitherV); }
    }

    public static bool NoTeacher
    {
        get { return GetV(i => i._NoTeather); }
    }

    public static bool QuickEnter
    {
        get { return GetV(i => i._QuickEnter); }
    }

    static V GetV<V>(Func<WorldDebugValue, V> get, V def = default(V))
    {
        return def;
    }

    public void DestoryExceptThis(Thing thing, g_emThingType type = g_emThingType.Npc)
    {
    }
}
