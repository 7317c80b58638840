using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;

/// <summary>
/// One command button of the selected thing's panel (Panel_ThingInfo): its text, icon and the
/// checks and action that ThingUICommandDefine fills in for each selection kind. A check left unset
/// answers valid and enabled, not acted; an unset action does nothing.
/// </summary>
public class ThingUIActionBntBase
{
    public string Name;

    public string Desc;

    public string Icon;

    /// <summary>Hides the thing panel once the action has run.</summary>
    public bool Hide;

    /// <summary>Holding Shift picks several targets in a row, so the button is never shown as acted then.</summary>
    public bool Shift;

    /// <summary>Marks buttons that the panel draws in their own way ("PlantArea", "TangArea").</summary>
    public string Flag;

    /// <summary>The work the action belongs to, named in the tooltip unless None.</summary>
    public g_emBehaviourWorkKind WorkKind = g_emBehaviourWorkKind.None;

    /// <summary>Position of this button in its definition list, set when the panel builds it, so a replay finds it again.</summary>
    public int index;

    public g_emSelectThingSort ThingSort;

    /// <summary>Whether the button is shown for this thing or area at all.</summary>
    public Func<Thing, AreaBase, bool> IsVaild = (t, a) => true;

    /// <summary>Whether the shown button can be pressed (grayed when not).</summary>
    public Func<Thing, AreaBase, bool> IsEnable = (t, a) => true;

    /// <summary>Whether the order is already given, so the button reads "cancel".</summary>
    public Func<Thing, AreaBase, bool> IsActed = (t, a) => false;

    public Action<Thing, AreaBase> Act = (t, a) => { };

    /// <summary>The places the order leads to, drawn as guide lines; null for none.</summary>
    public Func<Thing, AreaBase, List<Vector3>> GetTargetPos = (t, a) => null;
}
