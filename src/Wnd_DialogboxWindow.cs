/*
 * Speech bubble drawn over a map Thing, one per Thing, kept in a static dictionary. Get reuses or
 * creates the bubble, sets its text and lifetime, and shows it with a transition. OnUpdate counts
 * time while the game runs and keeps the bubble over an Npc's head. When the lifetime ends, it
 * plays the transition backwards, removes the entry and disposes the window.
 */
using XiaWorld.UI.InGame;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using System.Collections.Generic;


public class Wnd_DialogboxWindow : Window
{


    static Dictionary<Thing, Wnd_DialogboxWindow> m_DialogboxWindow = new Dictionary<Thing, Wnd_DialogboxWindow>();
    UI_DialogboxWindow DialogboxWindow;
    Thing thing;
    float Offsetx;
    float Offsety;
    bool isDisposing;
    float hidetimer = 0;
    float timer = 0;
    Vector3 movepos;
    Vector3 lastpos;
    float osize;

    public Wnd_DialogboxWindow()
    {
    }

    public static Wnd_DialogboxWindow Get(string str, Thing t = null, float hidetimer = 2f, float Offsetx = 0f, float Offsety = 0.5f)
    {
        Wnd_DialogboxWindow ret = null;
        // A null Thing, or one off screen, gets no bubble, and the caller gets null.
        if (t == null)
        {
            return null;
        }
        if (!MapCamera.Instance.InScreen(t.Pos))
        {
            return null;
        }
        if (!m_DialogboxWindow.TryGetValue(t, out ret))
        {
            ret = new Wnd_DialogboxWindow();
            m_DialogboxWindow[t] = ret;
        }

        if (!ret.isDisposed)
        {
            ret.thing = t;
            ret.Offsetx = Offsetx;
            ret.Offsety = Offsety;
            ret.hidetimer = hidetimer;
            ret.Show();
            ret.root.SetChildIndex(ret, 1);
            ret.DialogboxWindow.m_n1.text = str;
        }
        return ret;
    }

    protected override void OnInit()
    {
        DialogboxWindow = UI_DialogboxWindow.CreateInstance();
        this.contentPane = DialogboxWindow;


        DialogboxWindow.opaque = false;
        // The bubble is not touchable, so clicks pass through it.
        DialogboxWindow.touchable = false;
    }

    protected override void DoShowAnimation()
    {
        DialogboxWindow.GetTransition("Show").Play(DoShowAnimationOver);
    }

    private void DoShowAnimationOver()
    {
        this.OnShown();
    }

    protected override void OnShown(params object[] objs)
    {
        timer = 0f;
        base.OnShown(objs);
    }

    protected override void OnUpdate()
    {
        // Time counts only while the game runs, so a pause keeps the bubble up. With hidetimer 2
        // and fixedDeltaTime 0.02, it closes after 100 running updates.
        if (MainManager.Instance.Runing)
            timer += Time.fixedDeltaTime;
        // isDisposing stops the close from starting again while the reverse transition plays.
        if ((hidetimer <= timer) && !isDisposing)
        {
            isDisposing = true;
            DoDispose();
            return;
        }

        if (thing == null)
        {
            return;
        }
        Camera camera = MapCamera.Instance.MainCamera;
        if (thing is Npc)
        {
            if (((Npc)thing).view == null)
            {
                return;
            }
            movepos = ((Npc)thing).view.HeadPos + new Vector3(Offsetx, Offsety);
            if (CheckChange())
            {
                Vector3 v = camera.WorldToScreenPoint(movepos);
                // Unity's screen y counts up from the bottom and FairyGUI's counts down from the
                // top, so y is flipped before conversion.
                v.y = Screen.height - v.y;
                Vector2 v2 = GRoot.inst.GlobalToLocal(v);
                this.xy = v2;
            }
        }
    }

    private void DoDispose()
    {
        DialogboxWindow.GetTransition("Show").PlayReverse(DoDisposeOver);
    }
    private void DoDisposeOver()
    {
        this.Hide();
        isDisposing = false;
        if (thing != null)
            m_DialogboxWindow.Remove(thing);
        DialogboxWindow.Dispose();
        this.Dispose();
    }
    /// <summary>
    /// Returns true and caches the new values only when the camera position plus target, or the
    /// zoom, has changed, so the position isn't recomputed every frame.
    /// </summary>
    private bool CheckChange()
    {
        if ((MapCamera.Instance.transform.position + movepos != lastpos) || (MapCamera.Instance.MainCamera.orthographicSize != osize))
        {
            lastpos = MapCamera.Instance.transform.position + movepos;
            osize = MapCamera.Instance.MainCamera.orthographicSize;
            return true;
        }
        return false;
    }

}
