/*
 * Drives the Steam Workshop upload flow through Steamworks UGC calls. Creat asks Steam to create a
 * new item, and its callback stores the published file ID; Edit instead targets an existing ID.
 * StartPushItem then opens an update handle, the setters stage the title, content, tags and other
 * fields on it, and SubmitItemUpdate sends them. SubmitItemUpdateBack records the result and a
 * readable error. The public flags report each stage so callers can poll, because both callbacks
 * arrive asynchronously when Steam callbacks are pumped.
 */
using System.Collections.Generic;
using Steamworks;
using XiaWorld;

/// <summary>
/// ===============steam工坊功能收集器======================
/// SteamWorkShop ws = SteamWorkShop.Creat(AppId_t appId,  EWorkshopFileType.k_EWorkshopFileTypeCommunity);
/// 当初次创建时，需要通过代码创建Item。
/// 创建后Item将获取PublishFiledId用于上传此物品的更新
/// 若提示工坊法律协议 : 请假让https://steamcommunity.com/sharedfiles/workshoplegalagreement
/// </summary>

public class SteamWorkShop
{
    #region  content
    //==================================================参数==============================================================================
    //回调函数
    protected CallResult<CreateItemResult_t> m_CreateItemCallBack;
    /// <summary>
    /// Created by both Creat and Edit because either path ends in a submit.
    /// </summary>
    protected CallResult<SubmitItemUpdateResult_t> m_SubmitItemUpdateResult;
    //===============================================
    /// <summary>
    /// 物品成功的被创建
    /// </summary>
    private bool creatItem;
    /// <summary>
    /// True after a successful create callback, or straight away for Edit; it gates StartPushItem
    /// and GetPublishedFileId.
    /// </summary>
    public bool m_CreatItem { get { return creatItem; } }

    //=================================================
    /// <summary>
    /// 当前的创建过程的Item的C#含义体
    /// </summary>
    public CreateItemResult_t m_createItemResult;
    //===========================================
    /// <summary>
    /// 成功的标记创建了远端物品容器
    /// </summary>
    private bool startUpdateItem;
    /// <summary>
    /// Set by StartPushItem and never cleared; every setter, the submit and the progress query do
    /// nothing while it is false.
    /// </summary>
    public bool m_StartUpdateItem { get { return startUpdateItem; } }


    /// <summary>
    /// Valid only after StartPushItem; each call there replaces it.
    /// </summary>
    public UGCUpdateHandle_t updateHandle;
    //===========================================
    /// <summary>
    /// 物品话更新操作执行成功
    /// </summary>
    private bool submitItemUpdate;
    /// <summary>
    /// False before any submit and while one is pending, and true once the callback arrives
    /// whatever the result; check m_SubmitItemUpdateError to tell success from failure.
    /// </summary>
    public bool m_SubmitItemUpdate { get { return submitItemUpdate; } }

    /// <summary>
    /// 物品上传过程中出现的错误
    /// </summary>
    public string m_SubmitItemUpdateError { get; private set; }
    /// <summary>
    /// Raw result of the latest submit, kept alongside the error text.
    /// </summary>
    public SubmitItemUpdateResult_t m_submitItemUpdateResult;

    //====================================私有参数================================
    private AppId_t _appId;
    private EWorkshopFileType _eWorkshopFileType;
    /// <summary>
    /// 获取发布物品ID
    /// </summary>
    /// <returns>如果本地项目未创建，则返回0，否则返回远端项目创建的实际ID</returns>
    public ulong GetPublishedFileId() { if (creatItem) return _publishedFileId.m_PublishedFileId; else return 0; }
    /// <summary>
    /// Zero until the create callback succeeds or Edit sets it.
    /// </summary>
    private PublishedFileId_t _publishedFileId;

    #endregion
    /// <summary>
    /// 内容创建器（用于新建的Mod上传）
    /// </summary>
    /// <returns>返回内容创建器</returns>
    public static SteamWorkShop Creat(AppId_t appId, EWorkshopFileType eWorkshop)
    {
        SteamWorkShop steamWorkShop = new SteamWorkShop();
        steamWorkShop.m_CreateItemCallBack = CallResult<CreateItemResult_t>.Create(steamWorkShop.CreatItemBack);
        steamWorkShop.m_SubmitItemUpdateResult = CallResult<SubmitItemUpdateResult_t>.Create(steamWorkShop.SubmitItemUpdateBack);
        steamWorkShop._eWorkshopFileType = eWorkshop;
        steamWorkShop._appId = appId;
        // Runs last, after both call results exist and the app ID and file type it reads are set.
        steamWorkShop.CreatItem();
        return steamWorkShop;
    }

    /// <summary>
    /// 内容创建器（用于更新已有的Mod）
    /// </summary>
    /// <returns>返回编辑器</returns>
    public static SteamWorkShop Edit(AppId_t appId, ulong publishedFileId)
    {
        SteamWorkShop steamWorkShop = new SteamWorkShop();
        steamWorkShop.m_SubmitItemUpdateResult = CallResult<SubmitItemUpdateResult_t>.Create(steamWorkShop.SubmitItemUpdateBack);
        steamWorkShop._publishedFileId = new PublishedFileId_t(publishedFileId);
        steamWorkShop._appId = appId;
        // No create step runs here, so the item is marked as created to let StartPushItem proceed
        // at once.
        steamWorkShop.creatItem = true;
        return steamWorkShop;
    }



    //=========================创建新的物品
    private void CreatItem()
    {
        // Returns a call handle that the next line binds to CreatItemBack, which fires when Steam
        // reports the outcome.
        var apiItem = SteamUGC.CreateItem(_appId, _eWorkshopFileType);
        //===========================================
        m_CreateItemCallBack.Set(apiItem);
    }

    private void CreatItemBack(CreateItemResult_t param, bool bIOFailure)
    {
        if (param.m_bUserNeedsToAcceptWorkshopLegalAgreement)
        {
            Wnd_Message.Show(TFMgr.Get("请先接受 Steam 工作坊法律协议 : ") + "https://steamcommunity.com/sharedfiles/workshoplegalagreement", 2, (string rs) =>
            {
                if (rs == "1")
                {
                    SteamFriends.ActivateGameOverlayToWebPage("https://steamcommunity.com/sharedfiles/workshoplegalagreement");
                }
            });
            // Returns before the result switch, so creatItem stays false and no update can start.
            return;
        }
        switch (param.m_eResult)
        {
            case EResult.k_EResultOK:
                KLog.Dbg("Creat a new MOD in sever");
                creatItem = true;
                m_createItemResult = param;
                _publishedFileId = param.m_nPublishedFileId;
                break;
            // Failure results leave every field unchanged; callers see only m_CreatItem staying
            // false.
            case EResult.k_EResultInsufficientPrivilege:
                break;
            case EResult.k_EResultTimeout:
                break;
            case EResult.k_EResultNotLoggedOn:
                break;
        }
    }


    public void StartPushItem()
    {
        if (m_CreatItem)
        {
            // Does nothing if no item exists, which leaves all setters as no-ops.
            updateHandle = SteamUGC.StartItemUpdate(_appId,_publishedFileId);
            startUpdateItem = true;
        }
    }

    public void SetItemTitle(string Title)
    {
        // Like every setter below, this is ignored until StartPushItem has opened a handle.
        if (m_StartUpdateItem)
        {
            SteamUGC.SetItemTitle(updateHandle, Title);
        }
    }
    public void SetItemDescription(string Description)
    {
        if (m_StartUpdateItem)
        {
            SteamUGC.SetItemDescription(updateHandle, Description);
        }
    }
    public void SetItemUpdateLanguage(string Language)
    {
        if (m_StartUpdateItem)
        {
            SteamUGC.SetItemUpdateLanguage(updateHandle, Language);
        }
    }
    public void SetItemMetadata(string Metadata)
    {
        if (m_StartUpdateItem)
        {
            SteamUGC.SetItemMetadata(updateHandle, Metadata);
        }
    }
    public void SetItemVisibility(ERemoteStoragePublishedFileVisibility eRemoteStoragePublishedFileVisibility)
    {
        if (m_StartUpdateItem)
        {
            SteamUGC.SetItemVisibility(updateHandle, eRemoteStoragePublishedFileVisibility);
        }
    }
    public void SetItemTags(List<string> Tags)
    {
        if (m_StartUpdateItem)
        {
            SteamUGC.SetItemTags(updateHandle,Tags);
        }
    }
    public void AddItemKeyValueTag(string Key,string Value)
    {
        if(m_StartUpdateItem)
        {
            SteamUGC.AddItemKeyValueTag(updateHandle, Key, Value);
        }
    }

    public void RemoveItemKeyValueTags(string Key)
    {
        if(m_StartUpdateItem)
        {
            SteamUGC.RemoveItemKeyValueTags(updateHandle, Key);
        }
    }

    public void SetItemContent(string ContentFloder)
    {
        if (m_StartUpdateItem)
        {
            // Takes a folder path whose files become the item's content when the update is
            // submitted.
            SteamUGC.SetItemContent(updateHandle, ContentFloder);
        }
    }

    public void SetItemPreview(string PreviewFile)
    {
        if (m_StartUpdateItem)
        {
            SteamUGC.SetItemPreview(updateHandle, PreviewFile);
        }
    }


    /// <summary>
    /// 提交缓冲区中的更改命令，然后完成更新
    /// </summary>
    /// <param name="pchChangeNote">更新记录，此参数可以为NULL</param>
    public void SubmitItemUpdate(string pchChangeNote)
    {
        if (m_StartUpdateItem)
        {
            var call = SteamUGC.SubmitItemUpdate(updateHandle, pchChangeNote);
            m_SubmitItemUpdateResult.Set(call);
            // Cleared after the call is bound, so pollers see the submit as pending until
            // SubmitItemUpdateBack sets it again.
            submitItemUpdate = false;
        }
    }

    private void SubmitItemUpdateBack(SubmitItemUpdateResult_t param, bool bIOFailure)
    {
        submitItemUpdate = true;
        m_submitItemUpdateResult = param;
        // Maps known results to localized messages; OK clears the error to null.
        switch (param.m_eResult)
        {
            case EResult.k_EResultOK:
                m_SubmitItemUpdateError = null;
                break;
            case EResult.k_EResultInsufficientPrivilege:
                m_SubmitItemUpdateError = TFMgr.Get("建立物品的使用者目前已被社群封锁");
                break;
            case EResult.k_EResultTimeout:
                m_SubmitItemUpdateError = TFMgr.Get("长时间未响应，建议重新建立");
                break;
            case EResult.k_EResultNotLoggedOn:
                m_SubmitItemUpdateError = TFMgr.Get("使用者目前并未登入 Steam");
                break;
            case EResult.k_EResultFileNotFound:
                m_SubmitItemUpdateError = TFMgr.Get("请检查需要上传的文件是否已丢失或处于打开状态");
                break;
            case EResult.k_EResultLimitExceeded:
                m_SubmitItemUpdateError = TFMgr.Get("预览图像需小于 1 MB，或云端空间不足。");
                break;

            default:
                // Any other result falls back to a general connection message, formatted with the
                // result code.
                m_SubmitItemUpdateError = string.Format(TFMgr.Get("请检查网络是否正常连接Steam社区"), param.m_eResult);
                break;
        }
    }



    public EItemUpdateStatus GetItemUpdateProgress(out ulong bytesProcessed, out ulong bytesTotal)
    {
        // Before StartPushItem this returns Invalid with both counts at zero.
        EItemUpdateStatus eItemUpdateStatus = EItemUpdateStatus.k_EItemUpdateStatusInvalid;
        bytesProcessed = 0;
        bytesTotal = 0;
        if (m_StartUpdateItem)
        {
            // Steam fills in the byte counts; for example, 512 of 2048 processed means a quarter
            // has been uploaded.
            eItemUpdateStatus = SteamUGC.GetItemUpdateProgress(updateHandle, out bytesProcessed, out bytesTotal);
        }
        return eItemUpdateStatus;
    }

}
