/*
 * On its first frame, calls SevenZipHelper to zip one file and then unzip the output to a third
 * path.
 */
using SevenZip;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using XiaWorld;

public class XMLTest : MonoBehaviour {
    // Start is called before the first frame update
    void Start() {
        SevenZipHelper.Zip("d:/a.txt", "d:/aa.txt", null);

        SevenZipHelper.Unzip("d:/aa.txt", "d:/aa2.txt", 2000);
    }

    // Update is called once per frame
    void Update() {

    }
}
