/*
 * A configurable action offered on an owner thing, which can be an NPC or a building. Its limits
 * are a maximum number of doers, an expiry time in Keep, an optional bound command, a bound NPC
 * and a required rank. The maximum is also set as the lock's total count. DidNpcs records NPCs
 * reported through NpcDid. It feeds both the once-per-NPC rule in CouldBeFind and the count limit
 * in CheckRemoveAble.
 */
using System;
using System.Collections.Generic;
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class CommandSimpleAction: Command
	{
		[JsonProperty]
		public float Dt;
		[JsonProperty]
		public string Ani;
		[JsonProperty]
		public string Dec;
        [JsonProperty]
		public string Flag;
		[JsonProperty]
		//最大服务数量，作业数量
		public int MaxDid;
		[JsonProperty]
		//完成时间,-1则无
		public float Keep;//完成时间
		[JsonProperty]
		//绑定一个command，如果bind的command被删除，则此作业可移除
		public int bingcmd;
		//建筑服务的参数,调戏参数
		[JsonProperty]
		public ExParam P1;
		[JsonProperty]
		public ExParam P2;
		[JsonProperty]
		//工作如果是工作作业，需要设置工作台
		public bool WorkSpace;

		[JsonProperty]
		private List<int> DidNpcs = new List<int>();
		[JsonProperty]
		//只属于这个NPC
		public int BindNpc= 0;
		[JsonProperty]
		//身份要求
		public g_emNpcRank Rank = g_emNpcRank.Normal;
		[JsonProperty]
		//每个人可以干多次
		public bool NotOnce = false;

		public CommandSimpleAction()
        {
        }
		protected override void OnInit(params object[] objs)
		{
			if (objs.Length > 0)
			{
				this.MaxDid = (int)objs[0];
				if (this.MaxDid > 0)
				{
					this.m_cLock.ChangeTotalCount(this.MaxDid, true); //最大数量
				}
			}
		}
		protected override bool CheckRemoveAble()
		{
			// Examples: with MaxDid 3 the command goes once three IDs are in DidNpcs, and with
			// Keep 500 it goes when TolSecond reaches 500. A Keep of 0 or less never expires.
			if( (this.Keep > 0f && World.Instance.TolSecond >= this.Keep) || 
				(this.MaxDid > 0 && this.DidNpcs.Count >= this.MaxDid) ) //大于时间，大于数量
			{
				return true;
			}

			if (this.bingcmd > 0)
			{
				// A bound command that is missing, invalid, finished or no longer locked makes
				// this one removable.
				var mcmd = CommandMgr.Instance.FindCommandByID(this.bingcmd);
				if (mcmd == null || !mcmd.IsValid() || mcmd.m_bFinished || !mcmd.IsLocked )
					return true;
			}
			return false;
		}
		protected override bool CouldBeFind(Npc npc)
		{
			bool b = base.CouldBeFind(npc);
			if (!b)
				return false;
			if (this.BindNpc > 0 && npc.ID != BindNpc)
				return false;
			if( npc == this.OwnerThing ) //自己不能做自己的作业
				return false;
			if( DidNpcs.Contains(npc.ID) ) //已经做过了
				return false;
			// Any lock on the owner thing blocks new takers.
			if (!OwnerThing.AtG || OwnerThing.Lock.LockCount > 0 ) //目标存在，没被锁定
				return false;
			// Rank Normal means no rank requirement.
			if (this.Rank != g_emNpcRank.Normal && npc.Rank != this.Rank) //身份
				return false;
			if (OwnerThing.ThingType == g_emThingType.Npc) //NPC状态
			{
				var otherNpc = OwnerThing as Npc;
				if (!otherNpc.CanDoAction || otherNpc.IsFlying)
					return false;
			}
			// Sacrificial actions reject workers that already carry the sacrificial flag, and they
			// treat the owner as a building with a usable workspace.
			if (Flag == "Sacrificial" )
			{
				if (npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_SACRIFICIAL))
					return false;
				if ((OwnerThing as BuildingThing).CheckWorkSpace(true) == -1)
					return false;
			}

			if (this.WorkSpace) //需要工作台
			{
				var building = OwnerThing as BuildingThing;
				GException.G_Assert(building != null);
				if (building.CheckWorkSpace(true) == -1)
					return false;
			}
			// Non-building owners need a touch path, and buildings need a walkable touch grid.
			if( OwnerThing.ThingType != g_emThingType.Building ) //目标可触摸
            {
				int haspath = npc.world.map.CheckPath(npc, this.OwnerThing.Key, g_emPathEndMode.Touch);
				if (haspath <= 0)
					return false;
			}
            else  //建筑检测路径
            {
				int td = (OwnerThing as BuildingThing).GetWalkAbleTouchGrid(npc.Key, false, true);
				if (td <= 0)
					return false;
			}
			return true;
		}
        public void NpcDid(Npc npc)
        {
				// With NotOnce the ID is not recorded, so the same NPC may repeat and never adds
				// to the MaxDid count.
				if (!NotOnce)
					DidNpcs.Add(npc.ID);
			
        }
    }
}
