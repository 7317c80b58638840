using System.Collections.Generic;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// The world beyond the map: the places the school knows of. Picking a place shows what it is, who
/// holds it and the ling a trip costs; a disciple can be sent there to train on the way
/// ("go") or to stay and train there ("stay").
/// </summary>
public class Wnd_World : Window
{
    private UI_WindowPlaces UIInfo;

    private string Place;

    public static Wnd_World Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_World>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowPlaces.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_close;
        UIInfo.m_title.text = TFMgr.Get("天下");
        UIInfo.m_goexp.title = TFMgr.Get("历练");
        UIInfo.m_gostay.title = TFMgr.Get("驻留");
        UIInfo.m_goexp.onClick.Add(() => SendNpc(false));
        UIInfo.m_gostay.onClick.Add(() => SendNpc(true));
        UIInfo.m_n79.onClickItem.Add(context => SelectPlace((string)((GObject)context.data).data));
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        UIInfo.m_miwen.selectedIndex = 0;
        UIInfo.m_bang.visible = false;
        UIInfo.m_npc.visible = false;
        GList list = UIInfo.m_n79;
        list.RemoveChildrenToPool();
        var names = new List<string>();
        foreach (var kv in PlacesMgr.Instance.Places)
        {
            if (kv.Value.UnLock)
                names.Add(kv.Key);
        }
        names.Sort();
        foreach (string name in names)
        {
            PlaceDef def = PlacesMgr.Instance.GetPlaceDef(name);
            if (def == null)
                continue;
            var item = list.AddItemFromPool();
            item.text = def.DisplayName;
            item.data = name;
        }
        SelectPlace(Place != null && names.Contains(Place) ? Place : (names.Count > 0 ? names[0] : null));
        Center();
    }

    void SelectPlace(string name)
    {
        Place = name;
        PlaceDef def = name != null ? PlacesMgr.Instance.GetPlaceDef(name) : null;
        UIInfo.m_lilian.visible = def != null;
        if (def == null)
        {
            UIInfo.m_name.title = TFMgr.Get("无");
            UIInfo.m_desc.text = TFMgr.Get("还不知道任何地方。");
            return;
        }
        PlacesMgr.PlaceData data = PlacesMgr.Instance.GetPlaceData(name);
        UIInfo.m_name.title = def.DisplayName;
        UIInfo.m_desc.text = def.Desc;
        UIInfo.m_ling.text = string.Format(TFMgr.Get("灵气消耗:{0:N0}"), PlacesMgr.Instance.GetLingCost(name));
        SchoolData school = data != null && data.School != 0 ? SchoolGlobleMgr.Instance.GetSchoolData(data.School) : null;
        UIInfo.m_school.text = school != null ? string.Format(TFMgr.Get("势力:{0}"), school.Name) : TFMgr.Get("势力:无");
    }

    /// <summary>Lets the player pick a disciple who can act and pay the ling, and sends it to the place.</summary>
    void SendNpc(bool stay)
    {
        string place = Place;
        if (place == null)
            return;
        float cost = PlacesMgr.Instance.GetLingCost(place);
        Wnd_SelectNpc.Instance.Select((ids) =>
        {
            if (ids == null || ids.Count == 0)
                return;
            var npc = ThingMgr.Instance.FindThingByID(ids[0]) as Npc;
            if (npc == null)
                return;
            npc.RemoveCommand("GoMapExplore", false);
            npc.AddCommand("GoMapExplore", place, stay);
            Hide();
        }, g_emNpcRank.Disciple, 1, 1, null, (npc) =>
        {
            return npc.CanDoAction && npc.LingV >= cost && npc.CheckCommandSingle("GoMapExplore", false) == null;
        }, stay ? TFMgr.Get("选择驻留的弟子") : TFMgr.Get("选择历练的弟子"));
    }
}
