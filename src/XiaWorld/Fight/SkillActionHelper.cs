namespace XiaWorld.Fight
{
    /// <summary>
    /// 技能动作辅助类
    /// 使用LUA脚本实现技能效果
    /// </summary>
    public class SkillActionHelper : GLuaTable
    {
        /// <summary>
        /// 初始化技能动作
        /// </summary>
        /// <param name="name">技能名称</param>
        public void Init(string name)
        {
            // The name is put straight into the Lua source between single quotes, so it must not
            // contain a quote.
            object[] array = LuaMgr.Instance.Env.DoString(string.Format("return GameMain:GetMod('_SkillAction'):NewSkillClass('{0}')", name));
            if (array == null || array.Length == 0)
            {
                // On failure the table is not set, so later calls on this helper have no Lua
                // table.
                KLog.Err(name + " Error", new object[0]);
                return;
            }
            base.Init((XLua.LuaTable)array[0]);
            // Init is called on the Lua side right after binding.
            base.CallFunctionNoRs("Init");
        }

        /// <summary>
        /// 获取动画名称
        /// </summary>
        public string GetAnimation() => base.CallFunction<string>("GetAnimation");
        
        /// <summary>
        /// 获取吟唱时间
        /// </summary>
        public float GetSingTime() => base.CallFunction<float>("GetSingTime");
        
        /// <summary>
        /// 施法
        /// </summary>
        public void Cast() => base.CallFunctionNoRs("Cast");
        
        /// <summary>
        /// 进入技能
        /// </summary>
        public void Enter() => base.CallFunctionNoRs("Enter");
        
        /// <summary>
        /// 步骤更新
        /// </summary>
        /// <param name="dt">时间增量</param>
        /// <param name="keep">持续时间</param>
        /// <returns>步骤结果</returns>
        public int Step(float dt, float keep) => base.CallFunction<float, float, int>("Step", dt, keep);
        
        /// <summary>
        /// 离开技能
        /// </summary>
        /// <param name="success">是否成功</param>
        public void Leave(bool success) => base.CallFunctionNoRs<bool>("Leave", success);
        
        /// <summary>
        /// 获取名称
        /// </summary>
        public string GetName() => base.CallFunction<string>("GetName");
        
        /// <summary>
        /// 销毁时处理
        /// </summary>
        protected override void OnDestory() => base.OnDestory();
        
        /// <summary>
        /// 获取保存数据
        /// </summary>
        public string GetSaveData() => base.CallFunction<string>("GetSaveData");
        
        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="txt">数据文本</param>
        public void LoadData(string txt) => base.CallFunctionNoRs<string>("LoadData", txt);
    }
}
