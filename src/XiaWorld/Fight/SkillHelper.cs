/*
 * Wraps the Lua table that the _SkillScript mod returns for one skill name and forwards each call
 * to the Lua function of the same name, passing the skill def and the acting thing. Only
 * GetValueAddv returns a value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XiaWorld;
using XLua;
namespace XiaWorld.Fight
{
	public class SkillHelper : GLuaTable
	{
		private MagicDef def;

		public SkillHelper()
		{
		}

		public void Init(string name)
		{
			// If the chunk returns nothing, the error is logged and no table is bound, so
			// forwarded calls have no Lua functions to reach.
			object[] objArray = LuaMgr.Instance.Env.DoString(string.Format("return GameMain:GetMod('_SkillScript'):GetSkill('{0}', false)", name), "chunk", null);
			if (objArray == null || objArray.Length == 0)
			{
				KLog.Err(string.Concat(name, " Error"));
			}
			else
			{
				this.Init((LuaTable)objArray[0]);
			}
		}

		public void Cast(FightSkillDef def, Thing t)
		{
			base.CallFunctionNoRs<FightSkillDef, Thing>("Cast", def, t);
		}

		public void Apply(FightSkillDef def, int key, Thing t)
		{
			base.CallFunctionNoRs<FightSkillDef, int, Thing>("Apply", def, key, t);
		}

		public void FightBodyApply(FightSkillDef def, FightBody body, Thing t)
		{
			base.CallFunctionNoRs<FightSkillDef, FightBody, Thing>("FightBodyApply", def, body, t);
		}

		public void MissileBomb(FightSkillDef def, Vector3 pos, Thing t)
		{
			base.CallFunctionNoRs<FightSkillDef, Vector3, Thing>("MissileBomb", def, pos, t);
		}

		public float GetValueAddv(FightSkillDef def, FightBody target, Thing from)
		{
			return base.CallFunction<FightSkillDef, FightBody, Thing, float>("GetValueAddv", def, target, from);
		}

		public void FlyCheck(FightSkillDef def, List<int> keys, Thing from)
		{
			base.CallFunctionNoRs<FightSkillDef, List<int>, Thing>("FlyCheck", def, keys, from);
		}
	}
}
