/*
 * Full-screen modal hub of the custom editor, reached through a lazily created singleton. Its quit
 * button shuts down the reincarnation and backstory managers, disposes the window, clears the
 * singleton and loads the MainMenu scene, then reinitialises ModsMgr once that scene has loaded.
 * UploadModData separately builds a mod's metadata and writes it as JSON.
 */
using XiaWorld.UI.InGame;
using FairyGUI;
using System;
using UnityEngine;
using System.Collections.Generic;
using Steamworks;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

public class Wnd_CustomEditorMgr : Window
{
    private static Wnd_CustomEditorMgr instance;

    public UI_CustomEditorFunctionWindow mainCustom;
    private static EventCallback0 buc;
    public Wnd_CustomEditorMgr()
    {


    }

    public static Wnd_CustomEditorMgr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Wnd_CustomEditorMgr();
            }
            return instance;
        }

    }

    protected override void OnInit()
    {
        mainCustom = UI_CustomEditorFunctionWindow.CreateInstance();
        this.contentPane = mainCustom;
        mainCustom.m_ReincarnationFunction.onClick.Add(delegate ()
        {
            ReincarnationMgr.Instance.Open(true);
        });
        this.modal = true;
        this.MakeFullScreen();
        mainCustom.m_Quit.onClick.Add(delegate ()
        {
            MapCamera.Instance.LookKey(0);
            ReincarnationMgr.Instance.Quit();
            BackStoriesMgr.Instance.Quit();
            mainCustom.Dispose();
            this.Dispose();
            // Cleared so that the next Instance access builds a fresh window.
            Wnd_CustomEditorMgr.instance = null;
            // Subscribed before the load so the handler sees the MainMenu load; the handler
            // unsubscribes itself, so it runs once.
            SceneManager.sceneLoaded += LoadScene;
            SceneManager.LoadScene("MainMenu");
        });

        base.OnInit();
    }

    private void LoadScene(Scene arg0, LoadSceneMode arg1)
    {
        ModsMgr.Instance.inited = false;
        ModsMgr.Instance.Init();
        SceneManager.sceneLoaded -= LoadScene;
    }



    public static ModsMgr.ModData UploadModData(ulong modid, string path, List<string> tags = null, string name = null, string desc = null)
    {
        ModsMgr.ModData mJsonInfoData = new ModsMgr.ModData();
        mJsonInfoData.Name = name;
        mJsonInfoData.DisplayName = name;
        // float.Parse throws if Application.version is not a single number, such as 1.2.3.
        mJsonInfoData.GameVersion = float.Parse(Application.version);
        mJsonInfoData.Version = 1f;

        if (GameWatch.Instance.gmod == GameWatch.GMode.ST &&
             SteamManager.Initialized)
        {
            // The author is the Steam or WeGame player name, chosen by game mode, with a fixed
            // name when neither platform is initialised.
            mJsonInfoData.Author = SteamFriends.GetPersonaName();
        }
        else if (GameWatch.Instance.gmod == GameWatch.GMode.WG &&
            RailManager.Initialized)
        {
            string personName;
            rail.rail_api.RailFactory().RailPlayer().GetPlayerName(out personName);
            mJsonInfoData.Author = personName;
        }

        else
        {
            mJsonInfoData.Author = "DORROTIX";
        }
        mJsonInfoData.ID = modid.ToString();
        // Tags are copied into a new list so the caller's list is not shared; null gives an empty
        // list.
        mJsonInfoData.Tags = tags == null ? new List<string>() : new List<string>(tags);
        mJsonInfoData.Desc = desc;
        mJsonInfoData.IncreasedDesc = string.Empty;
        mJsonInfoData.IsInsideCreat = true;

        string jsonstr = JsonConvert.SerializeObject(mJsonInfoData);

        // The JSON is written under path with a trailing slash, and the same data is returned.
        FileTools.Write(jsonstr, path + "/");

        return mJsonInfoData;
    }




}
