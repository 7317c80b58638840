/*
 * When the NPC carries an IamDemon command, picks one demon job at random from a list chosen by
 * the command's level and binds it to that command. For player NPCs it also posts a demon tip.
 * Level 0 gives no job.
 */
using System;
using System.Collections.Generic;

namespace XiaWorld
{
	public class BehaviourIamDemon : BehaviourBase
	{
		/// <summary>
		/// Candidate jobs per level. Each level adds one job to the pool, from two at level 1 to
		/// four at level 3, and JobDemonBlank is in every list.
		/// </summary>
		private static Dictionary<int, List<string>> DemonJobs = new Dictionary<int, List<string>>
		{
			{
				1,
				new List<string>
				{
					"JobDemonClaustrophobia",
					"JobDemonBlank"
				}
			},
			{
				2,
				new List<string>
				{
					"JobDemonLoseSoul",
					"JobDemonClaustrophobia",
					"JobDemonBlank"
				}
			},
			{
				3,
				new List<string>
				{
					"JobDemonLoseSoul",
					"JobDemonClaustrophobia",
					"JobDemonWail",
					"JobDemonBlank"
				}
			}
		};

		public BehaviourIamDemon(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase result;
            JobBase jobBase = null;
            Command command = CommandMgr.Instance.FindCommandAtThing("IamDemon", npc, npc);
            if (command == null)
            {
                result = jobBase;
            }
            else
            {
                // WorkParam0 holds the level, and nonzero values are looked up directly in
                // DemonJobs, so it must be 0, 1, 2 or 3.
                int num = (int)command.WorkParam0;
                if (num == 0)
                {
                    result = null;
                }
                else
                {
                    List<string> list = BehaviourIamDemon.DemonJobs[num];
                    if (list.Count == 0)
                    {
                        result = null;
                    }
                    else
                    {
                        jobBase = JobMgr.Instance.CreateJob(list[World.RandomRange(0, list.Count)], command, new object[0]);
                        if (npc.IsPlayerThing)
                        {
                            // The global UseOldMessage switch picks the message path: the old one
                            // adds HM_DemonTips, the new one adds message 33 naming the NPC.
                            if (MessageMgr.UseOldMessage)
                            {
                                MsgMgr.Instance.AddMsg(MsgMgr.MsgKey.HM_DemonTips, npc, null, 0, true, false);
                            } 
                            else
                            {
                                MessageMgr.Instance.AddMessage(33, new List<Thing>
                                {
                                    npc
                                }, null, -1, 0, 0);
                            }
                        }
                        result = jobBase;
                    }
                }
            }
			return result;
		}
	}
}
