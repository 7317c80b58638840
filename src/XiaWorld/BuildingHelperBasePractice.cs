using XiaWorld;

namespace XiaWorld
{
    /// <summary>
    /// Practice grounds: everyone drilling on them performs one drill together. The first to
    /// start picks the drill (ani) and the time its round ends (nextbegin); newcomers wait for
    /// that time and join the next round. When the ground is left empty the drill is given up, so
    /// the next one to come picks a new one.
    /// </summary>
    public class BuildingHelperBasePractice : BuildingHelperBase
    {
        public static string ani;
        public static float nextbegin;

        public override void OnNpcJumpOut(Npc npc)
        {
            if (building.NpcsInBuilding().Count == 0)
            {
                ani = null;
                nextbegin = 0f;
            }
        }
    }
}
