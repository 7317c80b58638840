using UnityEngine;
using XiaWorld;

/// <summary>
/// Has no behaviour of its own.
/// </summary>
public class WeatherMgr : MonoBehaviour {
    // Use this for initialization
    void Start () {
	
        
	}
	
	// Update is called once per frame
	void Update () {
        
	}
}
