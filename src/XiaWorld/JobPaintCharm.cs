using System.Collections.Generic;

namespace XiaWorld
{
    /// <summary>
    /// Paints the ordered charm (CommandPaintCharm): to the spell paper, a while of painting there,
    /// then one sheet is used up and the charm, made when the order was given and kept in the
    /// painter's bag, is laid down where they stand.
    /// </summary>
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobPaintCharm : JobBase
    {
        protected override List<ToilBase> GetToilList()
        {
            var paper = ThingMgr.Instance.FindThingByID((CMD as CommandPaintCharm).ItemId) as ItemThing;
            return new List<ToilBase>
            {
                ToilGoto.GotoGrid(paper.Key, g_emPathEndMode.Touch),
                new ToilDo("_OnPainted", 5f, TFMgr.Get("画符"), "assemble"),
            };
        }

        static void _OnPainted(ToilDo toil, bool did)
        {
            var job = toil.Job as JobPaintCharm;
            var cmd = job.CMD as CommandPaintCharm;
            if (!did || cmd == null)
            {
                return;
            }
            var paper = ThingMgr.Instance.FindThingByID(cmd.ItemId) as ItemThing;
            var charm = ThingMgr.Instance.FindThingByID(cmd.CharmItemId) as ItemThing;
            if (paper == null || charm == null)
            {
                return;
            }
            paper.Lock.UnLockAllByOwner(cmd);
            ThingMgr.Instance.RemoveThing(paper.Split(1));
            job.Worker.Bag.RemoveItem(charm);
            job.Worker.map.DropItem(charm, job.Worker.Key);
            cmd.FinishCommand(false, false);
        }
    }
}
