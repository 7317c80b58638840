/*
 * Replays a press of a thing UI command button. It keeps the target thing and area (either may be
 * absent), a select-sort key, the button's position in that sort's command list, and whether the
 * fight command table is used. Do picks the list from sThingUICommands or sThingUIFightCommands
 * and calls Act on the indexed button. The stored index only selects the same button while that
 * list keeps the order it had at recording time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using XiaWorld;

namespace XiaWorld
{
    public class ReplayCommandThingBnt : ReplayData
    {
        private Thing thing;
        private AreaBase area;
        private int index;
        private g_emSelectThingSort thingsort;
        private bool fightbnt;

        public ReplayCommandThingBnt()
        {
        }

        public ReplayCommandThingBnt(Thing t, AreaBase a, g_emSelectThingSort sort, int i, bool _fightbnt = false) : base(g_emReplayDataType.ThingBnt)
        {
            thing = t;
            area = a;
            thingsort = sort;
            index = i;
            fightbnt = _fightbnt;
        }

        /// <summary>
        /// A missing sort key, an index outside the list or an exception inside Act is logged with
        /// KLog.Err, and replay carries on.
        /// </summary>
        public override void Do()
        {
            try
            {
                if (fightbnt == false)
                {
                    List<ThingUIActionBntBase> btns = ThingUICommandDefine.sThingUICommands[thingsort];
                    btns[index].Act(thing, area);
                }
                else
                {
                   
                    List<ThingUIActionBntBase> btns = ThingUICommandDefine.sThingUIFightCommands[thingsort];
                    btns[index].Act(thing, area);
                }
            }
            catch(Exception e)
            {
                KLog.Err(e.ToString());
            }
        }

        /// <summary>
        /// The value -1 marks an absent thing or area, which then stays null; any other value is
        /// looked up at read time.
        /// </summary>
        protected override void OnRead(BinaryReader br)
        {
            int id = br.ReadInt32();
            int id2 = br.ReadInt32();
            thingsort = (g_emSelectThingSort)br.ReadInt32();
            index = br.ReadInt32();
            fightbnt = br.ReadBoolean();
            if(id != -1)
                thing = ThingMgr.Instance.FindThingByID(id);
            if(id2 != -1)
                area = AreaMgr.Instance.FindAreaByID(id2);
        }

        /// <summary>
        /// Writes -1 in place of an absent thing or area, then the sort, the index and the flag, in
        /// the order OnRead expects.
        /// </summary>
        protected override void OnWrite(BinaryWriter bw)
        {
            if(thing != null)
                bw.Write(thing.ID);
            else
                bw.Write(-1);
            if(area!=null)
                bw.Write(area.ID);
            else
                bw.Write(-1);
            bw.Write((int)thingsort);
            bw.Write(index);
            bw.Write(fightbnt);
        }
    }
}
