/*
 * Base class for commands that NPCs can witness. Seers holds the saved IDs of NPCs that have seen
 * the command, and AddSeer calls the OnSee hook once per NPC.
 */
using System;
using System.Collections.Generic;
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class CommandCanSeeBase: Command
	{
		[JsonProperty]
		public List<int> Seers = new List<int>();
		public Npc Caster;
		public CommandCanSeeBase()
        {
        }
		protected virtual void OnSee(Npc npc)
        {

        }
		public bool CheckSee(Npc npc)
		{
			return Seers.Contains(npc.ID);
		}
		public void AddSeer(Npc npc)
		{
			// The duplicate check makes OnSee run at most once for each NPC ID.
			if (Seers.Contains(npc.ID))
				return;
			Seers.Add(npc.ID);
			OnSee(npc);
		}
	}
}
