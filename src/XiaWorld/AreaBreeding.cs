/*
 * Sets up an area type that turns on its HUD at init and, when no name is set, takes a default
 * name from TFMgr.Get. Its thing and npc entry and leave hooks do nothing, and Show only passes
 * through to the base.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AreaBreeding : AreaBase
    {
        public AreaBreeding() : base()
        {
        }

        protected override int TiledID => -45;

        protected override void OnInit(AreaTypeDef def)
        {
            this.HasHUD = true;

            // The name is only filled when empty, so a name that is already set is kept.
            if (string.IsNullOrEmpty(Name))
            {
                this.Name = TFMgr.Get("兽圈");
            }
        }

        protected override void OnThingEnter(int key, Thing thing)
        {
        }

        protected override void OnThingLeave(int key, Thing thing)
        {
        }

        protected override void OnNpcEnter(int key, Npc thing)
        {
        }

        public override void Show(bool show, bool clean = true)
        {
            base.Show(show, clean);
        }
    }
}
