/*
 * Keeps the list of repair IDs already applied, saves that list, and after each load downloads a
 * remote function list and runs the matching Lua scripts. AfterLoad2 restores the list and then
 * starts the GetUpdate coroutine. GetUpdate filters entries by that list and by the loaded
 * version, fills functions, downloads each file and passes its text to LuaMgr. Save writes the
 * list back.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using XiaWorld.SaveLoad;
using XiaWorld;
/// <summary>
/// 修复器管理器
/// </summary>
public class RepairMgr : IManagerModule
{

    private Dictionary<int, string[]> functions = new Dictionary<int, string[]>();
    /// <summary>
    /// IDs that later loads skip; restored from the save and appended to as scripts run.
    /// </summary>
    private List<int> repairMgrID;

    public RepairMgr()
    {

    }

    public override void Init()
    {

    }


    public override void AfterLoad2(SL_GAME data)
    {

        var tempList = data.Repair;
        if (tempList != null)
        {
            repairMgrID = data.Repair._UnNeedRepairID;
        }



        if (repairMgrID == null)
        {
            // Guarantees that GetUpdate and Save have a list even when the save has no repair
            // section.
            repairMgrID = new List<int>();
        }
        CheckGameVaild();

    }




    public override void Save(SL_GAME data)
    {
        data.Repair = new SL_Repair();
        data.Repair._UnNeedRepairID = new List<int>();
        if (repairMgrID != null)
        {
            foreach (var arg in repairMgrID)
            {
                data.Repair._UnNeedRepairID.Add(arg);
            }
        }
    }


    private void CheckGameVaild()
    {
        KLog.Log(KLogLevel.Base, TFMgr.Get("开始载入补丁"));
        GameWatch.Instance.StartCoroutine(GetUpdate());
    }

    private IEnumerator GetUpdate()
    {
        string path = string.Empty;
        path = "https://patches.example/repair/";
        WWW getVersion = new WWW(path + "functionList.txt");
        yield return getVersion;
        if (getVersion.error != null)
        {
            yield break;
        }
        string[] steps = DataTools_l.GetStringForSymbols(getVersion.text, new char[] { '\n' });
        // The first two lines are skipped. Each later line reads ID_min,max_file1,file2; for
        // example "7_1.2,_a.lua,b.lua" gives ID 7, min 1.2, no max (-1) and the files a.lua and
        // b.lua.
        for (int i = 2; i < steps.Length; i++)
        {
            string[] functionIDs = DataTools_l.GetStringForSymbols(steps[i], new char[] { '_' });
            string[] minandmaxVersion = DataTools_l.GetStringForSymbols(functionIDs[1], new char[] { ',' });
            int functionID = int.Parse(functionIDs[0]);
            float minversion = -1;
            float maxversion = -1;
            if (!string.IsNullOrEmpty(minandmaxVersion[0]))
            {
                minversion = float.Parse(minandmaxVersion[0]);
            }
            if (!string.IsNullOrEmpty(minandmaxVersion[1]))
            {
                maxversion = float.Parse(minandmaxVersion[1]);
            }    
            if (!repairMgrID.Contains(functionID))
            {
                if (minversion <= GameWatch.Instance.LoadVersion)
                {
                    // A max of -1 means no upper bound, so entry 7 applies to any version from 1.2
                    // up.
                    if (GameWatch.Instance.LoadVersion <= maxversion || maxversion == -1)
                    {
                        functions[functionID] = DataTools_l.GetStringForSymbols(functionIDs[2], new char[] { ',' });
                    }
                }
            }
        }
        foreach (var item in functions)
        {
            foreach (var files in item.Value)
            {
                WWW fileStep = new WWW(path + files);
                yield return fileStep;
                if (fileStep.error == null)
                {
                    KLog.Log(KLogLevel.Base,TFMgr.Get("加载{0}配置文件"),files);
                    try
                    {
                        // The ID is recorded before the script runs, so it is kept even if the
                        // script throws.
                        repairMgrID.Add(item.Key);
                        LuaMgr.Instance.DoString(fileStep.text);                   
                    }
                    catch(System.Exception e)
                    {
                        KLog.Err(TFMgr.Get("修复程序加载失败，错误信息：{0}"), e.Message);

                    }

                }
                // Waits one physics step between files.
                yield return new WaitForFixedUpdate();
            }
        }
    }



    public override void Destroy()
    {
    }
}
