// Stands in for XLua: the Lua environment. The work is handed on to NLua (real Lua 5.4 through
// KeraLua): chunks, `require` through the game's loaders, the global table, and the conversions
// between Lua values and the C# types the game asks for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using KeraLua;

namespace XLua
{
    public class LuaEnv : IDisposable
    {
        /// <summary>
        /// Finds the bytes of a module for `require`; may rewrite filepath to the path it read
        /// (used as the chunk name). Returns null when this loader does not have the module.
        /// </summary>
        public delegate byte[] CustomLoader(ref string filepath);

        internal NLua.Lua L;

        private readonly List<CustomLoader> customLoaders = new List<CustomLoader>();

        private NLua.LuaTable global;

        public LuaEnv()
        {
            L = new NLua.Lua();
            L.State.Encoding = Encoding.UTF8;
            L.RegisterFunction("__xlua_search", this, typeof(LuaEnv).GetMethod(nameof(SearchLoaders), BindingFlags.NonPublic | BindingFlags.Instance));
            L.DoString(
                "local search = __xlua_search\n" +
                "__xlua_search = nil\n" +
                "table.insert(package.searchers, 2, function(name)\n" +
                "  local r = search(name)\n" +
                "  if type(r) == 'function' then return r, name end\n" +
                "  return r\n" +
                "end)\n", "xlua_init");
            // NLua matches a Lua table or function only to its own types and a number to no enum;
            // methods taking LuaTable, LuaFunction or an enum are called through Dispatch instead.
            L.RegisterFunction("__xlua_needs", this, typeof(LuaEnv).GetMethod(nameof(NeedsDispatch), BindingFlags.NonPublic | BindingFlags.Instance));
            L.RegisterFunction("__xlua_dispatch", this, typeof(LuaEnv).GetMethod(nameof(Dispatch), BindingFlags.NonPublic | BindingFlags.Instance));
            L.DoString(
                "local needs, dispatch, pack = __xlua_needs, __xlua_dispatch, table.pack\n" +
                "__xlua_needs, __xlua_dispatch = nil, nil\n" +
                "local reg = debug.getregistry()\n" +
                "local index = reg.luaNet_indexfunction\n" +
                "reg.luaNet_indexfunction = function(obj, name)\n" +
                "  if type(name) == 'string' and needs(obj, name) then\n" +
                "    return function(self, ...) return dispatch(self, name, pack(...)) end\n" +
                "  end\n" +
                "  return index(obj, name)\n" +
                "end\n", "xlua_init");
            // A player has no standard output: print writes its line to the Unity log.
            L.RegisterFunction("__xlua_log", null, typeof(UnityEngine.Debug).GetMethod(nameof(UnityEngine.Debug.Log), new[] { typeof(object) }));
            L.DoString(
                "local log, tostring, select, concat = __xlua_log, tostring, select, table.concat\n" +
                "__xlua_log = nil\n" +
                "function print(...)\n" +
                "  local t = {}\n" +
                "  for i = 1, select('#', ...) do t[i] = tostring((select(i, ...))) end\n" +
                "  log(concat(t, '\\t'))\n" +
                "end\n", "xlua_init");
            global = (NLua.LuaTable)L.DoString("return _G", "xlua_init")[0];
            Global = (LuaTable)LuaConvert.Wrap(this, global);
        }

        /// <summary>The Lua global table (_G).</summary>
        public LuaTable Global { get; private set; }

        /// <summary>Adds a loader that `require` asks, in the order added, before Lua's own file search.</summary>
        public void AddLoader(CustomLoader loader)
        {
            customLoaders.Add(loader);
        }

        /// <summary>
        /// Runs a chunk and returns what it returns (tables and functions as LuaTable and
        /// LuaFunction); with env, the chunk sees env as its globals.
        /// </summary>
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            if (env == null)
            {
                return LuaConvert.WrapAll(this, L.DoString(chunk, chunkName));
            }
            using (NLua.LuaFunction f = L.LoadString(chunk, chunkName))
            {
                L.Push(f);
                L.Push(env);
                L.State.SetUpValue(-2, 1);
                L.State.Pop(1);
                return LuaConvert.WrapAll(this, f.Call());
            }
        }

        /// <summary>A new empty Lua table.</summary>
        public LuaTable NewTable()
        {
            L.State.NewTable();
            int reference = L.State.Ref(LuaRegistry.Index);
            return new LuaTable(reference, this);
        }

        /// <summary>Called about once a second: lets the Lua collector do a step of work.</summary>
        public void Tick()
        {
            L.State.GarbageCollector(LuaGC.Step, 0);
        }

        public void Dispose()
        {
            if (L == null)
            {
                return;
            }
            Global = null;
            global = null;
            L.Dispose();
            L = null;
        }

        /// <summary>The package.searchers entry: the first custom loader that has the module gives its chunk.</summary>
        internal object SearchLoaders(string name)
        {
            foreach (CustomLoader loader in customLoaders)
            {
                string path = name;
                byte[] bytes = loader(ref path);
                if (bytes == null)
                {
                    continue;
                }
                // Lua's own file reader skips a UTF-8 byte-order mark; a loaded buffer does not.
                if (bytes.Length >= 3 && bytes[0] == 0xEF && bytes[1] == 0xBB && bytes[2] == 0xBF)
                {
                    byte[] rest = new byte[bytes.Length - 3];
                    Array.Copy(bytes, 3, rest, 0, rest.Length);
                    bytes = rest;
                }
                return L.LoadString(bytes, "@" + path);
            }
            return "\n\tno custom loader found '" + name + "'";
        }

        private readonly Dictionary<(Type, string), bool> needsDispatch = new Dictionary<(Type, string), bool>();

        /// <summary>Whether obj has a public method of that name taking a LuaTable, a LuaFunction or an enum.</summary>
        internal bool NeedsDispatch(object obj, string name)
        {
            if (obj == null)
            {
                return false;
            }
            Type type = obj.GetType();
            bool needs;
            if (!needsDispatch.TryGetValue((type, name), out needs))
            {
                needs = false;
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (method.Name == name && !method.IsGenericMethodDefinition && method.GetParameters().Any(p => NeedsConversion(p.ParameterType)))
                    {
                        needs = true;
                    }
                }
                needsDispatch[(type, name)] = needs;
            }
            return needs;
        }

        private static bool NeedsConversion(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type == typeof(LuaTable) || type == typeof(LuaFunction) || type.IsEnum;
        }

        /// <summary>
        /// Calls target's method of that name with the Lua arguments (packed by table.pack), on the
        /// first overload whose parameters they convert to.
        /// </summary>
        internal object Dispatch(object target, string name, NLua.LuaTable packed)
        {
            int count = Convert.ToInt32(packed["n"]);
            object[] raw = new object[count];
            for (int i = 0; i < count; i++)
            {
                raw[i] = LuaConvert.Wrap(this, packed[(object)(long)(i + 1)]);
            }
            packed.Dispose();
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == name && !m.IsGenericMethodDefinition).OrderBy(m => m.GetParameters().Length))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (count > parameters.Length)
                {
                    continue;
                }
                object[] args = new object[parameters.Length];
                bool ok = true;
                for (int i = 0; i < parameters.Length && ok; i++)
                {
                    if (i >= count)
                    {
                        ok = parameters[i].IsOptional;
                        args[i] = parameters[i].DefaultValue;
                    }
                    else
                    {
                        ok = LuaConvert.TryToCs(this, raw[i], parameters[i].ParameterType, out args[i]);
                    }
                }
                if (!ok)
                {
                    continue;
                }
                try
                {
                    return method.Invoke(target, args);
                }
                catch (TargetInvocationException ex)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
            throw new ArgumentException("Invalid arguments to method: " + target.GetType().Name + "." + name);
        }
    }
}
