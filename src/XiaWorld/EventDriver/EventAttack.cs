/*
 * Sends an enemy raid from a random side. Its level comes from the school score mapping plus
 * fParam1, and its rank is parsed from sParam1.
 */
namespace XiaWorld.EventDriver
{
    public class EventAttack : EventBase
    {
        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            int level = (int) GameDefine.GetValueByMap<float>(GameDefine.SchoolScore2EnemeyLevel, SchoolMgr.Instance.Score) + (int)data.fParam1;
            // Before the school is created, the level is capped at 1, however high the score or
            // fParam1.
            if (!SchoolMgr.Instance.Created)
            {
                level = UnityEngine.Mathf.Min(1, level);
            }
            // sParam2 picks the race and defaults to Human. A positive fParam2 replaces 100. A
            // saved param1 is passed on when there is save data. Enum.Parse throws if sParam1 is
            // not a rank name.
            bool b = World.Instance.map.AddEnemyAtSide(string.IsNullOrEmpty(data.sParam2) ? "Human" : data.sParam2, 
                (g_emThingDir) World.RandomRange(1, 5),
                level, (XiaWorld.g_emNpcRichLable) System.Enum.Parse(typeof(XiaWorld.g_emNpcRichLable), data.sParam1),
                60f, (data.fParam2 > 0 ? data.fParam2 : 100),
                0, save!=null?save.param1:0);
            // The help popup appears only when the spawn reports success.
            if (b)
            {
                UILogicMgr.Instance.ShowMiniHelp(g_emMiniHelpType.Enter, true);
            }

            return b;
        }
    }
}
