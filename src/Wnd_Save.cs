/*
 * Lets the player save under a typed name, and overwrite, delete or rename existing saves, while
 * the game stays paused for as long as the window is open. Each time the window is shown, it fills
 * the name box with a timestamp and rebuilds the list from the .save files under the saves folder,
 * newest first. Pausing happens only once per opening, and hiding resumes the game only if this
 * window did the pausing. Each list row stores its save name in data, and the delete and rename
 * handlers read that name back from the clicked button's parent.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using System.IO;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_Save : Window
{
    /// <summary>
    /// Names of the listed saves, excluding autosaves; UpdateSaveFile refills it, and the save
    /// button checks it to decide whether to ask before overwriting.
    /// </summary>
    private List<string> names = new List<string>();
    public static Wnd_Save Instance
    {
        get { return UILogicMgr.GetWindow<Wnd_Save>(); }
    }
    private UI_Wnd_Save UIInfo;

    /// <summary>
    /// True while this window holds the game paused, so a repeated show does not pause again and
    /// OnHide resumes only a pause it made.
    /// </summary>
    bool pause;

    protected override void OnInit()
    {
        UIInfo = UI_Wnd_Save.CreateInstance();
        contentPane = UIInfo;
        UIInfo.opaque = false;
        modal = true;
        closeButton = UIInfo.m_frame.m_n5;
        // Disallows path separators, wildcards, quotes, angle brackets, pipes and commas, because
        // the name becomes part of a file path.
        UIInfo.m_input.m_title.restrict = @"^[^\\\/:*?""<>|,]+$";

        UIInfo.m_n3.onClick.Add(() =>
        {
            string name = UIInfo.m_input.text;
            name = name.Trim();
            if (GameUlt.WordCheck(name))
            {
                Wnd_Message.Show(TFMgr.Get("文中含有敏感词汇，请斟酌后重书。"));
                return;
            }
            if (string.IsNullOrEmpty(name))
            {
                Wnd_Message.Show(TFMgr.Get("请输入存档名"));
                return;
            }
            // The name matches a listed save, so the player is asked first, and the save happens
            // only if the dialog returns "1".
            if (names.Contains(name))
            {
                Wnd_Message.Show(string.Format(TFMgr.Get("确定要覆盖存档{0}吗？"), name), 2, (rs) =>
                 {
                     if (rs == "1")
                         MainManager.Instance.DoSave(name);
                 }, true, TFMgr.Get("存档"));
            }
            else
                MainManager.Instance.DoSave(name);
        });
    }

    void OnClickDel(EventContext context)
    {
        GComponent a = ((GObject)context.sender).parent;
        string name = (string)a.data;
        // The path is resolved before the dialog opens, so the callback deletes the save whose row
        // was clicked.
        string file = GFileUtil.LocateFile("/saves/" + name + ".save");
        Wnd_Message.Show(string.Format(TFMgr.Get("确定要删除存档{0}吗？这将不可逆转。"), name), 2, (rs) =>
        {
            if (rs == "1")
            {
                File.Delete(file);
                UIInfo.m_n2.RemoveChild(a);
            }
        }, true);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        Center();

        string now = DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss");
        UIInfo.m_input.text = now;

        UpdateSaveFile();

        if (!pause)
        {
            MainManager.Instance.Pause(true);
            pause = true;
        }
    }

    void UpdateSaveFile()
    {
        string saves = GFileUtil.LocateFile("saves");
        if (!Directory.Exists(saves))
            return;
        names.Clear();
        DirectoryInfo directoryInfo = new DirectoryInfo(GFileUtil.LocateFile("saves"));
        FileInfo[] files = directoryInfo.GetFiles("*.save", SearchOption.AllDirectories);
        List<FileInfo> files2 = new List<FileInfo>(files);
        // Sorting by last write time in descending order puts the most recent save first.
        files2.Sort((a, b) => { return b.LastWriteTime.CompareTo(a.LastWriteTime); });
        UIInfo.m_n2.RemoveChildrenToPool();
        foreach (var item in files2)
        {
            string file = item.Name;
            // Strips the five-character ".save" suffix; for example, "Game1.save" has 10
            // characters, so 5 are kept, giving "Game1".
            int l = file.Length - 5;
            file = file.Remove(l);
            // Autosaves are left out of both the list and names.
            if (file.StartsWith("AutoSave"))
                continue;
            var com = UIInfo.m_n2.AddItemFromPool() as UI_LoadLable;
            com.title = file;
            com.data = file;
            com.tooltips = item.LastWriteTime.ToString();
            names.Add(file);
            // Clicking a row copies its name into the input box.
            com.onClick.Add(() =>
            {
                UIInfo.m_input.text = file;
            });

            com.m_n113.onClick.Add(OnClickDel);
            com.m_n116.onClick.Add(OnClickChangeName);
        }
    }

    void OnClickChangeName(EventContext context)
    {
        UI_LoadLable com = ((GObject)context.sender).parent as UI_LoadLable;
        string name = (string)com.data;
        string savepath = GFileUtil.LocateFile($"/saves");
        string file = $"{savepath}/{name}.save";
        var a = Wnd_Message.Show(string.Empty, 2, (s) =>
        {
            // On a null result, the rename is abandoned and nothing changes.
            if (s == null) return;
            string newName = $"{savepath}/{s}.save";
            // When the target name is free, the file is moved and the row is updated in place
            // without a rebuild.
            if (!File.Exists(newName))
            {
                File.Move(file, newName);
                com.title = s;
                com.data = s;
            }
            else
            {
                Wnd_Message.Show(string.Format(TFMgr.Get("已存在同名文档，确定覆盖原存档吗？这将不可逆转。"), name), 2, (rs) =>
                {
                    if (rs == "1")
                    {
                        // Moves the source aside, deletes the existing target, then moves the file
                        // into place; the list is rebuilt afterward because two rows now share one
                        // file.
                        string tempName = file + ".tmp";
                        File.Move(file, tempName);
                        File.Delete(newName);
                        File.Move(tempName, newName);
                        UpdateSaveFile();
                    }
                }, true);
            }
        }, true, "输入存档名", 1, 0, name);

        // Applies the same character restriction as the save name box.
        a.SetInputRestrict(@"^[^\\\/:*?""<>|,]+$");
    }

    protected override void OnHide()
    {
        if (pause)
        {
            // Resumes only a pause that this window started.
            MainManager.Instance.Play(0f, true);
            pause = false;
        }
    }
}
