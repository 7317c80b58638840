/*
 * Marks things as inside a life area: IsInAreaLife becomes true when a thing enters one of its
 * grids and false when it leaves. Npc entry and Show add nothing beyond the base.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AreaLife : AreaBase
    {
        public AreaLife() : base(null)
        { }

        protected override void OnInit(AreaTypeDef def)
        {
        }

        protected override void OnThingEnter(int key, Thing thing)
        {
            thing.IsInAreaLife = true;
        }

        protected override void OnThingLeave(int key, Thing thing)
        {
            thing.IsInAreaLife = false;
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
