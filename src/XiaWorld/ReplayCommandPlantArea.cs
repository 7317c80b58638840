/*
 * Replays setting the plant name of a planting area. The area is written by its ID and resolved
 * through AreaMgr during OnRead, and Do assigns the stored name to PlantName.
 */
using System.IO;
using UnityEngine;
using XiaWorld;

namespace XiaWorld
{
    public class ReplayCommandPlantArea : ReplayData
    {
        private AreaPlant area;
        private string name;

        public ReplayCommandPlantArea()
        {
        }

        public ReplayCommandPlantArea(AreaPlant a, string n) : base(g_emReplayDataType.PlantArea)
        {
            area = a;
            name = n;

        }

        public override void Do()
        {
            area.PlantName = name;
        }

        /// <summary>
        /// The area is looked up at read time, so it must already exist in AreaMgr then.
        /// </summary>
        protected override void OnRead(BinaryReader br)
        {
            area = AreaMgr.Instance.FindAreaByID(br.ReadInt32()) as AreaPlant;
            name = br.ReadString();
        }

        protected override void OnWrite(BinaryWriter bw)
        {
            bw.Write(area.ID);
            bw.Write(name);
        }
    }
}
