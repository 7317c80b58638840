/*
 * Replays the set of item labels excluded from a storage area. The labels are written as a count
 * followed by one int each. Do replaces the area's ExcludeItemLable with them and then calls
 * CleanExcludeItems(false).
 */
using System.Collections.Generic;
using System.IO;
using XiaWorld;

namespace XiaWorld
{
    public class ReplayCommandStorageArea : ReplayData
    {
        private AreaStorage area;
        /// <summary>
        /// An instance built by the parameterless constructor starts with an empty list, so after
        /// OnRead it holds only the labels that were read.
        /// </summary>
        private List<g_emItemLable> labes = new List<g_emItemLable>();

        public ReplayCommandStorageArea()
        {
        }

        public ReplayCommandStorageArea(AreaStorage a, List<g_emItemLable> l) : base(g_emReplayDataType.StorageArea)
        {
            area = a;
            labes = l;
        }

        /// <summary>
        /// A null list changes nothing, while an empty list clears every exclusion. Clearing first
        /// makes the result exactly the recorded set rather than a union with the old one.
        /// </summary>
        public override void Do()
        {
            if (labes != null)
            {
                area.ExcludeItemLable.Clear();
                foreach (g_emItemLable e in labes)
                {
                    area.ExcludeItemLable.Add((int)e);
                }
                area.CleanExcludeItems(false);
            }
        }

        /// <summary>
        /// The count comes first; a count of 0 leaves the list empty.
        /// </summary>
        protected override void OnRead(BinaryReader br)
        {
            area = AreaMgr.Instance.FindAreaByID(br.ReadInt32()) as AreaStorage;
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                labes.Add((g_emItemLable)br.ReadInt32());
            }
        }

        protected override void OnWrite(BinaryWriter bw)
        {
            bw.Write(area.ID);
            bw.Write(labes.Count);
            for (int i = 0; i < labes.Count; i++)
            {
                bw.Write((int)labes[i]);
            }
        }
    }
}
