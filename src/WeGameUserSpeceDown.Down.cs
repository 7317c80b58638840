using System;
using System.Collections.Generic;
using rail;

public partial class WeGameUserSpeceDown
{
    /// <summary>
    /// Starts downloading a work into its local folder. The end is reported through SetDonwBack by
    /// CallBackDownSuccess; a work that can't be opened or started is reported as failed at once.
    /// </summary>
    public void DownItem(ulong id)
    {
        if (m_downSpaceWorks.ContainsKey(id))
        {
            return;
        }
        IRailSpaceWork railSpaceWork = usersHelper.OpenSpaceWork(new SpaceWorkID(id));
        if (railSpaceWork == null)
        {
            if (_downback != null)
            {
                _downback(id, false);
            }
            return;
        }
        if (!m_WeGameSpeceWorkInfoDic.ContainsKey(id))
        {
            ModsMgr.ModData modData;
            if (!Wnd_OnlineContentUI.mods.TryGetValue(id, out modData))
            {
                modData = new ModsMgr.ModData();
                modData.ID = id.ToString();
            }
            m_WeGameSpeceWorkInfoDic[id] = modData;
        }
        m_downSpaceWorks[id] = railSpaceWork;
        if (railSpaceWork.StartSync(id.ToString()) != RailResult.kSuccess)
        {
            m_downSpaceWorks.Remove(id);
            railSpaceWork.Release();
            if (_downback != null)
            {
                _downback(id, false);
            }
        }
    }

    /// <summary>
    /// A page of AsyncQuerySpaceWorks for the current key. With page 0 every full page of 100 asks
    /// for the next one; the gathered works then go to the callback once.
    /// </summary>
    private void QuerySpaceWorksResult(RAILEventID event_id, EventBase data)
    {
        rail.QuerySpaceWorksResult result = data as rail.QuerySpaceWorksResult;
        if (result == null || result.user_data != quuid)
        {
            return;
        }
        if (queryNum == 0 || !getall)
        {
            m_queryWorks = new Dictionary<ulong, ModsMgr.ModData>();
        }
        AddWorks(m_queryWorks, result.spacework_descriptors);
        if (getall && result.spacework_descriptors.Count >= 100)
        {
            queryNum++;
            RailSpaceWorkFilter filter = new RailSpaceWorkFilter();
            filter.type = new List<EnumRailSpaceWorkType>() { EnumRailSpaceWorkType.kItem };
            if (QueryKind == 1)
            {
                filter.creator_list.Add(rail_api.RailFactory().RailPlayer().GetRailID());
            }
            RailQueryWorkFileOptions options = new RailQueryWorkFileOptions();
            options.with_uploader_ids = true;
            usersHelper.AsyncQuerySpaceWorks(filter, queryNum * 100, 100, workOrderBy, options, quuid);
            return;
        }
        Action<Dictionary<ulong, ModsMgr.ModData>> callBack = m_callBackAction;
        m_callBackAction = null;
        if (callBack != null)
        {
            callBack(m_queryWorks);
        }
    }

    private Dictionary<ulong, ModsMgr.ModData> m_queryWorks = new Dictionary<ulong, ModsMgr.ModData>();

    /// <summary>The first 50 matches of AsyncSearchSpaceWork, handed to the callback once.</summary>
    private void SearchSpaceWorksResult(RAILEventID event_id, EventBase data)
    {
        rail.SearchSpaceWorksResult result = data as rail.SearchSpaceWorksResult;
        if (result == null)
        {
            return;
        }
        Dictionary<ulong, ModsMgr.ModData> works = new Dictionary<ulong, ModsMgr.ModData>();
        AddWorks(works, result.spacework_descriptors);
        Action<Dictionary<ulong, ModsMgr.ModData>> callBack = m_callBackAction;
        m_callBackAction = null;
        if (callBack != null)
        {
            callBack(works);
        }
    }

    /// <summary>Turns descriptors into mod entries, also kept in m_WeGameSpeceWorkInfoDic for downloads.</summary>
    private void AddWorks(Dictionary<ulong, ModsMgr.ModData> works, List<RailSpaceWorkDescriptor> descriptors)
    {
        foreach (RailSpaceWorkDescriptor item in descriptors)
        {
            ModsMgr.ModData modData = new ModsMgr.ModData();
            modData.ID = item.id.id_.ToString();
            modData.DisplayName = item.name;
            modData.Desc = item.description;
            modData.PreviewUrl = item.preview_url;
            modData.Url = item.detail_url;
            if (item.uploader_ids.Count > 0)
            {
                modData.uAuthor = item.uploader_ids[0].id_;
            }
            works[item.id.id_] = modData;
            m_WeGameSpeceWorkInfoDic[item.id.id_] = modData;
        }
    }
}
