/*
 * Loads a dumped grid of per-cell values and steps a spreading rule over it, drawing the result as
 * gizmo wireframes. Save writes the live game grid from GridMgr and World to a file. Load reads it
 * back into values, svalues and lingadd, and builds the key and coordinate tables that
 * UpdateLingUnit and the drawing code share. FixedUpdate or the Step menu advances curPoint
 * through the cells 100 at a time, decaying cells above their svalue and raising lower neighbours.
 * Load must run before stepping or drawing.
 */
using UnityEngine;
using UnityEngine.Profiling;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using XiaWorld;

public class lingtest : MonoBehaviour {
    /// <summary>
    /// Index of the last processed cell; -1 means the next batch starts at cell 0.
    /// </summary>
    private int curPoint = -1;
    public string info=string.Empty;
    private const string temp_file = "../ling.dat";
    private const string rec_file = "../lingrec.txt";

    public int viewx;
    public int viewy;
    public bool showvalue;
    public bool showsvalue;
    public bool showtocalc;
    public bool showaura;
    public bool record;
    public bool AutoRun;
    /// <summary>
    /// Cell count read by Load; Size is the grid's side length.
    /// </summary>
    public int l;
    public int Size;
    public float[] values;
    public float[] svalues;
    public float[] lingadd;
    public tocalc_class tocalc;
    public int[,] xy2k;
    public int[] k2x;
    public int[] k2y;
    /// <summary>
    /// The eight surrounding (x, y) offsets tried for spreading.
    /// </summary>
    List<KeyValuePair<int, int>> neighbor = new List<KeyValuePair<int, int>>()
    {
       new KeyValuePair<int,int>(-1,-1),
        new KeyValuePair<int,int>(-1,0),
         new KeyValuePair<int,int>(-1,1),
         new KeyValuePair<int,int>(0,-1),
         new KeyValuePair<int,int>(0,1),
         new KeyValuePair<int,int>(1,-1),
         new KeyValuePair<int,int>(1,0),
         new KeyValuePair<int,int>(1,1),
    };
      
    /// <summary>
    /// File layout: Size, cell count, then for each cell its value, SValue and LingAddion effect.
    /// Each number is prefixed by its byte length, and cells without data write two zeros.
    /// </summary>
    public static void Save(LingMapData data, string filepath = temp_file)
    {
        FileInfo fileInfo = new FileInfo(filepath);
        if (fileInfo.Exists)
        {
            fileInfo.Delete();
        }
        using (FileStream fs = new FileStream(filepath, FileMode.Create))
        {
            WriteInt(fs, GridMgr.Inst.Size);
            WriteInt(fs, GridMgr.Inst.GridCount);
            var lq = data.m_cLQ;
            int k = GridMgr.Inst.GridCount;
            for(int i=0;i<k;i++)
            {
               
                var lqdata = lq.GetGridData(i);
                if (lqdata == null)
                {
                    WriteFloat(fs, 0);
                    WriteFloat(fs, 0);
                }
                else
                {
                    WriteFloat(fs, lqdata.Value);
                    WriteFloat(fs, lqdata.SValue);
                }

                WriteFloat(fs, World.Instance.map.Effect.GetEffect(i, g_emMapEffectKind.LingAddion, 0));
            }
            fs.Close();
        }
    }

    private static void WriteBytes(FileStream fs,byte[] bytes)
    {
        // The length goes in a single byte, which is enough for the 4 bytes of an int or float.
        fs.WriteByte((byte)bytes.Length);
        fs.Write(bytes,0,bytes.Length);
    }

    /// <summary>
    /// Reads back one WriteBytes record. BitConverter uses machine byte order, so files match only
    /// between machines of the same endianness.
    /// </summary>
    private static byte[] ReadBytes(FileStream fs)
    {
        int l = (int)fs.ReadByte();
        byte[] bytes = new byte[l];
        for(int i=0;i<l;i++)
        {
            bytes[i] =(byte) fs.ReadByte();
        }
        return bytes;
    }

    private static void WriteInt(FileStream fs, int n)
    {
        WriteBytes(fs, BitConverter.GetBytes(n));
    }
    private static void WriteFloat(FileStream fs, float f)
    {
        WriteBytes(fs, BitConverter.GetBytes(f));
    }

    private static int ReadInt(FileStream fs)
    {
        return BitConverter.ToInt32(ReadBytes(fs), 0);
    }

    private static float ReadFloat(FileStream fs)
    {
        return BitConverter.ToSingle(ReadBytes(fs), 0);
    }

    [ContextMenu("Load")]
    public void xLoad()
    {
        Load();
        // Restarts stepping from cell 0 for the new data.
        curPoint = -1;
        info = string.Empty;
    }

    private void FixedUpdate()
    {
        if (AutoRun)
        {
            Step();
        }
    }

    [ContextMenu("Step")]
    public void Step()
    {
        UpdateLQ(100);
    }

    public void UpdateLQ(int Count = 100)
    {
        for (var i = 0; i < Count; i++)
        {
            this.curPoint = this.curPoint + 1;
            // Reaching the cell count resets curPoint to -1 and ends the batch early. With l =
            // 250, three calls cover cells 0-99, 100-199 and 200-249, and the next call starts
            // again at 0.
            if (curPoint >= l)
            {
                this.curPoint = -1;
                break;
            }
            UpdateLingUnit(this.curPoint);
        }
    }

    /// <summary>
    /// With justdraw true nothing happens. Otherwise the cell first decays toward svalues, then
    /// pushes into lower neighbours.
    /// </summary>
    void UpdateLingUnit(int dkey,bool justmake=false,float scale=1f,bool justdraw=false)
    {
        if (!justdraw)
        {
            float stdValue = svalues[dkey];
            float dValue = values[dkey];
            if (stdValue < dValue)
            {
                // Below 2500 the value drops by the larger of 0.1 and 1%: 5 becomes 4.9, and 1000
                // becomes 990.
                if (dValue < 2500)
                {
                    dValue = Mathf.Min(dValue - 0.1f, dValue * 0.99F);
                }
                else
                {
                    float dt = dValue / 2500;
                    //25000 -> 0.307
                    //dvalue=25000  * (0.99(^qqq)) = 7675
                    //qqq * -0.82390875(ln(0.99)/ln(2509/2500))==ln(0.307)
                    //qqq=ln(0.307)/-ln(2509/2500)
                    float qqq = -0.82390875f;//-ln(2509/2500) * ln(0.307)
                    // Above 2500 the factor is 0.99 * (v/2500)^qqq. This equals 0.99 at 2500 and
                    // shrinks as v grows: 5000 gives 0.99 * 2^-0.824, about 0.56, so the value
                    // becomes about 2800.
                    float rrr = 0.99f * Mathf.Pow(dt, qqq);
                    dValue = rrr * dValue;
                }
                if (dValue < 0)
                {
                    dValue = 0;
                }
                values[dkey] = dValue;


            }
            // Spreading uses the value above the positive part of lingadd. A surplus under 1 ends
            // the update here, also for cells that did not decay.
            var d = dValue - Mathf.Max(0, lingadd[dkey]);
            if (d < 1)
            {
                return;
            }
            foreach (var o in neighbor)
            {
                int x = k2x[dkey] + o.Key;
                int y = k2y[dkey] + o.Value;
                // Offsets outside the 0..Size-1 square are skipped, so edge cells have fewer
                // neighbours.
                if (x < 0 || x >= Size)
                {
                    continue;
                }
                if (y < 0 || y >= Size)
                {
                    continue;
                }
                int s = xy2k[x, y];
                // The neighbour's surplus uses lingadd unclamped; only neighbours with less
                // surplus than the source receive anything.
                float f = values[s] - lingadd[s];
                if (f < d)
                {

                    float v = 0;
                    // Amount by gap t: 20 gives 20/1.3, about 15.4; 3 gives 1.875; 2 gives 2^0/5 =
                    // 0.2; 1 gives 0.2; under 0.4 gives nothing. Only the neighbour is raised; the
                    // source cell's value is not lowered here.
                    float t = d - f;
                    if (t >= 15.6f)
                    {
                        v = t / 1.3f;
                    }
                    else if (t >= 2.4f)
                    {
                        v = t / 1.6f;
                    }
                    else if (t >= 1.8f)
                    {
                        v = Mathf.Pow(2, t * 5 - 10) / 5;
                    }
                    else if (t >= 0.4f)
                    {
                        v = 0.2f;
                    }
                    else
                    {
                        v = 0;
                    }
                    v *= scale;
                    // a and b stay zero, so the update below reduces to adding v, floored at 0.
                    float a = 0;
                    float b = 0;
                    if (record)
                    {
                        var pv = v * Mathf.Max(1 - a, 0) - b;
                        var x0 = x - o.Key;
                        var y0 = y - o.Value;
                        // Opens and appends to rec_file once per transfer; x0 and y0 are the
                        // source cell's coordinates.
                        using (StreamWriter log = File.AppendText(rec_file))
                        {
                            log.WriteLine("({0}.{1},{2}:{3}) => ({4}.{5},{6}:{7}) : {8}",x0,y0,dkey,d,x,y,s,f,pv);
                        }

                    }
                    values[s] = Mathf.Max(0, values[s] + v * Mathf.Max(1 - a, 0) - b);
                }
            }
        }
    }

    void Load(string filepath = temp_file)
    {
        // Clears the transfer log, so records start fresh with each load.
        FileInfo fileInfo = new FileInfo(rec_file);
        if (fileInfo.Exists)
        {
            fileInfo.Delete();
        }
        using (FileStream fs = new FileStream(filepath, FileMode.Open))
        {
            this.Size= ReadInt(fs);
            this.l= ReadInt(fs);
            this.values = new float[l];
            this.svalues = new float[l];
            this.lingadd = new float[l];

            tocalc = new tocalc_class() { lt =this};

            // Reads triples per cell in the order Save writes them.
            for (int i=0;i<l;i++)
            {
                this.values[i] = ReadFloat(fs);
                this.svalues[i] = ReadFloat(fs);
                this.lingadd[i] = ReadFloat(fs);
            }
        }
        xy2k = new int[Size, Size];
        k2x = new int[l];
        k2y = new int[l];
        for (int i=0;i<Size;i++)
        {
            for(int j=0;j<Size;j++)
            {
                // Keys are row-major by y. With Size 4, x 1 and y 2 give 9, and k2x[9] and k2y[9]
                // recover 1 and 2. These tables need l to be at least Size * Size.
                int k = ToKey(ref i,ref j);
                xy2k[i, j] = k;
                k2x[k] = i;
                k2y[k] = j;
            }
        }
    }

    public bool Legal(int x_or_y)
    {
        return x_or_y >= 0 && x_or_y < this.Size;
    }

    /// <summary>
    /// Each enabled layer is drawn as a wireframe. The value grid is drawn before any color is set
    /// here, then svalues in red, the surplus view in blue, lingadd in cyan and the crosshair in
    /// yellow.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (showvalue)
        {
            DrawMeshGrid(values);
        }
        Gizmos.color = Color.red;
        if (showsvalue)
        {
            DrawMeshGrid(svalues);
        }
        Gizmos.color = Color.blue;
        if (showtocalc)
        {
            DrawMeshGrid(tocalc);
        }
        Gizmos.color = Color.cyan;
        if (showaura)
        {
            DrawMeshGrid(lingadd);
        }
        Gizmos.color = Color.yellow;
        if(viewx>=0&& viewx<Size && viewy>=0 && viewy<Size)
        {
            // The crosshair height comes from the layer chosen with showvalue first, then
            // showtocalc, then showsvalue, else values.
            IList list = this.values;
            if (showsvalue)
            {
                list = this.svalues;
            }
            if (showtocalc)
            {
                list = this.tocalc;
            }
            if (showvalue)
            {
                list = this.values;
            }
            var v = tov(viewx, viewy,Convert.ToSingle(list[xy2k[viewx, viewy]]));
            Gizmos.DrawLine(v - Vector3.right * 10000, v + Vector3.right * 10000);
            Gizmos.DrawLine(v - Vector3.forward * 10000, v + Vector3.forward * 10000);
        }
    }

    void ToXy(int k,ref int  x,ref  int y)
    {
        y = k / this.Size;
        x = k % this.Size;
    }
    int ToKey(ref int x,ref int y)
    {
        return  y * this.Size + x;
    }

    void DrawCube(float x,float y,float value,float svalue,float lingadd)
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawCube(new Vector3(-y, value - lingadd / 2, x),new Vector3(0.7f,lingadd,0.7f));
    }

    public Vector3 GetP(int k)
    {
        int x = 0; int y = 0;
        ToXy(k, ref x, ref y);
        float value = values[k];
        return tov(x, y, value);
    }

    public Vector3 tov(int x,int y,float v)
    {
        // Cells sit 10 units apart, with the value as height. x maps to world Z and y to negative
        // X, so (1, 2, 5) gives (-20, 5, 10).
        return new Vector3(-y * 10, v, x * 10) ;
    }

    /// <summary>
    /// Links each cell to its next neighbour in j and in i, giving one line per grid edge.
    /// Convert.ToSingle lets both float arrays and the tocalc view pass as IList.
    /// </summary>
    void DrawMeshGrid(IList v)
    {
        for (var i = 0; i < this.Size; i = i + 1)
        {
            for (var j = 0; j < this.Size; j = j + 1)
            {
                var k = xy2k[i, j];
                var a = tov(i, j, Convert.ToSingle(v[k]));
                if (j < this.Size - 1)
                {
                    var k2 = xy2k[i, j + 1];
                    var b = tov(i, j + 1, Convert.ToSingle(v[k2]));
                    Gizmos.DrawLine(a, b);
                }

                if (i < this.Size - 1)
                {
                    var k2 = xy2k[i + 1, j];
                    var b = tov(i + 1, j, Convert.ToSingle(v[k2]));
                    Gizmos.DrawLine(a, b);
                }
            }
        }
    }
    /// <summary>
    /// Live read-only view of values minus lingadd per cell, used for drawing. Writes are ignored
    /// and the list operations throw NotSupportedException, so only the indexer and the collection
    /// properties are usable.
    /// </summary>
    public class tocalc_class : IList
    {
        public lingtest lt;

        public object this[int index] { get { return lt.values[index] - lt.lingadd[index]; } set { } }

        object IList.this[int index] { get { return lt.values[index] - lt.lingadd[index]; } set { } }
        bool IList.IsFixedSize => lt.values.IsFixedSize;

        bool IList.IsReadOnly => lt.values.IsFixedSize;

        int ICollection.Count => lt.values.Length;

        bool ICollection.IsSynchronized => lt.values.IsSynchronized;

        object ICollection.SyncRoot => lt.values.SyncRoot;

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        bool IList.Contains(object value)
        {
            throw new NotSupportedException();
        }

        void ICollection.CopyTo(Array array, int index)
        {
            throw new NotSupportedException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            throw new NotSupportedException();
        }

        int IList.IndexOf(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }

        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }
    }
}
