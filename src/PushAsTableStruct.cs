/*
 * An int pair that xLua passes to Lua as a table, and a Lua-backed delegate with out and ref
 * parameters.
 */
using XLua;

/// <summary>
/// 以table形式传递给Lua的结构体
/// </summary>
[GCOptimize(OptimizeFlag.PackAsTable)]
public struct PushAsTableStruct
{
    public int x;
    public int y;
}

[CSharpCallLua]
public delegate int TestOutDelegate(HotfixCalc calc, int a, out double b, ref string c);
