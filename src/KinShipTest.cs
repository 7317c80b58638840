/*
 * Encodes each tree node as a digit string, with the root's mark at the end and one child index
 * prepended per generation. Start compares every pair of nodes to derive a relation code "x,y" and
 * looks up a name for it in names. save keeps one pair per distinct code, and it is logged at the
 * end.
 */
using UnityEngine;
using System.Collections.Generic;

public class KinShipTest : MonoBehaviour
{
    /// <summary>
    /// Shared across all ShipData, so IDs keep counting up over every instance created.
    /// </summary>
    private static int sid=0;

    public class ShipData
    {
        public int ID;
        public string Value = "0";
        private int ChildCount=0;

        public ShipData()
        {
            ID = sid++;
        }

        public ShipData AndChild ()
        {
            ShipData ret = new ShipData();
            // Prepends this node's running child count: p with Value "0" gives children "00" and
            // "10", and "10" gives "010".
            ret.Value = ChildCount.ToString() + Value;
            ChildCount += 1;
            return ret;
        }
    }
    /// <summary>
    /// Indexed as names[x][y] with the x and y from CheckShip; only x from -2 to 2 has entries, so
    /// other codes log an empty name.
    /// </summary>
    private Dictionary<int, string[]> names = new Dictionary<int, string[]>()
    {
        {  -2,new string[]{"-20","-21","-22","太师父","师叔祖"} },
        {-1,new string[] {"-10","-11","师父","师叔","师叔" } },
        {0,new string[]{"00","自己","师兄妹","师兄妹","04" } },
        {1,new string[]{"10","11","徒弟","师侄","14" } },
        {2,new string[]{"20","21","22","徒孙","师侄孙"} },
    };

    Dictionary<string, string> save = new Dictionary<string, string>();

    // Use this for initialization
    void Start()
    {
        List<ShipData> datas = new List<ShipData>();

        ShipData p = new ShipData();
        ShipData c = p.AndChild();
        ShipData c2 = p.AndChild();
        ShipData c00 = c.AndChild();
        ShipData c01 = c.AndChild();
        ShipData c10 = c2.AndChild();
        ShipData c11 = c2.AndChild();
        ShipData c110 = c11.AndChild();


        ShipData pp = new ShipData() { Value="1" };
        ShipData ppc = pp.AndChild();
        ShipData ppc0 = ppc.AndChild();

        datas.Add(p);
        datas.Add(c);
        datas.Add(c2);
        datas.Add(c00);
        datas.Add(c01);
        datas.Add(c10);
        datas.Add(c11);
        datas.Add(c110);

        save.Clear();

        // Includes self-pairs where i equals j.
        for (int i=0;i<datas.Count;i++)
        {
            for (int j = 0; j < datas.Count; j++)
            {
                CheckShip(datas[i], datas[j]);
            }
        }

        foreach (var kv in save)
        {
            Debug.Log(kv.Key + " " + kv.Value);
        }
    }

    private void CheckShip(ShipData who, ShipData target)
    {
        // Each level adds one character, so the length difference is the generation gap. Differing
        // last characters mean different roots and add 100.
        int x = who.Value.Length - target.Value.Length;
        if (who.Value[who.Value.Length-1]!= target.Value[target.Value.Length-1])
        {
            x += 100;
        }
        int y = 0;
        int l0 = Mathf.Min(who.Value.Length, target.Value.Length);
        int jump = l0;
        // Walks both strings from the end. y becomes 1 on any match, and jump ends as the last
        // index that differed, or l0 if none did.
        for (int i=0;i<l0;i++)
        {
           if (who.Value[who.Value.Length-i-1] == target.Value[target.Value.Length-i-1])
            {
                y = 1;
            }
            else
                {
                jump = i;
               }
        }
        // For example, "000" vs "100" gives x 0, a mismatch at index 2, and y = 1 + 3 - 2 = 2.
        y += Mathf.Max(who.Value.Length, target.Value.Length) - jump;
        var n= x + "," + y;
        // Later pairs overwrite earlier ones with the same code, so the final log shows one pair
        // per code.
        save[n] = who.ID + " to " + target.ID;
        Debug.Log(who.ID + " to " + target.ID + " :" + (names.ContainsKey(x) ? names[x][y]+" "+n : string.Empty));
    }

    private void SetChild(ShipData d)
    {

    }


    // Update is called once per frame
    void Update()
    {

    }
}
