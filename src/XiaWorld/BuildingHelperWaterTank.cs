/*
 * Keeps a water tank filled toward 180 water items by posting CarryWater work in units of 60, and
 * picks the tank's sprite from the fill level. The BagUpdate handler is registered on placement,
 * runs the fill check when the bag of this building changes, and is removed on pickup after the
 * bag is emptied. Drawing and loading only refresh the sprite.
 */
using UnityEngine;
using XiaWorld;

namespace XiaWorld
{
    public class BuildingHelperWaterTank : BuildingHelperBase
    {
        public override void OnPutDown()
        {
            EventMgr.Instance.RegisterEvent(g_emEvent.BagUpdate, OnBagUpdate);
            // Registration happens even during loading. Only the immediate fill check is skipped,
            // and loading is covered by OnAfterLoad refreshing the sprite.
            if (WorldMgr.Instance.IsLoading) return;
            OnBagUpdate(building, null);
        }

        public override void OnDraw(bool f)
        {
            UpdateTex();
        }

        public override void OnPickUp()
        {
            // The bag is emptied before unsubscribing, so the handler can still see this change.
            building.Bag.DelAll();
            EventMgr.Instance.RemoveEvent(g_emEvent.BagUpdate, OnBagUpdate);
        }

        public override void OnAfterLoad(XiaWorld.SaveLoad.SL_Building data)
        {
            UpdateTex();
        }

        void UpdateTex()
        {
            if (building.View == null) return;
            int count = building.Bag.GetItemCount("Item_Water", Year: 0,CheckResever:false);
            // An empty tank uses the base texture, a tank with 180 or more items uses the "c"
            // variant, and anything in between uses the "b" variant. Both variants replace the
            // last character of the texture path, so the path must not be empty.
            if (count == 0)
            {
                building.View.ChangeSpr(building.def.GetTexPath(), true);
            }
            else
            {
                if (count >= 60 * 3)
                {
                    var p = building.def.GetTexPath();
                    p = p.Substring(0, p.Length - 1) + "c";
                    building.View.ChangeSpr(p, true);
                }
                else
                {
                    var p = building.def.GetTexPath();
                    p = p.Substring(0, p.Length - 1) + "b";
                    building.View.ChangeSpr(p, true);
                }
            }
        }

        private void OnBagUpdate(Thing t, object[] objs)
        {
            if (WorldMgr.Instance.IsLoading || t != building) return;
            if (!building.IsValid)
            {
                return;
            }
            if (building.BuildingState!= g_emBuildingState.Working)
            {
                return;
            }
            int count = building.Bag.GetItemCount("Item_Water", Year: 0,CheckResever:false);
            UpdateTex();
            
            // Free space is rounded down to whole batches of 60. For example, 50 items leave 130
            // free, so c=2. If the existing command has TotalCount 3 and DidCount 2, one batch
            // remains, so AddCount(1) raises it to two. With 130 items, only 50 are free and no
            // command is touched. A pending count is only ever increased here, never lowered.
            int max = 60 * 3 - count;
            if (max >= 60.0f)
            {
                int c = Mathf.FloorToInt(max / 60.0f);
                CommandCarryWater cmd = building.AddCommandIfNotExist("CarryWater", c) as CommandCarryWater;
                int extracount = cmd.TotalCount - cmd.DidCount;
                if (extracount < c)
                {
                    cmd.AddCount(c - extracount);
                }
            }
        }
    }
}
