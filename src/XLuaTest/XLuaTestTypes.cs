/*
 * Test types for xLua: Lua-backed delegates that take an array, a custom struct, a decimal, an
 * enum, an int or a Vector3, an array exchanger interface, an enum with generation turned off, and
 * a one-byte struct with default GC optimization. MyStruct, a pair of ints, is in a second block
 * of the same namespace.
 */
using System;
using UnityEngine;
using XLua;

namespace XLuaTest
{
    [CSharpCallLua]
    public delegate void ArrayAccess(Array arr);

    [CSharpCallLua]
    public delegate MyStruct CustomValueTypeParam(MyStruct p);

    [CSharpCallLua]
    public delegate decimal DecimalParam(decimal p);

    [CSharpCallLua]
    public delegate MyEnum EnumParam(MyEnum p);

    [CSharpCallLua]
    public interface IExchanger
    {
        void exchange(Array arr);
    }

    [CSharpCallLua]
    public delegate int IntParam(int p);

    [LuaCallCSharp(GenFlag.No)]
    public enum MyEnum
    {
        E1 = 0,
        E2 = 1,
    }

    [GCOptimize(OptimizeFlag.Default)]
    [LuaCallCSharp(GenFlag.No)]
    public struct Pedding
    {
        public byte c;
    }

    [CSharpCallLua]
    public delegate Vector3 Vector3Param(Vector3 p);
}

namespace XLuaTest
{
    public struct MyStruct
    {
        public int a;
        public int b;
    }
}
