using rail;

public partial class WeGameUserSpece
{
    /// <summary>
    /// Ends this upload when its own work's sync event arrives (a new work learns its id here);
    /// syncs of other works are left to their owners.
    /// </summary>
    private void CallBackCreatSuccess(RAILEventID event_id, EventBase data)
    {
        SyncSpaceWorkResult sync_result = data as SyncSpaceWorkResult;
        if (sync_result == null || railSpaceWork == null || !m_IsUploading)
        {
            return;
        }
        if (sync_result.id.id_ != railSpaceWork.GetSpaceWorkID().id_)
        {
            return;
        }
        RailCallBackHelper.Instance.UnregisterCallback(RAILEventID.kSpaceWorkSyncCallBackEvent, CallBackCreatSuccess);
        spaceWorkID = new SpaceWorkID(sync_result.id.id_);
        m_IsUploading = false;
        if (sync_result.result != RailResult.kSuccess)
        {
            m_UploadErrorStr = string.Format(TFMgr.Get("同步出错：{0}"), sync_result.result);
            callBackAction = null;
            return;
        }
        m_UploadErrorStr = null;
        if (callBackAction != null)
        {
            ModsMgr.ModData modData = new ModsMgr.ModData();
            modData.ID = spaceWorkID.id_.ToString();
            railSpaceWork.GetName(ref modData.DisplayName);
            string desc;
            railSpaceWork.GetDescription(out desc);
            modData.Desc = desc;
            callBackAction(modData);
            callBackAction = null;
        }
    }
}
