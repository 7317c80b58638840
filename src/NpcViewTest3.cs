/*
 * Asks ResourceLoader to build an NPC body from the inspector fields, and moves the result to this
 * object's position when the async build calls back.
 */
using UnityEngine;
using System.Collections.Generic;
using XiaWorld;

public class NpcViewTest3 : MonoBehaviour {
    public string Race = "Human";
    public g_emNpcBodyType BodyType= g_emNpcBodyType.Normal;
    public g_emNpcSex Sex = g_emNpcSex.Male;
    public int Hair=1;
    public int Yifu=1;
    public int Kuzi = 1;
    public string skin = "54422FFF";
    public bool cb;
    public string up1;
    public string up2;
    public string down1;
    public string down2;

    // Use this for initialization
    void Start () {
        // Color pairs go in as upper, then lower, then skin paired with white.
        List<Color[]> newList = new List<Color[]>();
        newList.Add(new Color[2] { GetColor(up1), GetColor(up2) });
        newList.Add(new Color[2] { GetColor(down1), GetColor(down2) });
        newList.Add(new Color[2] { GetColor(skin), Color.white });
        ResourceLoader.Inst.BuildNpcBodyAsync(Race, BodyType,Sex, Yifu, Kuzi, Hair,1, (obj) => { obj.transform.position =this.transform.position; },newList,null,cb);
    }

    private Color GetColor(string txt)
    {
        // Adds the '#' that ColorUtility expects, so "54422FFF" is read as RRGGBBAA hex.
        if (!txt.StartsWith("#"))
        {
            txt = "#" + txt;
        }
        Color c = Color.clear;
        ColorUtility.TryParseHtmlString(txt, out c);

        return c;
    }

    // Update is called once per frame
    void Update () {
	
	}
}
