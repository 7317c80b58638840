/*
 * Collider unit values built from bits 1, 2 and 4, so Base_Center 3 is Base|EmptyCenter and
 * Base_Center_Workspace_ 7 holds all three bits.
 */
namespace XiaWorld
{
    public enum g_emThingColliderUnit
    {
        Empty = 0,
        Base = 1,
        EmptyCenter = 2,
        EmptyWorkspace = 4,
        Base_Center = 3,
        Base_Workspace = 5,
        Center_Workspace = 6,
        Base_Center_Workspace_ = 7
    }
}
