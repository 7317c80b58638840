/*
 * Drops random or fixed items onto random map cells and reports them in a message. Without
 * sParam2, sParam1 gives an item label plus an optional fixed or random piece count, and each
 * piece is rolled by ItemRandomMachine with fParam1 and fParam2 passed as bounds. With sParam2,
 * one of its pipe-separated ids is created in a quantity from fParam1 to fParam2, split into
 * stacks no larger than MaxStack. Either the single thing or the list is filled, never both, and
 * Drop places each item.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld.EventDriver
{
    public class EventItemDrop : EventBase
    {
        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            ItemThing thing = null;
            List<Thing> lstItems = null;
            if (string.IsNullOrEmpty(data.sParam2))
            {
                // The format is Label, Label|n or Label|min|max. Enum.Parse throws on a name that
                // is not a label.
                string[] aryLable = data.sParam1.Split('|');
                g_emItemLable lable = (g_emItemLable) System.Enum.Parse(typeof(g_emItemLable), aryLable[0]);
                int count = aryLable.Length;
                int mi = 1;
                if (count > 2)
                {
                    mi = World.RandomRange(System.Convert.ToInt32(aryLable[1]), System.Convert.ToInt32(aryLable[2]));
                }
                else if (count > 1)
                {
                    mi = System.Convert.ToInt32(aryLable[1]);
                }

                // Exactly one piece goes into the single thing. Any other count fills the list
                // instead.
                if (mi == 1)
                {
                    thing = ItemRandomMachine.RandomItem(lable, (int) data.fParam1, (int) data.fParam2,
                        World.RandomRange(0, 1f));
                }
                else
                {
                    lstItems = new List<Thing>();
                    for (int i = 0; i < mi; i++)
                    {
                        lstItems.Add(ItemRandomMachine.RandomItem(lable, (int) data.fParam1, (int) data.fParam2,
                            World.RandomRange(0, 1f)));
                    }
                }
            }
            else
            {
                string[] ary = data.sParam2.Split('|');
                string id = ary[World.RandomRange(0, ary.Length)];
                // Both bounds are raised to at least 1, so zero or negative settings still drop
                // one item.
                int imin = (int)Mathf.Max(1f, data.fParam1);
                int imax = (int)Mathf.Max(1f, data.fParam2) + 1;//包含
                int count = World.RandomRange(imin, imax);
                ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, id);
                // Counts above MaxStack are split into full stacks plus a remainder. For example,
                // 25 with a MaxStack of 10 gives stacks of 10, 10 and 5.
                if (count <= def.MaxStack)
                {
                    thing = ItemRandomMachine.RandomItem(id, null, 0, 12, -1f, count);
                }
                else
                {
                    lstItems = new List<Thing>();
                    while (count > 0)
                    {
                        int i = Mathf.Min(def.MaxStack, count);
                        lstItems.Add(ItemRandomMachine.RandomItem(id, null, 0, 12, -1f, i));
                        count -= i;
                    }
                }
            }

            // The event fails only when neither holder was filled.
            if (thing == null && lstItems==null)
            {
                return false;
            }

            if (thing != null)
            {
                Drop(thing);
            }

            if (lstItems != null)
            {
                for (int i = lstItems.Count - 1; i >= 0; i--)
                {
                    Drop(lstItems[i] as ItemThing);
                }
            }

            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.AddMsg(g_emMsgType.EScriptPopUpItem, thing,null, 0,true);
            }
            else
            {
                if (lstItems != null)
                {
                    // The list is copied, so the message keeps its own list.
                    MessageMgr.Instance.AddMessage(13, new List<Thing>(lstItems));
                }
                else
                {
                    MessageMgr.Instance.AddMessage(13, new List<Thing>(){thing});
                }
            }

            return true;
        }

        /// <summary>
        /// Passes a random grid index from 1 up to GridCount to DropItem as the drop position.
        /// </summary>
        private void Drop(ItemThing item)
        {
            World.Instance.map.DropItem(item, World.RandomRange(1, GridMgr.Inst.GridCount), false);
        }
    }
}
