/*
 * Tutorial types for xLua: an interface and an enum excluded from adapter generation, and a plain
 * struct.
 */
using UnityEngine;
using XLua;

namespace Tutorial
{
    /// <summary>
    /// 黑名单机制：加入黑名单的类型不生成适配代码
    /// </summary>
    [LuaCallCSharp(GenFlag.No)]
	public interface ICalc
	{
		int add(int a, int b);
	}

    public struct Param1 {
		public int x;
		public string y;
    }

    [LuaCallCSharp(GenFlag.No)]
    public enum TestEnum {
		E1, E2
    }
}
