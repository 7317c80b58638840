/*
 * On the first step outside loading, sends SchoolMgr's name to the view as "SetTitle", and the
 * title flag keeps this to one send.
 */
using XiaWorld;

namespace XiaWorld
{
    public class BuildingHelperGate : BuildingHelperBase
    {
        private bool title;
        public override void OnStep(float dt)
        {
            if (title || WorldMgr.Instance.IsLoading) return;
            title = true;
            building.View.SendViewMessage("SetTitle", SchoolMgr.Instance.Name);
        }
    }
}
