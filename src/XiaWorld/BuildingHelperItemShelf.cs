/*
 * Displays the first item in the shelf's bag through the building's view and hides the item
 * itself. The first step after loading shows the item and moves aside any loose item lying on the
 * shelf's grid. A BagUpdate handler, registered on placement and removed on pickup, keeps one item
 * displayed: when the bag holds more than one, the first is made visible and dropped out of the
 * bag, and whatever is then first is shown.
 */
using XiaWorld;

namespace XiaWorld
{
    public class BuildingHelperItemShelf : BuildingHelperBase
    {
        /// <summary>
        /// One-shot flag for the initial display in OnStep.
        /// </summary>
        private bool update;
        /// <summary>
        /// Re-entrancy guard. A BagUpdate raised for this building while the handler is running is
        /// ignored.
        /// </summary>
        private bool doing;
        public override void OnStep(float dt)
        {
            if (update || WorldMgr.Instance.IsLoading) return;
            update = true;
            if (building.Bag.m_lisItems.Count > 0)
            {
                var it = building.Bag.m_lisItems[0];
                if (it != null)
                {
                    // A loose item on the shelf's own grid is picked up and re-dropped through the
                    // map before the bag item is placed there.
                    var ti = it.map.Things.GetThingAtGrid(building.Key, g_emThingType.Item) as ItemThing;
                    if (ti != null)
                    {
                        ti.PickUp();
                        building.world.map.DropItem(ti, building.Key, true, true, true, false, 0, false);
                    }
                    it.SetPostion(building.Key,true,true, false);
                    it.SetHide(true);
                    building.View.SendViewMessage("SetItem", it);
                    it.View.gameObject.SetActive(false);
                }
            }
        }

        public override void OnPutDown()
        {
            EventMgr.Instance.RegisterEvent(g_emEvent.BagUpdate, OnBagUpdate);
        }

        private void OnBagUpdate(Thing t, object[] objs)
        {
            if (t != building || doing) return;
            ItemThing nit = null;
            doing = true;
            // The old display item's view is re-enabled and its sprite offset is reset before it
            // is dropped, undoing what the display step did to it.
            if (building.Bag.m_lisItems.Count > 1)
            {
                var t1 = building.Bag.m_lisItems[0];
                if (t1.View!=null)
                {
                    t1.View.gameObject.SetActive(true);
                    t1.View.MainSpr.transform.localPosition = UnityEngine.Vector3.zero;
                }
                t1.PickUp();
                t1.SetHide(false);
                building.Bag.DropItem(t1, 0);
            }
            if (building.Bag.m_lisItems.Count>0)
            {
                nit = building.Bag.m_lisItems[0];
            }
            if (nit!=null)
            {
                nit.SetPostion(building.Key,true,true, true);
                nit.SetHide(true);
                building.View.SendViewMessage("SetItem", nit);
                nit.View.gameObject.SetActive(false);
            }
            doing = false;
        }

        /// <summary>
        /// Restores visibility of the displayed item before the shelf leaves, then stops listening
        /// for bag updates.
        /// </summary>
        public override void OnPickUp()
        {
            if (building.Bag.m_lisItems.Count>0)
            {
                var it = building.Bag.m_lisItems[0];
                if (it.View!=null)
                {
                    it.View.gameObject.SetActive(true);
                }
                it.PickUp();
                it.SetHide(false);
            }
            EventMgr.Instance.RemoveEvent(g_emEvent.BagUpdate, OnBagUpdate);
        }
    }
}
