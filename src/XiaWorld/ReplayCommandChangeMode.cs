/*
 * Records a switch of the UI logic mode for replay and replays it through UILogicMgr.ChangeMode.
 * The constructor flattens the mode-specific arguments into one int and two strings so they can be
 * serialized. Do rebuilds the item def and the thing from those values in Build mode.
 */
using System.IO;
using XiaWorld;

namespace XiaWorld
{
    public class ReplayCommandChangeMode : ReplayData
    {
        private g_emUILogicMode Mode;
        private int nP1 = 0;
        private string szP1 = string.Empty;
        private string szP2 = string.Empty;

        public ReplayCommandChangeMode()
        {
        }

        /// <summary>
        /// Expected objs layout: for Command and Area, objs[0] is a boxed int. For Build, objs[0]
        /// is a string, objs[1] is an optional ThingDef kept by its Name, and objs[2] is an
        /// optional Thing kept by the ID from FindThingByID lookups. Other modes ignore objs.
        /// </summary>
        public ReplayCommandChangeMode(g_emUILogicMode m, params object[] objs) : base(g_emReplayDataType.ChangeMode)
        {
            Mode = m;
            if (Mode == g_emUILogicMode.Command || Mode == g_emUILogicMode.Area)
            {
                nP1 = (int)objs[0];
            }
            if (Mode == g_emUILogicMode.Build)
            {
                szP1 = (string)objs[0];
                if (objs.Length > 1 && objs[1] != null)
                {
                    szP2 = (objs[1] as ThingDef).Name;
                }
                if (objs.Length > 2 && objs[2] != null)
                {
                    nP1 = (objs[2] as Thing).ID;
                }
            }
        }

        /// <summary>
        /// In Build mode, nP1 &gt; 0 is resolved to a thing and a non-empty szP2 to an Item def;
        /// the default 0 and empty string mean no thing and no def. Other modes pass nP1 alone.
        /// </summary>
        public override void Do()
        {
            if (Mode == g_emUILogicMode.Build)
            {
                Thing t = null;
                if (nP1 > 0)
                {
                    t = ThingMgr.Instance.FindThingByID(nP1);
                }
                ThingDef d = null;
                if (!string.IsNullOrEmpty(szP2))
                {
                    d = ThingMgr.Instance.GetDef(g_emThingType.Item, szP2);
                }
                UILogicMgr.Instance.ChangeMode(Mode, null, false, szP1, d, t);
            }
            else
            {
                UILogicMgr.Instance.ChangeMode(Mode, null, false, nP1);
            }
        }

        /// <summary>
        /// All four fields are always read and written whatever the mode, with unused ones holding
        /// 0 or string.Empty, so the layout never changes.
        /// </summary>
        protected override void OnRead(BinaryReader br)
        {
            Mode = (g_emUILogicMode)br.ReadInt32();
            nP1 = br.ReadInt32();
            szP1 = br.ReadString();
            szP2 = br.ReadString();
        }

        protected override void OnWrite(BinaryWriter bw)
        {
            bw.Write((int)Mode);
            bw.Write(nP1);
            bw.Write(szP1);
            bw.Write(szP2);
        }
    }
}
