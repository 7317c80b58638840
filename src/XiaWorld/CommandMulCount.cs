/*
 * Base for commands that cover a number of units, tracking TotalCount, DidCount and the units
 * locked through m_cLock. Example: TotalCount 10 with 3 locked and 4 done gives NeedCount 7 and
 * FreeCount 3.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	public abstract class CommandMulCount : Command
	{
		protected CommandMulCount()
		{
		}
		public int NeedCount
		{
			get
			{
				return this.TotalCount - this.m_cLock.LockCount;
			}
		}
		public int FreeCount
		{
			get
			{
				return this.TotalCount - this.m_cLock.LockCount - this.DidCount;
			}
		}
		[JsonProperty]
		public int DidCount { get; protected set; }
		[JsonProperty]
		public int TotalCount { get; protected set; }
		protected override void OnInit(params object[] objs)
		{
			bool flag = objs.Length > 0;
			if (flag)
			{
				this.TotalCount = (int)objs[0];
			}
			// A missing or zero count takes the owner's Lock.FreeCount, and m_cLock is sized to
			// the final total.
			bool flag2 = this.TotalCount == 0;
			if (flag2)
			{
				this.TotalCount = this.OwnerThing.Lock.FreeCount;
			}
			this.m_cLock = new LockTool(this.TotalCount, this);
		}
		protected override bool CheckRemoveAble()
		{
			return this.DidCount >= this.TotalCount && !this.OnlyWorkOn;
		}
		/// <summary>
		/// Adds finished units; once DidCount reaches TotalCount and OnlyWorkOn is not set, the
		/// command finishes itself and true is returned.
		/// </summary>
		public bool FinishCount(int count)
		{
			this.DidCount += count;
			bool flag = this.DidCount >= this.TotalCount && !this.OnlyWorkOn;
			bool result;
			if (flag)
			{
				this.FinishCommand(false, false);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
