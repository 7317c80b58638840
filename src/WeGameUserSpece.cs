/*
 * Uploads a mod to the rail user space. Creat makes a new item-type space work, and Edit reopens
 * an existing one by its numeric id. Both fill in name, description, version, an optional preview
 * image, the content folder and tags, then start a sync. Each factory sets usersHelper and the
 * callback before calling the start method, because the start methods use usersHelper at once. The
 * sync result is routed to CallBackCreatSuccess through the sync callback event. While
 * m_IsUploading is set, CancelDown and GetSyncProgress act on the same railSpaceWork handle.
 */
using rail;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class WeGameUserSpece
{
    private IRailUserSpaceHelper usersHelper;
    public IRailSpaceWork railSpaceWork;
    private SpaceWorkID spaceWorkID;
    public bool m_IsUploading { get; private set; }

    public string m_UploadErrorStr { get; private set; }

    private Action<ModsMgr.ModData> callBackAction;

    public ulong GetSpaceWorkID()
    {
        return spaceWorkID.id_;
    }
    public static WeGameUserSpece Creat(string name, string description, string version, string preview_path,
                                    string content_folder, EnumRailSpaceWorkShareLevel railSpaceWorkShareLevel, List<string> tags,Action<ModsMgr.ModData> callBackAction=null )
    {
        WeGameUserSpece dialog = new WeGameUserSpece();
        dialog.usersHelper = rail_api.RailFactory().RailUserSpaceHelper();
        dialog.callBackAction = callBackAction;
        dialog.StartCreat(name, description, version, preview_path, content_folder, tags, railSpaceWorkShareLevel);
        return dialog;
    }
    public static WeGameUserSpece Edit(string name, string description, string version, string preview_path,
                                    string content_folder, ulong spaceWorkID_, List<string> tags, Action<ModsMgr.ModData> callBackAction = null)
    {
        WeGameUserSpece dialog = new WeGameUserSpece();
        dialog.usersHelper = rail_api.RailFactory().RailUserSpaceHelper();
        dialog.callBackAction = callBackAction;
        dialog.StartEdit(name, description, version, preview_path, content_folder, spaceWorkID_, tags);
        return dialog;
    }

    private void StartEdit(string name, string description, string version, string preview_path,
                                string content_folder, ulong spaceWorkID_,List<string> tags)
    {
        // Set before any platform call, so CancelDown and GetSyncProgress treat the work as in
        // progress from the start.
        m_IsUploading = true;
        spaceWorkID = new SpaceWorkID(spaceWorkID_);
        railSpaceWork = usersHelper.OpenSpaceWork(spaceWorkID);
        railSpaceWork.SetName(name);
        railSpaceWork.SetDescription(description);
        railSpaceWork.SetVersion(version);
        // A missing preview path is skipped, so this call sets no preview for it.
        if (File.Exists(preview_path))
        {
            railSpaceWork.SetPreviewImage(preview_path);
        }

        railSpaceWork.SetContentFromFolder(content_folder);
        railSpaceWork.SetTags(tags);

        // Edit always publishes as public, because it takes no share level parameter, unlike
        // Creat.
        railSpaceWork.SetShareLevel(EnumRailSpaceWorkShareLevel.kPublic);

        // Registered before StartSync so the handler is already in place when the sync result
        // event is raised.
        RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kSpaceWorkSyncCallBackEvent,
                                                CallBackCreatSuccess);
        railSpaceWork.StartSync(name);
    }

    private void StartCreat(string name, string description, string version, string preview_path, string content_folder, List<string> tags,
                                    EnumRailSpaceWorkShareLevel railSpaceWorkShareLevel)
    {
        m_IsUploading = true;

        // Always creates an item-type work.
        railSpaceWork = usersHelper.CreateSpaceWork(EnumRailSpaceWorkType.kItem);
        railSpaceWork.SetName(name);
        railSpaceWork.SetDescription(description);
        railSpaceWork.SetVersion(version);
        if (File.Exists(preview_path))
        {
            railSpaceWork.SetPreviewImage(preview_path);
        }

        railSpaceWork.SetContentFromFolder(content_folder);
        railSpaceWork.SetShareLevel(railSpaceWorkShareLevel);
        railSpaceWork.SetTags(tags);

        RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kSpaceWorkSyncCallBackEvent,
                                                CallBackCreatSuccess);
        railSpaceWork.StartSync(name);
    }

    public bool CancelDown()
    {
        // Returns false without any platform call when nothing is uploading.
        if (!m_IsUploading)
        {
            return false;
        }
        RailResult result = railSpaceWork.CancelSync();
        // State is cleared, the handle released and the callback dropped only when the platform
        // accepts the cancel. If the cancel fails, the upload state is left unchanged.
        if (result == RailResult.kSuccess)
        {
            m_IsUploading = false;
            m_UploadErrorStr = TFMgr.Get("取消上传");
            railSpaceWork.Release();
            callBackAction = null;
        }
        return result == RailResult.kSuccess;
    }

    public bool GetSyncProgress(out ulong finished_bytes, out ulong total_bytes)
    {
        finished_bytes = 0;
        total_bytes = 0;
        // The outputs stay zero whenever false is returned, whether nothing is uploading or the
        // progress query fails.
        if (!m_IsUploading)
        {
            return false;
        }
        RailSpaceWorkSyncProgress railSpaceWorkSyncProgress = new RailSpaceWorkSyncProgress();
        RailResult result = railSpaceWork.GetSyncProgress(railSpaceWorkSyncProgress);
        if (result!= RailResult.kSuccess)
        {
            return false;
        }
        finished_bytes = railSpaceWorkSyncProgress.finished_bytes;
        total_bytes = railSpaceWorkSyncProgress.total_bytes;
        return true;
    }
}
