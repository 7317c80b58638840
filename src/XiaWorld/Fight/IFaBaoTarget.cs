/*
 * Contract for anything a FabaoBase can aim at and hit; FB_LockCount is its only settable member,
 * so users can change it on the target.
 */
using UnityEngine;

namespace XiaWorld.Fight
{
    public interface IFaBaoTarget
    {
        int FB_Key { get; }
        Vector3 FB_TargetPos { get; }
        float FB_TargetHeight { get; }
        float FB_TargetAng { get; }
        g_emFaBaoTargetType FB_Type { get; }
        int FB_LockCount { get; set; }

        bool FB_IsVaild(Npc from, bool checkmod = true);
        bool FB_BeHit(FabaoBase fabao);
        int FB_ID { get; }
    }
}
