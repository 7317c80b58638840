/*
 * Every time the object is enabled, its scale jumps to 1.5 and springs back to 1 over 0.3 seconds
 * with an elastic ease.
 */
using UnityEngine;
using DG.Tweening;

public class TweenScaleJump : MonoBehaviour
{

    Tweener t;
    private void OnEnable()
    {

        this.transform.localScale = Vector3.one * 1.5f;
        t =this.transform.DOScale(1f, 0.3f).SetEase(Ease.OutElastic);
    }

    private void OnDisable()
    {

    }
}
