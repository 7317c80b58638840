/*
 * Maps a fight stage to visuals: the view's Eye animation float takes the stage, and the skin
 * renderers get texture texs[stage].
 */
using UnityEngine;

public class BossZhuLongViewHelper : BossViewHelperBase
{
    public Texture[] texs;

    public void Face2Pos(Vector3 pos)
    {
        Vector3 forward = transform.forward;
    }

    protected override void OnUpdate()
    {
    }

    protected override void OnChangeFightState(int stage)
    {
        view.SetAniFloat("Eye", stage, true);
        view.ForeachSkinRenders((r) =>
        {
            r.sharedMaterial.mainTexture = texs[stage];
        });
    }
}
