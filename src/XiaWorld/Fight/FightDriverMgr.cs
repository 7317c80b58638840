/*
 * Loads fight driver definitions from XML under settings/fight/driver/ into a static name-keyed
 * table, then resolves each definition's parent chain on first lookup. Init runs the load once
 * unless GameWatch asks for a settings reload, and stamps every stage skill with its stage and
 * list position, which NpcFightDriver's queued casts later use to find the skill again. GetDef
 * layers a definition over its named parent, or over FightDriverDef._Base when none is named.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using XiaWorld;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 战斗驱动器管理器
    /// </summary>
    public class FightDriverMgr : IManagerModule
    {
        /// <summary>
        /// 单例实例
        /// </summary>
        public static FightDriverMgr Instance = null;
        
        /// <summary>
        /// 驱动器定义字典
        /// </summary>
        static private Dictionary<string, FightDriverDef> sDriverDefs;
        
        /// <summary>
        /// 是否预初始化
        /// </summary>
        public override bool PreInit
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// 描述
        /// </summary>
        public override string Desc
        {
            get
            {
                return TFMgr.Get("神兽灵智");
            }
        }
        
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            // Instance is set on every Init, even when the table is kept from an earlier load.
            Instance = this;
            if (sDriverDefs == null || GameWatch.Instance.ReloadSettings)
            {
                sDriverDefs = new Dictionary<string, FightDriverDef>();
                
                // 加载定义文件
                ModsMgr.Instance.LoadXmlDefs<FightDriverDefs>("settings/fight/driver/", (FightDriverDefs defs, string flag) =>
                {
                    foreach (FightDriverDef def in defs.drivers)
                    {
                        // A later definition with the same Name replaces the earlier one.
                        sDriverDefs[def.Name] = def;

                        // 设置阶段索引
                        if (def.Stages != null)
                        {
                            for (int i = 0; i < def.Stages.Count; i++)
                            {
                                var stage = def.Stages[i];
                                if (stage.Skills != null)
                                {
                                    for (int j = 0; j < stage.Skills.Count; j++)
                                    {
                                        var skill = stage.Skills[j];
                                        // Skill j of stage i gets stage = i and index = j, so
                                        // def.Stages[i].Skills[j] can be found again from the two
                                        // numbers.
                                        skill.stage = i;
                                        skill.index = j;
                                    }
                                }
                            }
                        }
                    }
                }, "*.xml", null);
                KLog.Dbg("load FightDrivers :{0}", new object[] { sDriverDefs.Count });
            }
        }
        
        /// <summary>
        /// 获取驱动器定义
        /// </summary>
        /// <param name="name">驱动器名称</param>
        /// <returns>驱动器定义，未找到返回null</returns>
        public FightDriverDef GetDef(string name)
        {
            FightDriverDef def = null;
            // An unknown name logs an error and returns null.
            if (!sDriverDefs.TryGetValue(name, out def))
            {
                KLog.Err("cant find feature:{0}", new object[] { name });
                return def;
            }
            
            // 继承处理
            if (def != null && !def._Init)
            {
                FightDriverDef Parent = FightDriverDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                {
                    // The parent is fetched through GetDef too, so its own inheritance is applied
                    // before it is merged into the child.
                    Parent = GetDef(def.Parent);
                }
                def = GameUlt.InheritClass<FightDriverDef>(def, Parent, null);
                def._Init = true;
            }
            return def;
        }
        
        /// <summary>
        /// 销毁
        /// </summary>
        public override void Destroy()
        {
            Instance = null;
        }
    }
}
