// Stands in for XLua: a Lua table held from C#, read and written in the C# types the caller
// names. It is an NLua table, so NLua passes it to Lua as the table itself.
using System;
using System.Collections;

namespace XLua
{
    public class LuaTable : NLua.LuaTable
    {
        internal readonly LuaEnv env;

        public LuaTable(int reference, LuaEnv env) : base(reference, env.L)
        {
            this.env = env;
        }

        /// <summary>The value at key, converted to T (a function to the delegate type asked for).</summary>
        public T Get<T>(string key)
        {
            return (T)LuaConvert.ToCs(env, this[(object)key], typeof(T));
        }

        public TValue Get<TKey, TValue>(TKey key)
        {
            return (TValue)LuaConvert.ToCs(env, this[(object)key], typeof(TValue));
        }

        public void Get<TKey, TValue>(TKey key, out TValue value)
        {
            value = Get<TKey, TValue>(key);
        }

        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            this[(object)key] = value;
        }

        /// <summary>Follows a dotted path of fields from this table ("GameUlt.GetYunYangDuration").</summary>
        public T GetInPath<T>(string path)
        {
            object current = this;
            foreach (string part in path.Split('.'))
            {
                NLua.LuaTable table = current as NLua.LuaTable;
                if (table == null)
                {
                    current = null;
                    break;
                }
                current = table[(object)part];
            }
            return (T)LuaConvert.ToCs(env, current, typeof(T));
        }

        /// <summary>Calls action for each entry whose key and value convert to TKey and TValue; others are skipped.</summary>
        public void ForEach<TKey, TValue>(Action<TKey, TValue> action)
        {
            foreach (System.Collections.Generic.KeyValuePair<object, object> entry in env.L.GetTableDict(this))
            {
                object key;
                object value;
                if (LuaConvert.TryToCs(env, entry.Key, typeof(TKey), out key) && LuaConvert.TryToCs(env, entry.Value, typeof(TValue), out value))
                {
                    action((TKey)key, (TValue)value);
                }
            }
        }

        public override string ToString()
        {
            return "table :" + GetHashCode();
        }
    }
}
