/*
 * Shows a modal achievement window that lists each achievement with its unlock state and progress,
 * and lists running totals for the tracked counters. OnInit wires the buttons. Refresh can sync
 * unlocks with Steam before rebuilding the lists in OnShowUpdate. Hiding the window disposes it,
 * so ShowWnd creates a new one each time.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;
using static XiaWorld.AchievementMgr;

public class Wnd_Achievement : Window
{
    public static void ShowWnd()
    {
        Wnd_Achievement wnd_Achievement = new Wnd_Achievement();
        wnd_Achievement.Show(new object[0]);
    }

    protected override void OnInit()
    {
        this.UIInfo = UI_WindowAchievement.CreateInstance();
        base.contentPane = this.UIInfo;
        base.closeButton = this.UIInfo.m_frame.m_n5;
        base.modal = true;
        // This button adds 1 to the Ghost_Count counter.
        this.UIInfo.m_n37.onClick.Add(delegate ()
        {
            GameWatch.Instance.Achievement.AddCount(XiaWorld.g_emAchievementCountKind.Ghost_Count, 1f);
        });
        // This button clears all achievement data through AchievementMgr.
        this.UIInfo.m_n38.onClick.Add(delegate ()
        {
            GameWatch.Instance.Achievement.ClearAll();
        });
        base.Center();
        this.UIInfo.m_Refresh.onClick.Add(delegate ()
        {
            this.RefreshAchievement();
        });
    }

    /// <summary>
    /// This only does something in ST mode with Steam initialized. A local unlock that has a
    /// SteamID is pushed to Steam, and an achievement Steam reports as earned is marked unlocked
    /// locally, so the sync goes both ways before the list is rebuilt.
    /// </summary>
    private void RefreshAchievement()
    {
        if (GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized)
        {
            foreach (KeyValuePair<int, AchievementData> keyValuePair in GameWatch.Instance.Achievement.Achievements)
            {
                if (keyValuePair.Value.UnLock && !string.IsNullOrEmpty(keyValuePair.Value.SteamID))
                {
                    SteamManager.Instance.UnlockAchievement(keyValuePair.Value.SteamID);
                }
                if (SteamManager.Instance.GetAchievement(keyValuePair.Value.SteamID))
                {
                    keyValuePair.Value.UnLock = true;
                }
            }
        }
        this.OnShowUpdate(new object[0]);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        this.UIInfo.m_n36.RemoveChildrenToPool();
        List<AchievementMgr.AchievementData> list = new List<AchievementMgr.AchievementData>();
        list.AddRange(GameWatch.Instance.Achievement.Achievements.Values);
        // Unlocked entries get -100000 added to their ID, so they sort before locked ones and each
        // group stays in ID order. For example, unlocked ID 5 gives -99995, which comes before
        // locked ID 3. This holds while IDs stay below 100000.
        list.Sort((AchievementMgr.AchievementData d1, AchievementMgr.AchievementData d2) => ((d1.UnLock ? -100000 : 0) + d1.ID).CompareTo((d2.UnLock ? -100000 : 0) + d2.ID));
        int unlockedCount = 0;
        for (int i = 0; i < list.Count; i++)
        {
            AchievementMgr.AchievementData achievementData = list[i];
            // A hidden achievement is listed only once it is unlocked. The title's total still
            // counts it, because the total uses list.Count.
            if (!achievementData.Hide || achievementData.UnLock)
            {
                UI_AchievementBnt ui_AchievementBnt = this.UIInfo.m_n36.AddItemFromPool() as UI_AchievementBnt;
                ui_AchievementBnt.title = achievementData.Name;
                if (achievementData.UnLock)
                {
                    ui_AchievementBnt.icon = achievementData.Icon;
                    ui_AchievementBnt.m_title.grayed = false;
                    unlockedCount++;
                    ui_AchievementBnt.m_n203.visible = false;
                    // The tooltip shows the name, then the icon as an inline image, then the
                    // description, all centred.
                    ui_AchievementBnt.tooltips = string.Format("\n[align=center]{1}\n[img]{0}[/img]\n{2}[/align]", achievementData.Icon, achievementData.Name, achievementData.Desc);
                }
                else
                {
                    ui_AchievementBnt.m_title.grayed = true;
                    ui_AchievementBnt.m_n203.visible = true;
                    string text = string.Format("{0}\n{1}", achievementData.Name, achievementData.Desc);
                    // Only events strictly between ClosedDoor and Complex in the enum have a
                    // numeric counter. For them the bar fills with the fraction still missing;
                    // count 3 of fParam 10 gives 0.7. Any other event gets a full bar and no
                    // progress text.
                    if (achievementData.Event > g_emAchievementCountKind.ClosedDoor && achievementData.Event < g_emAchievementCountKind.Complex)
                    {
                        ui_AchievementBnt.m_jindu.fillAmount = 1f - GameWatch.Instance.Achievement.GetCount(achievementData.Event) / achievementData.fParam;
                        text += string.Format(TFMgr.Get("\n进度：{0:F0}/{1:F0}"), GameWatch.Instance.Achievement.GetCount(achievementData.Event), achievementData.fParam);
                    }
                    else
                    {
                        ui_AchievementBnt.m_jindu.fillAmount = 1f;
                    }
                    ui_AchievementBnt.tooltips = text;
                }
            }
        }
        // unlockedCount counts only the entries drawn, and every unlocked entry is drawn.
        this.UIInfo.m_frame.title = string.Format(TFMgr.Get("成就 ({0}/{1})"), unlockedCount, list.Count);
        this.UIInfo.m_n32.RemoveChildrenToPool();
        // This walks every counter kind from God_Count up to _CountEnd. A kind without a format
        // string in CountDesc is skipped.
        for (g_emAchievementCountKind kind = g_emAchievementCountKind.God_Count; kind < g_emAchievementCountKind._CountEnd; kind++)
        {
            if (this.CountDesc.ContainsKey(kind))
            {
                GLabel asLabel = this.UIInfo.m_n32.AddItemFromPool().asLabel;
                asLabel.title = string.Format(this.CountDesc[kind], GameWatch.Instance.Achievement.GetCount(kind));
            }
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnHide()
    {
        base.Dispose();
    }

    private UI_WindowAchievement UIInfo;

    /// <summary>
    /// These are the format strings for the counter list, localized through TFMgr once when the
    /// window is created. {0:F0} prints the counter as a whole number.
    /// </summary>
    private Dictionary<g_emAchievementCountKind, string> CountDesc = new Dictionary<g_emAchievementCountKind, string>
    {
        {
            g_emAchievementCountKind.God_Count,
            TFMgr.Get("飞升：{0:F0}人")
        },
        {
            g_emAchievementCountKind.Explore_Count,
            TFMgr.Get("历练：{0:F0}次")
        },
        {
            g_emAchievementCountKind.Dan_Count,
            TFMgr.Get("炼丹：{0:F0}次")
        },
        {
            g_emAchievementCountKind.Refining_Count,
            TFMgr.Get("炼宝：{0:F0}次")
        },
        {
            g_emAchievementCountKind.Fu_Count,
            TFMgr.Get("画符：{0:F0}次")
        },
        {
            g_emAchievementCountKind.Kill_Count,
            TFMgr.Get("击杀生物：{0:F0}个")
        },
        {
            g_emAchievementCountKind.KillDisciple_Count,
            TFMgr.Get("击杀修行者：{0:F0}个")
        },
        {
            g_emAchievementCountKind.Food_Count,
            TFMgr.Get("制作食物：{0:F0}种")
        },
        {
            g_emAchievementCountKind.ArtItem_Count,
            TFMgr.Get("稀有艺术品：{0:F0}个")
        },
        {
            g_emAchievementCountKind.Persuade_Count,
            TFMgr.Get("说服成功：{0:F0}次")
        },
        {
            g_emAchievementCountKind.Esoterica_Count,
            TFMgr.Get("习得秘籍：{0:F0}本")
        },
        {
            g_emAchievementCountKind.Die_Count,
            TFMgr.Get("弟子死亡：{0:F0}个")
        },
        {
            g_emAchievementCountKind.DiscipleDie_Count,
            TFMgr.Get("内门弟子死亡：{0:F0}个")
        },
        {
            g_emAchievementCountKind.RobBody_Count,
            TFMgr.Get("夺舍：{0:F0}次")
        },
        {
            g_emAchievementCountKind.ClosedDoor_Count,
            TFMgr.Get("入定：{0:F0}秒")
        },
        {
            g_emAchievementCountKind.SeachSoul_Count,
            TFMgr.Get("搜魂大法：{0:F0}次")
        },
        {
            g_emAchievementCountKind.RobAge_Count,
            TFMgr.Get("夺取寿命：{0:F0}秒")
        },
        {
            g_emAchievementCountKind.RefiningSoul_Count,
            TFMgr.Get("炼魂：{0:F0}次")
        },
        {
            g_emAchievementCountKind.Ghost_Count,
            TFMgr.Get("摄神御鬼：{0:F0}次")
        },
        {
            g_emAchievementCountKind.RefiningBody_Count,
            TFMgr.Get("炼化尸体：{0:F0}")
        },
        {
            g_emAchievementCountKind.Sacrifice_Count,
            TFMgr.Get("献祭：{0:F0}次")
        },
        {
            g_emAchievementCountKind.Parasitic_Count,
            TFMgr.Get("魂体寄生：{0:F0}次")
        },
        {
            g_emAchievementCountKind.SchoolFabao_Count,
            TFMgr.Get("获取镇派法宝：{0:F0}个")
        }
    };
}
