using XLua;

namespace XiaWorld
{
    /// <summary>
    /// Runs the challenge a challenge-mode world was started with (World.ChallengeIndex): its
    /// rules live in the Lua module '_Challenge', whose Enter(index) is called when the world
    /// starts and Step(dt) every world step.
    /// </summary>
    public class ChallengeHelper : GLuaTable
    {
        public int Index { get; private set; }

        public ChallengeHelper(int index)
        {
            Index = index;
            object[] objs = LuaMgr.Instance.Env.DoString("return GameMain:GetMod('_Challenge')", "chunk", null);
            if (objs == null || objs.Length == 0 || !(objs[0] is LuaTable))
            {
                KLog.Err("Challenge " + index + " Error");
                return;
            }
            base.Init((LuaTable)objs[0]);
        }

        public void Enter()
        {
            base.CallFunctionNoRs<int>("Enter", Index);
        }

        public void Step(float dt)
        {
            base.CallFunctionNoRs<float>("Step", dt);
        }
    }
}
