/*
 * Gives Lua scripts a set of game actions that all act on one Thing, which a subclass supplies
 * through the abstract thing property. The actions read and set flags, roll random numbers, unlock
 * techniques, places and secrets, spawn joiners, enemies and beasts, drop reward items, and query
 * sect scores, ranks and relations. Most actions that change the world also call
 * GameDefine.AddTempDescLine to add a line of text describing the result. Every item drop goes
 * through the virtual DropItem, so a subclass can change how all rewards land by overriding that
 * one method.
 */
using System;
using System.Collections.Generic;
using XLua;

namespace XiaWorld
{
    /// <summary>
    /// XLua's LuaCallCSharp attribute marks this type as callable from Lua; subclasses only need to
    /// supply thing and may override DropItem.
    /// </summary>
    [LuaCallCSharp(GenFlag.No)]
    public abstract class ThingLuaHelperBase
    {
        /// <summary>
        /// Only ShowMsgBox reads this here: when true, the message window is skipped.
        /// </summary>
        public virtual bool test { get; set; } = false;

        #region Flag相关
        /// <summary>
        /// Adds 100000 to the script index before reading, so index 5 reads special flag 100005;
        /// SetFlag uses the same offset, so a value written by SetFlag(5, x) is read back by
        /// GetFlag(5).
        /// </summary>
        public int GetFlag(int index)
        {
            return thing.CheckSpecialFlag(index + 100000);
        }
        public void SetFlag(int index, int value)
        {
            thing.SetSpecialFlag(index + 100000, value);
        }
        #endregion

        #region 随机
        //取随机数
        public int RandomInt(int min, int max)
        {
            return World.RandomRange(min, max);
        }
        public float RandomFloat(float min, float max)
        {
            return World.RandomRange(min, max);
        }
        #endregion

        #region 弹窗相关
        //弹窗
        public void ShowMsgBox(string txt, string title)
        {
            // The other arguments to Wnd_Message.Show are fixed, so scripts control only the text
            // and title.
            if (!test) Wnd_Message.Show(txt, 1, null, true, title);
        }


        #region 消息提示

        //获取门派名称
        public string GetSchoolName(int id)
        {
            // Returns null rather than throwing when the id has no sect data, so Lua sees nil.
            var data = SchoolGlobleMgr.Instance.GetSchoolData(id);
            if (data != null) return data.Name;
            return null;
        }

        #endregion 消息提示
        #endregion

        #region 出现
        //解锁老门派功法
        public void UnLockOldGong()
        {
            // Each name in the backup list goes through UnLockGong, so each newly unlocked one
            // gets its own description line.
            if (SchoolMgr.Instance.GongListBak != null)
            {
                List<string> oldList = SchoolMgr.Instance.GongListBak;
                foreach (var name in oldList)
                {
                    UnLockGong(name);
                }
            }
        }

        //解锁功法
        public void UnLockGong(string name)
        {
            // The description line is added only when SchoolMgr reports a successful unlock;
            // nothing is shown for a technique that stays locked.
            if (SchoolMgr.Instance.UnLockGong(name))
            {
                var def = PracticeMgr.Instance.GetGongDef(name);
                string s = string.Format(TFMgr.Get("[color=#306BC7]获得了新的修炼功法：{0}[/color]"), def.DisplayName);
                GameDefine.AddTempDescLine(s);
            }
        }

        //增加弟子
        public void AddJoiners(int count, int level, float delay = 0, float fb1 = 0, float fb2 = 0, float fb3 = 0, float fb4 = 0, float fb5 = 0)
        {
            // A level of 0 means "derive from sect score": if the score maps to 3 in
            // SchoolScore2EnemeyLevel, the joiners get level 5.
            if (level == 0) level = (int)GameDefine.GetValueByMap(GameDefine.SchoolScore2EnemeyLevel, SchoolMgr.Instance.Score) + 2;

            // The five fb arguments are packed in order into the array passed as the joiners' buff
            // values.
            float[] artBuffs = new float[5] { fb1, fb2, fb3, fb4, fb5 };
            // With no delay the joiners are added at once; otherwise delay is scaled by 600 before
            // being passed, so delay 2 becomes 1200.
            if (delay == 0)
            {
                thing.map.AddJoiner("Human", count, level, 0, artBuffs);
            }
            else
            {
                thing.map.AddDelayJoiner("Human", count, level, delay * 600f, artBuffs);
            }

            // The line naming thing is added whether or not the joiners arrive at once.
            GameDefine.AddTempDescLine(string.Format(TFMgr.Get("{0}引荐了几个弟子"), thing.GetName()));
        }

        //增加敌人
        public void AddEnemy(int Powerlevel, float delay, int school = 0, float atktime = 100, string rachlable = "Normal")
        {
            // Unlike AddJoiners, the argument here is always an offset on the score-derived level:
            // a mapped value of 3 and Powerlevel 2 give 5.
            Powerlevel = (int)GameDefine.GetValueByMap(GameDefine.SchoolScore2EnemeyLevel, SchoolMgr.Instance.Score) + Powerlevel;

            if (delay == 0)
            {
                // The side is picked by casting World.RandomRange(1, 5) to g_emThingDir, and the
                // text label is parsed into g_emNpcRichLable.
                thing.map.AddEnemyAtSide("Human", (g_emThingDir)World.RandomRange(1, 5), Powerlevel, GameUlt.String2Enum<g_emNpcRichLable>(rachlable), 60, atktime, 0, school);
            }
            else
            {
                // The delayed path spawns a single enemy, with the delay scaled by 600 as in
                // AddJoiners.
                thing.map.AddDelayEnemy("Human", 1, Powerlevel, delay * 600f, GameUlt.String2Enum<g_emNpcRichLable>(rachlable), atktime, school);
            }
        }
        //增加妖兽
        public void AddYaoShou(string race = null, int powerlevel = 0, int glevel = 0, float scale = -1, string extraDrop = null)
        {
            // A nonzero glevel replaces powerlevel with GLevel2ElitePower(glevel) + 1; the call
            // below subtracts 1, so the spawner gets exactly GLevel2ElitePower(glevel).
            if (glevel != 0) powerlevel = Npc.GLevel2ElitePower(glevel) + 1;
            NpcMgr.Instance.CreateEliteEnemysAtSide(race, g_emThingDir.None, thing.map, 0, powerlevel - 1, 0, scale, extraDrop);
        }

        /// <summary>
        /// Same spawner as AddYaoShou, but with a random value from World.RandomRange(0, 4) as its
        /// fourth argument and powerdiff passed through.
        /// </summary>
        public void AddManyYaoShou(string race = null, int powerlevel = 0, int powerdiff = 0, float scale = -1, string extraDrop = null)
        {
            NpcMgr.Instance.CreateEliteEnemysAtSide(race, g_emThingDir.None, thing.map, World.RandomRange(0, 4), powerlevel - 1, powerdiff, scale, extraDrop);
        }
        #endregion

        #region 消息提示
        public bool HasSecret(int id)
        {
            return MapStoryMgr.Instance.HasSecret(id);
        }

        /// <summary>
        /// kind 0 to 3 picks total, base, good or bad score; any other kind, or a sect not yet
        /// created, yields 0.
        /// </summary>
        public float GetSchoolScore(int kind)
        {
            if (!SchoolMgr.Instance.Created) return 0;
            switch (kind)
            {
                case 0:
                    return SchoolMgr.Instance.Score;
                case 1:
                    return SchoolMgr.Instance.BaseScore;
                case 2:
                    return SchoolMgr.Instance.GoodScore;
                case 3:
                    return SchoolMgr.Instance.BadScore;
            }
            return 0;
        }

        /// <summary>
        /// id 0 means the sect held by SchoolMgr, ranked by PrestigeRank; any other id is looked up
        /// in global sect data, and an unknown id gives 0.
        /// </summary>
        public int GetSchoolRank(int id = 0)
        {
            if (id == 0)
            {
                if (!SchoolMgr.Instance.Created) return 0;
                return (int)SchoolMgr.Instance.PrestigeRank;
            }
            var data = SchoolGlobleMgr.Instance.GetSchoolData(id);
            if (data != null) return (int)data.Rank;
            return 0;
        }

        public float GetSchoolRelation(int id)
        {
            return SchoolMgr.Instance.GetSchoolRelation(id);
        }
        #endregion

        #region 解锁道具
        //加秘密
        public void AddSecret(int id)
        {
            MapStoryMgr.Instance.AddSecret(id);
        }
        /// <summary>
        /// One id is chosen at random from the list; a null list does nothing.
        /// </summary>
        public void AddSecretFromCache(List<int> cache)
        {
            if (cache != null) MapStoryMgr.Instance.AddSecret(cache[World.RandomRange(0, cache.Count)]);
        }

        //解锁地点
        public bool UnLockPlace(string name)
        {
            // An empty name returns false before any description line is written.
            if (string.IsNullOrEmpty(name)) return false;
            // A non-null result means the place was newly unlocked; otherwise the player is told
            // the place is already known.
            var temp = PlacesMgr.Instance.UnLockPlace(name, 0, false);
            if (temp != null)
            {
                var def = PlacesMgr.Instance.GetPlaceDef(name);
                string s = string.Format(TFMgr.Get("发现新的地点：{0}"), def.DisplayName);
                GameDefine.AddTempDescLine(s);
                return true;
            }
            GameDefine.AddTempDescLine(TFMgr.Get("但是这个地点你已经知道了"));
            return false;
        }
        /// <summary>
        /// 解锁关联地点
        /// </summary>
        public void OpenPlaceLinks(string place)
        {
            // Each link goes through UnLockPlace, so every linked place adds either a discovery
            // line or an already-known line.
            if (string.IsNullOrEmpty(place)) return;

            var def = PlacesMgr.Instance.GetPlaceDef(place);
            if (def.Links == null) return;
            foreach (var temp in def.Links)
                UnLockPlace(temp);
        }
        /// <summary>
        /// 解锁随机地点
        /// </summary>
        public void UnLockRandomChild(string place, int count = 1)
        {
            // Makes count separate draws; a draw that returns an empty name is rejected by
            // UnLockPlace without any text.
            for (int i = 0; i < count; i++)
            {
                string child = PlacesMgr.Instance.GetRandomUnLockPlace(place);
                UnLockPlace(child);
            }
        }

        /// <summary>
        /// Unlike UnLockPlace, a place that is already known returns false with no description
        /// line.
        /// </summary>
        public bool UnLockPlaceFromCache(List<string> cache)
        {
            if (cache != null)
            {
                var place = cache[World.RandomRange(0, cache.Count)];
                var temp = PlacesMgr.Instance.UnLockPlace(place, 0, false);
                if (temp != null)
                {
                    var def = PlacesMgr.Instance.GetPlaceDef(place);
                    string s = string.Format(TFMgr.Get("发现新的地点：{0}"), def.DisplayName);
                    GameDefine.AddTempDescLine(s);
                    return true;
                }
            }
            return false;
        }

        public void UnLockPlaceFromSchool(int id)
        {
            string place = PlacesMgr.Instance.GetSchoolPlace(id);
            if (!string.IsNullOrEmpty(place)) UnLockPlace(place);
        }

        /// <summary>
        /// A Thing outside any room reports 0.
        /// </summary>
        public int GetRoomFengshui()
        {
            if (thing.AtRoom == null) return 0;
            else return (int)thing.AtRoom.FengShui;
        }

        #endregion
        #region  产出
        /// <summary>
		/// 掉落物品奖励
		/// </summary>
		public void DropAwardItem(string name, int count, string stuff = null, int ArtIndex = -1, float q = -1)
        {
            // ArtIndex below 0 applies no art data, 0 picks random art data, and a positive value
            // is 1-based, so ArtIndex 3 asks GetArtData for index 2.
            ArtItemDef.ArtItemData data = null;
            if (ArtIndex >= 0)
            {
                if (ArtIndex == 0)//随机
                {
                    data = ThingMgr.Instance.RandomArtData(name);
                }
                else//指定
                {
                    data = ThingMgr.Instance.GetArtData(name, ArtIndex - 1);
                }
            }

            // If DropItems returns null, nothing is dropped and no text is added.
            var items = thing.map.DropItems(name, stuff, count, thing.Key);
            if (items == null) return;

            string txt = string.Empty;
            ListFix list = new ListFix();
            // The same art data and quality are applied to every dropped item before it is placed,
            // and each item's name and count are recorded in the ListFix.
            foreach (var item in items)
            {
                if (data != null) item.SetArtData(data);
                if (q > 0) item.SetQuality(q);
                DropItem(item, true, true, false, true);
                list.AddItem(item.GetName(), item.Count, null, null);
            }
            // ItemDid's callback appends "name X count" for each entry it reports, with N0
            // thousands separators, into one string with no separator between entries.
            list.ItemDid((n, value, des, d) =>
            {
                txt += string.Format("{0} X {1:N0}", n, value);
            });

            GameDefine.AddTempDescLine(txt);
        }
        /// <summary>
        /// The label text is parsed into g_emItemLable, and minr and maxr are passed to RandomItem
        /// as its range.
        /// </summary>
        public ItemThing DropRandomItem(string lable, int minr = 0, int maxr = 12, bool FsItem = false)
        {
            var item = ItemRandomMachine.RandomItem(GameUlt.String2Enum<g_emItemLable>(lable), minr, maxr);
            if (item == null) return null;
            // FsItem only sets FSItemState to 1; it is applied before the item is dropped.
            if (FsItem) item.FSItemState = 1;
            DropItem(item, true, true, false, false);
            string txt = string.Format("{0} X {1}", item.GetName(), item.Count);
            GameDefine.AddTempDescLine(txt);
            return item;
        }
        public ItemThing DropEsoteric(string name)
        {
            // The item is created on World.Instance.map, while DropItem places it through
            // thing.map.
            var item = ThingMgr.Instance.AddSysEsotericaItem(0, name, World.Instance.map);
            if (item == null) return null;

            DropItem(item, true, true, false, true);
            string txt = string.Format(TFMgr.Get("获得秘籍：{0} X {1}"), item.GetName(), item.Count);
            GameDefine.AddTempDescLine(txt);
            return item;
        }

        public ItemThing DropEsotericCustomize(string namePrefix, int nKind, int nEsoericaType, float valueCoe = 2, int difficulty = 1, int gongLevel = 0, string valueDesc = null)
        {
            // The integer arguments are cast straight to their enums, so scripts must pass the
            // enum's numeric values.
            var kind = (g_emElementKind)nKind;
            var esoericaType = (g_emEsotericaType)nEsoericaType;
            var item = ThingMgr.Instance.AddEsotericaItemCustomize(0, thing.map, namePrefix, kind, esoericaType, valueCoe, difficulty, (g_emGongStageLevel)gongLevel, valueDesc);
            DropItem(item, true, true, false, true);
            string txt = string.Format(TFMgr.Get("获得秘籍：《{0}》 X {1}"), item.GetName(), item.Count);
            GameDefine.AddTempDescLine(txt);
            return item;
        }

        //门派规制法宝
        public bool HasOldSchoolFabao()
        {
            return SchoolMgr.Instance.OldFbao > 0;
        }
        public void DropOldSchoolFabao()
        {
            // OldFbao holds a thing id, and 0 means none; after a successful drop it is reset to
            // 0, so a second call drops nothing.
            if (SchoolMgr.Instance.OldFbao > 0)
            {
                var item = ThingMgr.Instance.FindThingByID(SchoolMgr.Instance.OldFbao) as ItemThing;
                // If the id no longer resolves to an ItemThing, OldFbao is left unchanged.
                if (item == null) return;
                DropItem(item, true, true, false, true);
                SchoolMgr.Instance.OldFbao = 0;
                GameDefine.AddTempDescLine(string.Format("{0} X {1}", item.GetName(), item.Count));
            }
        }

        //法宝
        public void DropFabao(int kind, string oitemname, string osutff = null, string name = null, string desc = null, float q = 0, int rate = 0, int godcount = 0)
        {
            // kind 0 gives a fight fabao and any other kind a treasure fabao, drawn over a fixed
            // range of 0 to 12.
            var item = ItemRandomMachine.RandomFabao((kind == 0 ? g_emItemLable.FightFabao : g_emItemLable.TreasureFabao), 0, 12, q, oitemname, osutff, rate);
            if (item == null) return;
            if (!string.IsNullOrEmpty(name)) item.SetName(name);
            if (!string.IsNullOrEmpty(desc)) item.SetDesc(desc);
            // godcount is added to the fabao after any custom name or description is set.
            item.Fabao.AddGodCount(godcount);
            DropItem(item, true, true, false, true);
            GameDefine.AddTempDescLine(string.Format("{0} X {1}", item.GetName(), item.Count));
        }

        public string RandomOldSchoolNpcName()
        {
            // With no stored names, a name is built from a random prefix and suffix for a sex cast
            // from World.RandomRange(1, 3).
            if (SchoolMgr.Instance.OldNames == null || SchoolMgr.Instance.OldNames.Count == 0)
            {
                var sex = (g_emNpcSex)World.RandomRange(1, 3);
                return NpcMgr.Instance.GetRandomPrefixName("Human", sex) + NpcMgr.Instance.GetRandomSuffixName("Human", sex);
            }
            return SchoolMgr.Instance.OldNames[World.RandomRange(0, SchoolMgr.Instance.OldNames.Count)];
        }

        /// <summary>
        /// Scripts can use this to stop a name from RandomOldSchoolNpcName from being picked again.
        /// </summary>
        public void RemoveOldSchoolNpcName(string name)
        {
            if (SchoolMgr.Instance.OldNames != null && SchoolMgr.Instance.OldNames.Count > 0)
            {
                SchoolMgr.Instance.OldNames.Remove(name);
            }
        }

        public void DropSpell(int level, string name, float p)
        {
            ItemThing item = null;
            // With a name, p goes in the third argument and -1 in the fourth; without one, a
            // random value from -1000000 to 1000000 goes third and p moves to the fourth.
            if (!string.IsNullOrEmpty(name))
            {
                item = PracticeMgr.Instance.RandomSpellItem(null, name, p, -1, level);
            }
            else
            {
                item = PracticeMgr.Instance.RandomSpellItem(null, name, World.RandomRange(-1000000, 1000000), p, level);
            }
            if (item == null) return;
            DropItem(item, true, true, false, true);
            string txt = string.Format(TFMgr.Get("获得符咒：{0} X {1}"), item.GetName(), item.Count);
            GameDefine.AddTempDescLine(txt);
        }

        /// <summary>
        /// 随机掉落奖励
        /// </summary>
        public void DropAwardItemFromCache(List<DropItemData> cache, int mode = 0, int count = 1)
        {
            if (cache == null) return;

            ListFix list = new ListFix();
            // Makes count separate rolls over the whole table; a roll that returns null is
            // skipped, and every item from every roll goes into one combined description line.
            for (int i = 0; i < count; i++)
            {
                var items = thing.map.DropItems(cache, thing, 0, 1f, false, false, 0f, mode);
                if (items == null) continue;
                foreach (var item in items)
                {
                    DropItem(item, true, true, false, false);
                    list.AddItem(item.GetName(), item.Count, null, null);
                }
            }
            string txt = string.Empty;
            list.ItemDid((n, value, des, d) =>
            {
                txt += string.Format("{0} X {1:N0}", n, value);
            });

            GameDefine.AddTempDescLine(txt);
        }
        public void DropEsotericFromCache(List<DropItemData> cache, int mode = 0, int count = 1)
        {
            if (cache == null) return;
            List<string> list = new List<string>();
            for (int i = 0; i < count; i++)
            {
                // Mode 0 rolls each entry on its own Rate in every round, so one entry can be
                // added several times and several entries can hit together.
                if (mode == 0)
                {
                    for (int j = 0; j < cache.Count; j++)
                    {
                        var data = cache[j];
                        if (World.RandomRate(data.Rate)) list.Add(data.ThingDef);
                    }
                }
                else//单选模式
                {
                    // Other modes pick one entry per round by weight; entries with an empty def or
                    // a Rate of 0 or less are left out of both the total and the walk.
                    float pool = 0;
                    for (int j = 0; j < cache.Count; j++)
                    {
                        var data = cache[j];
                        if (string.IsNullOrEmpty(data.ThingDef)) continue;
                        if (data.Rate <= 0) continue;
                        pool += data.Rate;
                    }
                    // The cumulative walk picks the first entry whose running sum reaches hit;
                    // with rates 1 and 3, pool is 4 and hit 2.5 skips the first (1) and picks the
                    // second (4).
                    var hit = World.RandomRange(0, pool);
                    float hitTemp = 0;
                    for (int j = 0; j < cache.Count; j++)
                    {
                        var data = cache[j];
                        if (string.IsNullOrEmpty(data.ThingDef)) continue;
                        if (data.Rate <= 0) continue;
                        hitTemp += data.Rate;
                        if (hitTemp >= hit)
                        {
                            list.Add(data.ThingDef);
                            break;
                        }
                    }
                }
            }
            // Names are gathered first and dropped afterwards, each through DropEsoteric, so each
            // drop adds its own line.
            foreach (var temp in list)
            {
                DropEsoteric(temp);
            }
        }
        #endregion
        /// <summary>
        /// The Thing that every action acts on: flags, map spawns, item drops, the room check and
        /// the drop owner key all come from it.
        /// </summary>
        protected abstract Thing thing { get; }
        /// <summary>
        /// All drop methods here pass beFound and needcarry as true and noself as false, and only
        /// needclick varies; the default forwards to thing.map with thing.Key as the owner.
        /// </summary>
        protected virtual void DropItem(ItemThing item, bool beFound = false, bool needcarry = true, bool noself = false, bool needclick = false, float carrywait = 0)
        {
            thing.map.DropItem(item, thing.Key, beFound, needcarry, noself, needclick, carrywait);
        }
    }

}
