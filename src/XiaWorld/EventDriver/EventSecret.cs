/*
 * Check requires a non-empty sParam1, and Enter draws one id from its pipe-separated list.
 */
namespace XiaWorld.EventDriver
{
    /// <summary>
    /// 探索获得的秘境。多选随机选一个，sParam1为秘境表配置的id
    /// </summary>
    public class EventSecret : EventBase
    {
        public override bool Check(GameEventMgr.EventData data)
        {
            return !string.IsNullOrEmpty(data.sParam1);
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            string[] ary = data.sParam1.Split('|');
            int id = int.Parse(ary[World.RandomRange(0, ary.Length)]);
            // An id of 0 fails the event without adding anything. int.Parse throws on text that is
            // not a number.
            if (id == 0)
            {
                return false;
            }
            MapStoryMgr.Instance.AddSecret(id);
            return true;
        }
    }
}
