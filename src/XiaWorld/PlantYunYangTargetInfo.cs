/*
 * Serializable record of one target for a plant, made of a name, a def name, a rate, an element
 * kind and a ling value. All five are written to JSON through opt-in properties.
 */
using UnityEngine;
using XLua;
using Newtonsoft.Json;

namespace XiaWorld
{
    [LuaCallCSharp(GenFlag.No)]
    [JsonObject(MemberSerialization.OptIn)]
    public class PlantYunYangTargetInfo
    {
        [JsonProperty]
        public string Name;
        [JsonProperty]
        public string DefName;
        [JsonProperty]
        public int Rate;
        [JsonProperty]
        public int ElementKind;
        [JsonProperty]
        public float LingV;
        /// <summary>
        /// The text leaves out LingV and labels DefName as RaceDefName.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Name:{0} RaceDefName:{1} Rate:{2} ElementKind:{3}",
                this.Name,
                this.DefName,
                this.Rate,
                this.ElementKind);
        }
    }

}
