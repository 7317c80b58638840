/*
 * Builds two static mod tables from a table text fetched over HTTP, falling back to a bundled
 * resource when the download fails. Rows tagged OtherWorld go to otherworkmods and the rest to
 * nmods. A second list, loaded the same way, then removes excluded ids from both tables. The work
 * runs as a coroutine, so the tables fill over several frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class WeGameDataDeal {

    /// <summary>
    /// Keyed by uID; both tables are cleared when loading restarts and stay partly filled until the
    /// coroutine ends.
    /// </summary>
    public static Dictionary<ulong, ModsMgr.ModData> otherworkmods = new Dictionary<ulong, ModsMgr.ModData>();
    public static Dictionary<ulong, ModsMgr.ModData> nmods = new Dictionary<ulong, ModsMgr.ModData>();
    public static void InitWGData() {

        // The coroutine needs a running MonoBehaviour as host, and GameWatch.Instance serves as
        // that host.
        GameWatch.Instance.StartCoroutine(DoInitData());
    }

    public static IEnumerator DoInitData() {
        otherworkmods.Clear();
        nmods.Clear();


        var homepage = "https://mods.example/repair/";
        var txt = string.Empty;
        var www = new WWW(homepage+ "WegameMods.txt");
        // Waits for the request to finish before reading its error or text.
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            txt = www.text;
        }
        else {
            TextAsset textAsset = Resources.Load("WeGameModsData/WegameMods") as TextAsset;
            txt = textAsset.text;
        }
        KTabObject tab = null;
        try {
            // A parse failure leaves tab null, which skips the row loop and leaves both tables
            // empty.
            tab = KTabReader.OpenString(txt, Encoding.UTF8);
        }
        catch (Exception) {
        }

        // Rows run from 3 to tab.Row inclusive, and a row that throws while being read is skipped.
        for (int i = 3; tab != null && i <= tab.Row; i++) {
            try {
                ModsMgr.ModData iteminfo = new ModsMgr.ModData() { };
                iteminfo.ID = tab.GetValue<string>(i, "ID");
                // Rows whose ID is "0" are skipped.
                if (iteminfo.ID == "0") { continue; }
                iteminfo.DisplayName = tab.GetValue<string>(i, "DisplayName");
                iteminfo.SubNum = tab.GetValue<uint>(i, "SubNum");
                iteminfo.UpdateTime = tab.GetValue<uint>(i, "Updatetime");
                iteminfo.Tags = DataTools_l.ArrayToList(DataTools_l.GetStringForSymbols(tab.GetValue<string>(i, "Tags"), new char[] { ',' }));

                if (iteminfo.Tags.Contains(WorkShopTag.OtherWorld.ToString())) {
                    otherworkmods[iteminfo.uID] = iteminfo;
                }
                else {
                    nmods[iteminfo.uID] = iteminfo;
                }
            }
            catch (Exception) {
            }
        }
        KLog.Dbg("Load All Mods Count:" + (otherworkmods.Count + nmods.Count));

        www = new WWW(homepage + "WegameExcludeMods.txt");
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            txt = www.text;
        }
        else {
            TextAsset textAsset = Resources.Load("WeGameModsData/WegameExcludeMods") as TextAsset;
            txt = textAsset.text;
        }

        tab = null;
        try {
            tab = KTabReader.OpenString(txt, Encoding.UTF8);
        }
        catch (Exception) {
        }
        for (int i = 3; tab != null && i <= tab.Row; i++) {
            try {

                // The parsed id is removed as a key from both tables, so exclusions apply only to
                // entries already loaded above.
                ulong id = tab.GetValue<ulong>(i, "ID");
                otherworkmods.Remove(id);
                nmods.Remove(id);

            }
            catch (Exception) {
            }
        }
        KLog.Dbg("Load Valid Count:" + (otherworkmods.Count + nmods.Count));
    }
}
