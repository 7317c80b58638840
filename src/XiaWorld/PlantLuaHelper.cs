/*
 * Exposes one plant to Lua scripts by wrapping the PlantThing given at construction. Its methods
 * forward reads and changes of the plant's ling, ling sha, growth and harvest values, and send
 * messages and stories through the plant's own story context. The base class works on the same
 * plant through the overridden thing property. Sect score changes apply only after the school
 * manager has been created.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using XLua;

namespace XiaWorld
{
    [LuaCallCSharp(GenFlag.No)]
    public class PlantLuaHelper : ThingLuaHelperBase
    {
        /// <summary>
        /// Hands the wrapped plant to the base class, so inherited helper members act on the same
        /// object.
        /// </summary>
        protected override Thing thing => plant;

        public PlantThing plant { get; private set; }
        
        /// <summary>
        /// Every member below uses plant directly, so the helper needs a non-null plant.
        /// </summary>
        public PlantLuaHelper(PlantThing plant)
        {
            this.plant = plant;
        }
        
        /// <summary>
        /// 获取朝阳信息
        /// </summary>
        /// <returns></returns>
        public PlantYunYangTargetInfo GetYunYangTarget()
        {
            return plant.YunYangTargetInfo;
        }
        
        /// <summary>
        /// 添加灵砂值
        /// </summary> 
        /// <param name="diffValue"></param>
        public void AddLingSha(float diffValue)
        {
            plant.AddLingSha(diffValue);
        }
        
        public float GetLing()
        {
            return plant.LingV;
        }
        public void AddLing(float v)
        {
            plant.AddLing((v));
        }
        /// <summary>
        /// 获取植物名称
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            return plant.def.Name;
        }
        
        /// <summary>
        /// 获取 吸收灵性 的 NPC 列表
        /// </summary>
        /// <param name="luaTable"></param>
        public void GetJiaoGanNpcList(LuaTable luaTable )
        {
            // Only the keys of this dictionary are used, as NPC thing IDs; its values are ignored.
            Dictionary<int, int> dic = plant.areaLingPlant.DicNpcModifierId;
            if (dic == null)
                return;
            
            foreach (var item in dic)
            {
                // An ID that no longer resolves to an Npc is skipped, so it never reaches the
                // table.
                Npc targetNpc = ThingMgr.Instance.FindThingByID(item.Key) as Npc; 
                if (targetNpc == null)
                    continue;
                
                // Entries are keyed by NPC ID and the table is never cleared, so an existing entry
                // with the same ID is overwritten and other entries stay.
                luaTable.Set(targetNpc.ID, targetNpc.LuaHelper);
            }
        }
        
        /// <summary>
        /// 获取灵砂数值
        /// </summary>
        /// <returns></returns>
        public float GetLingSha()
        {
            return plant.LingShaValue;
        }
        
        /// <summary>
        /// 获取生长进度
        /// </summary>
        /// <returns></returns>
        public int GetGrowProgress()
        {
            // The cast truncates toward zero, so a progress of 57.9 is returned as 57.
            return (int)plant.GrowProgress;
        }

        public int GetHarvestProgress()
        {
            return (int)plant.HarvestProgress;
        }
        
        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="objs"></param>
        public void AddMsg(string txt, params object[] objs)
        {
            // txt is used as a format string filled from objs; for example "{0} grows" with 3
            // gives "3 grows", which is then wrapped as a story carrying the plant's extra story
            // text.
            GameDefine.AddTempDescLine(GameDefine.GetFixedStory(null, string.Format(txt,objs), null,  null,  plant.GetLingPlantStoryExtxt()));
        }
        
        /// <summary>
        /// 触发故事
        /// </summary>
        /// <param name="name"></param>
        public void TriggerStory(string name)
        {
            MapStoryMgr.Instance.TriggerStorySelection(name, null, null, null, null, plant.LuaHelper, plant.GetLingPlantStoryExtxt());
        }

        /// <summary>
        /// 影响门派声望度
        /// 0, 1基础, 2良好, 3该进
        /// </summary>
        /// <param name="type"></param>
        /// <param name="v"></param>
        public void AddSchoolScore(int type, float v)
        {
            // Before the school manager exists, the call changes nothing and adds no message.
            if (!SchoolMgr.Instance.Created)
                return;
            switch (type)
            {
                case 0:
                    // Type 0 fails the assertion. Types outside 0 to 3 match no case and change no
                    // score.
                    GException.G_Assert(false, null);
                    break;
                case 1:
                    SchoolMgr.Instance.BaseScore += v;
                    break;
                case 2:
                    SchoolMgr.Instance.GoodScore += v;
                    break;
                case 3:
                    SchoolMgr.Instance.BadScore += v;
                    break;
            }
            // Once the school exists, this message is added for every type, including 0 and
            // unknown ones.
            GameDefine.AddTempDescLine(string.Format(TFMgr.Get("{0}点 门派声望"), v));
        }
    }
}
