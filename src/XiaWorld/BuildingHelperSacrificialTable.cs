/*
 * When placed outside loading, queues a SimpleAction command on the building with the "ketou" and
 * "Sacrificial" arguments, and marks it as a WorkSpace.
 */
using XiaWorld;

namespace XiaWorld
{
    public class BuildingHelperSacrificialTable : BuildingHelperBase
    {
        public override void OnPutDown()
        {
            if (WorldMgr.Instance.IsLoading) return;
            building.AddSimpleActionCommand(10, "ketou", TFMgr.Get("拜祖师"), "Sacrificial", 0, null, 0, null, "SimpleAction").WorkSpace = true;
        }
    }
}
