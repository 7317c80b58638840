/*
 * Creates randomized item things on the world map: talismans through the spell manager, fabao
 * built from a randomly chosen source item, a fixed fully powered JieCloud, and plain items with a
 * rolled material and quality. Each creator first spawns the thing with ThingMgr.AddItemThing and
 * then sets it up. If a step yields nothing or throws, the spawned thing is removed and null is
 * returned. RandomFabao gets its source item from RandomItem and copies that item's def, stuff,
 * name, element and model onto the fabao, then removes the source item. The label-based RandomItem
 * in turn sends both fabao labels back to RandomFabao.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XLua;
namespace XiaWorld
{
    [LuaCallCSharp(GenFlag.No)]
    public static class ItemRandomMachine
    {
        /// <summary>
        /// RandomFabao picks one of these labels uniformly when no source item name is given, then
        /// asks the label-based RandomItem for an item with that label. None of these labels is a
        /// fabao, Esoterica or Spell label, so that call never loops back into RandomFabao.
        /// </summary>
        private static List<g_emItemLable> FabaoOitem = new List<g_emItemLable>()
        {
            //仙器只能由标注的类型材料做
            g_emItemLable.Wood,
            g_emItemLable.WoodBlock,
            g_emItemLable.Rock,
            g_emItemLable.RockBlock,
            g_emItemLable.Metal,
            g_emItemLable.Plant,
            g_emItemLable.PlantProduct,
            g_emItemLable.Ingredient,
            g_emItemLable.Meat,
            g_emItemLable.Leather,
            g_emItemLable.Cloth,
            g_emItemLable.Weapon,
            g_emItemLable.Clothes,
            g_emItemLable.Trousers,
            g_emItemLable.Food,
            g_emItemLable.Tool,
            g_emItemLable.MetalBlock,
            g_emItemLable.LeftoverMaterial,
            g_emItemLable.SpellPaper,
            g_emItemLable.Garbage,
            g_emItemLable.Other,
        };

        /// <summary>
        /// With a null or empty name, a random spell name is drawn first. The spell manager then
        /// builds the talisman with a value drawn between 0.1 and 0.4.
        /// </summary>
        public static ItemThing RandomFu(string name = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = PracticeMgr.Instance.RandomSpellName();
            }
            var item = PracticeMgr.Instance.RandomSpellItem(null, name, World.RandomRange(0.1f, 0.4f));
            return item;
        }

        /// <summary>
        /// The FightFabao label uses the FightFaBao def, and every other label uses TreasureFabao.
        /// The fabao is spawned before the source item is known, so every failure path below must
        /// remove it again.
        /// </summary>
        public static ItemThing RandomFabao(g_emItemLable lable, int minrate = 0, int maxrate = 12, float Q = 0, string oitemname = null, string ostuff = null, int rate = 0, bool keeprate = false)
        {
            //##name 仙器随机, 法宝随机, 法宝物品原料随机, 法宝处理原料随机, 原料字符串，法宝处理原料字符串, 随机品级 |0或12为随机   |#
            // rand,3,3,,,,
            var itemdefname = "TreasureFabao";
            if (lable == g_emItemLable.FightFabao)
            {
                itemdefname = "FightFaBao";
            }

            var fabao = ThingMgr.Instance.AddItemThing(0, itemdefname, World.Instance.map);
            // A nonzero rate from the caller is kept unchanged. Only a rate of 0 is rolled between
            // minrate and maxrate.
            rate = rate == 0 ? World.RandomRange(minrate, maxrate) : rate;
            ItemThing oitem = null;
            if (string.IsNullOrEmpty(oitemname))
            {
                //常规材料 种类不超过12个
                oitem = RandomItem(FabaoOitem[World.RandomRange(0, FabaoOitem.Count)], 0, rate);
                // If the random label gives no item, the Other label is tried once before giving
                // up.
                if (oitem == null)
                    oitem = RandomItem(g_emItemLable.Other, 0, rate);
            }
            else
            {
                // A named source item ignores the rolled rate for its material and always uses the
                // full 0 to 12 range.
                oitem = RandomItem(oitemname, ostuff, 0, 12);
            }
            // No source item means no fabao. The already spawned fabao is removed so no empty
            // thing is left on the map.
            if (oitem == null)
            {
                ThingMgr.Instance.RemoveThing(fabao);
                return null;
            }
            //不能超过12级。
            if (maxrate > 12)
                maxrate = 12;
            // The grade is clamped to 0..12 when keeprate is set. Otherwise it is clamped to 0..12
            // with a 30% chance and to 0..11 the rest of the time. For example, rate 12 with
            // keeprate false and a failed roll gives grade 11. A Q of 0 rolls the quality between
            // 0.1 and 0.8. A source item without stuff passes a null stuff name.
            fabao.InitFabao(
                Mathf.Clamp(rate, 0, keeprate ? 12 : World.RandomRate(0.3f) ? 12 : 11),
                oitem.def,
                oitem.StuffDef != null ? oitem.StuffDef.Name : null, oitem.GetName(), lable,
                Q == 0 ? World.RandomRange(0.1f, 0.8f) : Q, null,
                oitem.ElementKind
                );
            // The fabao takes the source item's model and keeps its name as OName.
            fabao.SetMod(oitem.GetModPath());
            fabao.Fabao.OName = oitem.GetName();

            // The name is derived from the source item, so it has to be set before the source item
            // is removed on the next line.
            fabao.SetName(ThingMgr.Instance.RandomFabaoName(oitem));
            // The source item serves only as a template and is discarded once its data has been
            // copied.
            ThingMgr.Instance.RemoveThing(oitem);

            return fabao;
        }

        /// <summary>
        /// Builds a JieCloud from its own def at fixed grade 12 with the FightFabao label, quality
        /// 100 and no element. It then sets the Orb slot of its PS array to 100 and adds 100 ling.
        /// </summary>
        public static ItemThing CreateJieCloud()
        {
            var itemdefname = "JieCloud";
            var fabao = ThingMgr.Instance.AddItemThing(0, itemdefname, World.Instance.map);
            fabao.InitFabao(
                12,
                fabao.def,
                null, fabao.GetName(), g_emItemLable.FightFabao,
                100, null, g_emElementKind.None
                );
            fabao.Fabao.PS[(int)g_emBodyKind.Orb] = 100;
            fabao.AddLing(100);
            return fabao;
        }

        /// <summary>
        /// Returns null for an empty name without spawning anything. The stack count is capped by
        /// the def's MaxStack: asking for 50 of an item with MaxStack 30 spawns 30. A negative qadd
        /// rolls the quality between 0.1 and 0.5, so a qadd of 0 sets quality to exactly 0.
        /// </summary>
        public static ItemThing RandomItem(string itemname, string stuff = null, int minrate = 0, int maxrate = 12, float qadd = -1,int count = 1)
        {
            if (string.IsNullOrEmpty(itemname))
            {
                return null;
            }
            var def = ThingMgr.Instance.GetDef(g_emThingType.Item, itemname);
            count = Mathf.Min(count, def.MaxStack);

            var item = ThingMgr.Instance.AddItemThing(0, itemname, World.Instance.map,count);
            try
            {
                // Only items whose BeMade lists stuff categories get a material. Other items get a
                // quality alone.
                if (item.def.Item.BeMade != null && item.def.Item.BeMade.StuffCategories != null)
                {
                    var name = stuff;
                    //通过指定品阶，去掉不存在的类别
                    if (string.IsNullOrEmpty(name))
                    {
                        // With no stuff given, one stuff category is chosen uniformly, and a stuff
                        // def name within minrate..maxrate is drawn from it.
                        var stuffdata = item.def.Item.BeMade.StuffCategories[World.RandomRange(0, item.def.Item.BeMade.StuffCategories.Count)];
                        name = ThingMgr.Instance.RandomStuffItemDefname(stuffdata.name, minrate, maxrate);
                    }
                    var stuffdef = ThingMgr.Instance.GetDef(g_emThingType.Item, name);
                    // The item inherits data from the stuff def, using the amount that the
                    // material reports for the item's CostStuffCount.
                    item.InheritDataFromMade(stuffdef, stuffdef.Item.BeMaterial.GetCostCount(item.def.Item.BeMade.CostStuffCount), 0,null, qadd < 0 ? World.RandomRange(0.1f, 0.5f) : qadd);
                }
                else
                {
                    item.SetQuality(qadd < 0 ? World.RandomRange(0.1f, 0.5f) : qadd);
                }
                return item;
            }
            catch (Exception ex)
            {
                // Any exception during material or quality setup is logged with the item name and
                // requested stuff, and execution falls through to removing the item.
                KLog.Err(ex + string.Format("\nItemName:{0} stuff:{1}", itemname, stuff));
            }
            // This line is reached only after an exception. The partly set up item is removed and
            // null is returned.
            ThingMgr.Instance.RemoveThing(item);
            return null;
        }
        /// <summary>
        ///  从类别随机物品
        /// </summary>
        /// <param name="lable"></param>
        /// <param name="minrate"></param>
        /// <param name="maxrate"></param>
        /// <param name="Q"></param>
        /// <param name="season"></param>
        /// <param name="stuff"></param>
        /// <returns></returns>
        public static ItemThing RandomItem(g_emItemLable lable, int minrate = 0, int maxrate = 12, float Q = 0, g_emSeason season = g_emSeason.None, string stuff = null)
        {
            // Three kinds of label skip the def lookup. Esoterica goes to AddEsotericaItem with a
            // level rolled between minrate and maxrate. Both fabao labels go to RandomFabao with
            // minrate, maxrate and Q. Spell goes to RandomSpellItem with a value rolled from 0 to
            // 99999.
            if (lable == g_emItemLable.Esoterica)
            {
                return ThingMgr.Instance.AddEsotericaItem(0, World.RandomRange(minrate, maxrate), World.Instance.map);
            }
            else if (lable == g_emItemLable.FightFabao || lable == g_emItemLable.TreasureFabao)
            {
                return RandomFabao(lable, minrate, maxrate, Q);
            }
            else if (lable == g_emItemLable.Spell)
            {
                return PracticeMgr.Instance.RandomSpellItem(null, null,World.RandomRange(0,99999));
            }
            string itemdefname = string.Empty;
            // Clothes or trousers with a season pick a def for that season. Every other case picks
            // a def by label within the rate range.
            if ((lable == g_emItemLable.Clothes || lable == g_emItemLable.Trousers) && season != g_emSeason.None)
            {
                itemdefname = ThingMgr.Instance.RandomClothDefname(lable, season);
            }
            else
            {
                itemdefname = ThingMgr.Instance.RandomItemDefname(lable, minrate, maxrate);
            }

            // An empty def name returns null before anything is spawned.
            if (string.IsNullOrEmpty(itemdefname))
            {
                return null;
            }
            var item = ThingMgr.Instance.AddItemThing(0, itemdefname, World.Instance.map);
            try
            {
                if (item.def.Item.BeMade != null && item.def.Item.BeMade.StuffCategories != null)
                {
                    var name = stuff;
                    //通过指定品阶，去掉不存在的类别
                    if (string.IsNullOrEmpty(name))
                    {
                        var stuffdata = item.def.Item.BeMade.StuffCategories[World.RandomRange(0, item.def.Item.BeMade.StuffCategories.Count)];
                        name = ThingMgr.Instance.RandomStuffItemDefname(stuffdata.name, minrate, maxrate);
                    }
                    var stuffdef = ThingMgr.Instance.GetDef(g_emThingType.Item, name);
                    // Here a Q of 0 rolls the quality between 0.1 and 0.5. Items without stuff
                    // categories are returned without any quality being set.
                    item.InheritDataFromMade(stuffdef, stuffdef.Item.BeMaterial.GetCostCount(item.def.Item.BeMade.CostStuffCount), 0,null, Q == 0 ? World.RandomRange(0.1f, 0.5f) : Q);
                }
                return item;
            }
            catch (Exception ex)
            {
                // The log includes the chosen def name and the label. The item is then removed
                // below and null is returned.
                KLog.Err(ex + string.Format("\nItemName:{0} Lable:{1}", itemdefname, lable));
            }
            ThingMgr.Instance.RemoveThing(item);
            return null;
        }
    }
}
