using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Coroutines that run on the game's fixed tick (GameMain.FixedUpdate calls Tick) rather than on
/// a MonoBehaviour. A routine may yield null (next tick), a KWaitForFixedUpdate or KWaitForSeconds,
/// or another IEnumerator/IEnumerable, which runs to its end before the routine goes on.
/// </summary>
public static class KCoroutine
{
    static readonly List<Stack<IEnumerator>> s_lisRoutines = new List<Stack<IEnumerator>>();

    public static void StartCoroutine(IEnumerable routine)
    {
        if (routine != null)
        {
            StartCoroutine(routine.GetEnumerator());
        }
    }

    public static void StartCoroutine(IEnumerator routine)
    {
        if (routine == null)
        {
            return;
        }
        Stack<IEnumerator> stack = new Stack<IEnumerator>();
        stack.Push(routine);
        s_lisRoutines.Add(stack);
    }

    /// <summary>Advances every running routine by one step.</summary>
    public static void Tick()
    {
        // Routines started during this tick wait for the next one.
        int count = s_lisRoutines.Count;
        for (int i = 0; i < count && i < s_lisRoutines.Count; i++)
        {
            Stack<IEnumerator> stack = s_lisRoutines[i];
            bool alive;
            try
            {
                alive = Advance(stack);
            }
            catch (Exception e)
            {
                KLog.Err(e.ToString());
                alive = false;
            }
            if (!alive)
            {
                s_lisRoutines.RemoveAt(i);
                i--;
                count--;
            }
        }
    }

    static bool Advance(Stack<IEnumerator> stack)
    {
        while (stack.Count > 0)
        {
            IEnumerator top = stack.Peek();
            if (!top.MoveNext())
            {
                // A finished inner routine hands control back to its parent at once.
                stack.Pop();
                continue;
            }
            object cur = top.Current;
            if (cur is IEnumerator inner)
            {
                stack.Push(inner);
            }
            else if (cur is IEnumerable seq && !(cur is string))
            {
                stack.Push(seq.GetEnumerator());
            }
            return true;
        }
        return false;
    }

    public static void StopAll()
    {
        s_lisRoutines.Clear();
    }
}
