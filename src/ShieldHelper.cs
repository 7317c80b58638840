using UnityEngine;

/// <summary>
/// The protective shield effect round an elite enemy: shown, hidden, flashing when hit. In the
/// game it animates the effect; here it is a stand-in that keeps whether it shows and how often it
/// was hit, and draws nothing.
/// </summary>
public class ShieldHelper : MonoBehaviour
{
    public bool Shown { get; private set; }
    public int HitCount { get; private set; }

    public void Show()
    {
        SetShow(true);
    }

    public void Hide()
    {
        SetShow(false);
    }

    public void SetShow(bool show)
    {
        Shown = show;
        gameObject.SetActive(show);
    }

    public void BeHit()
    {
        HitCount++;
    }
}
