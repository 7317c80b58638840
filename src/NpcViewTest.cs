/*
 * Swaps body parts on a skinned character. Init indexes this object's child SkinnedMeshRenderers
 * by name suffix and its bones by name. ChangePart then attaches each TestPart in place of the
 * renderer with the same suffix, rebinding its bones to this rig and hiding the old renderer. Init
 * must run before ChangePart.
 */
using UnityEngine;
using System.Collections.Generic;

public class NpcViewTest : MonoBehaviour {
    public GameObject root;
    public GameObject[] TestPart;

    private Dictionary<string, SkinnedMeshRenderer> mapBaseRenderers = new Dictionary<string, SkinnedMeshRenderer>();
    private Dictionary<string, Transform> mapBones = new Dictionary<string, Transform>();
    // Use this for initialization
    void Start () {
        Init();
        ChangePart();
    }

    private void Init()
    {
        var ms = this.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var m in ms)
        {
            string name = GetName(m.name);
            Debug.Log(name);
            // Add throws on a second renderer with the same suffix.
            mapBaseRenderers.Add(name, m);
        }
        var bs = this.GetComponentsInChildren<Transform>();
        foreach (var b in bs)
        {
            if (b.name.StartsWith("Bip") || b.name.StartsWith("Bone"))
            {
                mapBones.Add(b.name, b);
            }
        }
    }

    private string GetName(string n)
    {
        // Returns the text from the last '_' on, underscore included: "Coat_Body" gives "_Body". A
        // name without '_' makes Substring throw.
        return n.Substring(n.LastIndexOf('_'));
    }

    public void ChangePart()
    {
        foreach (var obj in TestPart)
        {
            var m0 = mapBaseRenderers[GetName(obj.name)];
            obj.transform.SetParent(m0.transform.parent);
            obj.transform.SetPositionAndRotation(m0.transform.position, m0.transform.rotation);
            obj.gameObject.SetActive(true);
            var m = obj.GetComponent<SkinnedMeshRenderer>();
            List<Transform> bone_list = new List<Transform>();
            foreach (var b in m.bones)
            {
                // Each bone of the part is replaced by the rig's bone of the same name, which must
                // be among the Bip or Bone transforms found by Init.
                var b0 = mapBones[b.name];
                bone_list.Add(b0);
            }
            m.bones = bone_list.ToArray();
            m.rootBone=m0.rootBone;
            m0.gameObject.SetActive(false);
        }
        
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
