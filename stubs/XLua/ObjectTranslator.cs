// Stand-in for the xLua runtime (XLua): a small replacement over KeraLua (Lua 5.4), not xLua's code.
// ObjectTranslator: C# <-> Lua conversions, C# objects as userdata, types bound through their
// generated wrap or by reflection, Lua functions as C# delegates. One translator per LuaEnv.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;
using KLua = KeraLua.Lua;
using CSFunction = XLua.LuaDLL.lua_CSFunction;

namespace XLua
{
    public class ObjectTranslatorPool
    {
        public static ObjectTranslatorPool Instance { get; } = new ObjectTranslatorPool();

        readonly Dictionary<IntPtr, ObjectTranslator> translators = new Dictionary<IntPtr, ObjectTranslator>();

        // L may be the main state or a coroutine's thread; a thread finds its main state's translator.
        public ObjectTranslator Find(IntPtr L)
        {
            if (translators.TryGetValue(L, out ObjectTranslator t))
                return t;
            KLua main = KLua.FromIntPtr(L)?.MainThread;
            if (main != null && translators.TryGetValue(main.Handle, out t))
                return t;
            return null;
        }

        internal void Add(IntPtr L, ObjectTranslator translator)
        {
            translators[L] = translator;
        }

        internal void Remove(ObjectTranslator translator)
        {
            translators.Remove(translator.mainHandle);
        }
    }

    public partial class ObjectTranslator
    {
        // Lua helpers, run once per state. `wrap` puts each C# function behind a Lua trampoline
        // that raises the error the C# side recorded, after the C# frames have returned.
        const string HelperChunk = @"
local rawequal, rawset, error, tostring, setmetatable, type = rawequal, rawset, error, tostring, setmetatable, type
local MARK = {}
local H = { mark = MARK }
local function check(first, ...)
    if rawequal(first, MARK) then error((...), 0) end
    return first, ...
end
function H.wrap(f)
    return function(...) return check(f(...)) end
end
function H.index(methods, getters, resolve, base)
    return function(obj, key)
        local v = methods[key]
        if v ~= nil then return v end
        v = getters[key]
        if v ~= nil then return v(obj) end
        if resolve ~= nil then
            local kind, f = resolve(key)
            if kind == 1 then methods[key] = f return f end
            if kind == 2 then getters[key] = f return f(obj) end
        end
        if base ~= nil then return base(obj, key) end
        return nil
    end
end
function H.newindex(setters, resolve, base, static)
    return function(obj, key, value)
        local f = setters[key]
        if f == nil and resolve ~= nil then
            f = resolve(key)
            if f ~= nil then setters[key] = f end
        end
        if f ~= nil then
            if static then return f(value) end
            return f(obj, value)
        end
        if base ~= nil then return base(obj, key, value) end
        error((static and 'cannot set static member ' or 'cannot set member ') .. tostring(key), 2)
    end
end
function H.clsindex(cls, getters, resolve)
    return function(t, key)
        local g = getters[key]
        if g ~= nil then return g() end
        local kind, f = resolve(key)
        if kind == 1 then rawset(cls, key, f) return f end
        if kind == 2 then getters[key] = f return f() end
        return nil
    end
end
function H.get(t, k) return t[k] end
function H.set(t, k, v) t[k] = v end
function H.ns(getclass)
    local function ns(prefix)
        return setmetatable({}, { __index = function(t, k)
            if type(k) ~= 'string' then return nil end
            local full = prefix and (prefix .. '.' .. k) or k
            local v = getclass(full)
            if v == nil then v = ns(full) end
            rawset(t, k, v)
            return v
        end })
    end
    return ns(nil)
end
function H.addsearcher(f)
    table.insert(package.searchers, 2, f)
end
return H
";

        internal readonly LuaEnv env;
        internal readonly KLua main;
        internal readonly IntPtr mainHandle;
        int helpersRef, markRef, cacheRef, gcRef, eqRef;

        readonly List<object> objects = new List<object>();
        readonly Stack<int> freeIds = new Stack<int>();
        readonly Dictionary<object, int> objectIds = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<Type, int> typeMetas = new Dictionary<Type, int>();
        readonly HashSet<IntPtr> metaPointers = new HashSet<IntPtr>();
        readonly Dictionary<Type, int> classTables = new Dictionary<Type, int>();
        readonly Dictionary<IntPtr, Type> classPointers = new Dictionary<IntPtr, Type>();
        readonly Dictionary<(IntPtr, Type), WeakReference<Delegate>> delegates = new Dictionary<(IntPtr, Type), WeakReference<Delegate>>();
        // Every delegate handed to native code stays referenced here for the state's life.
        readonly List<KeraLua.LuaFunction> keepAlive = new List<KeraLua.LuaFunction>();

        internal ObjectTranslator(LuaEnv env, KLua main)
        {
            this.env = env;
            this.main = main;
            mainHandle = main.Handle;
        }

        internal void Init(CSFunction searcher)
        {
            KLua s = main;
            if (s.LoadString(HelperChunk, "=xlua") != LuaStatus.OK || s.PCall(0, 1, 0) != LuaStatus.OK)
                throw Error(s, 0);
            helpersRef = s.Ref(LuaRegistry.Index);
            PushHelper(s, "mark");
            markRef = s.Ref(LuaRegistry.Index);
            s.NewTable();
            s.NewTable();
            s.PushString("v");
            s.SetField(-2, "__mode");
            s.SetMetaTable(-2);
            cacheRef = s.Ref(LuaRegistry.Index);
            gcRef = RefFunction(s, Gc);
            eqRef = RefFunction(s, Eq);
            PushHelper(s, "ns");
            PushFunction(s, GetClass);
            s.PCall(1, 1, 0);
            s.SetGlobal("CS");
            PushFunction(s, TypeOf);
            s.SetGlobal("typeof");
            PushHelper(s, "addsearcher");
            PushFunction(s, searcher);
            if (s.PCall(1, 0, 0) != LuaStatus.OK)
                throw Error(s, 0);
        }

        internal KLua State(IntPtr L)
        {
            if (L == mainHandle)
                return main;
            KLua s = KLua.FromIntPtr(L);
            s.Encoding = Encoding.UTF8;
            return s;
        }

        internal void PushHelper(KLua s, string name)
        {
            s.RawGetInteger(LuaRegistry.Index, helpersRef);
            s.PushString(name);
            s.RawGet(-2);
            s.Remove(-2);
        }

        // Pushes a C# function as a Lua function: the C function behind the trampoline.
        internal void PushFunction(KLua s, CSFunction fn)
        {
            KeraLua.LuaFunction adapter = L => Invoke(fn, L);
            keepAlive.Add(adapter);
            PushHelper(s, "wrap");
            s.PushCFunction(adapter);
            s.PCall(1, 1, 0);
        }

        int RefFunction(KLua s, CSFunction fn)
        {
            PushFunction(s, fn);
            return s.Ref(LuaRegistry.Index);
        }

        // Runs a C# function for Lua. Never throws and never raises a Lua error itself: a recorded
        // error or an exception comes back as (MARK, message), which the trampoline raises.
        int Invoke(CSFunction fn, IntPtr L)
        {
            string saved = LuaDLL.Lua.pendingError;
            LuaDLL.Lua.pendingError = null;
            int n = 0;
            try
            {
                n = fn(L);
            }
            catch (Exception e)
            {
                LuaDLL.Lua.pendingError = Message(e);
            }
            string error = LuaDLL.Lua.pendingError;
            LuaDLL.Lua.pendingError = saved;
            if (error == null)
                return n;
            try
            {
                KLua s = State(L);
                s.SetTop(0);
                s.RawGetInteger(LuaRegistry.Index, markRef);
                s.PushString(error);
                return 2;
            }
            catch
            {
                return 0;
            }
        }

        static string Message(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            return e.Message;
        }

        internal LuaException Error(KLua s, int top)
        {
            string message = ErrorText(this, s, -1);
            s.SetTop(top);
            return new LuaException(message);
        }

        internal static string ErrorText(ObjectTranslator t, KLua s, int index)
        {
            LuaType type = s.Type(index);
            if (type == LuaType.String || type == LuaType.Number)
                return ToText(s, index);
            if (type == LuaType.Nil)
                return "nil";
            object o = t.GetCSObj(s, index);
            if (o != null)
                return o.ToString();
            return "(error object is a " + s.TypeName(type) + " value)";
        }

        // A string or number as text, without turning a number on the stack into a string.
        internal static string ToText(KLua s, int index)
        {
            LuaType type = s.Type(index);
            if (type == LuaType.String)
                return s.ToString(index, false);
            if (type != LuaType.Number)
                return null;
            s.PushCopy(index);
            string text = s.ToString(-1, false);
            s.Pop(1);
            return text;
        }

        // Values from top + 1 to the top of the stack as natural C# values; the stack is reset.
        internal object[] Results(KLua s, int top)
        {
            int n = s.GetTop() - top;
            s.CheckStack(8);
            object[] results = new object[n];
            for (int i = 0; i < n; i++)
                results[i] = ToNatural(s, top + 1 + i);
            s.SetTop(top);
            return results;
        }

        // ---- API the generated wraps and project code call ----

        public void Push(IntPtr L, object o)
        {
            Push(State(L), o);
        }

        public object FastGetCSObj(IntPtr L, int index)
        {
            return GetCSObj(State(L), index);
        }

        public void Get<T>(IntPtr L, int index, out T v)
        {
            v = (T)ToObject(State(L), index, typeof(T));
        }

        public object GetObject(IntPtr L, int index, Type type)
        {
            return ToObject(State(L), index, type);
        }

        public bool Assignable<T>(IntPtr L, int index)
        {
            return Assignable(State(L), index, typeof(T));
        }

        public T GetDelegate<T>(IntPtr L, int index) where T : class
        {
            return ToObject(State(L), index, typeof(T)) as T;
        }

        // ---- pushing ----

        internal void Push(KLua s, object o)
        {
            switch (o)
            {
                case null:
                    s.PushNil();
                    return;
                case string str:
                    s.PushString(str);
                    return;
                case bool b:
                    s.PushBoolean(b);
                    return;
                case LuaBase lb:
                    lb.Push(s);
                    return;
                case byte[] bytes:
                    s.PushBuffer(bytes);
                    return;
                case Enum:
                    PushObject(s, o);
                    return;
            }
            switch (Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                    s.PushInteger(Convert.ToInt64(o));
                    return;
                case TypeCode.UInt64:
                    s.PushInteger(unchecked((long)(ulong)o));
                    return;
                case TypeCode.Single:
                case TypeCode.Double:
                // Decimal reaches Lua here as a plain double, so digits beyond double precision
                // are lost on the way in and on the way back (see ToNumber). xLua instead keeps a
                // decimal as a struct userdata that converts back to the same decimal.
                case TypeCode.Decimal:
                    s.PushNumber(Convert.ToDouble(o));
                    return;
            }
            PushObject(s, o);
        }

        // A reference-type object keeps one userdata while Lua holds it; a value is a boxed copy.
        void PushObject(KLua s, object o)
        {
            Type type = o.GetType();
            bool byRef = !type.IsValueType;
            int id;
            if (byRef && objectIds.TryGetValue(o, out id))
            {
                s.RawGetInteger(LuaRegistry.Index, cacheRef);
                if (s.RawGetInteger(-1, id) == LuaType.UserData)
                {
                    s.Remove(-2);
                    return;
                }
                s.Pop(2);
            }
            PushTypeMeta(s, type);
            if (freeIds.Count > 0)
            {
                id = freeIds.Pop();
                objects[id] = o;
            }
            else
            {
                id = objects.Count;
                objects.Add(o);
            }
            IntPtr block = s.NewUserData(4);
            Marshal.WriteInt32(block, id);
            s.Insert(-2);
            s.SetMetaTable(-2);
            if (byRef)
            {
                objectIds[o] = id;
                s.RawGetInteger(LuaRegistry.Index, cacheRef);
                s.PushCopy(-2);
                s.RawSetInteger(-2, id);
                s.Pop(1);
            }
        }

        internal object GetCSObj(KLua s, int index)
        {
            if (s.Type(index) != LuaType.UserData || !s.GetMetaTable(index))
                return null;
            bool ours = metaPointers.Contains(s.ToPointer(-1));
            s.Pop(1);
            if (!ours)
                return null;
            return objects[Marshal.ReadInt32(s.ToUserData(index))];
        }

        int Gc(IntPtr L)
        {
            KLua s = State(L);
            IntPtr block = s.ToUserData(1);
            if (block == IntPtr.Zero)
                return 0;
            int id = Marshal.ReadInt32(block);
            object o = objects[id];
            objects[id] = null;
            freeIds.Push(id);
            if (o != null && objectIds.TryGetValue(o, out int current) && current == id)
                objectIds.Remove(o);
            return 0;
        }

        int Eq(IntPtr L)
        {
            KLua s = State(L);
            object a = GetCSObj(s, 1);
            object b = GetCSObj(s, 2);
            s.PushBoolean(a == null ? b == null : a.Equals(b));
            return 1;
        }

        // ---- reading ----

        internal object ToNatural(KLua s, int index)
        {
            switch (s.Type(index))
            {
                case LuaType.Boolean:
                    return s.ToBoolean(index);
                case LuaType.Number:
                    return s.IsInteger(index) ? (object)s.ToInteger(index) : s.ToNumber(index);
                case LuaType.String:
                    return s.ToString(index, false);
                case LuaType.Table:
                    return new LuaTable(MakeRef(s, index), env);
                case LuaType.Function:
                    return new LuaFunction(MakeRef(s, index), env);
                case LuaType.UserData:
                    return GetCSObj(s, index);
                case LuaType.LightUserData:
                    return s.ToUserData(index);
            }
            return null;
        }

        static int MakeRef(KLua s, int index)
        {
            s.PushCopy(index);
            return s.Ref(LuaRegistry.Index);
        }

        static bool IsNumeric(Type t)
        {
            if (t.IsEnum)
                return false;
            TypeCode c = Type.GetTypeCode(t);
            return c >= TypeCode.SByte && c <= TypeCode.Decimal;
        }

        static bool IsList(Type t)
        {
            return t.IsGenericType && typeof(IList).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface;
        }

        internal bool Assignable(KLua s, int index, Type type)
        {
            if (type == typeof(object))
                return true;
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            switch (s.Type(index))
            {
                case LuaType.None:
                case LuaType.Nil:
                    return !type.IsValueType || t != type;
                case LuaType.Number:
                    return IsNumeric(t) || t.IsEnum;
                case LuaType.String:
                    return t == typeof(string) || t == typeof(byte[]);
                case LuaType.Boolean:
                    return t == typeof(bool);
                case LuaType.Table:
                    return t == typeof(LuaTable) || t.IsArray || IsList(t)
                        || (t.IsValueType && !t.IsPrimitive && !t.IsEnum);
                case LuaType.Function:
                    return t == typeof(LuaFunction) || typeof(Delegate).IsAssignableFrom(t);
                case LuaType.UserData:
                    object o = GetCSObj(s, index);
                    return o != null && t.IsInstanceOfType(o);
            }
            return false;
        }

        internal object ToObject(KLua s, int index, Type type)
        {
            if (type == null || type == typeof(object))
                return ToNatural(s, index);
            index = s.AbsIndex(index);
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            switch (s.Type(index))
            {
                case LuaType.None:
                case LuaType.Nil:
                    return Default(type);
                case LuaType.Number:
                    if (IsNumeric(t) || t.IsEnum)
                        return ToNumber(s, index, t);
                    if (t == typeof(string))
                        return ToText(s, index);
                    break;
                case LuaType.String:
                    if (t == typeof(string))
                        return s.ToString(index, false);
                    if (t == typeof(byte[]))
                        return s.ToBuffer(index, false);
                    if (t.IsEnum)
                        return Enum.Parse(t, s.ToString(index, false));
                    if (IsNumeric(t))
                        return ToNumber(s, index, t);
                    break;
                case LuaType.Boolean:
                    if (t == typeof(bool))
                        return s.ToBoolean(index);
                    break;
                case LuaType.Table:
                    return TableTo(s, index, t);
                case LuaType.Function:
                    if (t == typeof(LuaFunction))
                        return new LuaFunction(MakeRef(s, index), env);
                    if (typeof(Delegate).IsAssignableFrom(t))
                        return ToDelegate(s, index, t);
                    break;
                case LuaType.UserData:
                    return GetCSObj(s, index);
            }
            object v = ToNatural(s, index);
            return v != null && t.IsInstanceOfType(v) ? v : Default(type);
        }

        static object Default(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        static object ToNumber(KLua s, int index, Type t)
        {
            bool isInt = s.IsInteger(index);
            double d = s.ToNumber(index);
            long l = isInt ? s.ToInteger(index) : (long)d;
            if (t.IsEnum)
                return Enum.ToObject(t, l);
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.SByte: return unchecked((sbyte)l);
                case TypeCode.Byte: return unchecked((byte)l);
                case TypeCode.Int16: return unchecked((short)l);
                case TypeCode.UInt16: return unchecked((ushort)l);
                case TypeCode.Int32: return unchecked((int)l);
                case TypeCode.UInt32: return unchecked((uint)l);
                case TypeCode.Int64: return l;
                case TypeCode.UInt64: return unchecked((ulong)l);
                case TypeCode.Single: return (float)d;
                case TypeCode.Decimal: return (decimal)d;
            }
            return d;
        }

        // A Lua table as LuaTable, an array, a List<T> or a struct's fields.
        object TableTo(KLua s, int index, Type t)
        {
            if (t == typeof(LuaTable))
                return new LuaTable(MakeRef(s, index), env);
            int n = s.RawLen(index);
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                Array array = Array.CreateInstance(e, n);
                for (int i = 0; i < n; i++)
                {
                    s.RawGetInteger(index, i + 1);
                    array.SetValue(ToObject(s, -1, e), i);
                    s.Pop(1);
                }
                return array;
            }
            if (IsList(t))
            {
                Type e = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                for (int i = 0; i < n; i++)
                {
                    s.RawGetInteger(index, i + 1);
                    list.Add(ToObject(s, -1, e));
                    s.Pop(1);
                }
                return list;
            }
            if (t.IsValueType && !t.IsPrimitive && !t.IsEnum)
            {
                object box = Activator.CreateInstance(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    s.PushString(f.Name);
                    if (s.RawGet(index) != LuaType.Nil)
                        f.SetValue(box, ToObject(s, -1, f.FieldType));
                    s.Pop(1);
                }
                return box;
            }
            return null;
        }

        // ---- Lua functions as C# delegates ----

        static readonly Dictionary<Type, Func<DelegateBridge, Delegate>> delegateFactories = new Dictionary<Type, Func<DelegateBridge, Delegate>>();

        // The same Lua function gives the same delegate of a type while that delegate lives, so an
        // event handler added from Lua can be removed again.
        Delegate ToDelegate(KLua s, int index, Type type)
        {
            var key = (s.ToPointer(index), type);
            if (delegates.TryGetValue(key, out WeakReference<Delegate> weak) && weak.TryGetTarget(out Delegate d))
                return d;
            var bridge = new DelegateBridge(new LuaFunction(MakeRef(s, index), env), type.GetMethod("Invoke").ReturnType);
            d = DelegateFactory(type)(bridge);
            delegates[key] = new WeakReference<Delegate>(d);
            return d;
        }

        internal bool AllDelegatesReleased()
        {
            return delegates.Values.All(w => !w.TryGetTarget(out _));
        }

        internal void PurgeDelegates()
        {
            if (delegates.Count < 256)
                return;
            foreach (var key in delegates.Where(p => !p.Value.TryGetTarget(out _)).Select(p => p.Key).ToList())
                delegates.Remove(key);
        }

        static Func<DelegateBridge, Delegate> DelegateFactory(Type type)
        {
            if (delegateFactories.TryGetValue(type, out var factory))
                return factory;
            MethodInfo invoke = type.GetMethod("Invoke");
            ParameterExpression bridge = Expression.Parameter(typeof(DelegateBridge), "bridge");
            ParameterExpression[] ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression args = Expression.NewArrayInit(typeof(object), ps.Select(p => (Expression)Expression.Convert(p, typeof(object))));
            Expression body = Expression.Call(bridge, typeof(DelegateBridge).GetMethod(nameof(DelegateBridge.Invoke)), args);
            if (invoke.ReturnType != typeof(void))
                body = Expression.Convert(body, invoke.ReturnType);
            LambdaExpression inner = Expression.Lambda(type, body, ps);
            factory = Expression.Lambda<Func<DelegateBridge, Delegate>>(inner, bridge).Compile();
            delegateFactories[type] = factory;
            return factory;
        }
    }
}
