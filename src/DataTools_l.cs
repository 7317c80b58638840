/*
 * Provides small string, array and list helpers, plus a timer that runs its callback on the thread
 * that built it. TimerManager's thread-pool timer posts each tick to the captured synchronization
 * context, so the callback runs there rather than on the timer thread.
 */
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// 数据转换工具
/// </summary>
public static class DataTools_l
{
    public static string[] GetStringForSymbols(string longString, params char[] SymbolsChars)
    {
        if (string.IsNullOrEmpty(longString))
        {
            // Null or empty input yields an empty array rather than a one-element array holding an
            // empty string.
            return new string[] { };
        }
        // Empty fields are kept: "a,,b" split on ',' gives "a", "", "b".
        string[] m_TempArray = longString.Split(SymbolsChars);
        return m_TempArray;
    }


    public static int[] StringArrayToIntArray(string[] strArray)
    {
        int[] IntArray = new int[strArray.Length];
        for (int i = 0; i < strArray.Length; i++)
        {
            int tryTem = -1;
            // Unparsable entries become -1, so "x" and "-1" both map to -1.
            if (!int.TryParse(strArray[i], out tryTem))
            {
                tryTem = -1;
            }
            IntArray[i] = tryTem;
        }
        return IntArray;
    }


    public static bool ContrastTwoList<T>(List<T> listfrist, List<T> listlast)
    {
        bool result = true;
        if (listfrist.Count == listlast.Count)
        {
            foreach (var item in listlast)
            {
                // Only membership is checked, so with equal counts [1,1,2] and [1,2,2] compare as
                // equal.
                if (!listfrist.Contains(item))
                {
                    result = false;
                    break;
                }
            }
        }
        else
        {
            result = false;
        }
        return result;
    }

    public static List<string> ArrayToList(this string[] strarray)
    {
        List<string> tempList = new List<string>();
        foreach (var item in strarray)
        {
            tempList.Add(item);
        }
        return tempList;
    }


}



public class TimerManager
{
    private SynchronizationContext _mainThreadSynContext;
    private Timer _Mytimer;
    private System.Action<object> _Action;

    public TimerManager()
    {
        // Captured here, so construct the manager on the thread that should run the callbacks.
        _mainThreadSynContext = SynchronizationContext.Current;
    }

    public void ForTime(System.Action<object> callback, object state, int duetime = -1, int period = -1)
    {
        _Action = callback;
        if (_Mytimer != null)
        {
            _Mytimer.Dispose();
        }
        _Mytimer = new Timer(TimerUp, state, duetime, period);
    }

    private void TimerUp(object state)
    {
        _mainThreadSynContext.Post(OnConnected, state);
    }

    private void OnConnected(object state)
    {
        _Action(state);
    }
}
