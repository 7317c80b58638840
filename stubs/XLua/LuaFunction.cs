// Stands in for XLua: a Lua function held from C#, called with C# values; its results come back
// as C# values (tables and functions wrapped). It is an NLua function, so NLua passes it to Lua
// as the function itself.
using System;

namespace XLua
{
    public class LuaFunction : NLua.LuaFunction
    {
        internal readonly LuaEnv env;

        public LuaFunction(int reference, LuaEnv env) : base(reference, env.L)
        {
            this.env = env;
        }

        /// <summary>Calls the function; returns all its results.</summary>
        public new object[] Call(params object[] args)
        {
            return LuaConvert.WrapAll(env, base.Call(args ?? new object[0]));
        }

        public void Action<T>(T a)
        {
            base.Call(a);
        }

        public TResult Func<T, TResult>(T a)
        {
            return (TResult)Invoke(new object[] { a }, typeof(TResult));
        }

        /// <summary>Calls the function and converts its first result to type (null for void).</summary>
        internal object Invoke(object[] args, Type type)
        {
            object[] results = base.Call(args);
            if (type == typeof(void))
            {
                return null;
            }
            return LuaConvert.ToCs(env, results != null && results.Length > 0 ? results[0] : null, type);
        }

        public override string ToString()
        {
            return "function :" + GetHashCode();
        }
    }
}
