/*
 * Loads the "PreloadObj" resource into a static field on the first Init, skipping the load while
 * the field already holds it; Destroy leaves it loaded.
 */
using UnityEngine;
using XiaWorld;
#pragma warning disable 0219
public class PreloadMgr : IManagerModule
{

    static Object obj;

    public override bool PreInit
    {
        get
        {
            return true;
        }
    }
    public override string Desc { get { return TFMgr.Get("加载资源"); } }

    public override void Init()
    {
        if (obj == null)
            obj = Resources.Load("PreloadObj");
    }

    public override void Destroy()
    {

    }
}
