// Stands in for XLua: the example behaviour that runs a Lua script; the game only reads and
// writes the time of the last Lua garbage-collection tick it keeps.
using UnityEngine;

namespace XLua
{
    public class LuaBehaviour : MonoBehaviour
    {
        /// <summary>Time.time of the last LuaEnv.Tick, shared by every Lua environment.</summary>
        public static float lastGCTime = 0f;
    }
}
