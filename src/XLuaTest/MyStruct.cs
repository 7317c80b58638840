namespace XLuaTest
{
    /// <summary>
    /// The custom value type that the CustomValueTypeParam delegate passes to and from Lua; the
    /// game reads no member of it.
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public struct MyStruct
    {
    }
}
