/*
 * Base for per-building behaviour objects. Init binds a BuildingThing, and callers then invoke the
 * virtual hooks for saving, loading, stepping, placement, NPC movement, driving, drawing and
 * rendering. Every hook here is empty, so a subclass overrides only the events it needs.
 */
using XiaWorld;

namespace XiaWorld
{
    public class BuildingHelperBase
    {
        public BuildingThing building { get; private set; }

        /// <summary>
        /// building is assigned before OnInit runs, so an OnInit override can read it. Any hook
        /// called before Init sees a null building.
        /// </summary>
        public void Init(BuildingThing b)
        {
            building = b;
            OnInit();
        }

        public virtual void OnGetSaveData(SaveLoad.SL_Building data)
        {
        }

        public virtual void OnLoadSaveData(SaveLoad.SL_Building data)
        {
        }

        public virtual void OnAfterLoad(SaveLoad.SL_Building data)
        {
        }

        public virtual void OnStep(float dt)
        {
        }

        public virtual void OnPutDown()
        {
        }

        public virtual void OnPickUp()
        {
        }

        public virtual void OnInit()
        {
        }

        public virtual void OnNpcJumpIn(Npc npc)
        {
        }

        public virtual void OnNpcJumpOut(Npc npc)
        {
        }

        public virtual void OnDirveBegin()
        {
        }

        public virtual void OnDriveEnd()
        {
        }

        public virtual void OnNpcEnter(Npc npc)
        {
        }
        public virtual void OnNpcLeave(Npc npc)
        {
        }

        public virtual void OnDraw(bool f)
        {
        }

        public virtual void OnRender(float dt)
        {
        }
    }
}
