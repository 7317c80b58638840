// Stands in for XLua: the conversions between the values NLua gives back and the C# types the
// game asks for (numbers, enums, strings, tables, functions as delegates).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace XLua
{
    /// <summary>
    /// Converts values coming back from NLua into the C# types callers ask for. Wrap pushes an NLua
    /// table or function and takes a registry reference to it as this environment's LuaTable or
    /// LuaFunction. TryToCs then matches nil to a default, instances as they are, Nullable through
    /// its underlying type, functions to delegates, and names or numbers to enums, and numbers to
    /// strings or primitives. ToCs throws InvalidCastException where TryToCs fails. Delegates come
    /// from a maker compiled once per delegate type and cached under a lock; its body passes the
    /// boxed arguments and the return type to LuaFunction's non-public Invoke.
    /// </summary>
    internal static class LuaConvert
    {
        /// <summary>NLua's own tables and functions become this environment's LuaTable and LuaFunction.</summary>
        internal static object Wrap(LuaEnv env, object value)
        {
            if (value is NLua.LuaTable table && !(value is LuaTable))
            {
                env.L.Push(table);
                LuaTable wrapped = new LuaTable(env.L.State.Ref(KeraLua.LuaRegistry.Index), env);
                table.Dispose();
                return wrapped;
            }
            if (value is NLua.LuaFunction function && !(value is LuaFunction))
            {
                env.L.Push(function);
                LuaFunction wrapped = new LuaFunction(env.L.State.Ref(KeraLua.LuaRegistry.Index), env);
                function.Dispose();
                return wrapped;
            }
            return value;
        }

        internal static object[] WrapAll(LuaEnv env, object[] values)
        {
            if (values == null)
            {
                return new object[0];
            }
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = Wrap(env, values[i]);
            }
            return values;
        }

        internal static object ToCs(LuaEnv env, object value, Type type)
        {
            object result;
            if (!TryToCs(env, value, type, out result))
            {
                throw new InvalidCastException("Lua value " + (value ?? "nil") + " can't be read as " + type);
            }
            return result;
        }

        internal static bool TryToCs(LuaEnv env, object value, Type type, out object result)
        {
            result = null;
            value = Wrap(env, value);
            if (value == null)
            {
                if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                {
                    result = Activator.CreateInstance(type);
                }
                return true;
            }
            if (type.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                return TryToCs(env, value, underlying, out result);
            }
            if (value is LuaFunction function && typeof(Delegate).IsAssignableFrom(type))
            {
                result = MakeDelegate(type, function);
                return true;
            }
            if (type.IsEnum)
            {
                if (value is string name)
                {
                    if (!Enum.IsDefined(type, name))
                    {
                        return false;
                    }
                    result = Enum.Parse(type, name);
                    return true;
                }
                if (value is long || value is double)
                {
                    result = Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    return true;
                }
                return false;
            }
            if (type == typeof(string))
            {
                if (value is long || value is double)
                {
                    result = Convert.ToString(value, CultureInfo.InvariantCulture);
                    return true;
                }
                return false;
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                if (value is long || value is double)
                {
                    result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    return true;
                }
                if (value is bool || value is string)
                {
                    return false;
                }
                if (value is IConvertible)
                {
                    result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            return false;
        }

        private static readonly Dictionary<Type, Func<LuaFunction, Delegate>> delegateMakers = new Dictionary<Type, Func<LuaFunction, Delegate>>();

        /// <summary>A delegate of the asked type whose body calls the Lua function and converts its first result.</summary>
        internal static Delegate MakeDelegate(Type delegateType, LuaFunction function)
        {
            Func<LuaFunction, Delegate> maker;
            lock (delegateMakers)
            {
                if (!delegateMakers.TryGetValue(delegateType, out maker))
                {
                    maker = CompileMaker(delegateType);
                    delegateMakers[delegateType] = maker;
                }
            }
            return maker(function);
        }

        /// <summary>Compiled once per delegate type: function => (args) => (Ret)function.Invoke(args, typeof(Ret)).</summary>
        private static Func<LuaFunction, Delegate> CompileMaker(Type delegateType)
        {
            MethodInfo invoke = delegateType.GetMethod("Invoke");
            ParameterExpression function = Expression.Parameter(typeof(LuaFunction), "function");
            ParameterExpression[] parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression args = Expression.NewArrayInit(typeof(object), parameters.Select(p => (Expression)Expression.Convert(p, typeof(object))));
            MethodInfo call = typeof(LuaFunction).GetMethod(nameof(LuaFunction.Invoke), BindingFlags.NonPublic | BindingFlags.Instance);
            Expression body = Expression.Call(function, call, args, Expression.Constant(invoke.ReturnType, typeof(Type)));
            if (invoke.ReturnType != typeof(void))
            {
                body = Expression.Convert(body, invoke.ReturnType);
            }
            LambdaExpression inner = Expression.Lambda(delegateType, body, parameters);
            return Expression.Lambda<Func<LuaFunction, Delegate>>(Expression.Convert(inner, typeof(Delegate)), function).Compile();
        }
    }
}
