/*
 * Tracks which tutorial tasks are finished and derives a progress level from them. Tasks maps task
 * ids to a title and description pair, and the ids fall into three tiers of six: 1-6, 11-16 and
 * 21-26. FinishTask records ids in the Finished list and raises a TaskUpdate event for each new
 * id. It triggers a game event once all tasks are done. GetLevel and CheckTask read that list,
 * Save and Load carry it through SL_GAME, and Instance is only set between Init and Destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    public class TeachMgr : IManagerModule
    {
        /// <summary>
        /// Each value holds two strings passed through TFMgr.Get, with the task title at index 0
        /// and its description at index 1. The id gaps between tiers match the way GetLevel builds
        /// ids as tier*10+step.
        /// </summary>
        public Dictionary<int, string[]> Tasks = new Dictionary<int, string[]>
        {
            {
                1,
                new string[]
                {
                    TFMgr.Get("积累木料"),
                    TFMgr.Get("建造材料加工点，并在材料加工点完成50份木料的制作")
                }
            },
            {
                2,  new string[]
                {
                    TFMgr.Get("有家可归"),
                    TFMgr.Get("建造一个房间，并为每个角色分配床铺")
                }
            },
            {
                3, new string[]
                {
                    TFMgr.Get("开垦农田"),
                    TFMgr.Get("规划一片农田，并将作物设定为小麦。（灵土，沃土肥沃度较高，更适宜植物生长）")
                }
            },
            {
                4, new string[]
                {
                    TFMgr.Get("获得水源"),
                    TFMgr.Get("建造水井，以获得干净的水源。")
                }
            },
            {
                5, new string[]
                {
                    TFMgr.Get("粮食储备"),
                    TFMgr.Get("积累50份耐储存的食物（烤肉/面饼/果脯）")
                }
            },
            {
                6,  new string[]
                {
                    TFMgr.Get("修仙之始"),
                    TFMgr.Get("将一名弟子完成筑基，并晋升内门")
                }
            },
            {
                11, new string[]
                {
                    TFMgr.Get("建立门派"),
                    TFMgr.Get("打开右下角的门派面板，建立自己的门派。")
                }
            },
            {
                12, new string[]
                {
                    TFMgr.Get("灵药仙草"),
                    TFMgr.Get("规划一片药田，并将作物设定为灵仙草。")
                }
            },
            {
                13, new string[]
                {
                    TFMgr.Get("风水堪舆"),
                    TFMgr.Get("建造观星台，并将一个房间的风水调整到吉或者大吉。")
                }
            },
            {
                14, new string[]
                {
                    TFMgr.Get("突破瓶颈"),
                    TFMgr.Get("尝试突破瓶颈一次，不论成功与否。")
                }
            },

            {
                15, new string[]
                {
                    TFMgr.Get("符箓绘制"),
                    TFMgr.Get("画一张轻身符，并给一个弟子装备")
                }
            },

            {
                16, new string[]
                {
                    TFMgr.Get("初涉红尘"),
                    TFMgr.Get("完成秘闻太一石匣（秘闻触发后，通过历练，前往南屏村完成。）")
                }
            },

            {
                21, new string[]
                {
                    TFMgr.Get("心境圆润"),
                    TFMgr.Get("将心境调整到圆润。（选择角色，通过屏幕下方的人物面板，切换至调心模式，角色会专心恢复心境。情绪会影响心境的最大值，想要良好的心境请先保证良好的情绪。）")
                }
            },
            {
                22, new string[]
                {
                    TFMgr.Get("参玄悟妙"),
                    TFMgr.Get("积累2000点参悟点。（选择角色，通过屏幕下方的人物面板，切换至练功模式，角色会专心练功，加速参悟点的积累。）")
                }
            },

            {
                23, new string[]
                {
                    TFMgr.Get("领悟道法"),
                    TFMgr.Get("参悟一次秘籍。（通过修炼面板-参悟进入参悟树来参悟秘籍。）")
                }
            },

            {
                24, new string[]
                {
                    TFMgr.Get("法宝炼制"),
                    TFMgr.Get("建造炼宝台，并完成一次法宝炼制。")
                }
            },

            {
                25, new string[]
                {
                    TFMgr.Get("开炉炼丹"),
                    TFMgr.Get("建造炼丹炉，并完成一次精元丹的炼制。")
                }
            },

            {
                26, new string[]
                {
                    TFMgr.Get("结丹修士"),
                    TFMgr.Get("将一名修行者突破到结丹境界（选择角色，通过屏幕下方的人物面板，切换至练功模式，可以专攻修炼，以提高境界。）")
                }
            }

        };


        /// <summary>
        /// Holds finished task ids in completion order. FinishTask keeps this list free of
        /// duplicates, and Save hands this same list to the save data.
        /// </summary>
        private List<int> Finished = new List<int>();

        public TeachMgr()
        {
        }

        /// <summary>
        /// Init sets this and Destroy clears it, so it is null outside that window.
        /// </summary>
        public static TeachMgr Instance { get; private set; }
        public override void Init()
        {
            Instance = this;
        }

        /// <summary>
        /// Counts whole finished tiers by checking ids in order and stopping at the first missing
        /// one, so a later tier never counts while an earlier one is incomplete. For example, if
        /// ids 1-6 and 11-15 are finished but 16 is not, the result is 1.
        /// </summary>
        public int GetLevel()
        {
            int ret = 0;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 1; j < 7; j++)
                {
                    if (!CheckTask(i * 10 + j))
                        return ret;
                }
                ret++;
            }

            return Mathf.Clamp(ret, 0, 3);
        }
        public bool CheckTask(int id)
        {
            return Finished.Contains(id);
        }

        public void FinishTask(int id)
        {
            // A completion is recorded only while World.Instance.NewBee is true; otherwise the
            // call does nothing.
            if (!World.Instance.NewBee)
                return;
            // Repeat calls for the same id are ignored, so the events fire once per task.
            if (Finished.Contains(id))
                return;

            Finished.Add(id);
            EventMgr.Instance.EventTrigger(g_emEvent.TaskUpdate);
            // This compares counts rather than ids, so the final event fires when the list size
            // first reaches the number of entries in Tasks.
            if (Finished.Count == Tasks.Count)
                GameEventMgr.Instance.TriggerEvent(10026);
        }

        public override void Save(SL_GAME data)
        {
            data.Teach = new SL_TEACH();
            // The live list is stored here, not a copy.
            data.Teach.Finished = Finished;
            base.Save(data);
        }

        public override IEnumerator Load(SL_GAME data)
        {
            // A save without teach data leaves the current list in place.
            if (data.Teach != null && data.Teach.Finished != null)
                Finished = data.Teach.Finished;
            return base.Load(data);
        }

        public override void AfterLoad(SL_GAME data)
        {
        }

        public override void Destroy()
        {
            Instance = null;
        }
    }
}
