using System.Collections.Generic;
using XLua;

namespace XiaWorld.Magic
{
    /// <summary>
    /// The script class of a magic: the '_MagicScript' mod builds the Lua table of the def's
    /// ClassName, the magic's def is bound to it as "def", and each method calls the Lua function
    /// of the same name (the caster and the magic are set on it as "bind" and "magic").
    /// </summary>
    public class MagicBase : GLuaTable
    {
        public MagicDef def;

        public void Init(string name)
        {
            def = PracticeMgr.Instance.GetMagicDef(name);
            string className = def != null ? def.ClassName : name;
            // The class name is put inside a single-quoted Lua string literal.
            object[] objs = LuaMgr.Instance.Env.DoString(string.Format("return GameMain:GetMod('_MagicScript'):NewClass('{0}')", className), "chunk", null);
            if (objs == null || objs.Length == 0)
            {
                KLog.Err(className + " Error");
                return;
            }
            base.Init((LuaTable)objs[0]);
            base.Set<MagicDef>("def", def);
        }

        /// <summary>Sets a value on the Lua table (null clears it).</summary>
        public void Set(string key, object value)
        {
            base.Set<object>(key, value);
        }

        /// <summary>Whether the grid key (and the thing on it) can take the magic.</summary>
        public bool TargetCheck(int key, Thing t)
        {
            return base.CallFunction<int, Thing, bool>("TargetCheck", key, t);
        }

        /// <summary>The magic begins on the picked grids (or things, when isthing).</summary>
        public void MagicEnter(List<int> keys, bool isthing)
        {
            base.CallFunctionNoRs<List<int>, bool>("MagicEnter", keys, isthing);
        }

        /// <summary>The magic ends; success tells whether it was carried out.</summary>
        public void MagicLeave(bool success)
        {
            base.CallFunctionNoRs<bool>("MagicLeave", success);
        }
    }
}
