/*
 * Exposes game services to Lua scripts through one instance whose methods mostly forward to
 * singleton managers: world flags, weather, warehouse counts, places, schools, mods, achievements,
 * effects, audio and UI dialogs. The constructor caches World.Instance and its map. Weather, day,
 * warehouse and save calls use that cached world, while flag, seed and random calls go to
 * World.Instance or static World methods directly. Lua functions and tables are turned into C#
 * delegates and lists before being handed to windows and renderers, so their callbacks run back
 * into Lua when those finish.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using XiaWorld;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class WorldLuaHelper
{
    /// <summary>
    /// Captured once in the constructor, so the helper must be created after World.Instance exists
    /// for the members that read this field.
    /// </summary>
    private World world;
    private Map map;
    public WorldLuaHelper()
    {
        world = World.Instance;
        map = world.map;
    }
    /// <summary>
    /// Wraps a Lua function as an Action over the selected ids. A null function yields a null
    /// delegate rather than a no-op.
    /// </summary>
    public Action<List<int>> GetSelectNpcCallback(LuaFunction func)
    {
        if (func == null)
            return null;
        return (rs) => { func.Call(rs); };
    }
    public int GetSchoolRank(int id = 0)
    {
        var data = SchoolGlobleMgr.Instance.GetSchoolData(id);
        if (data != null)
            return (int)data.Rank;
        return 0;
    }
    public string GetSchoolName(int id)
    {
        var data = SchoolGlobleMgr.Instance.GetSchoolData(id);
        if (data != null)
            return data.Name;
        return null;
    }
    public string GetPlaceName(string place)
    {
        PlaceDef pData = PlacesMgr.Instance.GetPlaceDef(place);
        if (pData != null)
            return pData.DisplayName;
        return null;
    }
    public int GetPlaceSchool(string place)
    {
        PlacesMgr.PlaceData pData = PlacesMgr.Instance.GetPlaceData(place);
        if (pData != null)
            return pData.School;
        return 0;
    }
    /// <summary>
    /// Encodes mod status as -1 when no mod by that name is found, 0 when it is active, and 1 when
    /// it is present but inactive.
    /// </summary>
    public int GetModState(string name)
    {
        ModsMgr.ModData data = ModsMgr.Instance.FindMod(name);
        if (data == null)
            return -1;
        return data.IsActive ? 0 : 1;
    }
    public float GetModVersion(string name)
    {
        ModsMgr.ModData data = ModsMgr.Instance.FindMod(name);
        if (data == null)
            return 0f;
        return data.Version;
    }
    // 凤死了
    public void FengSi(int key)
    {
        // The egg is only produced while the flag is still 0. The flag is raised afterwards, so
        // the first call produces the egg and later calls do not; moving AddFlag above this check
        // would stop the egg from ever appearing.
        if (World.Instance.GetFlag(g_emWorldFlag.Boss_FinishXiongFeng) == 0)
            BreedingMgr.Instance.DoBirthNewAnimalEgg("MiniFeng", key, "Item_FengEgg");
        
        MessageMgr.Instance.RemoveChainEventMessage(2);
        World.Instance.AddFlag(g_emWorldFlag.Boss_FinishXiongFeng, 1);
        GameWatch.Instance.Achievement.UnLockAchievement(2025);
    }
    public void UnLockAchievement(int id)
    {
        GameWatch.Instance.Achievement.UnLockAchievement(id);
    }
    // 释放魔法
    public void CastMagic(Thing bind, string name, string icon = null)
    {
        var args = new UIMainMenuListDef_Data() { Icon= icon };
        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.MagicCommand, icon==null?null: args, false, new object[] { name, bind });
    }
    // 进入选择对象界面 第一个参数固定为一个字符串（LuaMode枚举定义的lua_mode的key），之后的参数为任意数量任意类型参数。
    public void EnterUILuaMode(params object[] objs)
    {
        GException.G_Assert(objs.Length > 0 && objs[0] is string);
        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Lua, null, false, objs);
    }
    // 为持久储存的成就统计累加
    public void AddAchievementCount(string lable, int count)
    {
        GameWatch.Instance.Achievement.AddCount(GameUlt.String2Enum<g_emAchievementCountKind>(lable), count);
    }
    // 随机获取一个门派 [min - max] 如果错误则回到范围内
    public int RandomSchool(int rankmin = -4, int rankmax = 4)
    {
        return PlacesMgr.Instance.RandomPlaceSchool(rankmin, rankmax);
    }
    // 天气系统 开始
    public void BeginWeather(string name, bool over = false, int bind = 0, bool now = false, Npc caster = null)
    {
        world.Weather.BeginWeather(name, over, bind, now, caster);
    }
    public void StopWeather(string name)
    {
        world.Weather.StopWeather(name);
    }
    public bool CheckWeatherExist(string name)
    {
        return world.Weather.CheckWeatherExist(name);
    }
    // 获取天数
    public int DayCount
    {
        get { return world.DayCount; }
    }
    // 获取实时计算的天数秒数（0-Mgr.Instance.DSecond）
    public float DaySecond
    {
        get { return world.DaySecond; }
    }
    public int RandomInt(int min, int max)
    {
        return World.RandomRange(min, max);
    }
    public float RandomFloat(float min, float max)
    {
        return World.RandomRange(min, max);
    }
    public void ShowMsgBox(string txt, string title)
    {
        Wnd_Message.Show(txt, 1, null, true, title);
    }
    /// <summary>
    /// Asks the main manager to save only in HardCore mode; in any other mode the call does
    /// nothing.
    /// </summary>
    public void NeedSave()
    {
        if (world.GameMode == g_emGameMode.HardCore)
            MainManager.Instance.NeedSave();
    }
    public void RayEffect(Vector3 from, Vector3 to, float dt)
    {
    }


    public int GetBuildingCount(string name)
    {
        return world.Warehouse.GetBuildingCount(name);
    }

    public int GetBuildingCountByTag(string tag)
    {
        return world.Warehouse.GetBuildingCountByTag(tag);
    }

    public int GetItemCount(string name)
    {
        return world.Warehouse.GetItemCount(name);
    }
    public int GetItemCountByLable(string lable)
    {
        return world.Warehouse.GetItemLableCount(GameUlt.String2Enum<g_emItemLable>(lable));
    }

    public string RandomGong()
    {
        return PracticeMgr.Instance.RandomUnLockGong();
    }
    /// <summary>
    /// Reports false when the school manager's gong list has not been created, instead of calling
    /// Contains on it.
    /// </summary>
    public bool IsGongUnLocked(string name)
    {
        if (SchoolMgr.Instance.GongList == null)
            return false;
        return SchoolMgr.Instance.GongList.Contains(name);
    }
    public bool CheckRate(float r)
    {
        return World.RandomRate(r);
    }
    /// <summary>
    /// All four PlayEffect overloads take an effect from the pool by id or path and return its
    /// EffectHelper component, or null when the pool returns nothing. The int key overloads first
    /// convert a grid key to a world position with Grid2Pos. kill is handed to the pool unchanged,
    /// 5 by default.
    /// </summary>
    public EffectHelper PlayEffect(int id, int key,float kill=5)
    {
        var effect = EffectPool.Instance.GetEffect(id, GridMgr.Inst.Grid2Pos(key),kill);
        if (effect == null)
            return null;
        return effect.GetComponent<EffectHelper>();
    }
    public EffectHelper PlayEffect(int id, Vector3 pos, float kill = 5)
    {
        var effect = EffectPool.Instance.GetEffect(id, pos, kill);
        if (effect == null)
            return null;
        return effect.GetComponent<EffectHelper>();
    }
    public EffectHelper PlayEffect(string path, Vector3 pos, float kill = 5)
    {
        var effect = EffectPool.Instance.GetEffect(path, pos, kill);
        if (effect == null)
            return null;
        return effect.GetComponent<EffectHelper>();
    }
    public EffectHelper PlayEffect(string path, int key, float kill = 5)
    {
        var effect = EffectPool.Instance.GetEffect(path, GridMgr.Inst.Grid2Pos(key), kill);
        if (effect == null)
            return null;
        return effect.GetComponent<EffectHelper>();
    }
    /// <summary>
    /// Script flags are stored under the key plus 100000, so GetWorldFlag(5) reads world flag
    /// 100005. SetWorldFlag uses the same offset, as do GetFlag and SetFlag on things, and these
    /// must stay in step.
    /// </summary>
    public int GetWorldFlag(int key)
    {
        return World.Instance.GetFlag(key + 100000);
    }
    public void SetWorldFlag(int key, int v)
    {
        World.Instance.SetFlag(key + 100000, v);
    }
    /// <summary>
    /// A seed of 0 is replaced by a value from Unity's own generator between -999999999 and
    /// 999999999, so passing 0 gives an unpredictable seed rather than a fixed one.
    /// </summary>
    public void SetRandomSeed(int seed = 0)
    {
        if (seed == 0)
            seed = UnityEngine.Random.Range(-999999999, 999999999);
        World.SetRandomSeed(seed);
    }
    /// <summary>
    /// Copies the Lua table's string values into a list in the order ForEach visits them. When a
    /// Lua function is given, the window's callback forwards the chosen index to it and hands back
    /// the string it returns.
    /// </summary>
    public void ShowStoryBox(string txt, string title, LuaTable selects = null, LuaFunction func=null)
    {
        List<string> names = null;
        if(selects!=null)
        {
            names = new List<string>();
            selects.ForEach<int, string>((k, v) => { names.Add(v); });
        }
        if(func!=null)
            Wnd_StorySelect.Select(title, txt, (select)=> { return func.Func<int, string>(select); }, names);
        else
            Wnd_StorySelect.Select(title, txt, null, names);
    }
    public void ShowSelectBox(string title, LuaTable selects, int min, int max, LuaFunction func)
    {
        List<string> names = null;
        if (selects != null)
        {
            names = new List<string>();
            selects.ForEach<int, string>((k, v) => { names.Add(v); });
        }
        // The null check sits inside the callback, so the window always receives a delegate. The
        // four nulls fill the arguments between max and title.
        Wnd_SelectCommon.Instance.Select(names, (rs) => { if (func != null) func.Action(rs); }, min, max,null, null, null, null, title);
    }
    public void AddNewInputKeyData(string ID, string Name, string Type, string InitialKey1 = null, string InitialKey2 = null, string IgnoreCombinationkeys = null)
    {
        InputMgr.Instance.AddNewInputKeyData(ID, Name, Type, InitialKey1, InitialKey2, IgnoreCombinationkeys, true);
    }
    public void CameraShake(float t, float power)
    {
        MapCamera.Instance.ShakeCamera(t, power);
    }
    public XiaWorld.Thing GetSelectThing()
    {
        return UILogicMode_Select.Instance.CurSelectThing;
    }
    public void PlayBGM(string path, bool loop = false)
    {
        GameWatch.Instance.PlayBGM(path, loop, true);
    }
    public void PlayAudio(string path)
    {
        GameWatch.Instance.PlayUIAudio(path);
    }
    public void PlayBossAudio(string path, bool loop = false)
    {
        GameWatch.Instance.PlayBossVoice(path, loop);
    }
    public void PlaySound(string path, Vector3 pos)
    {
        GameWatch.Instance.PlaySound(pos, path);
    }
    /// <summary>
    /// The Lua callback is wrapped, so a null function is tolerated when the line finishes. A
    /// non-empty color string is parsed as an HTML color and applied to the returned line. The int
    /// overload below does the same after converting both grid keys to positions.
    /// </summary>
    public void FlyLineEffect(Vector3 begin, Vector3 end, float t, LuaFunction func = null,string color=null,Transform begint = null, Transform endt = null, string obj = "Effect/System/FlyLine")
    {
        var flyLine =FlyLineRender.Fly(begin, end, t, (p) => { if (func != null) func.Action(p); },begint,endt,obj);

        if (!string.IsNullOrEmpty(color))
        {
            flyLine.SetColor(GameUlt.HtmlString2Color(color));
        }
    }

    public void FlyLineEffect(int begin, int end, float t, LuaFunction func = null, string color = null, Transform begint = null, Transform endt = null, string obj = "Effect/System/FlyLine")
    {
        var flyLine = FlyLineRender.Fly(GridMgr.Inst.Grid2Pos(begin), GridMgr.Inst.Grid2Pos(end), t, (p) => { if (func != null) func.Action(p); }, begint, endt, obj);

        if (!string.IsNullOrEmpty(color))
        {
            flyLine.SetColor(GameUlt.HtmlString2Color(color));
        }
    }

    /// <summary>
    /// A null or empty color sends null in the color slot; otherwise the HTML color string is
    /// parsed. The start, beam and hit prefab paths default to the arcane set.
    /// </summary>
    public BeamRender BeamRenderEffect(Vector3 from, Vector3 to, float t, Action<Vector3> cb = null, 
        Transform begin = null, Transform end = null, string color = null,
        string start = "Effect/A/Prefabs/Beams/Start/ArcaneBeamStart",
        string beam = "Effect/A/Prefabs/Beams/Beam/Arcane Beam",
        string hit = "Effect/A/Prefabs/Beams/Impact/ArcaneBeamImpact"
        )
    {
        if (string.IsNullOrEmpty(color))
        {
            return BeamRender.Begin(from, to, t, cb, begin, end,null, start, beam, hit);
        }
        return BeamRender.Begin(from, to, t, cb, begin, end, GameUlt.HtmlString2Color(color), start, beam, hit);
    }

    public void OpenFuMaker()
    {
        Wnd_FuPatinter.Instance.ShowOrUpdate(true);
    }
    public void AddDaNeng(params string[] dropKey)
    {
        var info = SpNpcMgr.Instance.AddSpNpc(dropKey);
        // The format puts argument 1 (Title) in the first brackets and argument 0 (Name) in the
        // second.
        GameDefine.AddTempDescLine(string.Format(TFMgr.Get("上古时期叱咤风云的[{1}]·[{0}]出世了！"), info.Name, info.Title));
    }
    /// <summary>
    /// Fills the given Lua table as a 1-based array in the manager's iteration order. Entries
    /// already in the table beyond those written are left in place, and nothing is written when the
    /// list is null.
    /// </summary>
    public void GetDaNeng(LuaTable tb)
    {
        if (SpNpcMgr.Instance.m_SpNpcInfo == null)
            return;
        int index = 0;
        foreach (var info in SpNpcMgr.Instance.m_SpNpcInfo)
        {
            tb.Set(index + 1, info);
            index++;
        }
    }
    public void CallDaNeng(int idx)
    {
        SpNpcMgr.Instance.CallSpNpc(idx);
    }
    public void CallDaNeng(string name)
    {
        SpNpcMgr.Instance.CallSpNpc(name);
    }
    public int GetFlag(Thing thing, int index)
    {
       return thing.CheckSpecialFlag(index + 100000);
    }
    public void SetFlag(Thing thing, int index, int value)
    {
        thing.SetSpecialFlag(index + 100000, value);
    }

    // 添加信息
    public void AddMsg(string txt, params object[] objs)
    {
        // txt is expanded with string.Format before reaching GetFixedStory, so braces in txt are
        // read as format items.
        GameDefine.AddTempDescLine(GameDefine.GetFixedStory(null, string.Format(txt, objs)));
    }
    // 检查一个地点是否被解锁
    public bool CheckPlaceUnLock(string name)
    {
        if (string.IsNullOrEmpty(name))
            return false;
        // Returns the negation of IsLocked, so true means the place is unlocked.
        return !PlacesMgr.Instance.IsLocked(name);
    }
    // 解锁一个地点
    public bool UnLockPlace(string name)
    {
        // Returns true only when the manager returns data for a newly unlocked place, after
        // posting a message with its display name. A null result counts as already known and posts
        // a different message, while an empty name returns false with no message.
        if (string.IsNullOrEmpty(name))
            return false;
        var pData = PlacesMgr.Instance.UnLockPlace(name);
        if (pData != null)
        {
            // 推送信息
            var placeDef = PlacesMgr.Instance.GetPlaceDef(name);
            // 发现新的地点：*****
            string shortDesc = string.Format(TFMgr.Get("发现新的地点：{0}"), placeDef.DisplayName);
            GameDefine.AddTempDescLine(shortDesc);
            return true;
        }
        else
        {
            GameDefine.AddTempDescLine(TFMgr.Get("但是这个地点你已经知道了"));
        }
        return false;
    }
}
