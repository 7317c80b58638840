// Stands in for XLua: the attributes the game puts on its classes to mark what Lua may reach.
// Here they are plain markers; NLua reaches every public member by reflection.
using System;

namespace XLua
{
    /// <summary>How the code generator treats a type marked for Lua; only No is used.</summary>
    [Flags]
    public enum GenFlag
    {
        No = 0,
    }

    /// <summary>Marks a type whose members Lua calls.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class LuaCallCSharpAttribute : Attribute
    {
        public GenFlag Flag { get; }

        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No)
        {
            Flag = flag;
        }
    }

    /// <summary>Marks a delegate or interface that C# calls a Lua function through.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class CSharpCallLuaAttribute : Attribute
    {
    }

    /// <summary>Marks a member kept away from Lua.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class BlackListAttribute : Attribute
    {
    }

    /// <summary>Marks a member the Lua bindings skip.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class NoToLuaAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a value type passed to Lua without boxing garbage. The flag's enum (OptimizeFlag) is
    /// declared by the game's generated code, so it arrives here as an object.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class GCOptimizeAttribute : Attribute
    {
        public object Flag { get; }

        public GCOptimizeAttribute(object flag = null)
        {
            Flag = flag;
        }
    }
}
