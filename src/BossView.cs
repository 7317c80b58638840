/*
 * Drives boss visuals on top of an NpcView found among the parent objects. Lua sets an alpha fade
 * through ChangeAlpha, and Update steps it toward the target each frame. Fight stages switch which
 * StageObjs entry is active, and named body parts can be hidden. Subclasses react to stage changes
 * through OnChangeFightState.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;
using XiaWorld;
using XLua;
using Debug = UnityEngine.Debug;
using XiaWorld.Fight;
using UnityEngine.Events;
using static XiaWorld.GameDefine;

public class BossViewHelperBase : NpcViewHelperBase
{
    NpcView _view;
    /// <summary>
    /// Resolved from the parent hierarchy on first use and cached, so later reads reuse the same
    /// view.
    /// </summary>
    protected NpcView view
    {
        get
        {
            if (_view == null)
            {
                _view = GetComponentInParent<NpcView>();
            }

            return _view;
        }
    }

    [SerializeField]
    public List<GameObject> StageObjs = new List<GameObject>();
    [SerializeField]
    public List<string> PartNames = new List<string>();
    /// <summary>
    /// Paired with PartNames by index: the name at position i hides the object at position i.
    /// </summary>
    [SerializeField]
    public List<GameObject> Parts = new List<GameObject>();

    float targetA;
    float speedA;

    void OnEnable()
    {

    }

    /// <summary>
    /// Reads the Lua table as a one-based array: element 1 is the target alpha and element 2 the
    /// speed per second. A speed of 0 applies the target at once; a positive speed leaves the fade
    /// to Update.
    /// </summary>
    public void ChangeAlpha(LuaTable table)
    {
        targetA = table.Get<int, float>(1);
        speedA = table.Get<int, float>(2);

        if (speedA == 0)
        {
            view.SetMatValue("_Alpha", targetA);
        }
    }

    /// <summary>
    /// Shows only the stage object whose index equals stage, so a stage outside the list hides
    /// every one of them.
    /// </summary>
    public void ChangeFightState(int stage)
    {
        if (StageObjs == null)
        {
            return;
        }

        int findex = Mathf.Clamp(stage, 0, StageObjs.Count - 1);
        for (int i = 0; i < StageObjs.Count; i++)
        {
            if (StageObjs[i] != null)
            {
                StageObjs[i].SetActive(i == stage);
            }
        }

        OnChangeFightState(stage);
    }

    float curT;
    void Update()
    {
        if (XiaWorld.MainManager.Instance != null && !XiaWorld.MainManager.Instance.Runing)
        {
            return;
        }
        // Moves at most speedA * deltaTime per frame. Example: alpha 1 toward 0 at speed 2 with
        // 0.1 s frames gives 0.8, 0.6 and so on. Within 0.05 of the target it snaps there and
        // stops.
        if (speedA > 0)
        {
            float aValue = view.GetMatFloatValue("_Alpha");

            float newA = Mathf.MoveTowards(aValue, targetA, speedA * Time.deltaTime);

            if (Mathf.Abs(newA - targetA) <= 0.05f)
            {
                newA = targetA;
                speedA = 0;
            }

            view.SetMatValue("_Alpha", newA);
        }
    }

    protected virtual void OnUpdate()
    {

    }

    protected virtual void OnChangeFightState(int stage)
    {

    }


    public void CutBodyPart(string name)
    {
        GameObject part = null;
        int i = PartNames.FindIndex(t => t == name);
        if (i >= 0)
        {
            part = Parts[i];
        }

        if (part != null)
        {
            part.SetActive(false);
        }
    }
}

public class BossLongViewHelper : BossViewHelperBase
{
    public BossLongViewHelper()
    {
    }

}
