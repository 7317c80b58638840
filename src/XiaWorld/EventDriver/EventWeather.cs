/*
 * Starts the weather named in sParam1. A positive fParam1 forces it: Check passes without asking
 * the weather system, and BeginWeather receives true. Otherwise CheckWeatherHappen decides whether
 * the event runs.
 */
using UnityEngine;

namespace XiaWorld.EventDriver
{
    public class EventWeather : EventBase
    {
        public override bool Check(GameEventMgr.EventData data)
        {
            if (data.fParam1 > 0)
            {
                return true;
            }
            else
            {
                return World.Instance.Weather.CheckWeatherHappen(data.sParam1);
            }
        }
 
        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            bool ok = World.Instance.Weather.BeginWeather(data.sParam1, data.fParam1 > 0);
            return ok;
        }
    }
}
