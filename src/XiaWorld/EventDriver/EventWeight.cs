/*
 * Parses the pipe-separated event ids in sParam1 and hands them, with fParam1 and fParam2, to
 * GameEventMgr.SetWeightModifier.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld.EventDriver
{
    /// <summary>
    /// 修改其他事件权重
    /// </summary>
    public class EventWeight : EventBase
    {
        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            List<int> lstId=new List<int>();

            string[] arrayId = data.sParam1.Split('|');
            foreach (string id in arrayId)
            {
                // int.Parse throws on any part that is not a number, so an empty sParam1 or a
                // trailing pipe fails before SetWeightModifier is called.
                lstId.Add(int.Parse(id));
            }
            GameEventMgr.Instance.SetWeightModifier(lstId, data.fParam1, data.fParam2);
            
            return true;
        }
    }
}
