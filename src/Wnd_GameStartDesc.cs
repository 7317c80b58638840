/*
 * Shows a full-screen modal caption that hides itself after a countdown, started by the ShowWait
 * coroutine or by Show. OnUpdate counts wait down each frame and, at zero, plays the leave
 * transition and hides; OnHide then runs any stored callback once.
 */
using DG.Tweening;
using FairyGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_GameStartDesc : Window
{
    private UI_WindowGameBegin UIInfo;
    private Action CallBack;
    //time 值
    public float wait = 0;

    public static Wnd_GameStartDesc Instance
    {
        get { return UILogicMgr.GetWindow<Wnd_GameStartDesc>(); }
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowGameBegin.CreateInstance();
        contentPane = UIInfo;
        UIInfo.opaque = true;
        UIInfo.touchable = false;
        modal = true;
    }

    public static IEnumerator ShowWait(string txt,float fwait = 5f)
    {
        if(WorldDebugValue.QuickEnter)
        {
            yield break;
        }
        Instance.ShowOrUpdate();
        Instance.UIInfo.title = txt;
        // Assigned after ShowOrUpdate because OnShowUpdate resets wait to 0.
        Instance.wait = fwait;
        yield return null;
        if (Instance.UIInfo.m_title.alpha < 0.1f)
        {
            Instance.UIInfo.m_enter.Play();
        }
        // The coroutine ends only once the window has been hidden.
        yield return new WaitUntil(() => { return !Instance.isShowing; });
    }

    public void Show(string txt,float fwait = 5f)
    {
        Instance.ShowOrUpdate();
        Instance.UIInfo.title = txt;
        Instance.wait = fwait;
    }

    public void Show(Action cb)
    {
        this.CallBack = cb;
        ShowOrUpdate();
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        wait = 0;
        MakeFullScreen();
    }

    protected override void OnUpdate()
    {
        if(wait>0)
        {
            wait -= Time.deltaTime;
            // Runs once, since wait stays at or below zero afterward; a wait of 5 hides after
            // about five seconds of deltaTime.
            if(wait <= 0)
            {
                UIInfo.m_leave.Play(1, 0, delegate() {
                    Hide();
                });
            }
        }
        base.OnUpdate();
        
    }

    protected override void OnHide()
    {
        if (CallBack != null)
        {
            // Cleared before invoking so a callback that reopens the window with a new callback
            // keeps it.
            Action cb = CallBack;
            CallBack = null;
            cb();
        }
    }
}
