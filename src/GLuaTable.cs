using System;
using XLua;

/// <summary>
/// A Lua class instance held from C#: CallFunction and CallFunctionNoRs call the table's function
/// of that name as a method (the table itself is passed first, as self). A function the table
/// does not define is skipped, and CallFunction then gives the type's default.
/// </summary>
public class GLuaTable
{
    protected LuaTable luaTable;

    public GLuaTable()
    {
    }

    public GLuaTable(LuaTable table)
    {
        Init(table);
    }

    public void Init(LuaTable table)
    {
        luaTable = table;
    }

    public LuaTable GetTable()
    {
        return luaTable;
    }

    public void Set<T>(string key, T value)
    {
        luaTable.Set<string, T>(key, value);
    }

    public void CallFunctionNoRs(string name, params object[] args)
    {
        Call(name, args ?? new object[0]);
    }

    public void CallFunctionNoRs<T1>(string name, T1 a1)
    {
        Method<Action<LuaTable, T1>>(name)?.Invoke(luaTable, a1);
    }

    public void CallFunctionNoRs<T1, T2>(string name, T1 a1, T2 a2)
    {
        Method<Action<LuaTable, T1, T2>>(name)?.Invoke(luaTable, a1, a2);
    }

    public void CallFunctionNoRs<T1, T2, T3>(string name, T1 a1, T2 a2, T3 a3)
    {
        Method<Action<LuaTable, T1, T2, T3>>(name)?.Invoke(luaTable, a1, a2, a3);
    }

    public TResult CallFunction<TResult>(string name)
    {
        Func<LuaTable, TResult> func = Method<Func<LuaTable, TResult>>(name);
        return func == null ? default(TResult) : func(luaTable);
    }

    public TResult CallFunction<T1, T2, TResult>(string name, T1 a1, T2 a2)
    {
        Func<LuaTable, T1, T2, TResult> func = Method<Func<LuaTable, T1, T2, TResult>>(name);
        return func == null ? default(TResult) : func(luaTable, a1, a2);
    }

    public TResult CallFunction<T1, T2, T3, TResult>(string name, T1 a1, T2 a2, T3 a3)
    {
        Func<LuaTable, T1, T2, T3, TResult> func = Method<Func<LuaTable, T1, T2, T3, TResult>>(name);
        return func == null ? default(TResult) : func(luaTable, a1, a2, a3);
    }

    /// <summary>
    /// Tells the Lua side (its OnDestory), then lets go of the Lua table; the helper calls nothing
    /// afterwards.
    /// </summary>
    public void Destory()
    {
        OnDestory();
        if (luaTable != null)
        {
            luaTable.Dispose();
            luaTable = null;
        }
    }

    protected virtual void OnDestory()
    {
        CallFunctionNoRs("OnDestory");
    }

    /// <summary>
    /// The table's function of that name as a delegate taking self first; null when the table has
    /// no such function.
    /// </summary>
    private TDelegate Method<TDelegate>(string name) where TDelegate : class
    {
        return luaTable == null ? null : luaTable.Get<TDelegate>(name);
    }

    private void Call(string name, object[] args)
    {
        if (luaTable == null)
        {
            return;
        }
        LuaFunction func = luaTable.Get<LuaFunction>(name);
        if (func == null)
        {
            return;
        }
        object[] callArgs = new object[args.Length + 1];
        callArgs[0] = luaTable;
        args.CopyTo(callArgs, 1);
        func.Call(callArgs);
        func.Dispose();
    }
}
