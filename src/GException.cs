using System.Diagnostics;

/// <summary>
/// Checks that log instead of throwing: the game goes on after a failed check, and the caller
/// decides what to do from the result.
/// </summary>
public static class GException
{
    /// <summary>Logs an error with the caller's stack when cond is false.</summary>
    public static void G_Assert(bool cond, string msg = null)
    {
        if (cond)
        {
            return;
        }
        KLog.Err("Assert failed: {0}\n{1}", msg ?? string.Empty, new StackTrace(1, true).ToString());
    }

    /// <summary>
    /// Logs an error when cond is false and returns true then, so callers write
    /// "if (G_LogProcessError(expected)) { handle the error }".
    /// </summary>
    public static bool G_LogProcessError(bool cond, string msg = null)
    {
        if (cond)
        {
            return false;
        }
        KLog.Err("Process error: {0}\n{1}", msg ?? string.Empty, new StackTrace(1, true).ToString());
        return true;
    }
}
