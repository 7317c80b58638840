/*
 * Names a skill to cast and its target, which is either a thing by ID or a grid key, and
 * serializes only Skill, TargetKey and ThingID. The Thing property resolves the ID lazily and
 * caches the result. Key and Pos prefer the thing's current cell and view position, and fall back
 * to TargetKey when there is no thing.
 */
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.ThingStep;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 技能释放数据类
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class SkillCastData
    {
        /// <summary>
        /// 技能名称
        /// </summary>
        [JsonProperty]
        public string Skill;

        /// <summary>
        /// 目标Key（网格位置）
        /// </summary>
        [JsonProperty]
        public int TargetKey;

        /// <summary>
        /// 物品ID
        /// </summary>
        [JsonProperty]
        public int ThingID;

        /// <summary>
        /// 物品引用（缓存）
        /// </summary>
        private Thing _Thing;

        /// <summary>
        /// 获取或设置物品
        /// </summary>
        public Thing Thing
        {
            get
            {
                // An ID of 0 or below means no thing, so no lookup is made; a failed lookup leaves
                // the cache null and is tried again on the next read.
                if (_Thing == null && ThingID > 0)
                {
                    _Thing = ThingMgr.Instance.FindThingByID(ThingID);
                }
                return _Thing;
            }
            set
            {
                if (value == null)
                {
                    _Thing = null;
                    ThingID = 0;
                }
                else
                {
                    // The cache is updated here so the getter returns the new thing.
                    _Thing = value;
                    ThingID = value.ID;
                }
            }
        }

        /// <summary>
        /// 获取位置Key
        /// </summary>
        public int Key
        {
            get
            {
                if (Thing != null)
                {
                    return Thing.Key;
                }
                return TargetKey;
            }
        }

        /// <summary>
        /// 获取位置坐标
        /// </summary>
        public Vector3 Pos
        {
            get
            {
                if (Thing != null)
                {
                    return Thing.ViewPos;
                }
                return GridMgr.Inst.Grid2Pos(TargetKey);
            }
        }
    }
}
