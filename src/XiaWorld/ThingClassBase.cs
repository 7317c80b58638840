namespace XiaWorld
{
    /// <summary>
    /// The script class of a thing whose def names a ClassName: the '_ThingScript' mod builds the
    /// Lua table of that class, the thing is bound to it as "it", and each method calls the Lua
    /// function of the same name.
    /// </summary>
    public class ThingClassBase : GLuaTable
    {
        public Thing thing;

        public void Init(Thing t)
        {
            this.thing = t;
            // The class name is put inside a single-quoted Lua string literal.
            object[] objs = LuaMgr.Instance.Env.DoString(string.Format("return GameMain:GetMod('_ThingScript'):NewClass('{0}')", t.def.ClassName), "chunk", null);
            if (objs == null || objs.Length == 0)
            {
                KLog.Err(t.def.ClassName + " Error");
                return;
            }
            base.Init((XLua.LuaTable)objs[0]);
            base.Set<Thing>("it", t);
            base.CallFunctionNoRs("Init");
        }

        public void Step(float dt)
        {
            base.CallFunctionNoRs<float>("Step", dt);
        }

        public void Death()
        {
            base.CallFunctionNoRs("Death");
        }

        public void PickUp()
        {
            base.CallFunctionNoRs("PickUp");
        }

        public void PutDown()
        {
            base.CallFunctionNoRs("PutDown");
        }

        public void AfterLoad()
        {
            base.CallFunctionNoRs("AfterLoad");
        }

        public string GetSaveData()
        {
            return base.CallFunction<string>("GetSaveData");
        }

        public void LoadData(string txt)
        {
            base.CallFunctionNoRs<string>("LoadData", txt);
        }
    }
}
