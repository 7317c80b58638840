/*
 * Modal window for sharing a mod to the workshop. On showing, it asks Steam or WeGame, depending
 * on the game mode, for the user's published works and lists those tagged OtherWorld. Clicking a
 * listed work makes it the update target and fills the name and intro from it; clicking it again
 * returns to new-upload mode. Up checks that a preview and a name are set, then passes the name,
 * the intro and the mod data to the callback given to Show. A closed instance is disposed, so Show
 * builds a new window every time.
 */
using XiaWorld.UI.InGame;
using FairyGUI;
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using XiaWorld;

public class Wnd_CreatUpdate : Window
{

    UI_CreatUpdate CreatUpdate;
    /// <summary>
    /// Receives the name text, the intro text and the mod data to upload; if it is null, Up does
    /// nothing.
    /// </summary>
    private System.Action<string, string, ModsMgr.ModData> _Action;
    //当前选择的模组
    private ModsMgr.ModData currModData;
    //模组预览图地址
    string previewPath;
    //已浏览过的key - 模组ID  value - 模组item
    private Dictionary<ulong, UI_CustomCreatUp> creatup = new Dictionary<ulong, UI_CustomCreatUp>();

    protected override void OnInit()
    {
        base.OnInit();
        CreatUpdate = (UI_CreatUpdate)(this.contentPane = UIPackage.CreateObject("InGame", "CreatUpdate") as UI_CreatUpdate);
        CreatUpdate.m_cancel.onClick.Add(this.Close);
        CreatUpdate.m_up.onClick.Add(this.Up);
        CreatUpdate.m_changePreview.onClick.Add(this.SetPreview);
        this.Center();
        this.modal = true;
    }

    /// <summary>
    /// Checks run in order, preview first and then name, and each failure shows a message and
    /// stops. With a target selected, a confirm dialog comes first and its callback gets "1" on
    /// confirm. Without a target, a fresh ModData with ID "0" and version 1 is sent at once.
    /// </summary>
    private void Up()
    {
        if (string.IsNullOrEmpty(previewPath))
        {
            Wnd_Message.Show(TFMgr.Get("还未设置该模组的预览图"));
            return;
        }
        if (string.IsNullOrEmpty(CreatUpdate.m_name.m_title.text))
        {
            Wnd_Message.Show(TFMgr.Get("还未设置该模组的名称"));
            return;
        }

        if (_Action != null)
        {
            if (currModData != null)
            {
                Wnd_Message.Show(TFMgr.Get("确定更新模组内容吗？"), Wnd_Message.WindowTypes.Confirm, (r) =>
                {
                    if (r == "1")
                    {
                        currModData.PreviewLoacl = previewPath;
                        _Action.Invoke(CreatUpdate.m_name.m_title.text, CreatUpdate.m_intro.m_title.text, this.currModData);
                        Close();
                    }
                });
            }
            else
            {
                currModData = new ModsMgr.ModData();
                currModData.ID = "0";
                currModData.Version = 1f;
                currModData.PreviewLoacl = previewPath;
                _Action.Invoke(CreatUpdate.m_name.m_title.text, CreatUpdate.m_intro.m_title.text, this.currModData);
                Close();
            }

        }
    }

    /// <summary>
    /// Hides the window and disposes both the content pane and the window, so this instance can't
    /// be shown again.
    /// </summary>
    private void Close()
    {
        currModData = null;
        base.Hide();
        CreatUpdate.Dispose();
        this.Dispose();
    }

    protected override void OnShown(params object[] objs)
    {
        base.OnShown(objs);
        CreatUpdate.m_frame.title = TFMgr.Get("分享");
        // The fields, the list and the row dictionary are reset on every show, which is why Show
        // sets the mod name only after Show().
        CreatUpdate.m_name.m_title.text = string.Empty;
        CreatUpdate.m_intro.m_title.text = string.Empty;
        CreatUpdate.m_n164.RemoveChildrenToPool();
        creatup.Clear();

        if (GameWatch.Instance.gmod == GameWatch.GMode.ST &&
                SteamManager.Initialized)
        {
            // The query is asynchronous; _callback fills the list when the results arrive.
            SteamWorkShopDown.Instance.CreateQueryUserUGCRequest(_callback);

        }
        if (GameWatch.Instance.gmod == GameWatch.GMode.WG &&
                RailManager.Initialized)
        {
            string key = System.Guid.NewGuid().ToString("N");
            WeGameUserSpeceDown.Instance.AsyncQuerySpaceWorks(_callback, key);

        }
        // Mods/Preview.png is the default preview. If it is absent, previewPath is null and Up
        // refuses until SetPreview picks a file.
        previewPath = GFileUtil.LocateFile("Mods") + "/Preview.png";
        if (System.IO.File.Exists(previewPath))
        {
            CreatUpdate.m_preview.url = "file://" + GFileUtil.LocateFile("Mods") + "/Preview.png";
        }
        else
        {
            previewPath = null;
        }

    }

    private void _callback(Dictionary<ulong, ModsMgr.ModData> obj)
    {
        // Results that arrive after the window has closed are dropped.
        if (!isShowing)
            return;
        string strDesc = string.Empty;

        CreatUpdate.m_n164.RemoveChildrenToPool();
        foreach (var item in obj)
        {
            if (item.Value.Tags == null)
                continue;
            // Works with no tags, or without the OtherWorld tag, are skipped.
            if (!item.Value.Tags.Contains(WorkShopTag.OtherWorld.ToString()))
                continue;
            strDesc = item.Value.Desc;
            // The intro runs from 10 characters past the last intro marker up to the last content
            // marker. If the intro marker is missing, LastIndexOf gives -1 and startPos is 9. If
            // sub2Pos is not greater than startPos, the whole description is kept.
            int sub2Pos = strDesc.LastIndexOf(TFMgr.Get("\r\n[内容]"));
            int startPos = strDesc.LastIndexOf(TFMgr.Get("[简介]\r\n")) + 10;
            if (sub2Pos > startPos)
            {
                strDesc = strDesc.Substring(startPos, sub2Pos - startPos);
            }
            UI_CustomCreatUp creat = CreatUpdate.m_n164.AddItemFromPool() as UI_CustomCreatUp;
            creat.title = XiaWorld.GameUlt.GetNewWord(item.Value.DisplayName);
            creat.tooltips = XiaWorld.GameUlt.GetNewWord(strDesc);
            creat.data = item.Value;
            creat.m_select.selectedIndex = 0;
            creat.onClick.Add(Update);
            // Rows are keyed by uID so that Update can mark or reset them; a repeated uID replaces
            // the earlier row.
            creatup[item.Value.uID] = creat;

        }




    }
    /// <summary>
    /// Clicking the current target deselects it and sets the titles back to share and upload; the
    /// name and intro fields keep their text. Clicking another work unmarks the old row (index 0),
    /// marks the new one (index 1) and fills the fields from it. The local creatup shadows the
    /// field, so the dictionary is reached through this.creatup.
    /// </summary>
    private void Update(EventContext context)
    {
        UI_CustomCreatUp creatup = context.sender as UI_CustomCreatUp;
        ModsMgr.ModData tem = creatup.data as ModsMgr.ModData;
        if (currModData != null)
        {
            if (currModData.uID == tem.uID)
            {
                CreatUpdate.m_frame.title = TFMgr.Get("分享");
                if (currModData.uID != 0 && this.creatup.ContainsKey(currModData.uID))
                    this.creatup[currModData.uID].m_select.selectedIndex = 0;
                CreatUpdate.m_up.title = TFMgr.Get("上传");
                currModData = null;
            }
            else
            {
                if (currModData.uID != 0 && this.creatup.ContainsKey(currModData.uID))
                    this.creatup[currModData.uID].m_select.selectedIndex = 0;
                currModData = tem;
                if (this.creatup.ContainsKey(currModData.uID))
                    this.creatup[currModData.uID].m_select.selectedIndex = 1;
                CreatUpdate.m_name.m_title.text = GameUlt.GetNewWord(tem.DisplayName);
                string strDesc = tem.Desc;
                int sub2Pos = strDesc.LastIndexOf(TFMgr.Get("\r\n[内容]"));
                int startPos = strDesc.LastIndexOf(TFMgr.Get("[简介]\r\n")) + 10;

                // When the markers are not found in that order, the intro field keeps its previous
                // text.
                if (sub2Pos > startPos)
                {
                    CreatUpdate.m_intro.m_title.text = GameUlt.GetNewWord(strDesc.Substring(startPos, sub2Pos - startPos));
                }
                CreatUpdate.m_up.title = TFMgr.Get("更新");
                CreatUpdate.m_frame.title = TFMgr.Get("更新");

            }
        }
        else
        {
            currModData = tem;
            if (this.creatup.ContainsKey(currModData.uID))
                this.creatup[currModData.uID].m_select.selectedIndex = 1;

            CreatUpdate.m_name.m_title.text = GameUlt.GetNewWord(tem.DisplayName);
            string strDesc = tem.Desc;
            int sub2Pos = strDesc.LastIndexOf(TFMgr.Get("\r\n[内容]"));
            int startPos = strDesc.LastIndexOf(TFMgr.Get("[简介]\r\n")) + 10;

            if (sub2Pos > startPos)
            {
                CreatUpdate.m_intro.m_title.text = GameUlt.GetNewWord(strDesc.Substring(startPos, sub2Pos - startPos));
            }
            CreatUpdate.m_up.title = TFMgr.Get("更新");
            CreatUpdate.m_frame.title = TFMgr.Get("更新");


        }



    }

    /** 
    @param backaction 点击上传确定后的回调:名称，简介
    @param modname 模组名称
     */
    public static Wnd_CreatUpdate Show(System.Action<string, string, ModsMgr.ModData> backaction, string modname = "")
    {


        // _Action is set before Show() so that it is in place before the user can click. The name
        // is set after Show() because OnShown clears the name field.
        Wnd_CreatUpdate _CreatUpdate = new Wnd_CreatUpdate();
        _CreatUpdate._Action = backaction;
        _CreatUpdate.Show();
        _CreatUpdate.CreatUpdate.m_name.m_title.text = modname;
        return _CreatUpdate;
    }

    /// <summary>
    /// Opens the Windows file dialog through SelectDialogForWindows.GetFileName. On success the
    /// loader shows the picked file and previewPath takes its path; on cancel nothing changes.
    /// </summary>
    private void SetPreview(EventContext context)
    {
        try
        {
            GLoader loader = CreatUpdate.m_preview;
            OpenFileName ofn = new OpenFileName();

            // structSize must hold the marshalled size of the struct for the native dialog to
            // accept it.
            ofn.structSize = Marshal.SizeOf(ofn);

            ofn.filter = TFMgr.Get("图片(*.png;*.jpg)\0*.png;*.jpg");

            // The 256-character buffer caps the length of the returned path; fileTitle gets 64
            // characters.
            ofn.file = new string(new char[256]);

            ofn.maxFile = ofn.file.Length;

            ofn.fileTitle = new string(new char[64]);

            ofn.maxFileTitle = ofn.fileTitle.Length;


            ofn.initialDir = UnityEngine.Application.streamingAssetsPath.Replace('/', '\\');//默认路径

            ofn.title = TFMgr.Get("选择预览图");


            ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000008; //OFN_EXPLORER|OFN_FILEMUSTEXIST|OFN_PATHMUSTEXIST| OFN_NOCHANGEDIR



            if (SelectDialogForWindows.GetFileName(ofn))
            {
                loader.url = "file://" + ofn.file;
                previewPath = ofn.file;
            }
        }
        catch (Exception e)
        {
            // Any exception from the native call is logged with its message, and the preview stays
            // as it was.
            KLog.Err(TFMgr.Get("请确认comdlg32.ocx是否丢失！_{0}"), e.Message);
        }
    }
}
