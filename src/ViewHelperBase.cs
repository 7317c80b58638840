using UnityEngine;
using XiaWorld;

/// <summary>
/// The extra behaviour a thing's view prefab may carry (a working animation, a fire, the fengshui
/// display, a sprite that changes with the state); the view finds it on its object and passes it
/// the thing's events and messages. In the game its subclasses animate; here it is a stand-in that
/// keeps the thing and the state it was last told, and draws nothing.
/// </summary>
public class ViewHelperBase : MonoBehaviour
{
    public Thing thing;

    public bool Working { get; private set; }
    public bool Burning { get; private set; }
    public bool FengshuiShown { get; private set; }
    public g_emBuildingState State { get; private set; }

    public virtual void Init()
    {
        Working = false;
        Burning = false;
        FengshuiShown = false;
    }

    public virtual void ChangeState(g_emBuildingState state)
    {
        State = state;
    }

    public virtual void OnWorkBegin()
    {
        Working = true;
    }

    public virtual void OnWorkEnd()
    {
        Working = false;
    }

    /// <summary>The work on the building is done (b: it succeeded).</summary>
    public virtual void OnWorkFinished(bool b)
    {
        Working = false;
    }

    public virtual void OnFire()
    {
        Burning = true;
    }

    /// <summary>The building's sprite changed and the helper follows it.</summary>
    public virtual void RefushSpr()
    {
    }

    public virtual void ShowFengshui()
    {
        FengshuiShown = true;
    }

    public virtual void CloseShowFengshui()
    {
        FengshuiShown = false;
    }
}
