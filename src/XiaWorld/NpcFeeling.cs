using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
    public class NpcFeeling
    {
        private Npc me;
        private static bool[,] TALK_AVALIABLE_MAP = new bool[5, 5]
        {
            {
                true,  false,  true,  false,  false
            },
            { false, false, false, false, false },
            { false, false,   true, false,  false },
            { false, false, false, false, false },
            { false, false, false, false, false }
        }; 

        private float TempDiseaseLastTime = 0f;

        public NpcFeeling(Npc npc)
        {
            me = npc;
        }

        private float lastWearCheck = 0;
        void TryFindClothes()
        {
            // Clothing is re-checked at most once every 60 seconds of world time; the timestamp is
            // only advanced below, after an outstanding wear command has been ruled out.
            if (World.Instance.TolSecond - lastWearCheck < 60f)
                return;
            // While an earlier equip command still exists, no new one is queued; a stale command
            // ID is cleared so the search can run again.
            if (me.WearCMD > 0)
            {
                var cmd = CommandMgr.Instance.FindCommandByID(me.WearCMD);
                if (cmd != null)
                    return;
                me.WearCMD = 0;
            }

            lastWearCheck = World.Instance.TolSecond;

            // 如果在可容忍范围内则什么都不做
            int state = 0;
            var tmin = me.GetProperty("ToleranceTMin");
            var tmax = me.GetProperty("ToleranceTMax");
            var comfyMin = me.GetProperty("ComfyTMin");
            var comfyMax = me.GetProperty("ComfyTMax");
            var temperature = me.map.GetGlobleTemperature();
            if (temperature > comfyMax)
            {
                state = 1;
                if (temperature > tmax)
                    state = 2;
            }
            if (temperature < comfyMin)
            {
                state = -1;
                if (temperature < tmin)
                    state = -2;
            }
            bool isDisciple = me.IsDisciple;
            // A comfortable non-disciple never looks for clothes; a comfortable disciple may still
            // look for better quality.
            if (state == 0)
            {
                if (!isDisciple)
                    return;
                //如果正常状态不是弟子就退出
            }
            //找保暖程度高的
            float[] CValue = new float[3];
            float[] TValue = new float[3];
        
            var item = me.Equip.GetEquip(g_emEquipType.Clothes);
            if (item != null)
            {
                var kkequip = item.GetQualityEquipValue();
                CValue[0] = item.TempMinAdd * kkequip;
                CValue[1] = item.TempMaxAdd * kkequip;
                CValue[2] = kkequip;
            }
            else
			{
                // With no garment worn, 999 and -999 make any item with a finite bonus count as
                // warmer and cooler alike, so something is always worth putting on; quality stays
                // 0.
                CValue[0] = 999f;
                CValue[1] = -999f;
            }

            item = me.Equip.GetEquip(g_emEquipType.Trousers);
            if (item != null)
            {
                var kkequip = item.GetQualityEquipValue();
                TValue[0] = item.TempMinAdd * kkequip;
                TValue[1] = item.TempMaxAdd * kkequip;
                TValue[2] = kkequip;
            }
            else
			{
                TValue[0] = 999f;
                TValue[1] = -999f;
            }

            // A comfortable disciple who already wears both pieces at quality 0.9 or above has
            // nothing to gain, so the search is skipped.
            if (state == 0 && CValue[2] >= 0.9f && TValue[2] >= 0.9f)
                return;

            // The search range is 25; the filter accepts an item that beats the worn piece in the
            // needed direction.
            var newItem = me.map.Things.FindItem(me, 25, null, 0, false, "_WearAble", 0, 9999, (it) => {
                float equip = it.GetQualityEquipValue();
                if (it.TagData.CheckTag("_LableClothes") > 0)
                {
                    if (state > 0 && it.TempMaxAdd * equip > CValue[1])
                    {
                        // Disciples only take a better-protecting item if it is also of higher
                        // quality, unless past the tolerance limit, where any better protection
                        // wins.
                        if(!isDisciple || state == 2 || equip > CValue[2])
                            return true;
                    }
                    if (state < 0 && it.TempMinAdd * equip < CValue[0])
                    {
                        if(!isDisciple || state == -2 || equip > CValue[2])
                            return true;
                    }
                    // At comfy temperature the item must be at least as good in both directions
                    // and, for a disciple, of higher quality.
                    if (state == 0 && it.TempMinAdd * equip <= CValue[0] && it.TempMaxAdd * equip >= CValue[1])
					{
                        if(!isDisciple || equip > CValue[2])
                        return true;
                    }
                }
                if (it.TagData.CheckTag("_LableTrousers") > 0)
                {
                    if (state > 0 && it.TempMaxAdd * equip > TValue[1])
                    {
                        if(!isDisciple || state == 2 || equip > TValue[2])
                            return true;
                    }
                    if (state < 0 && it.TempMinAdd * equip < TValue[0])
					{
                        if(!isDisciple || state == -2 || equip > TValue[2])
                        return true;
                    }
                    if (state == 0 && it.TempMinAdd * equip <= TValue[0] && it.TempMaxAdd * equip >= TValue[1])
                    {
                        if(!isDisciple || equip > TValue[2])
                        return true;
                    }
                }
                return false;
            }, false);
            if (newItem != null)
            {
                var c = me.AddCommand("EquipItem", new object[] { newItem });
                // The command ID is stored so later checks wait for this equip to finish.
                me.WearCMD = c.ID;
            }
        }

        void DaoLvAround_PractivingModify(int sqrDis, Npc npc)
        {
            string fName = null;
            // 25 is a squared distance, so both characters must be within 5 cells, both
            // practising, and their highest relation must be Lover.
            if (sqrDis <= 25
                && this.me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTIVING)
                && npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTIVING)
                && me.PropertyMgr.RelationData.GetMaxRelationLevel(npc, out fName) == g_emRelationLevel.Lover)
            {
                this.me.AddModifier("Sys_DaoLv", 1.0f);
            }
        }

        void Sleep_Disturbed(int sqrDis, Npc npc)
        {
            // 16 is a squared distance, that is 4 cells; only a moving, living character in the
            // same room disturbs sleep.
            if (sqrDis <= 16.0 && !npc.IsDeath && npc.IsMoving && this.me.AtRoom == npc.AtRoom)
            {
                EventMgr.Instance.EventTrigger<Npc>(g_emEvent.NpcSleepBeDisturbed, this.me, new object[0]);
            }
        }

        bool LookAround_Condition(Npc npc, int sqrDis)
        {
            // TALK_AVALIABLE_MAP is indexed by the race type of both sides, so every race type
            // value must stay below 5.
            return npc.Camp == this.me.Camp
                 && TALK_AVALIABLE_MAP[(int)this.me.Race.RaceType, (int)npc.Race.RaceType]
                 && sqrDis < 16 * 16
                 && !npc.IsSleeping 
                 && npc.CanDoAction
                 && npc.PropertyMgr.Practice.GodCount <= 0;
        }

        void LookAround(bool noeye)
        {
            //瞎了眼想闭关的就去吧
            if (noeye && !this.me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTIVING))
                return;
            List<Npc> npcs = this.me.map.Things.m_lisNpcs;
            // Only one character gets an interaction per scan; moods from relationships still
            // apply to every visible one.
            bool interactive = false;
            for (int i = 0; i < npcs.Count; ++i)
            {
                Npc npc = npcs[i];
                if (npc != this.me 
                    && npc.IsValid 
                    && npc.AtRoom == this.me.AtRoom)
                {
                    var sqrDis = GridMgr.Inst.sqrDistance(npc.Key, this.me.Key);
                    // Vision radius is squared to match the squared grid distance.
                    if(sqrDis <= this.me.GetProperty("VisionRadius")*this.me.GetProperty("VisionRadius"))
                    {
                        DaoLvAround_PractivingModify(sqrDis, npc);
                        if (noeye)
                            continue;
                        if (this.me.IsSleeping)
                        {
                            Sleep_Disturbed(sqrDis, npc);
                        }
                        else
                        {
                            if (!GameDefine.CanSee(this.me.Key, npc.Key))
                                continue;
                            if (npc.WantSee != null)
                                npc.WantSee.AddSeer(this.me);
                            if (npc.IsPuppet || npc.IsZombie)
                            {
                                if (npc.BodyPuppet && !me.IsDisciple)
                                {
                                    me.AddMood("SeeBodyPuppet");
                                }
                            }
                            else if (LookAround_Condition(npc, sqrDis))
                            {
                                //对所有目之所及的NPC产生情绪
                                if (!interactive 
                                    && !npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE)
                                    && !me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE))
                                {
                                    me.PropertyMgr.RelationData.InteractiveToNpc(npc);
                                    //聊过天就行
                                    interactive = true;
                                }
                                var shipping = me.PropertyMgr.RelationData.GetRelationShip(npc);
                                if (shipping != null)
                                {
                                    if (shipping.Contains("Spouse") || shipping.Contains("Lover") || shipping.Contains("Fancy"))
                                    {
                                        me.AddMood("StayWithGood", npc.GetName());
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }

        void BrAnimal_LookAround()
        {
            List<Npc> npcs = this.me.map.Things.m_lisNpcs;
            for (int i = 0; i < npcs.Count; ++i)
            {
                Npc npc = npcs[i];
                if (npc != this.me
                    && npc.IsValid
                    && npc.AtRoom == this.me.AtRoom)
                {
                    var sqrDis = GridMgr.Inst.sqrDistance(npc.Key, this.me.Key);
                    if (sqrDis <= this.me.GetProperty("VisionRadius") * this.me.GetProperty("VisionRadius"))
                    {
                        DaoLvAround_PractivingModify(sqrDis, npc);
                        if (this.me.IsSleeping)
                        {
                            Sleep_Disturbed(sqrDis, npc);
                        }
                        else
                        {
                            if (!GameDefine.CanSee(this.me.Key, npc.Key))
                                continue;
                            if (npc.WantSee != null)
                                npc.WantSee.AddSeer(this.me);
                            if (npc.IsPuppet || npc.IsZombie)
                            {
                                continue;
                            }
                            else
                                if (LookAround_Condition(npc, sqrDis))
                            {
                                //对所有目之所及的NPC产生情绪
                                if (me.PropertyMgr.RelationData.InteractiveToNpc(npc))
                                    //至多聊一个
                                    break;
                            }
                        }
                    }

                }
            }
        }

        void EnvironmentDisease(float dt)
        {
            var temp = me.map.GetTemperature(me.Key);
            var min = me.GetProperty("ToleranceTMin");
            var max = me.GetProperty("ToleranceTMax");
            float life = 0;
            List<NpcDamagePackUnit> damage = null;
            if (temp < min)
            {
                // life is how many degrees the temperature lies outside the tolerance band.
                life = min - temp;
                damage = World.Instance.map.Biomedef.EnvironmentDisease.LowTemp;
            }
            else if (temp > max)
            {
                life = temp - max;
                damage = World.Instance.map.Biomedef.EnvironmentDisease.HighTemp;
            }
            if (life != 0)
            {
                // Interval between heat or cold damage rolls: with 0 degrees over it is 25 +
                // 10000/50 = 225 s, with 10 degrees 25 + 10000/150 ≈ 92 s, and it tends toward 25
                // s as the excess grows.
                var time = 25 + 10000 / (50 + life * life);
                if (World.Instance.TolSecond - TempDiseaseLastTime >= time)
                {
                    // The first pass outside the band only starts the timer, so damage comes at
                    // the earliest one interval after leaving the tolerance range.
                    if (TempDiseaseLastTime == 0)
					{
                        TempDiseaseLastTime = World.Instance.TolSecond;
                    }
                    else
                    {
                        TempDiseaseLastTime = World.Instance.TolSecond;
                        if (damage != null)
                        {
                            GameDefine.RandomDamage(this.me, damage);
                        }
                    }
                }
            }
            else
			{
                // Back inside tolerance, the timer resets so the next exposure again starts with a
                // free interval.
                TempDiseaseLastTime = 0;
            }
            // The biome base disease roll runs on every call regardless of temperature, scaled by
            // the map's bonus property.
            damage = World.Instance.map.Biomedef.EnvironmentDisease.Base;
            if (damage != null)
            {
                GameDefine.RandomDamage(this.me, damage, 1, null, false, 1f+this.me.map.GetMapProperty(g_emMapProperty.EnvironmentDiseaseAddP));
            }
        }

        void Step_HealthState()
        {
            var mf = me.PropertyMgr.GetBodyFunction(g_emNpcBasePropertyType.Movement);
            if(mf <= 0)
            {
                me.AddHealthState(g_emNpcHealthState.Downed);
            }
            else
            {
                me.RemoveHealthState(g_emNpcHealthState.Downed);
            }
            if (me.PropertyMgr.BodyData.Dying)
            {
                me.AddHealthState(g_emNpcHealthState.Dying);
            }
            else
            {
                me.RemoveHealthState(g_emNpcHealthState.Dying);
            }
            var consciousness = me.PropertyMgr.GetBodyFunction(g_emNpcBasePropertyType.Consciousness);
            // Coma has hysteresis: it begins at health 0.2 or below, or consciousness under 0.15,
            // and ends only at health 0.45 or above, so health between them keeps the current
            // state.
            if (consciousness < 0.15f || me.PropertyMgr.BodyData.HealthValue <= 0.2f)
            {
                me.AddHealthState(g_emNpcHealthState.Coma);
            }
            else if (me.PropertyMgr.BodyData.HealthValue >= 0.45f)
            {
                me.RemoveHealthState(g_emNpcHealthState.Coma);
            }
        }

        bool Step_Temperature()
        {
            var temp = me.map.GetTemperature(me.Key);
            var min = me.GetProperty("ToleranceTMin");
            var max = me.GetProperty("ToleranceTMax");
            var comfyMin = me.GetProperty("ComfyTMin");
            var comfyMax = me.GetProperty("ComfyTMax");
            bool pickUpWaring = false;
            if (temp < min)
            {
                me.AddMood("Temperature1");
                pickUpWaring = true;
            }
            else if (temp >= min && temp < comfyMin)
            {
                // The band from tolerance minimum to comfy minimum is split into three equal
                // parts; e.g. min 0 and comfy 15 give steps at 5 and 10.
                float t1 = (comfyMin - min) / 3f;
                if (temp <= min + t1)
                {
                    me.AddMood("Temperature2");
                    pickUpWaring = true;
                }
                else if (temp <= min + 2 * t1)
                {
                    me.AddMood("Temperature3");
                    pickUpWaring = true;
                }
                else
                {
                    // The mildest cold third gives a mood but returns no need to change clothes;
                    // on the hot side only the first third is free in the same way.
                    me.AddMood("Temperature4");
                }
            }
            else if (temp >= comfyMin && temp <= comfyMax)
            {
                me.AddMood("Temperature5");
            }
            else if (temp > comfyMax && temp < max)
            {
                float t1 = (max - comfyMax) / 3f;
                if (temp <= comfyMax + t1)
                {
                    me.AddMood("Temperature6");
                }
                else if (temp <= comfyMax + 2 * t1)
                {
                    me.AddMood("Temperature7");
                    pickUpWaring = true;
                }
                else
                {
                    me.AddMood("Temperature8");
                    pickUpWaring = true;
                }
            }
            else
			{
                me.AddMood("Temperature9");
                pickUpWaring = true;
            }
            return pickUpWaring;
        }

        void Step_Pain()
        {
            // Pain is measured relative to tolerance; 0.1 or below clears the Pain group.
            var pain = me.PropertyMgr.GetBodyFunction(g_emNpcBasePropertyType.Pain) / me.GetProperty("PainTolerance");
            if (pain > 0.8f)
            {
                me.AddMood("Pain1");
            }
            else if (pain > 0.6f && pain <= 0.8f)
            {
                me.AddMood("Pain2");
            }
			else if (pain > 0.4f && pain <= 0.6f)
            {
                me.AddMood("Pain3");
            }
			else if (pain > 0.2f && pain <= 0.4f)
			{
                me.AddMood("Pain4");
            }
			else if (pain > 0.1f && pain <= 0.2f)
            {
                me.AddMood("Pain5");
            }
            else
            {
                me.PropertyMgr.MoodData.RemoveMoodByGroup("Pain");
            }
        }

        void Step_Cons()
        {
            // cons is the missing consciousness, so 1 means fully unconscious; 0.2 or below clears
            // the group.
            var cons = 1 - me.PropertyMgr.GetBodyFunction(g_emNpcBasePropertyType.Consciousness);
            if (cons > 0.8f)
            {
                me.AddMood("Consciousness1");
            }
            else if (cons > 0.6f && cons <= 0.8f)
            {
                me.AddMood("Consciousness2");
            }
            else if (cons > 0.4f && cons <= 0.6f)
            {
                me.AddMood("Consciousness3");
            }
            else if (cons > 0.2f && cons <= 0.4f)
            {
                me.AddMood("Consciousness4");
            }
            else
            {
                me.PropertyMgr.MoodData.RemoveMoodByGroup("Consciousness");
            }
        }

        void Step_Light()
		{
            if(me.IsSleeping || me.CheckSpecialFlag(g_emNpcSpecailFlag.LostEye) >= 2)
			{
                me.PropertyMgr.MoodData.RemoveMoodByGroup("Light");
                return;
            }
            var light = me.map.GetLight(me.Key);
            // Glare moods return early; an umbrella prevents them only when also inside a room,
            // and then the brightness falls through to the remaining bands.
            if(light > 140f)
            {
                if(!me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_HAVEUMBRELLA) || me.AtRoom == null)
				{
                    me.AddMood("Light1");
                    return;
                }
            }

            if (light > 120f && light <= 140f)
            {
                if (!me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_HAVEUMBRELLA) || me.AtRoom == null)
                {
                    me.AddMood("Light2");
                    return;
                }
            }

            if (light > 20f && light <= 50f)
            {
                me.AddMood("Light3");
            }
			else if (light <= 20f)
			{
                me.AddMood("Light4");
            }
			else
			{
                me.PropertyMgr.MoodData.RemoveMoodByGroup("Light");
            }
        }

        bool Step_HighMood_Cloth()
		{
            bool immediately = false;
            var trouse = me.Equip.GetEquip(g_emEquipType.Trousers);
            var cloth = me.Equip.GetEquip(g_emEquipType.Clothes);
            if (trouse == null)
            {
                me.AddMood(me.Sex == g_emNpcSex.Female ? "INeedTrousersF" : "INeedTrousersM");
            }
            else
            {
                me.PropertyMgr.MoodData.RemoveMoodByGroup("NeedTrousers");
            }

            if (me.Sex == g_emNpcSex.Female)
            {
                if (cloth == null)
                {
                    me.AddMood("INeedClothesF");
                }
                else
                {
                    me.PropertyMgr.MoodData.RemoveMoodByGroup("NeedClothes");
                }
            }

            bool c = false;
            if (trouse != null && cloth != null)
            {
                // A disciple with a piece under 0.3 quality gets ClothesExpect1 and also asks for
                // an immediate clothing search.
                if (me.Rank == g_emNpcRank.Disciple && (trouse.GetQuality() < 0.3f || cloth.GetQuality() < 0.3f))
                {
                    me.AddMood("ClothesExpect1");
                    c = true;
                    immediately = true;
                }
                if (trouse.GetQuality() >= 0.9f && cloth.GetQuality() >= 0.9f)
                {
                    me.AddMood("ClothesExpect3");
                    c = true;
                }
                else if (trouse.GetQuality() >= 0.3f && cloth.GetQuality() >= 0.3f)
                {
                    me.AddMood("ClothesExpect2");
                    c = true;
                }
            }
            if (!c)
            {
                me.PropertyMgr.MoodData.RemoveMoodByGroup("ClothesExpect");
            }
            return immediately;
        }

        /// <summary>
        /// 9999 marks the first tick: the timer is then set to a random start between 0 and 5 so
        /// characters spread their updates across ticks.
        /// </summary>
        float curTime = 9999;

        public void Step(float dt)
        {
            if (me.IsPuppet)
                return;

            // Health states update every frame; everything after runs roughly every 5 seconds.
            Step_HealthState();
            curTime += dt;
            if (curTime < 5f)
                return;
            // Exact comparison is used because 9999 + dt is not 9999 unless dt is 0 or too small
            // to change the float.
            if (curTime == 9999f)
                curTime = World.RandomRange(0f, 5f);
            else
                curTime = 0;

            //负面情绪的产生

            EnvironmentDisease(dt);

            bool pickUpWaring = Step_Temperature();
            Step_Pain();
            Step_Cons();
            Step_Light();
            // Only player-owned characters go past the basic moods.
            if (!me.IsPlayerThing)
                return;
            if (me.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken))
            {
                float every = 0.03f * me.GetProperty("InspirationCoefficient");
                if (World.RandomRate(every))
                {
                    me.PropertyMgr.Practice.AddResource(g_emPracticeResourceType.Understand, Mathf.CeilToInt(World.RandomNumberInNormalDistribution(3, 1)));
                }
            }

            // Comaed characters lose these mood groups and skip the rest of the mood update.
            if (me.CheckHealthState(g_emNpcHealthState.Coma))
            {
                me.PropertyMgr.MoodData.RemoveMoodByGroup("Temperature"); 
                me.PropertyMgr.MoodData.RemoveMoodByGroup("Pain");  
                me.PropertyMgr.MoodData.RemoveMoodByGroup("Consciousness");
                me.PropertyMgr.MoodData.RemoveMoodByGroup("Light");
                me.PropertyMgr.MoodData.RemoveMoodByGroup("BeautyExpect");
                me.PropertyMgr.MoodData.RemoveMoodByGroup("BedroomExpect");
                me.PropertyMgr.MoodData.RemoveMoodByGroup("NeedTrousers");
                me.PropertyMgr.MoodData.RemoveMoodByGroup("NeedClothes");
                me.PropertyMgr.MoodData.RemoveMoodByGroup("ClothesExpect");
                me.PropertyMgr.MoodData.RemoveMoodByGroup("ClosedRoom");
                //昏迷状态不负责情绪计算
                return;
            }

            if (me.AtRoom != null && !me.AtRoom.IsConnected)
            {
                me.AddMood("ClosedRoom");
            }
            else
            {
                me.PropertyMgr.MoodData.RemoveMoodByGroup("ClosedRoom");
            }

            if (me.world.Weather.CurWeather != g_emWeatherKind.None
                && me.world.Weather.CurWeatherWeight > 0.2f
                && me.AtRoom == null
                && me.Rank != g_emNpcRank.Disciple
                && !me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_HAVEUMBRELLA))
            {
                me.AddMood("GetWet");
            }

            // Clothing needs can trigger a search even when temperature alone would not.
            pickUpWaring |= Step_HighMood_Cloth();

            //只有弟子需要的情绪
            if(me.Rank == g_emNpcRank.Disciple && !me.IsVistor)
			{
                if (!me.HasAtkFabao())
				{
                    me.AddMood("NeedFabao");
                }
				else
				{
                    me.PropertyMgr.MoodData.RemoveMoodByGroup("NeedFabao");
                }
                if (me.Equip.NoWeapon())
                {
                    me.AddMood("NeedWeapon");
                }
				else
				{
                    me.PropertyMgr.MoodData.RemoveMoodByGroup("NeedWeapon");
                }
            }
            //没有衣服或超过温度范围就找
            if (me.AutoWear && pickUpWaring)
            {
                TryFindClothes();
            }

            //只有居住合适的房间才会让心情变好
            if (me.MyRoom == null)
            {
                me.AddMood("BedroomExpect8");
            }
            else
            {
                // Three room ratings are summed; thresholds from 1.2 up apply to everyone, lower
                // bands only to disciples.
                float value = me.MyRoom.GetBeautyEvaluate()
                              + me.MyRoom.GetCleanEvaluate()
                            + me.MyRoom.GetImpressionEvaluate();

                if (value >= 2.7f)
                {
                    me.AddMood("BedroomExpect7");
                }
                else if (value >= 2.4f && value < 2.7f)
                {
                    me.AddMood("BedroomExpect6");
                }
                else if (value >= 1.8f && value < 2.4f)
                {
                    me.AddMood("BedroomExpect5");
                }
                else if (value >= 1.2f && value < 1.8f)
                {
                    me.AddMood("BedroomExpect4");
                }
                else
                {
                    if (me.Rank == g_emNpcRank.Disciple)
                    {
                        if (value >= 0.9f && value < 1.2f)
                        {
                            me.AddMood("BedroomExpect3");
                        }
                        else if (value >= 0.6f && value < 0.9f)
                        {
                            me.AddMood("BedroomExpect2");
                        }
                        else
                        {
                            me.AddMood("BedroomExpect1");
                        }
                    }
					else
					{
                        me.PropertyMgr.MoodData.RemoveMoodByGroup("BedroomExpect");
                    }
                }

                float layoutValue = me.MyRoom.LayoutValue;
                if (layoutValue >= 0.7f)
                {
                    me.AddMood("BedroomExpect9");
                }
                else if (layoutValue < 0.2f)
                {
                    me.AddMood("BedroomExpect10");
                }
                else
                {
                    me.PropertyMgr.MoodData.RemoveMoodByGroup("BedroomLayerExpect");
                }

                if (me.Rank == g_emNpcRank.Disciple)
                {
                    me.PropertyMgr.MoodData.RemoveMoodByGroup("IndependentRoomNeed");
                    me.PropertyMgr.MoodData.RemoveMoodByGroup("LiveWithBadMan");
                    // The result is unused; the callback CannotShareRoom adds the moods, after
                    // both groups were cleared just above.
                    bool available = GameDefine.CanShareThisRoom(me.MyRoom, me, CannotShareRoom);
                }
            }

            //心境
            if (me.CheckSpecialFlag(g_emNpcSpecailFlag.LostEye) >= 2)
			{
                me.PropertyMgr.MoodData.RemoveMoodByGroup("BeautyExpect");
            }
			else
			{
                var mind = me.map.GetBeauty(me.Key, true);
                if (mind <= -2)
                {
                    me.AddMood("BeautyExpect1");
                }
                else if (mind > -2 && mind <= -0.5f)
                {
                    me.AddMood("BeautyExpect2");
                }
                else if (mind > -0.5f && mind <= 0.5f)
                {
                    me.PropertyMgr.MoodData.RemoveMoodByGroup("BeautyExpect");
                }
                else if (mind > 0.5f && mind <= 1.5f)
                {
                    me.AddMood("BeautyExpect3");
                }
                else if (mind > 1.5f && mind <= 3)
                {
                    me.AddMood("BeautyExpect4");
                }
                else if (mind > 3 && mind <= 8)
                {
                    me.AddMood("BeautyExpect5");
                }
                else if (mind > 8)
                {
                    me.AddMood("BeautyExpect6");
                }
            }
            //添加玩家弟子心境
            if (me.Rank == g_emNpcRank.Disciple)
            {
                //瓶颈情绪
                if (me.PropertyMgr.Practice.TouchNeck 
                    && World.Instance.TolSecond - me.PropertyMgr.Practice.TimeEnterNeck >= 8400f)
                {
                    me.AddMood("BottleNeck3");
                }

                int spiritualLevel = me.Needs.GetNeedLevel(g_emNeedType.MindState);
                // The need level indexes MindState2MoodName directly, so it must stay inside that
                // table.
                me.AddMood(GameDefine.MindState2MoodName[spiritualLevel]);

                me.PropertyMgr.Practice.RefuseTreeActive();
            }
            else if(GameWatch.Instance.LoadVersion > 0 && GameWatch.Instance.LoadVersion <= 0.9478f)
            {
                me.PropertyMgr.MoodData.RemoveMoodByGroup("BottleNeck");
            }

            if (me.CanDoAction && me.PropertyMgr.Practice.GodCount <= 0)
            {
                switch (me.Race.RaceType)
                {
                    case g_emNpcRaceType.Wisdom: //修仙NPC观察情绪
                        {
                            // Wisdom race characters with no eyes run LookAround in practice-only
                            // mode.
                            LookAround(me.CheckSpecialFlag(g_emNpcSpecailFlag.LostEye) >= 2);
                            break;
                        }
                    case g_emNpcRaceType.Animal:
                        {
                            BrAnimal_LookAround();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Reason 1 asks for a private room; reason 2 names the roommate the character dislikes.
        /// </summary>
        void CannotShareRoom(int reason, Npc other)
        {
            switch (reason)
            {
                case 1:
                    me.AddMood("IndependentRoomNeed");
                break;
                case 2:
                    me.AddMood("LiveWithBadMan", other.Name);
                    break;
                }
		}
    }
}
