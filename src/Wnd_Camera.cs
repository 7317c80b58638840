/*
 * Provides a camera window that saves either one screenshot or a panorama of the whole map as a
 * JPG in a ScreenShot folder. OnInit wires the window's buttons and fills the effect dropdown.
 * Selecting an effect applies it to the map camera at once, and OnHide restores the saved effect.
 * Both captures run as coroutines on GameWatch. Each one creates the folder, hides the UI, waits,
 * captures, restores the interface and the anti-aliasing level, and names the file after the
 * loaded save plus a timestamp. The panorama also pauses time and locks input, steps the camera
 * over a grid of views, and stitches the captured tiles into one texture.
 */
using FairyGUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.UI.InGame;

public class Wnd_Camera : Window
{
    UI_WindowCamera UIInfo;

  
    public Wnd_Camera()
    {

    }

    public static Wnd_Camera Instance
    {
        get
        {
            return XiaWorld.UILogicMgr.GetWindow<Wnd_Camera>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowCamera.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_n130.onClick.Add(() => { TakePhoto(); });
        UIInfo.m_n131.onClick.Add(() => { TakeAllPhoto(); });
        // The selected index of m_n132 is read at capture time as a quality level: the single shot
        // uses level + 1 as the screenshot scale factor, and the panorama multiplies its tile
        // count by it.
        UIInfo.m_n132.selectedIndex = 0;
        Center();

        List<string> l = new List<string>();
        // Each CameraEffect entry is a string array whose first element is its label, so a
        // dropdown index is the same index that ChangeCameraEffect receives.
        foreach (string[] s in XiaWorld.GameDefine.CameraEffect)
        {
            l.Add(s[0]);
        }
        UIInfo.m_n133.items = l.ToArray();

        UIInfo.m_n133.onChanged.Add(() =>
        {
            MapCamera.Instance.ChangeCameraEffect(UIInfo.m_n133.selectedIndex);
        });
    }

    void HideNpc()
    {
        
    }

    void TakePhoto()
    {
        GameWatch.Instance.StartCoroutine(DoTakePhoto());
    }

    void TakeAllPhoto()
    {
        // Shows a message warning that the panorama takes time and the mouse must not move; the
        // capture only starts from the message's callback.
        Wnd_Message.Show(TFMgr.Get("生成全景图片需要一定的时间，请不要移动鼠标并耐心等待直到提示完成。"), 1, (rs) =>
        {
            GameWatch.Instance.StartCoroutine(DoTakeFullPhoto());
        });
    }

    void SaveTextureToFile(Texture2D texture, string fileName)
    {
        byte[] bytes = texture.EncodeToJPG(100);
        System.IO.FileStream file = System.IO.File.Open(fileName, System.IO.FileMode.Create);
        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(file);
        writer.Write(bytes);
        file.Close();
    }

    IEnumerator DoTakePhoto()
    {
        int level = UIInfo.m_n132.selectedIndex;
        MakeDir();
        //等UI隐藏后截图
        
        int oldal = QualitySettings.antiAliasing;
        // Anti-aliasing is raised only for the capture and is put back from oldal at the end.
        QualitySettings.antiAliasing = 3;

        //隐藏ui
        if (UIInfo.m_n126.selected)
        {
            XiaWorld.UILogicMgr.Instance.HideOrShowUI(false);
        }
        else
        {
            visible = false;
        }

        // Scaled time is safe to wait on here because this path leaves Time.timeScale alone.
        yield return new UnityEngine.WaitForSeconds(0.3f);
        //开始截图
        Texture2D tex = ScreenCapture.CaptureScreenshotAsTexture(level + 1);

        //恢复界面
        XiaWorld.UILogicMgr.Instance.HideOrShowUI(true);
        visible = true;
        string path = GFileUtil.LocateFile(GetFileName() + ".jpg");
        SaveTextureToFile(tex, path);
        Wnd_Message.Show(string.Format(TFMgr.Get("截图已经保存到：\n{0}"), path));
        GameObject.Destroy(tex);
        tex = null;
        QualitySettings.antiAliasing = oldal;
    }

    IEnumerator DoTakeFullPhoto()
    {
        int level = UIInfo.m_n132.selectedIndex;

        float old = Time.timeScale;
        // With timeScale at 0 the scene stays still between tiles, so every wait below must use
        // WaitForSecondsRealtime or it would never finish.
        Time.timeScale = 0;

        MakeDir();

        int oldal = QualitySettings.antiAliasing;

        MapCamera.Instance.NoFix = true;
        QualitySettings.antiAliasing = 3;
        XiaWorld.TeachExMgr.Instance.LockInput();
        Camera MainCamera = MapCamera.Instance.MainCamera;
        
        Vector3 leftpos = MainCamera.ViewportToWorldPoint(new Vector3(0, 0));
        Vector3 rightpos = MainCamera.ViewportToWorldPoint(new Vector3(1, 1));

        Vector2 VSize = new Vector2(rightpos.x - leftpos.x, rightpos.y - leftpos.y);
        int maxcount = SystemInfo.maxTextureSize / Screen.width;
        // Worked example: map.Size 192 gives 192 / 64 = 3, so min(2, 3) = 2; level 1 doubles that
        // to 4. On a 16384 texture limit and a 1920 screen, maxcount is 8, so count stays 4 and
        // each view is 48 world units wide. Note that a map.Size below 64 makes count 0 before the
        // division by count.
        int count = Mathf.Min(2, XiaWorld.World.Instance.map.Size / 64) * (level + 1);
        count = Mathf.Min(count, maxcount);
        int w = XiaWorld.World.Instance.map.Size / count;
        float h = (VSize.y / VSize.x) * w;
        // Continuing the example with a 16:9 view, h = 0.5625 × 48 = 27 and orthographicSize
        // becomes 13.75. The view is then about 48.9 units wide, so Hc = ceil(192 / 48.9) = 4.
        MainCamera.orthographicSize = h / 2 + 0.25f;
        leftpos = MainCamera.ViewportToWorldPoint(new Vector3(0, 0));
        rightpos = MainCamera.ViewportToWorldPoint(new Vector3(1, 1));
        VSize = new Vector2(rightpos.x - leftpos.x, rightpos.y - leftpos.y);

        int Hc = Mathf.CeilToInt(XiaWorld.World.Instance.map.Size / VSize.x);
        int Vc = Mathf.CeilToInt(XiaWorld.World.Instance.map.Size / VSize.y);

        Vector3 pos = new Vector3();
        // Offsetting the start by half a view from the tilemap's origin, with each later step one
        // full view, lays the views edge to edge.
        pos.x = MapRender.Instance.Tilemaps.transform.position.x + VSize.x / 2;
        pos.y = MapRender.Instance.Tilemaps.transform.position.y + VSize.y / 2;


        XiaWorld.UILogicMgr.Instance.HideOrShowUI(false);
        yield return new UnityEngine.WaitForSecondsRealtime(0.3f);
        Texture2D[,] texs = new Texture2D[Hc, Vc];
        for (int x = 0; x < Hc; x++)
        {
            for (int y = 0; y < Vc; y++)
            {
                Vector3 p = pos;
                p.x += x * VSize.x;
                p.y += y * VSize.y;
                MapCamera.Instance.LookPos(p);
                yield return new UnityEngine.WaitForSecondsRealtime(0.1f);
                //开始截图
                Texture2D tex = ScreenCapture.CaptureScreenshotAsTexture(1);
                texs[x, y] = tex;
            }
        }

        XiaWorld.UILogicMgr.Instance.HideOrShowUI(true);
        Wnd_Message wnd = Wnd_Message.Show(string.Empty, 0);
        Texture2D bt = texs[0, 0];
        // mp is pixels per world unit, found from the tile's pixel height over the view's world
        // height. psize is the side of the square output; in the example, 1080 / 27.5 ≈ 39.3 and
        // 192 × 39.3 ≈ 7541 px.
        float mp = bt.height / (MainCamera.orthographicSize * 2);
        float psize = XiaWorld.World.Instance.map.Size * mp;
        wnd.UpdateShow(TFMgr.Get("正在拼接图片(1)……"));
        yield return new UnityEngine.WaitForSecondsRealtime(0.01f);
        Texture2D pic = new Texture2D(Mathf.CeilToInt(psize), Mathf.CeilToInt(psize));
        int pc = 1;
        for (int x = 0; x < Hc; x++)
        {
            for (int y = 0; y < Vc; y++)
            {
                wnd.UpdateShow(string.Format(TFMgr.Get("正在拼接图片({0})……"), pc++));
                // The short realtime yield lets the progress message redraw between tiles.
                yield return new UnityEngine.WaitForSecondsRealtime(0.01f);
                Texture2D tex = texs[x, y];
                int bx = x * bt.width;
                int by = y * bt.height;
                for (int ax = 0; ax < tex.width; ax++)
                {
                    for (int ay = 0; ay < tex.height; ay++)
                    {
                        int vx = bx + ax;
                        int vy = by + ay;
                        // The last row and column of tiles overrun the map, so their pixels beyond
                        // the output size are dropped.
                        if (vx < pic.width && vy < pic.height)
                        {
                            pic.SetPixel(bx + ax, by + ay, tex.GetPixel(ax, ay));
                        }
                    }
                }
            }
        }

        wnd.UpdateShow(TFMgr.Get("即将完成……"));
        yield return new UnityEngine.WaitForSecondsRealtime(0.01f);
        // Commits the SetPixel writes before the texture is encoded.
        pic.Apply();
        string path = GFileUtil.LocateFile(GetFileName() + ".jpg");
        SaveTextureToFile(pic, path);
        Time.timeScale = old;
        MapCamera.Instance.NoFix = false;
        wnd.UpdateShow(string.Format(TFMgr.Get("截图已经保存到：\n{0}"), path), 1);
        XiaWorld.TeachExMgr.Instance.UnLockInput();

        // Textures are Unity objects, so they are released through Destroy rather than left for
        // garbage collection.
        GameObject.Destroy(pic);
        pic = null;
        for (int x = 0; x < Hc; x++)
        {
            for (int y = 0; y < Vc; y++)
            {
                Texture2D tex = texs[x, y];
                GameObject.Destroy(tex);
                texs[x, y] = null;
            }
        }

        QualitySettings.antiAliasing = oldal;
    }

    void MakeDir()
    {
        if (!System.IO.Directory.Exists(GFileUtil.LocateFile("ScreenShot")))
        {
            System.IO.Directory.CreateDirectory(GFileUtil.LocateFile("ScreenShot"));
        }
    }

    string GetFileName()
    {
        // Uses underscores in the time, because colons are not allowed in Windows file names.
        string timenow = System.DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss");
        return "ScreenShot/" + GameWatch.Instance.LoadFile + " " + timenow;
    }

    protected override void OnShowUpdate(params object[] objs)
    {
       
    }

    protected override void OnHide()
    {
        // Effects previewed in this window are discarded; the effect stored under "CameraEffect"
        // (default 0) is applied again.
        MapCamera.Instance.ChangeCameraEffect(XiaWorld.GlobleDataMgr.Instance.GetInt("CameraEffect", 0));
    }
}
