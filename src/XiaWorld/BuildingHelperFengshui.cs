/*
 * Placing the building calls the world's OpenFengshui and picking it up calls CloseFengshui. The
 * NPC jump hooks are overridden to do nothing.
 */
using XiaWorld;

namespace XiaWorld
{
    public class BuildingHelperFengshui : BuildingHelperBase
    {
        public override void OnPutDown()
        {
            World.Instance.OpenFengshui();
        }

        public override void OnPickUp()
        {
            World.Instance.CloseFengshui();
        }

        public override void OnNpcJumpIn(Npc npc)
        {
        }

        public override void OnNpcJumpOut(Npc npc)
        {
        }
    }
}
