/*
 * Tints three 50 by 50 tile blocks on the tilemap in Start, side by side along the first
 * coordinate. Columns 0-49 are red, 50-99 green and 100-149 blue, with the blue block more
 * transparent (alpha 0.8 versus 0.9).
 */
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;

public class meshmake : MonoBehaviour {
    public MeshFilter mf;
    public Tilemap map;
    // Use this for initialization
    void Start () {
        for (int i=0;i<50;i++)
        {
            for (int j=0;j<50;j++)
            {
                map.SetTileColor(i, j, new Color(1, 0, 0, 0.9f));
            }
        }
        for (int i = 0; i < 50; i++)
        {
            for (int j = 0; j < 50; j++)
            {
                map.SetTileColor(i+50, j, new Color(0, 1, 0, 0.9f));
            }
        }

        for (int i = 0; i < 50; i++)
        {
            for (int j = 0; j < 50; j++)
            {
                map.SetTileColor(i + 100, j, new Color(0, 0, 1, 0.8f));
            }
        }
    }

    // Update is called once per frame
    void Update () {
	
	}
}
