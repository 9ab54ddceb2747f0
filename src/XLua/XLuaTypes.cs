/*
 * Declares xLua support types: flags for code generation and GC optimization, the kinds of lazily
 * bound members, delegates that check or convert a Lua stack slot from a state pointer and an
 * index, an object-target wrapper, the raw C function signature and template token kinds.
 */
using System;

namespace XLua
{
    public enum GenFlag
    {
        No = 0,
        [Obsolete("use GCOptimizeAttribute instead")]
        GCOptimize = 1,
    }

    public enum LazyMemberTypes
    {
        Method = 0,
        FieldGet = 1,
        FieldSet = 2,
        PropertyGet = 3,
        PropertySet = 4,
        Event = 5,
    }

    public delegate object ObjectCast(IntPtr L, int idx, object target);

    public delegate bool ObjectCheck(IntPtr L, int idx);

    [Flags]
    public enum OptimizeFlag
    {
        /// <summary>
        /// Default is zero, so it means that no optimization flag is set.
        /// </summary>
        Default = 0,
        PackAsTable = 1,
    }

    public interface RawObject
    {
        object Target { get; }
    }
}

namespace XLua.LuaDLL
{
    public delegate int lua_CSFunction(IntPtr L);
}

namespace XLua.TemplateEngine
{
    public enum TokenType
    {
        Code = 0,
        Eval = 1,
        Text = 2,
    }
}
