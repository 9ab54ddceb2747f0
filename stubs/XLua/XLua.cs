// Replacement for the xLua runtime, built on KeraLua (native Lua 5.4). Only the members the project
// calls. Compiled into the game assembly beside src/XLua/XLuaTypes.cs, which holds the rest of the
// XLua namespace, as xLua's own source would be in a Unity project.
//
// A Lua error raised from C# (luaL_error) must not unwind native frames across managed ones, so a
// C# function reached from Lua returns (true, results...) or (false, message) through a trampoline,
// and a small Lua wrapper turns the false case into a Lua error on the Lua side.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using KeraLua;

namespace XLua
{
    public enum LuaTypes
    {
        LUA_TNONE = -1, LUA_TNIL = 0, LUA_TBOOLEAN = 1, LUA_TLIGHTUSERDATA = 2, LUA_TNUMBER = 3,
        LUA_TSTRING = 4, LUA_TTABLE = 5, LUA_TFUNCTION = 6, LUA_TUSERDATA = 7, LUA_TTHREAD = 8,
    }

    /// <summary>
    /// These attributes carry no behaviour here; in xLua they mark types and members for its code
    /// generator and its struct handling.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class CSharpCallLuaAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class LuaCallCSharpAttribute : Attribute
    {
        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No) { Flag = flag; }
        public GenFlag Flag { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class GCOptimizeAttribute : Attribute
    {
        public GCOptimizeAttribute(OptimizeFlag flag = OptimizeFlag.Default) { Flag = flag; }
        public OptimizeFlag Flag { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
    }

    public class ObjectTranslatorPool
    {
        public static ObjectTranslatorPool Instance { get; } = new ObjectTranslatorPool();
        readonly Dictionary<IntPtr, ObjectTranslator> translators = new Dictionary<IntPtr, ObjectTranslator>();

        internal void Add(IntPtr L, ObjectTranslator t) { translators[L] = t; }
        internal void Remove(IntPtr L) { translators.Remove(L); }

        public ObjectTranslator Find(IntPtr L)
        {
            if (translators.TryGetValue(L, out var t)) return t;
            return translators.TryGetValue(KeraLua.Lua.FromIntPtr(L).MainThread.Handle, out t) ? t : null;
        }
    }

    public static class Utils
    {
        public const int METHOD_IDX = 1;
        public const int GETTER_IDX = 2;
        public const int SETTER_IDX = 3;
        public const int CLS_IDX = 4;

        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count, int method_count, int getter_count, int setter_count, int type_id = -1)
        {
            translator.building = new ObjectTranslator.Registration();
        }

        public static void RegisterFunc(IntPtr L, int idx, string name, LuaDLL.lua_CSFunction func)
        {
            var b = ObjectTranslatorPool.Instance.Find(L).building;
            var table = idx == METHOD_IDX ? b.methods : idx == GETTER_IDX ? b.getters : idx == SETTER_IDX ? b.setters : b.statics;
            table[name] = func;
        }

        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, LuaDLL.lua_CSFunction csIndexer, LuaDLL.lua_CSFunction csNewIndexer, Type base_type, LuaDLL.lua_CSFunction arrayIndexer, LuaDLL.lua_CSFunction arrayNewIndexer)
        {
            // csIndexer, csNewIndexer, base_type and the array indexers are ignored: xLua chains a
            // type's metatable to its base type's and falls back to those indexers, while here
            // MetatableFor takes the nearest type up the base chain that has a metatable, and
            // unknown keys go to GenericIndex's reflection.
            translator.BuildMetatable(type);
        }

        public static void BeginClassRegister(Type type, IntPtr L, LuaDLL.lua_CSFunction creator, int class_field_count, int static_getter_count, int static_setter_count)
        {
            var t = ObjectTranslatorPool.Instance.Find(L);
            t.building = new ObjectTranslator.Registration { creator = creator };
        }

        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
        {
            translator.BuildClass(type);
        }
    }

    public partial class ObjectTranslator
    {
        internal class Registration
        {
            public readonly Dictionary<string, LuaDLL.lua_CSFunction> methods = new Dictionary<string, LuaDLL.lua_CSFunction>();
            public readonly Dictionary<string, LuaDLL.lua_CSFunction> getters = new Dictionary<string, LuaDLL.lua_CSFunction>();
            public readonly Dictionary<string, LuaDLL.lua_CSFunction> setters = new Dictionary<string, LuaDLL.lua_CSFunction>();
            public readonly Dictionary<string, LuaDLL.lua_CSFunction> statics = new Dictionary<string, LuaDLL.lua_CSFunction>();
            public LuaDLL.lua_CSFunction creator;
        }

        const string Prelude = @"
local function check(ok, ...) if ok then return ... end error((...), 2) end
local function wrap(raw) return function(...) return check(raw(...)) end end
local function meta(name, methods, getters, setters, gindex, gnewindex)
  return {
    __name = name,
    __index = function(o, k)
      local m = methods[k] if m ~= nil then return m end
      local g = getters[k] if g ~= nil then return g(o) end
      return gindex(o, k)
    end,
    __newindex = function(o, k, v)
      local s = setters[k] if s ~= nil then s(o, v) return end
      gnewindex(o, k, v)
    end,
    __tostring = function(o) return name end,
  }
end
local function class(statics, creator, sindex)
  return setmetatable(statics, { __call = function(cls, ...) return creator(cls, ...) end, __index = sindex })
end
local function namespace(import)
  local function ns(path)
    return setmetatable({}, { __index = function(t, k)
      local full = path == '' and k or (path .. '.' .. k)
      local v = import(full)
      if v == nil then v = ns(full) end
      rawset(t, k, v)
      return v
    end })
  end
  return ns('')
end
return wrap, meta, class, namespace";

        internal readonly KeraLua.Lua lua;
        internal readonly LuaEnv env;
        internal Registration building;
        readonly List<object> objects = new List<object>();
        readonly Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<Type, Action<IntPtr>> loaders = new Dictionary<Type, Action<IntPtr>>();
        readonly Dictionary<Type, int> metas = new Dictionary<Type, int>();
        readonly Dictionary<Type, int> classes = new Dictionary<Type, int>();
        /// <summary>Every delegate handed to native code, kept alive for the env's lifetime.</summary>
        readonly List<LuaFunction> keepAlive = new List<LuaFunction>();
        int cacheRef, wrapRef, metaRef, classRef, genericMeta = -1;

        internal ObjectTranslator(LuaEnv env, KeraLua.Lua lua)
        {
            this.env = env;
            this.lua = lua;
        }

        internal void Init()
        {
            lua.NewTable();
            cacheRef = lua.Ref(LuaRegistry.Index);
            Check(lua.LoadString(Prelude, "xlua"));
            Check(lua.PCall(0, 4, 0));
            Func<int> pop = () => lua.Ref(LuaRegistry.Index);
            int nsRef = pop(); classRef = pop(); metaRef = pop(); wrapRef = pop();
            lua.RawGetInteger(LuaRegistry.Index, nsRef);
            PushFunction(Import);
            Check(lua.PCall(1, 1, 0));
            lua.SetGlobal("CS");
            RegisterWraps();
        }

        partial void RegisterWraps();

        /// <summary>Hands a wrap's __Register to the translator; it runs when the type is first used.</summary>
        public void DelayWrapLoader(Type type, Action<IntPtr> loader) { loaders[type] = loader; }

        void Check(LuaStatus status)
        {
            if (status == LuaStatus.OK) return;
            var msg = lua.ToString(-1);
            lua.Pop(1);
            throw new LuaException(msg);
        }

        /// <summary>Pushes a C# function as a Lua function that raises the function's luaL_error.</summary>
        internal void PushFunction(LuaDLL.lua_CSFunction f)
        {
            LuaFunction tramp = L =>
            {
                int n;
                LuaDLL.Lua.pendingError = false;
                try { n = f(L); }
                catch (Exception e) { n = LuaDLL.Lua.luaL_error(L, "c# exception:" + e); }
                var s = KeraLua.Lua.FromIntPtr(L);
                if (LuaDLL.Lua.pendingError)
                {
                    LuaDLL.Lua.pendingError = false;
                    s.PushBoolean(false);
                    s.Insert(-2);
                    return 2;
                }
                s.PushBoolean(true);
                s.Insert(-(n + 1));
                return n + 1;
            };
            keepAlive.Add(tramp);
            lua.RawGetInteger(LuaRegistry.Index, wrapRef);
            lua.PushCFunction(tramp);
            Check(lua.PCall(1, 1, 0));
        }

        void PushFunctionTable(Dictionary<string, LuaDLL.lua_CSFunction> fns)
        {
            lua.NewTable();
            foreach (var kv in fns)
            {
                PushFunction(kv.Value);
                lua.SetField(-2, kv.Key);
            }
        }

        internal void BuildMetatable(Type type)
        {
            lua.RawGetInteger(LuaRegistry.Index, metaRef);
            lua.PushString(type.FullName);
            PushFunctionTable(building.methods);
            PushFunctionTable(building.getters);
            PushFunctionTable(building.setters);
            PushFunction(GenericIndex);
            PushFunction(GenericNewIndex);
            Check(lua.PCall(6, 1, 0));
            metas[type] = lua.Ref(LuaRegistry.Index);
        }

        internal void BuildClass(Type type)
        {
            lua.RawGetInteger(LuaRegistry.Index, classRef);
            PushFunctionTable(building.statics);
            PushFunction(building.creator);
            PushFunction(L => StaticIndex(L, type));
            Check(lua.PCall(3, 1, 0));
            classes[type] = lua.Ref(LuaRegistry.Index);
        }

        void Load(Type type)
        {
            if (loaders.TryGetValue(type, out var loader))
            {
                loaders.Remove(type);
                loader(lua.Handle);
            }
        }

        int Import(IntPtr L)
        {
            string name = LuaDLL.Lua.lua_tostring(L, 1);
            // Only types with a pending wrap loader or a built class resolve; any other name makes
            // the namespace function build a nested namespace table, whereas xLua can also reach
            // types without wraps through reflection.
            var type = loaders.Keys.Concat(classes.Keys).FirstOrDefault(t => t.FullName == name);
            if (type == null) { lua.PushNil(); return 1; }
            Load(type);
            lua.RawGetInteger(LuaRegistry.Index, classes[type]);
            return 1;
        }

        int MetatableFor(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                Load(t);
                if (metas.TryGetValue(t, out var m)) return m;
            }
            if (genericMeta < 0)
            {
                building = new Registration();
                BuildMetatable(typeof(object));
                genericMeta = metas[typeof(object)];
            }
            return genericMeta;
        }

        /// <summary>Fields and properties of any pushed object, read by name.</summary>
        int GenericIndex(IntPtr L)
        {
            var obj = FastGetCSObj(L, 1);
            return PushMember(L, obj?.GetType(), obj, BindingFlags.Instance);
        }

        /// <summary>A class table's members that its wrap does not register: the type's public static
        /// fields and properties, base types included (such as MonoSingleton's Instance).</summary>
        int StaticIndex(IntPtr L, Type type)
        {
            return PushMember(L, type, null, BindingFlags.Static | BindingFlags.FlattenHierarchy);
        }

        int PushMember(IntPtr L, Type type, object obj, BindingFlags flags)
        {
            string key = LuaDLL.Lua.lua_tostring(L, 2);
            // Only public fields and non-indexed properties are read, so the name of a method the
            // wrap did not register gives nil; xLua's reflection fallback also binds methods.
            var member = type?.GetMember(key ?? string.Empty, BindingFlags.Public | flags).FirstOrDefault();
            if (member is PropertyInfo p && p.GetIndexParameters().Length == 0) Push(L, p.GetValue(obj));
            else if (member is FieldInfo f) Push(L, f.GetValue(obj));
            else lua.PushNil();
            return 1;
        }

        int GenericNewIndex(IntPtr L)
        {
            var obj = FastGetCSObj(L, 1);
            string key = LuaDLL.Lua.lua_tostring(L, 2);
            var member = obj?.GetType().GetMember(key ?? string.Empty, BindingFlags.Public | BindingFlags.Instance).FirstOrDefault();
            if (member is PropertyInfo p && p.CanWrite) p.SetValue(obj, GetObject(L, 3, p.PropertyType));
            else if (member is FieldInfo f) f.SetValue(obj, GetObject(L, 3, f.FieldType));
            else return LuaDLL.Lua.luaL_error(L, "no such field " + key + " on " + obj);
            return 0;
        }

        public void Push(IntPtr L, object o)
        {
            var s = KeraLua.Lua.FromIntPtr(L);
            switch (o)
            {
                case null: s.PushNil(); return;
                case bool b: s.PushBoolean(b); return;
                case string str: s.PushString(str); return;
                case LuaTable t: s.RawGetInteger(LuaRegistry.Index, t.reference); return;
                case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _:
                    s.PushInteger(Convert.ToInt64(o)); return;
                case float _: case double _: case decimal _: case ulong _:
                    s.PushNumber(Convert.ToDouble(o)); return;
                case Enum e: s.PushInteger(Convert.ToInt64(e)); return;
            }
            // Each pushed object keeps its id, its slot in objects and its userdata in the cache
            // table for the env's lifetime, as the metatables have no __gc; xLua releases a C#
            // object once its Lua userdata is collected.
            if (ids.TryGetValue(o, out int id))
            {
                s.RawGetInteger(LuaRegistry.Index, cacheRef);
                s.RawGetInteger(-1, id);
                s.Remove(-2);
                return;
            }
            id = objects.Count;
            objects.Add(o);
            ids[o] = id;
            int meta = MetatableFor(o.GetType());
            Marshal.WriteInt32(s.NewUserData(sizeof(int)), id);
            s.RawGetInteger(LuaRegistry.Index, meta);
            s.SetMetaTable(-2);
            s.RawGetInteger(LuaRegistry.Index, cacheRef);
            s.PushCopy(-2);
            s.RawSetInteger(-2, id);
            s.Pop(1);
        }

        /// <summary>
        /// The struct is boxed, so each push makes a new box, a new id and a new userdata, unlike
        /// xLua, which pushes such structs as packed copies.
        /// </summary>
        public void PushUnityEngineVector3(IntPtr L, UnityEngine.Vector3 v) { Push(L, v); }

        public object FastGetCSObj(IntPtr L, int index)
        {
            var s = KeraLua.Lua.FromIntPtr(L);
            if (s.Type(index) != LuaType.UserData) return null;
            return objects[Marshal.ReadInt32(s.ToUserData(index))];
        }

        public bool Assignable<T>(IntPtr L, int index) { return Assignable(L, index, typeof(T)); }

        bool Assignable(IntPtr L, int index, Type type)
        {
            var s = KeraLua.Lua.FromIntPtr(L);
            switch (s.Type(index))
            {
                case LuaType.Nil: return !type.IsValueType;
                case LuaType.Function: return typeof(Delegate).IsAssignableFrom(type);
                case LuaType.Table: return type == typeof(LuaTable) || type == typeof(object);
                case LuaType.Number: return type.IsPrimitive || type == typeof(object);
                case LuaType.String: return type == typeof(string) || type == typeof(object);
                case LuaType.Boolean: return type == typeof(bool) || type == typeof(object);
                case LuaType.UserData: return type.IsInstanceOfType(FastGetCSObj(L, index));
            }
            return false;
        }

        public void Get<T>(IntPtr L, int index, out T v) { v = (T)GetObject(L, index, typeof(T)); }

        public T GetDelegate<T>(IntPtr L, int index) where T : class { return GetObject(L, index, typeof(T)) as T; }

        public object GetObject(IntPtr L, int index, Type type)
        {
            var s = KeraLua.Lua.FromIntPtr(L);
            switch (s.Type(index))
            {
                case LuaType.Nil: case LuaType.None: return type.IsValueType ? Activator.CreateInstance(type) : null;
                case LuaType.Boolean: return s.ToBoolean(index);
                case LuaType.String: return s.ToString(index, false);
                case LuaType.Number:
                    double d = s.ToNumber(index);
                    if (type == typeof(object)) return d;
                    return type.IsEnum ? Enum.ToObject(type, (long)d) : Convert.ChangeType(d, type);
                case LuaType.UserData: return FastGetCSObj(L, index);
                case LuaType.Table:
                case LuaType.Function:
                    s.PushCopy(index);
                    var r = s.Ref(LuaRegistry.Index);
                    // Any table becomes a LuaTable whatever type is asked for; xLua can also map a
                    // table to an interface, a class, a List or a Dictionary.
                    if (type == typeof(LuaTable) || s.Type(index) == LuaType.Table) return new LuaTable(r, env);
                    // A delegate of any signature is compiled here from an expression tree, while
                    // xLua needs a generated bridge for the delegate type, listed with
                    // CSharpCallLua.
                    return MakeDelegate(type, new LuaFunctionRef(env, r));
            }
            return null;
        }

        static Delegate MakeDelegate(Type type, LuaFunctionRef f)
        {
            var invoke = type.GetMethod("Invoke");
            var ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var args = Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object))));
            Expression body = Expression.Call(Expression.Constant(f), typeof(LuaFunctionRef).GetMethod("Call"), args, Expression.Constant(invoke.ReturnType));
            body = invoke.ReturnType == typeof(void) ? Expression.Block(typeof(void), body) : Expression.Convert(body, invoke.ReturnType);
            return Expression.Lambda(type, body, ps).Compile();
        }
    }

    /// <summary>A Lua function held by C#; Call runs it protected and throws its error as a LuaException.</summary>
    public class LuaFunctionRef
    {
        readonly LuaEnv env;
        readonly int reference;

        internal LuaFunctionRef(LuaEnv env, int reference) { this.env = env; this.reference = reference; }

        public object Call(object[] args, Type returnType)
        {
            if (env.disposed) throw new LuaException("the LuaEnv of this function is disposed");
            var lua = env.lua;
            int top = lua.GetTop();
            lua.RawGetInteger(LuaRegistry.Index, reference);
            foreach (var a in args) env.translator.Push(lua.Handle, a);
            var status = lua.PCall(args.Length, 1, 0);
            if (status != LuaStatus.OK)
            {
                var msg = lua.ToString(-1);
                lua.SetTop(top);
                throw new LuaException(msg);
            }
            object result = returnType == typeof(void) ? null : env.translator.GetObject(lua.Handle, -1, returnType);
            lua.SetTop(top);
            return result;
        }
    }

    public class LuaTable : IDisposable
    {
        internal readonly int reference;
        readonly LuaEnv env;
        bool disposed;

        internal LuaTable(int reference, LuaEnv env) { this.reference = reference; this.env = env; }

        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            var lua = env.lua;
            lua.RawGetInteger(LuaRegistry.Index, reference);
            env.translator.Push(lua.Handle, key);
            env.translator.Push(lua.Handle, value);
            lua.SetTable(-3);
            lua.Pop(1);
        }

        /// <summary>A Lua function becomes a delegate of TValue that calls it; nil gives null.</summary>
        public void Get<TKey, TValue>(TKey key, out TValue value)
        {
            var lua = env.lua;
            int top = lua.GetTop();
            lua.RawGetInteger(LuaRegistry.Index, reference);
            env.translator.Push(lua.Handle, key);
            lua.GetTable(-2);
            value = (TValue)env.translator.GetObject(lua.Handle, -1, typeof(TValue));
            lua.SetTop(top);
        }

        public TValue Get<TValue>(string key) { Get(key, out TValue v); return v; }

        public void SetMetaTable(LuaTable metaTable)
        {
            var lua = env.lua;
            lua.RawGetInteger(LuaRegistry.Index, reference);
            lua.RawGetInteger(LuaRegistry.Index, metaTable.reference);
            lua.SetMetaTable(-2);
            lua.Pop(1);
        }

        public void Dispose()
        {
            if (disposed || env.disposed) return;
            disposed = true;
            env.lua.Unref(LuaRegistry.Index, reference);
        }
    }

    public class LuaEnv : IDisposable
    {
        internal readonly KeraLua.Lua lua;
        internal readonly ObjectTranslator translator;
        internal bool disposed;

        public LuaEnv()
        {
            lua = new KeraLua.Lua(true) { Encoding = System.Text.Encoding.UTF8 };
            translator = new ObjectTranslator(this, lua);
            ObjectTranslatorPool.Instance.Add(lua.Handle, translator);
            // Beyond the standard libraries opened by the constructor, Init sets up only the CS
            // global; xLua's LuaEnv also defines helpers such as typeof and the xlua table.
            translator.Init();
            lua.PushGlobalTable();
            Global = new LuaTable(lua.Ref(LuaRegistry.Index), this);
        }

        public LuaTable Global { get; }

        public LuaTable NewTable()
        {
            lua.NewTable();
            return new LuaTable(lua.Ref(LuaRegistry.Index), this);
        }

        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            return DoString(System.Text.Encoding.UTF8.GetBytes(chunk), chunkName, env);
        }

        /// <summary>Runs the chunk with env (when given) as its _ENV and returns its results.</summary>
        public object[] DoString(byte[] chunk, string chunkName = "chunk", LuaTable env = null)
        {
            int top = lua.GetTop();
            if (lua.LoadBuffer(chunk, chunkName) != LuaStatus.OK || Run(env) != LuaStatus.OK)
            {
                var msg = lua.ToString(-1);
                lua.SetTop(top);
                throw new LuaException(msg);
            }
            var results = new object[lua.GetTop() - top];
            for (int i = 0; i < results.Length; i++) results[i] = translator.GetObject(lua.Handle, top + 1 + i, typeof(object));
            lua.SetTop(top);
            return results;
        }

        LuaStatus Run(LuaTable env)
        {
            if (env != null)
            {
                lua.RawGetInteger(LuaRegistry.Index, env.reference);
                lua.SetUpValue(-2, 1);
            }
            return lua.PCall(0, -1, 0);
        }

        public void Dispose()
        {
            // No check is made for delegates that still point into this env: xLua's Dispose throws
            // while C# callbacks remain, whereas here such a delegate throws a LuaException when
            // it is next called.
            if (disposed) return;
            disposed = true;
            ObjectTranslatorPool.Instance.Remove(lua.Handle);
            lua.Close();
        }
    }
}

namespace XLua.LuaDLL
{
    /// <summary>The C API calls the wraps use, handed on to KeraLua.</summary>
    public static class Lua
    {
        [ThreadStatic] internal static bool pendingError;

        static KeraLua.Lua S(IntPtr L) { return KeraLua.Lua.FromIntPtr(L); }

        public static int lua_gettop(IntPtr L) { return S(L).GetTop(); }
        public static LuaTypes lua_type(IntPtr L, int index) { return (LuaTypes)(int)S(L).Type(index); }
        public static bool lua_isnil(IntPtr L, int index) { return S(L).IsNil(index); }
        public static bool lua_toboolean(IntPtr L, int index) { return S(L).ToBoolean(index); }
        public static double lua_tonumber(IntPtr L, int index) { return S(L).ToNumber(index); }
        public static int xlua_tointeger(IntPtr L, int index) { return (int)S(L).ToNumber(index); }
        public static void lua_pushboolean(IntPtr L, bool value) { S(L).PushBoolean(value); }
        public static void lua_pushnumber(IntPtr L, double value) { S(L).PushNumber(value); }

        /// <summary>Strings and numbers as text; anything else gives null.</summary>
        public static string lua_tostring(IntPtr L, int index)
        {
            var s = S(L);
            var t = s.Type(index);
            return t == LuaType.String || t == LuaType.Number ? s.ToString(index, false) : null;
        }

        /// <summary>Leaves the message for the trampoline, which raises it on the Lua side.</summary>
        public static int luaL_error(IntPtr L, string message)
        {
            // Unlike the C luaL_error, this does not stop the C# function: code after the call
            // keeps running, and the message becomes a Lua error only after the trampoline sees
            // pendingError.
            S(L).PushString(message);
            pendingError = true;
            return 1;
        }
    }
}
