/*
 * Runs two NPC cultivation toils. ToilAbsorbLing carries out the magic named by
 * Job.CMD.WorkParam3, with the behaviour branch picked by Job.CMD.def.Param. OnEnterToil checks
 * and pays the costs, OnStepToil applies the chosen effect each frame until it finishes, and
 * OnLeaveToil reverses what entering set up. ToilBasePractice adds foundation progress over a
 * randomized duration and plays animations, coordinating through the static fields of
 * BuildingHelperBasePractice. Only fields marked JsonProperty are saved, so OnAfterLoad must
 * rebuild the target and the magic from them.
 */
using System;
using System.Xml.Serialization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json;
using Unity.Cloud.BugReporting.Plugin;
#pragma warning disable 1591

namespace XiaWorld
{
	//炼气 
	[JsonObject(MemberSerialization.OptIn)]
	public class ToilAbsorbLing : ToilBase
	{
		/// <summary>
		/// Saved so the target can be found again after loading; the parameterless constructor
		/// leaves it 0, which OnAfterLoad treats as having no target.
		/// </summary>
		[JsonProperty]
		private int targetid;
		/// <summary>
		/// In case 6 this holds the remaining age budget, which counts down. Cases 3 and 4
		/// overwrite it each step with the current transfer rate.
		/// </summary>
		[JsonProperty]
		private float param;

		/// <summary>
		/// These two fields are not serialized and are restored by OnAfterLoad.
		/// </summary>
		private Thing target;
		private MagicDef magic;

		public ToilAbsorbLing () : base ()
		{
		}

		/// <summary>
		/// t must be non-null because t.ID is read here.
		/// </summary>
		public ToilAbsorbLing (Thing t)
		{
			target = t;
			targetid = t.ID;
		}
		protected override void OnAfterLoad (SaveLoad.SL_Toil data)
		{
			// The lookup can return null if the thing no longer exists, so every later use of
			// target is null-checked.
			if (targetid > 0) target = ThingMgr.Instance.FindThingByID (targetid);
			// The magic is resolved again from the WorkParam3 string, because only the string
			// lives on the command.
			magic = PracticeMgr.Instance.GetMagicDef ((string)Job.CMD.WorkParam3);
			// Restores the target's WantSee link to the command, as OnEnterToil does.
			if (target != null && target.ThingType == g_emThingType.Npc) {
				(target as Npc).WantSee = Job.CMD as CommandCanSeeBase;
				(target as Npc).WantSee.Caster = npc;
			}
			//深度修炼 特殊处理 子功理论提高时间 偶遇bug导致没正常释放的
			if (Job.CMD.def.Param==6 && State == g_emJobToilState.Runing)
			{
				// Only for saves whose LoadVersion is above 0 and at most 0.9439, when loading a
				// running case-6 toil, this applies a -magic.Param1 modifier to
				// DeepPracticeSpeedSpecialCoefficient.
				if (GameWatch.Instance.LoadVersion>0 &&GameWatch.Instance.LoadVersion<=0.9439)
                {
					if(State == g_emJobToilState.Runing)
                    npc.PropertyMgr.ModifierProperty("DeepPracticeSpeedSpecialCoefficient", 0,-magic.Param1);
				}
			}
		}

		public override string ToilAnimation {
			get{
				// Uses the solo sitting animation when there is no target, otherwise the
				// transmission animation.
				if (target == null) {
					return "dazuo";
				}
				return "chuangong1";
			}
		}
		protected override void OnEnterToil (KStateQUnit unit)
		{
			GException.G_Assert (Job.CMD.WorkParam3 != null);
			magic = PracticeMgr.Instance.GetMagicDef ((string)Job.CMD.WorkParam3);
			GException.G_Assert (magic != null);
			// Both flags are removed in OnLeaveToil; LostEye is added with 2 and taken away with
			// the same 2.
			npc.AddSpecialFlag (g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE);
			npc.AddSpecialFlag (g_emNpcSpecailFlag.LostEye, 2);
			npc.PropertyMgr.Practice.SetBehavourKind (g_emPracticeBehaviourKind.Practice);
			// Case 0 raises LingAbsorbSpeed by Param1, and OnLeaveToil subtracts the same amount.
			// Case 6 stores the command's age budget in param and forces LingAbsorbSpeed to 1.
			switch (Job.CMD.def.Param) {
			case 0:
				npc.PropertyMgr.ModifierProperty ("LingAbsorbSpeed", 0, magic.Param1);
				break;
			case 6:
				param = (Job.CMD as CommandAbsorbLing).age;
				npc.AddSpecialFlag (g_emNpcSpecailFlag.FLAG_NONEED);
				npc.PropertyMgr.Practice.SetBehavourKind (g_emPracticeBehaviourKind.Practice);
				npc.PropertyMgr.SetPropertyOverwrite ("LingAbsorbSpeed", 1);
				npc.AddSpecialFlag (g_emNpcSpecailFlag.FLAG_NOMOOD);
				npc.view.SetSpeed (5);
				break;
			}
			//限制使用层数 功力 寿命
			if (npc.LingV < magic.CostLing || npc.MaxAge - npc.Age < magic.CostAge
				|| npc.PropertyMgr.Practice.StageValue < magic.CostGong) {
				m_bDid = false;
				unit.IsFinished = true;
				return;
			}

			// Costs are paid from ling, maximum age and practice stage value, in that order.
			npc.AddLing (-magic.CostLing);
			npc.PropertyMgr.AddMaxAge (-magic.CostAge);
			npc.PropertyMgr.Practice.AddPractice (-magic.CostGong);

			npc.PropertyMgr.Practice.AddPenalty (magic.Penalty);
			// Each cast adds the magic's score values to the school totals.
			SchoolMgr.Instance.BaseScore += magic.ScoreBase;
			SchoolMgr.Instance.BadScore += magic.ScoreBad;
			SchoolMgr.Instance.GoodScore += magic.ScoreGood;

			if (target != null && target.ThingType == g_emThingType.Npc) {
				npc.view.Face2Pos (target.ViewPos, false);
				// The magicing flag is skipped when the caster targets itself, matching the check
				// in OnLeaveToil.
				if (target != (Thing)npc) (target as Npc).AddSpecialFlag (g_emNpcSpecailFlag.FLAG_MAGICING);
				PracticeMgr.Instance.AddMagicMood (magic, target as Npc, npc);
				(target as Npc).WantSee = Job.CMD as CommandCanSeeBase;
				(target as Npc).WantSee.Caster = npc;
			}
			if (magic != null && !string.IsNullOrEmpty (magic.Ani)) {
				npc.PlayAnimation (magic.Ani);
			}
			if (magic != null)
				//触发成就-释放特定法术
				EventMgr.Instance.EventTrigger (g_emEvent.MagicCast, npc, magic.Name);
		}

		protected override void OnStepToil (float dt, KStateQUnit unit)
		{
			// isfinish ends the toil outright. finishAfterGainLimit also ends it once the caster's
			// ling is full; that stays true only for cases 0, 1 and 2.
			bool isfinish = false;
			bool finishAfterGainLimit = true;
			switch (Job.CMD.def.Param) {
			case 0:
				break;
			case 1: //吸取寿命
				Npc nt = target as Npc;
				if (nt == null || !nt.IsValid || nt.IsDeath) {
					isfinish = true;
				} else {
					nt.FightBody.SetLastHit (npc);
					nt.PropertyMgr.AddMaxAge (-1 * dt);
					GameWatch.Instance.Achievement.AddCount (g_emAchievementCountKind.RobAge_Count, dt);
					// Example: LingAbsorbSpeed 1, target Physique 2 and dt 0.5 gives 1*2*50*0.5 =
					// 50 ling. The target loses dt of maximum age for the same step.
					npc.AddLing (npc.GetProperty ("LingAbsorbSpeed") * nt.PropertyMgr.Physique * 50 * dt);
					npc.PropertyMgr.Practice.AddPenalty (magic.Param1 * dt);
				}
				break;
			case 2://吸收残魂
				nt = target as Npc;
				if (nt == null || !nt.IsValid) {
					isfinish = true;
				} else {
					// Progress is keeptime over Param1 seconds. When it completes, the caster
					// gains 5000 + 1000 * LogicStage ling (stage 3 gives 8000), and the soul is
					// removed, leaving dust.
					SetProgress (unit.keeptime / magic.Param1);
					if (unit.keeptime >= magic.Param1) {
						npc.AddLing (5000 + 1000 * (nt.PropertyMgr.Practice != null ? nt.PropertyMgr.Practice.LogicStage : 0));
						ThingMgr.Instance.AddDust (nt.Key);
						ThingMgr.Instance.RemoveThing (nt);
						isfinish = true;
					}
				}
				break;
			case 3://吸取灵气 龙族抢夺
				finishAfterGainLimit = false;
				if (target == null || !target.IsValid) {
					isfinish = true;
				} else {
					// The rate per second is 1% of the target's ling plus 1% of the caster's
					// MaxLing. Example: 1000 and 500 give 15/s. The transfer stops once the target
					// is at or below 1. Cases 3 and 4 are identical.
					param =target.LingV * 0.01f + npc.MaxLing * 0.01f;
					target.AddLing(-param*dt);
					npc.AddLing(param*dt);
					if(target.LingV<=1)
					{
						isfinish= true;
					}
				}
				break;
			case 4://吸取灵气 枯木逢春
				finishAfterGainLimit = false;
				if (target == null || !target.IsValid) {
					isfinish = true;
				} else {
					param =target.LingV * 0.01f + npc.MaxLing * 0.01f;
					target.AddLing(-param*dt);
					npc.AddLing(param*dt);
					if(target.LingV<=1)
					{
						isfinish= true;
					}
				}
				break;
			case 5://枯木逢春
				PlantThing pt = target as PlantThing;
				finishAfterGainLimit = false;
				SetProgress (unit.keeptime / magic.Param1);
				if (unit.keeptime >= magic.Param1) {
					// Clamping the rate to at least 1 keeps the square from shrinking the divisor.
					// The growth factor is 1 + Param2 / rate²; Param2 4 with rate 2 gives 2,
					// applied with Param3.
					int rate=Mathf.Max(1,pt.Rate);//防止求平方后变小
					 pt.SetGrowEffectAddP ( 1+magic.Param2 / (rate * rate), magic.Param3);
					isfinish = true;
				}
				break;
			case 6://深度修炼
				if (npc.Needs.GetNeedValue (g_emNeedType.Practice) <= 0) {
					isfinish = true;
				} else {
					npc.view.SetSpeed (5);
					finishAfterGainLimit = false;
					// The NPC ages by Param2 per second while param drops by the same amount, so
					// the total extra age equals the starting budget unless the practice need or
					// Age <= 1 ends it first.
					param -= magic.Param2 * dt;
					npc.PropertyMgr.AddAge(magic.Param2*dt);
					//修行
					npc.PropertyMgr.Practice.DoPractice (dt * magic.Param1);
					npc.PropertyMgr.Practice.AddTreeExp (dt * 1 * magic.Param1);
					GameWatch.Instance.Achievement.AddCount (g_emAchievementCountKind.ClosedDoor_Count, magic.Param2 * dt);
					// The practice need drains by practice cost × Param3 ×
					// DeepPracticeSpeedSpecialCoefficient each second; reaching zero ends the toil
					// on the next step.
					npc.Needs.AddNeedValue (g_emNeedType.Practice, -npc.PropertyMgr.Practice.GetPracticeCost () * magic.Param3 * npc.GetProperty("DeepPracticeSpeedSpecialCoefficient") * dt);

					if (param <= 0 || npc.Age<=1) {
						isfinish = true;
					}
				}
				break;
			case 7://法偶幻化
				finishAfterGainLimit = false;
				SetProgress (unit.keeptime / magic.Param1);
				if (unit.keeptime >= magic.Param1) {
					// The flag value is the ID of a puppet already bound to this NPC. That puppet
					// is killed before the new one is made from the target item, leaving one
					// binding.
					int id=npc.CheckSpecialFlag (g_emNpcSpecailFlag.NpcBindPuppet);

					if (id>0) {
						Npc exnpc=ThingMgr.Instance.FindThingByID(id) as Npc;
						if(exnpc!=null)
						{
							exnpc.PropertyMgr.BodyData.Kill(TFMgr.Get("被替换"),false);
						}
					}
					EffectPool.Instance.GetEffect (49, target.Pos, 5);
					Npc pup = ThingMgr.Instance.AddPuppet (0, target.Key, target as ItemThing);
					if (pup != null ) {
						pup.JobEngine.BeginJobImmediately (JobMgr.Instance.CreateJob ("JobIdle", null, 20f,
							                   "Bodybuilding", TFMgr.Get("激活中")));
						// The binding is stored both ways: the caster holds the puppet ID and the
						// puppet holds the caster ID.
						npc.SetSpecialFlag (g_emNpcSpecailFlag.NpcBindPuppet,pup.ID);
						pup.SetSpecialFlag(g_emNpcSpecailFlag.PuppetBindNpc,npc.ID);
						pup.Author=npc.GetName();
					}
					isfinish = true;
				}
				break;
			case 8://注灵 火
				finishAfterGainLimit = false;
				SetProgress (unit.keeptime / magic.Param1);
				if (unit.keeptime >= magic.Param1) {
					// WorkParam2 is the ID of the item that gets consumed. If it is gone, break
					// leaves the switch with isfinish set, so the common finish check below still
					// runs.
					ItemThing thingweapon =  ThingMgr.Instance.FindThingByID ((int)Job.CMD.WorkParam2) as ItemThing;
					if (thingweapon == null) {
						isfinish = true;
						break;
					}
					thingweapon.Lock.UnLockAllByOwner (Job.CMD);
                    float env=0;
                    if (npc.AtRoom != null && npc.AtRoom.FengShui >= g_emFengshuiRank.Normal)
                    {
                        // Rooms at Normal feng shui or better add (rank value − 3) × 0.01.
                        // Example: a rank value of 5 gives 0.02; worse rooms give 0.
                        env = ((int)npc.AtRoom.FengShui - 3) * 0.01f;
                    }
                    bool rs = (target as ItemThing).SoulCrystalYouPowerUp(env);
					FlyLineRender.Fly (thingweapon.Pos, target.Pos, 0.2f, (p) => {
						// The success or failure effect is chosen by the power-up result and
						// spawns when the flying line arrives.
						EffectPool.Instance.GetEffect (rs ? 10005 : 10006, target.Pos, 5);
					});
					thingweapon.SubCount (1);
					isfinish = true;
				}
				break;
			case 9://注灵 水
				finishAfterGainLimit = false;
				SetProgress (unit.keeptime / magic.Param1);
				if (unit.keeptime >= magic.Param1) {
					ItemThing thingweapon =  ThingMgr.Instance.FindThingByID ((int)Job.CMD.WorkParam2) as ItemThing;
					if (thingweapon == null) {
						isfinish = true;
						break;
					}
					// Same flow as case 8, but powering up the ling attribute instead.
					thingweapon.Lock.UnLockAllByOwner (Job.CMD);
                    float env = 0;
                    if (npc.AtRoom != null && npc.AtRoom.FengShui >= g_emFengshuiRank.Normal)
                    {
                        env = ((int)npc.AtRoom.FengShui - 3) * 0.01f;
                    }
                    bool rs = (target as ItemThing).SoulCrystalLingPowerUp(env);
					FlyLineRender.Fly (thingweapon.Pos, target.Pos,0.2f,(p)=>{
						EffectPool.Instance.GetEffect(rs?10005:10006, target.Pos,5);
					});
					thingweapon.SubCount (1);
					isfinish=true;
				}
				break;
			case 10://重生
				finishAfterGainLimit = false;
				SetProgress (unit.keeptime / magic.Param1);
				if (unit.keeptime >= magic.Param1) {
					// Unlike the other timed cases, this one does not set isfinish.
					NpcMgr.Instance.RebornNpc (npc);
				}
				break;
			default:
				GException.G_Assert (false, Job.CMD.def.Name + " " + Job.CMD.def.Param.ToString ());
				break;
			}

			// A natural finish records the toil as done.
			if (isfinish || (finishAfterGainLimit && npc.LingV >= npc.MaxLing)) {
				m_bDid = true;
				unit.IsFinished = true;
			}

		}

		protected override void OnLeaveToil (KStateQUnit unit)
		{
			npc.PropertyMgr.Practice.SetBehavourKind (g_emPracticeBehaviourKind.None);
			switch (Job.CMD.def.Param) {
			case 0:
				// Reverses the case-0 LingAbsorbSpeed modifier added on entry, using the same
				// Param1.
				npc.PropertyMgr.ModifierProperty ("LingAbsorbSpeed", 0, -magic.Param1);
				break;
			case 6:
				npc.SubSpecialFlag (g_emNpcSpecailFlag.FLAG_NONEED);
				npc.PropertyMgr.RemovePropertyOverwrite ("LingAbsorbSpeed");
				npc.PropertyMgr.MoodData.RemoveMoodByGroup("SitCrosslegged");
				npc.PropertyMgr.MoodData.RemoveMoodByGroup("PracticeLing");
				npc.PropertyMgr.MoodData.RemoveMoodByGroup("PracticeElement");
				npc.PropertyMgr.Practice.SetBehavourKind (g_emPracticeBehaviourKind.None);
				npc.SubSpecialFlag (g_emNpcSpecailFlag.FLAG_NOMOOD);
                npc.view.SetSpeed(1);
                // Reports the closed-door time as keeptime / 60.
                GameWatch.Instance.BuryingPoint(BuryingPointType.CloseDoor, unit.keeptime / 60);
                break;
			}
			// Cases 7 and 10 consume their source item on leave. One unit is removed while
			// FreeCount is positive; otherwise the whole thing is removed.
			if (Job.CMD.def.Param == 7 || Job.CMD.def.Param == 10) {
				if ((target as ItemThing).FreeCount > 0) {
					target.SubCount (1);
				} else {
					ThingMgr.Instance.RemoveThing (target);
				}
			}
			npc.SubSpecialFlag (g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE);
			npc.SubSpecialFlag (g_emNpcSpecailFlag.LostEye, 2);
			if (target != null && target.ThingType == g_emThingType.Npc) {
				if (target != (Thing)npc) (target as Npc).SubSpecialFlag (g_emNpcSpecailFlag.FLAG_MAGICING);
				(target as Npc).WantSee.Caster = null;
				(target as Npc).WantSee = null;
			}
			SchoolMgr.Instance.AddSchoolData (g_emSchoolData.Magic, 1);
			m_bDid = true;
			switch (Job.CMD.def.Param) {
			case 2:
				//触发成就-作为法术  吸取残魂累计   
				GameWatch.Instance.Achievement.AddCount (g_emAchievementCountKind.RefiningBody_Count, 1);
				break;
			}
			if (magic != null) {
				// Achievement checks and telemetry happen only for player-owned NPCs that are not
				// visitors.
				if (npc.IsPlayerThing && !npc.IsVistor) {
					GameWatch.Instance.Achievement.CheckAchievement (g_emAchievementCountKind.UseMagic, 0, magic.Name);
					GameWatch.Instance.BuryingPoint (BuryingPointType.Magic, magic.Name);
				}
			}
		}

		public override string GetToilKey ()
		{
			return "absorbgong";
		}

		public override string GetDesc ()
		{
			if (magic != null)
				return magic.Desc;
			return TFMgr.Get ("吸灵");
		}
	}
	[JsonObject(MemberSerialization.OptIn)]
	public class ToilBasePractice : ToilBase
	{
		// 较长的时长，用于体现不同行为进度的差别。
		[JsonProperty]
		private float keeptime;
		[JsonProperty]
		private bool wujian;

		/// <summary>
		/// World time at which to start the building's shared animation; 0 means nothing is
		/// pending.
		/// </summary>
		private float waitplay;

		private string[] anis = new string[]{"lianquan1","lianquan2","lianquan3","lianquan4"};
		public ToilBasePractice()
		{

		}
		public ToilBasePractice (bool free)
		{
			if (!free)
				keeptime = World.RandomRange (0.8f, 1.2f) * (600 / 24);
			else {
				keeptime = World.RandomRange (0.4f, 0.6f) * (600 / 24);
			}
		}

		protected override void OnEnterToil (KStateQUnit unit)
		{
			npc.PropertyMgr.AddModifier ("SysDoBasePractice", 1f, false);
			npc.SetSpecialFlag (g_emNpcSpecailFlag.FLAG_BASEPRACTICE);

			bool good = false;
			if (npc.InBuilding != null) {
				// In a practice building the animation is deferred until the shared start time,
				// clamped to at least 1 so it is nonzero. Any other building counts as good and
				// uses its own work animations.
				if (npc.InBuilding.Helper is BuildingHelperBasePractice) {
					waitplay = Mathf.Max(1,BuildingHelperBasePractice.nextbegin);
				} else {
					good = true;
				}
			}
				
			string ani = string.Empty;
			if (good && !string.IsNullOrEmpty (npc.InBuilding.def.Building.WorkAnimation)) {
				// WorkAnimation is a comma-separated list, and one entry is picked at random.
				var array= npc.InBuilding.def.Building.WorkAnimation.Split (new char[] { ',' });
				ani = array[World.RandomRange(0,array.Length)];
			}
			else
				ani = GetAni ();
			npc.PlayAnimation (ani);
			wujian = false;
			if (ani == "LJwujian") {
				wujian = true;
				npc.view.HandWeapon (true, g_emEquipType.Weapon);
			}
		}

		/// <summary>
		/// Plays the building's shared animation, falling back to a personal one when the sword
		/// dance cannot be done. It then pushes nextbegin to now plus the clip length, so the next
		/// NPC waits for this clip to end.
		/// </summary>
		private void PlayBdAni()
		{
			string ani = GetAni (true);
			ItemThing thing = npc.Equip.GetWeapon ();
			npc.view.HandWeapon (false, g_emEquipType.Weapon);
			if (ani == "LJwujian") {
				wujian = true;
				//手部没损坏
				if (npc.CheckSpecialFlag (g_emNpcSpecailFlag.LostHand) < 2 && thing != null) {
					if (thing.def.Item.Equip.WeaponKind == g_emWeaponKind.Sword
						|| thing.def.Item.Equip.WeaponKind == g_emWeaponKind.Spear
						|| thing.def.Item.Equip.WeaponKind == g_emWeaponKind.Bow)
						npc.view.HandWeapon (true, g_emEquipType.Weapon);
					else {
						npc.PlayAnimation (GetAni ());
						return;
					}
				} else {
					npc.PlayAnimation (GetAni ());
					return;
				}
			}
			BuildingHelperBasePractice.nextbegin = World.Instance.TolSecond + NpcMgr.Instance.AniData.GetAnimationData (ani).length;
			npc.PlayAnimation (ani);
		}

		private string GetAni(bool frombd=false)
		{
			if (!frombd) {
				// There is a 40% chance of the sword dance when the hand is usable and the weapon
				// is a sword, spear or bow; otherwise one of the four fist routines is picked.
				if (World.RandomRate (0.4f) && npc.CheckSpecialFlag (g_emNpcSpecailFlag.LostHand) < 2) {
					var thing = npc.Equip.GetWeapon ();
					if (thing != null && (thing.def.Item.Equip.WeaponKind == g_emWeaponKind.Sword
					    || thing.def.Item.Equip.WeaponKind == g_emWeaponKind.Spear 
					    || thing.def.Item.Equip.WeaponKind == g_emWeaponKind.Bow))
						return "LJwujian";
				}
				return anis [World.RandomRange (0, anis.Length)];
			} else {
				// The first building caller picks the animation and caches it in the static field;
				// later callers reuse it, so every NPC in such a building shares one routine.
				if (string.IsNullOrEmpty (BuildingHelperBasePractice.ani)) {
					BuildingHelperBasePractice.ani = GetAni ();
					BuildingHelperBasePractice.nextbegin = World.Instance.TolSecond + NpcMgr.Instance.AniData.GetAnimationData (BuildingHelperBasePractice.ani).length;
					return BuildingHelperBasePractice.ani;
				} else {
					return BuildingHelperBasePractice.ani;
				}
			}

		}

		protected override void OnStepToil (float dt, KStateQUnit unit)
		{
			// Once the deferred start time passes, the shared animation plays a single time and
			// the wait is cleared.
			if (waitplay != 0) {
				if (World.Instance.TolSecond >= waitplay) {
					PlayBdAni ();
					waitplay = 0;
				}
			}
			SetProgress (unit.keeptime / keeptime);
			// The rate is 0.4 × Potential² × coefficient. Example: potential 2 and coefficient 1
			// give 1.6 per second, which is then scaled by the building's or terrain's
			// effectiveness.
			float f = 0.4f * npc.PropertyMgr.Practice.Potential * npc.PropertyMgr.Practice.Potential * npc.GetProperty("BasepracticeSpeedCoefficient") ;
			if (npc.InBuilding != null)
				f *= npc.InBuilding.def.Building.BasePracticeEffectiveness;
			else {
				TerrainDef terrainDef = npc.map.Terrain.GetTerrain (npc.Key);
				f *= terrainDef.BasePracticeEffectiveness;
			}
			npc.PropertyMgr.Practice.AddZhuJi (f * dt);
			if (unit.keeptime >= keeptime) {
				unit.IsFinished = true;
				m_bDid = true;
			}
		}

		protected override void OnLeaveToil (KStateQUnit unit)
		{
			// Removes the modifier added in OnEnterToil.
			npc.PropertyMgr.RemoveModifier ("SysDoBasePractice");
			if (wujian) {
				npc.view.HandWeapon (false, g_emEquipType.Weapon);
			}
		}

		public override string GetToilKey ()
		{
			return "basepractice";
		}

		public override string GetDesc ()
		{
			return string.Format(TFMgr.Get("练功"));
		}
	}



}
