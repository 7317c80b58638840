/*
 * Kills its own modifier when the npc with id ControlNpcID is kicked or dies. The NpcBeKick and
 * NpcDeath handlers are registered in OnEnter and again in OnAfterLoad, and removed in OnLeave.
 * Refresh is an empty virtual hook called after load for subclasses to override.
 */
using XiaWorld;
using Newtonsoft.Json;
using XLua;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    [LuaCallCSharp]
    public class Modifier_KillSelfWhenContollerLeave : ModifierBase
    {
        [JsonProperty]
        public int ControlNpcID; 
        protected override void OnEnter()
        {
            base.OnEnter();

            // 不管是什么，只要离开地图就离开 
            EventMgr.Instance.RegisterEvent(g_emEvent.NpcBeKick, NpcLeave);
            EventMgr.Instance.RegisterEvent(g_emEvent.NpcDeath, NpcLeave);
        }
        protected override void OnLeave()
        {
            base.OnLeave();

            EventMgr.Instance.RemoveEvent(g_emEvent.NpcBeKick, NpcLeave);
            EventMgr.Instance.RemoveEvent(g_emEvent.NpcDeath, NpcLeave);
        }

        void NpcLeave(Thing thing, object[] obs)
        {
            // Events for every other npc are ignored.
            if (thing.ID != ControlNpcID)
            {
                return;
            }

            Kill();
        }

        /// <summary>
        /// Registers the same handlers as OnEnter for a modifier restored from a save, then calls
        /// Refresh.
        /// </summary>
        protected override void OnAfterLoad()
        {
            base.OnAfterLoad();
            EventMgr.Instance.RegisterEvent(g_emEvent.NpcBeKick, NpcLeave);
            EventMgr.Instance.RegisterEvent(g_emEvent.NpcDeath, NpcLeave);

            // 加载进来需要更新一下开始控制的时间点
            Refresh();
        }

        public virtual void Refresh()
        {
            
        }
    }


}
