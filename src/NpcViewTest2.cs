/*
 * On start, requests an NPC body built asynchronously from the inspector fields, then switches
 * every child renderer that has a material to a test shader once the GameObject arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;

public class NpcViewTest2 : MonoBehaviour
{
    public string Race = "Human";
    public g_emNpcBodyType BodyType = g_emNpcBodyType.Normal;
    public g_emNpcSex Sex = g_emNpcSex.Male;
    public int Hair = 1;
    public int Yifu = 1;
    public int Kuzi = 1;
    public bool cb = false;
    static Action<GameObject> cof;
    // Use this for initialization
    void Start()
    {
        // Four colour pairs, all white, passed in as the body colours.
        List<Color[]> bodyColor = new List<Color[]>() {
            new Color[] {Color.white, Color.white },
            new Color[] {  Color.white, Color.white },
            new Color[] {  Color.white, Color.white },
            new Color[] {  Color.white, Color.white  }
        };
        
        ResourceLoader.Inst.BuildNpcBodyAsync(Race, BodyType, Sex, Yifu, Kuzi, Hair,0, delegate (GameObject obj) {
            Renderer[] arys = obj.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in arys)
            {
                // Renderers without a material are skipped; reading r.material gives each renderer
                // its own material instance, so the shared asset's shader is left unchanged.
                if (r.sharedMaterial != null)
                    r.material.shader = Shader.Find("DORROTIX/NpcTempTest");
            }
        }, bodyColor,null,cb);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
