/*
 * Wraps a Lua table made by the _ModifierScript mod's NewClass and passes a modifier's lifecycle
 * on to Lua functions of the same names. Each call hands over the modifier, its Npc and any extra
 * value. Init must succeed before the forwarding methods are called.
 */
using System;
using XLua;
using XiaWorld;
using XiaWorld.Modifier;

namespace XiaWorld.Modifier
{
    public class ModifierHelper : GLuaTable
    {
        MagicDef def;

        public ModifierHelper() : base()
        {
        }

        /// <summary>
        /// The name is inserted between single quotes in the Lua call. If that call returns
        /// nothing, the error is logged and the base table is left uninitialized.
        /// </summary>
        public void Init(string name)
        {
            var objects = LuaMgr.Instance.Env.DoString(String.Format("return GameMain:GetMod('_ModifierScript'):NewClass('{0}')", name));
            if (objects == null || objects.Length == 0)
            {
                KLog.Err(name + " Error");
                return;
            }

            Init((LuaTable)objects[0]);
        }

        public void Enter(ModifierBase modifier, Npc npc)
        {
            CallFunctionNoRs<ModifierBase, Npc>("Enter", modifier, npc);
        }

        public void Step(ModifierBase modifier, Npc npc, float dt)
        {
            CallFunctionNoRs<ModifierBase, Npc, float>("Step", modifier, npc, dt);
        }

        public void Leave(ModifierBase modifier, Npc npc)
        {
            CallFunctionNoRs<ModifierBase, Npc>("Leave", modifier, npc);
        }

        public void UpdateStack(ModifierBase modifier, Npc npc, int count)
        {
            CallFunctionNoRs<ModifierBase, Npc, int>("UpdateStack", modifier, npc, count);
        }

        public string GetSaveData()
        {
            return CallFunction<string>("GetSaveData");
        }

        public void LoadData(ModifierBase modifier, Npc npc, string txt)
        {
            CallFunctionNoRs<ModifierBase, Npc, string>("LoadData", modifier, npc, txt);
        }

    }

}
