/*
 * Records a mouse action on the map (click, drag begin, dragging or drag end) with its world
 * position, key and button. Do replays it by calling the matching UILogicMgr handler.
 */
using System.IO;
using UnityEngine;
using XiaWorld;

namespace XiaWorld
{
    public class ReplayCommandMouseOnMap : ReplayData
    {
        private Vector3 pos;
        private int key;
        private int bnt;
        private g_emMouseOnMap act;

        public ReplayCommandMouseOnMap()
        {
        }

        public ReplayCommandMouseOnMap(g_emMouseOnMap a, Vector3 p, int k, int b) : base(g_emReplayDataType.MouseOnMap)
        {
            pos = p;
            key = k;
            bnt = b;
            act = a;
        }

        /// <summary>
        /// An act value outside the four handled cases does nothing.
        /// </summary>
        public override void Do()
        {
            switch (act)
            {
                case g_emMouseOnMap.OnMapClick:UILogicMgr.Instance.OnMapClick(pos, key, bnt);break;
                case g_emMouseOnMap.OnMapDragBegin:UILogicMgr.Instance.OnMapDragBegin(pos, key, bnt);break;
                case g_emMouseOnMap.OnMapDragEnd:UILogicMgr.Instance.OnMapDragEnd(pos, key, bnt);break;
                case g_emMouseOnMap.OnMapDraging:UILogicMgr.Instance.OnMapDraging(pos, key, bnt);break;
            }
        }

        /// <summary>
        /// Layout after the frame count is an int action, three floats x, y and z, then key and
        /// bnt, each 4 bytes, for 24 bytes in all, matching OnWrite.
        /// </summary>
        protected override void OnRead(BinaryReader br)
        {
            act = (g_emMouseOnMap)br.ReadInt32();
            pos = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            key = br.ReadInt32();
            bnt = br.ReadInt32();
        }

        protected override void OnWrite(BinaryWriter bw)
        {
            bw.Write((int)act);
            bw.Write(pos.x);
            bw.Write(pos.y);
            bw.Write(pos.z);
            bw.Write(key);
            bw.Write(bnt);
        }
    }
}
