/*
 * Shows a draggable, centred window that follows one Npc and keeps its name, spirit bar, per-part
 * bars, state text, equipped weapon sliders and buff icons current. Get creates and shows the
 * window for a thing, and OnInit builds the UI and wires the close button. OnUpdate refreshes at
 * most every half second and disposes the window once the thing becomes invalid. Each time it does
 * refresh, it ends by calling UpdateBuff. While the window is open, the thing's ID is a key in
 * PanelThingInfo.m_bossFouseWindows, and both close paths remove that key before disposing.
 */
using FairyGUI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;



public class Wnd_BossFouseWindow : Window
{
    /// <summary>
    /// Set by Get before Show; the refresh code reads it as an Npc.
    /// </summary>
    private Thing _thing;
    public UI_BossFouseWindow _BossFouseWindow;
    protected override void OnInit()
    {
        base.OnInit();
        _BossFouseWindow = UI_BossFouseWindow.CreateInstance();
        contentPane = _BossFouseWindow;
        draggable = true;
        this.Center();
        // Removes the registry entry before disposing, so the panel's map no longer holds this
        // window once it is gone.
        _BossFouseWindow.m_close.onClick.Add(() =>
        {
            Wnd_GameMain.Instance.PanelThingInfo.m_bossFouseWindows.Remove(_thing.ID);
            Dispose();
        });
    }

    public static Wnd_BossFouseWindow Get(Thing thing)
    {
        Wnd_BossFouseWindow w = new Wnd_BossFouseWindow();
        w._thing = thing;
        w.Show();
        return w;
    }
    /// <summary>
    /// The timer starts just under updateTime, so the first refresh comes after about 0.01 seconds
    /// of frame time, not a full half second.
    /// </summary>
    float updateTime = 0.5f,timer = 0.49f;
    /// <summary>
    /// Stays false until the first refresh, so the paused-game check below lets the window fill in
    /// once even while the game is not running.
    /// </summary>
    bool frist = false;
    protected override void OnUpdate()
    {
        if (MainManager.Instance == null)
        {
            return;
        }
        if (!MainManager.Instance.Runing && frist)
        {
            return;
        }

        // A hidden window does no work at all, including the validity check below.
        if (!_BossFouseWindow.visible)
            return;
        if (_thing == null || !_thing.IsValid)
        {
            if (_thing != null)
                Wnd_GameMain.Instance.PanelThingInfo.m_bossFouseWindows.Remove(_thing.ID);
            Dispose();
            return;
        }
        // Frame time builds up until it reaches 0.5 seconds; at 0.02 seconds per frame, starting
        // from zero, that takes 25 frames.
        if (timer < updateTime)
        {
            timer += Time.deltaTime;
            return;
        }
        timer = 0;
        frist = true;
        Npc npc = _thing as Npc;
        _BossFouseWindow.m_name.text = npc.GetName();
        // Only Boss races update the main spirit bar and level text; for other races these keep
        // whatever they showed before.
        if (npc.Race.RaceType == g_emNpcRaceType.Boss)
        {
            float max = npc.MaxLing;
            _BossFouseWindow.m_Ling.max = max;
            _BossFouseWindow.m_Ling.value = npc.LingV;
            _BossFouseWindow.m_Ling.tooltips = string.Format(TFMgr.Get("灵气:{0:N0}/{1:N0}"), npc.LingV, max);
            _BossFouseWindow.m_level.text = string.Format("{0:F0}", npc.LingV);
        }
        if (npc.FightParts != null)
        {
            // Unlike the weapon and buff lists, the part list is cleared to the pool and rebuilt
            // on every refresh.
            _BossFouseWindow.m_bloodlist.RemoveChildrenToPool();
            foreach (KeyValuePair<string, Npc.FightPartData> item in npc.FightParts)
            {
                if(item.Key == "root")
                {
                    continue;
                }
                if (item.Value == null)
                {
                    continue;
                }
                // A part with St equal to 1 shows a fixed, disabled 100/100 bar with a "-" level.
                // Any other part looks up its linked Npc by ID and is left out if that Npc is not
                // found or is not selectable.
                if(item.Value.St == 1)
                {
                    RacePart part = npc.Race.GetPart(item.Key);
                    var v = _BossFouseWindow.m_bloodlist.AddItemFromPool() as UI_BossFouseWindowPartProgressBar;
                    v.m_text.text = part.DisplayName;
                    v.value = 100;
                    v.max = 100;
                    v.enabled = false;
                    v.m_level.text = "-";
                }
                else
                {
                    Npc child = ThingMgr.Instance.FindThingByID(item.Value.ID) as Npc;
                    if (child == null || child.IsSelectAble == false) continue;
                    RacePart part = npc.Race.GetPart(item.Key);
                    var v = _BossFouseWindow.m_bloodlist.AddItemFromPool() as UI_BossFouseWindowPartProgressBar;
                    float max = child.MaxLing;
                    v.m_text.text = part.DisplayName;
                    v.value = child.LingV;
                    v.max = max;
                    v.tooltips = string.Format(TFMgr.Get("灵气:{0:N0}/{1:N0}"), child.LingV, max);
                    v.enabled = true;
                    v.m_level.text = string.Format("{0:F0}", child.LingV);
                }
            }
        }

        // For dead Npcs, the corpse or dying label includes CorpseTime; m_stateDes is not touched
        // on this path.
        if (npc.IsDeath)
        {
            if (npc.IsCorpse)
            {
                _BossFouseWindow.m_state.text = string.Format(TFMgr.Get("尸体({0:N0}秒)"), npc.CorpseTime);
            }
            else
            {
                _BossFouseWindow.m_state.text = string.Format(TFMgr.Get("弥留({0:N0}秒)"), npc.CorpseTime);
            }
        }
        else
        {
            if (npc.JobEngine.CurJob != null)
            {
                _BossFouseWindow.m_state.text = npc.JobEngine.CurJob.jobdef.DisplayName;
                _BossFouseWindow.m_stateDes.text = npc.JobEngine.CurJob.GetSimpleDesc()+ "...";
            }
            else
            {
                // The state text is built by appending: a sleeping prefix first, then downed, coma
                // and dying labels in that order.
                if (npc.HealthState != g_emNpcHealthState.Normal)
                {
                    string state = string.Empty;
                    if (npc.IsSleeping)
                    {
                        state = TFMgr.Get("(睡觉)");
                    }
                    if (npc.CheckHealthState(g_emNpcHealthState.Downed))
                    {
                        state = state + TFMgr.Get("倒地") + " ";
                    }
                    if (npc.CheckHealthState(g_emNpcHealthState.Coma))
                    {
                        state = state + TFMgr.Get("昏迷") + " ";
                    }
                    if (npc.CheckHealthState(g_emNpcHealthState.Dying))
                    {
                        state += TFMgr.Get("濒死");
                    }
                    _BossFouseWindow.m_state.text = state ;
                }
                else
                {
                    _BossFouseWindow.m_state.text = TFMgr.Get("(发呆)");
                }
            }
        }

        // The child count is read before the loop, so existing sliders are reused by position and
        // new ones come from the pool only past that count.
        int c = _BossFouseWindow.m_fabaoLingList.numChildren;
        int index = 0;
        foreach (g_emEquipType type in GameDefine.AtkFabaoEquipTypes)
        {
            ItemThing fabao = npc.GetEquip(type);
            if (fabao == null) continue;
            UI_FabaoSlider fabao_slider = null;
            if (index >= c)
            {
                fabao_slider = _BossFouseWindow.m_fabaoLingList.AddItemFromPool() as UI_FabaoSlider;
            }
            else
            {
                fabao_slider = _BossFouseWindow.m_fabaoLingList.GetChildAt(index) as UI_FabaoSlider;
            }
            float max = fabao.MaxLing;
            // The value is a percentage of MaxLing; for example, 30 out of 120 gives 25.
            fabao_slider.value = ((fabao.LingV / max) * 100);
            fabao_slider.tooltips = string.Format(TFMgr.Get("{2}\n灵气值：{0:N0}/{1:N0}\n法宝在空闲时，或灵气耗完后会从角色身上吸取灵气。"), fabao.LingV, max, fabao.GetName());
            index++;
        }
        c = _BossFouseWindow.m_fabaoLingList.numChildren;
        // Each removal shifts later children down, so it always removes at index. For example,
        // with index 2 and four children, the child at position 2 is removed twice.
        for (int i = index; i < c; i++)
        {
            _BossFouseWindow.m_fabaoLingList.RemoveChildAt(index);
        }
        UpdateBuff();

    }

    /// <summary>
    /// Syncs the buff icon list with the Npc's modifiers, reusing icons by position and trimming
    /// any left over at the end.
    /// </summary>
    private void UpdateBuff()
    {
        Npc npc = _thing as Npc;
        List<XiaWorld.Modifier.ModifierBase> modifiers = npc.PropertyMgr.m_lisModifiers;
        // Starts at -1 so that it ends as the last used position; index + 1 is the number of icons
        // shown.
        int index = -1;
        for (int i = 0; i < modifiers.Count; i++)
        {
            XiaWorld.Modifier.ModifierBase buff = modifiers[i];
            // Shows only valid modifiers, and only those whose def sets Display above zero unless
            // ShowAllBuff is on.
            if (buff.IsVaild && (buff.def.Display > 0 || GameMain.Instance.ShowAllBuff))
            {
                index++;
                UI_bufficon view = null;
                if (_BossFouseWindow.m_buffs.numChildren <= index)
                {
                    view = _BossFouseWindow.m_buffs.AddItemFromPool() as UI_bufficon;
                }
                else
                {
                    view = _BossFouseWindow.m_buffs.GetChildAt(index) as UI_bufficon;
                }
                Vector2 duration = buff.GetCurDuration();
                // A negative y means no finite duration, so the tooltip leaves out the remaining
                // time. Otherwise the remaining time is (1 - x) * y, clamped at zero; for example,
                // x 0.25 and y 60 gives 45.
                if (duration.y >= 0)
                {
                    view.tooltips = string.Format(TFMgr.Get("{2}{3}\n {0}\n剩余:{1}"), buff.GetDesc(), GameDefine.Time2String(Mathf.Max(0f, (1f - duration.x) * duration.y), false), buff.GetName(), buff.Stack > 1 ? string.Format("({0})", buff.Stack) : string.Empty);
                }
                else
                {
                    view.tooltips = string.Format("{1}{2}\n {0}", buff.GetDesc(), buff.GetName(), buff.Stack > 1 ? string.Format("({0})", buff.Stack) : string.Empty);
                }
                // The icon fill shows the fraction of the duration that remains.
                view.m_n59.fillAmount = (1f-duration.x);
                string name = buff.GetName();
                if (string.IsNullOrEmpty(name))
                {
                    name = buff.Name;
                }
                // The icon title is the first character of the display name, falling back to
                // buff.Name when the display name is empty.
                view.title = name.Substring(0, 1);
                if (buff.Stack > 1)
                {
                    view.m_n62.text = buff.Stack.ToString();
                }
                else
                {
                    view.m_n62.text = string.Empty;
                }
            }
        }
        // Returns any surplus icons beyond the shown count to the pool.
        if (_BossFouseWindow.m_buffs.numChildren > index + 1)
        {
            while (_BossFouseWindow.m_buffs.numChildren > index + 1)
            {
                _BossFouseWindow.m_buffs.RemoveChildToPoolAt(index + 1);
            }
        }
    }
}
