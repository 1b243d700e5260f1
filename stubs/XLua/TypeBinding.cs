// Stand-in for the xLua runtime (XLua): a small replacement over KeraLua (Lua 5.4), not xLua's code.
// How C# types reach Lua: through a generated wrap (XLua.CSObjectWrap.<Name>Wrap.__Register) when
// one exists, else by reflection; the CS table and typeof; the Utils register calls of the wraps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using KeraLua;
using KLua = KeraLua.Lua;
using CSFunction = XLua.LuaDLL.lua_CSFunction;

namespace XLua
{
    public static class Utils
    {
        // Stack positions of the tables that BeginObjectRegister / BeginClassRegister push.
        public const int METHOD_IDX = -3;
        public const int GETTER_IDX = -2;
        public const int SETTER_IDX = -1;
        public const int CLS_IDX = -4;

        /// <summary>
        /// meta_count, method_count, getter_count, setter_count and type_id are ignored here. The
        /// four tables are pushed empty, whereas xLua uses these counts to size them.
        /// </summary>
        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count, int method_count,
            int getter_count, int setter_count, int type_id = -1)
        {
            KLua s = translator.State(L);
            s.CheckStack(32);
            for (int i = 0; i < 4; i++)
                s.NewTable();
        }

        /// <summary>
        /// csIndexer, csNewIndexer, base_type, arrayIndexer and arrayNewIndexer are all ignored.
        /// FinishObjectMeta receives no resolvers, so a key missing from the wrap's tables is
        /// looked up only through the metatable of type.BaseType, not through these indexers as in
        /// xLua.
        /// </summary>
        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, LuaDLL.lua_CSFunction csIndexer,
            LuaDLL.lua_CSFunction csNewIndexer, Type base_type, LuaDLL.lua_CSFunction arrayIndexer, LuaDLL.lua_CSFunction arrayNewIndexer)
        {
            KLua s = translator.State(L);
            int meta = s.GetTop() - 3;
            translator.FinishObjectMeta(s, type, meta, null, null, true);
            s.SetTop(meta - 1);
        }

        public static void BeginClassRegister(Type type, IntPtr L, LuaDLL.lua_CSFunction creator, int class_field_count,
            int static_getter_count, int static_setter_count)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            KLua s = translator.State(L);
            s.CheckStack(32);
            for (int i = 0; i < 4; i++)
                s.NewTable();
            if (creator != null)
            {
                s.PushString("__call");
                translator.PushFunction(s, creator);
                s.RawSet(-5);
            }
        }

        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
        {
            KLua s = translator.State(L);
            int cls = s.GetTop() - 3;
            // The class table resolves a key the wrap did not register only as a public nested
            // type, and it gets no static setter resolver. An unregistered static member is
            // therefore nil in Lua here.
            translator.FinishClass(s, type, cls, L2 => translator.ResolveGet(type, L2, true, true), null);
        }

        public static void RegisterFunc(IntPtr L, int idx, string name, LuaDLL.lua_CSFunction func)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            KLua s = translator.State(L);
            idx = s.AbsIndex(idx);
            s.PushString(name);
            translator.PushFunction(s, func);
            s.RawSet(idx);
        }

        public static void RegisterObject(IntPtr L, ObjectTranslator translator, int idx, string name, object obj)
        {
            KLua s = translator.State(L);
            idx = s.AbsIndex(idx);
            s.PushString(name);
            translator.Push(s, obj);
            s.RawSet(idx);
        }
    }

    public partial class ObjectTranslator
    {
        const BindingFlags InstanceFlags = BindingFlags.Public | BindingFlags.Instance;
        const BindingFlags StaticFlags = BindingFlags.Public | BindingFlags.Static;

        static readonly Dictionary<Type, MethodInfo> wraps = new Dictionary<Type, MethodInfo>();
        static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
        static int assembliesScanned;

        internal void PushTypeMeta(KLua s, Type type)
        {
            if (!typeMetas.ContainsKey(type))
                Register(s, type);
            s.RawGetInteger(LuaRegistry.Index, typeMetas[type]);
        }

        internal void PushClass(KLua s, Type type)
        {
            if (!classTables.ContainsKey(type))
                Register(s, type);
            s.RawGetInteger(LuaRegistry.Index, classTables[type]);
        }

        void Register(KLua s, Type type)
        {
            s.CheckStack(32);
            MethodInfo register = FindWrap(type);
            if (register != null)
            {
                register.Invoke(null, new object[] { s.Handle });
                if (typeMetas.ContainsKey(type) && classTables.ContainsKey(type))
                    return;
            }
            int meta = s.GetTop() + 1;
            for (int i = 0; i < 4; i++)
                s.NewTable();
            FinishObjectMeta(s, type, meta, L => ResolveGet(type, L, false, false), L => ResolveSet(type, L, false), false);
            s.SetTop(meta - 1);
            int cls = s.GetTop() + 1;
            for (int i = 0; i < 4; i++)
                s.NewTable();
            s.PushString("__call");
            PushFunction(s, L => Construct(type, L));
            s.RawSet(cls + 1);
            FinishClass(s, type, cls, L => ResolveGet(type, L, true, false), L => ResolveSet(type, L, true));
        }

        static MethodInfo FindWrap(Type type)
        {
            if (wraps.TryGetValue(type, out MethodInfo register))
                return register;
            string name = "XLua.CSObjectWrap." + (type.FullName ?? type.Name).Replace(".", "").Replace("+", "") + "Wrap";
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type wrap = assembly.GetType(name, false);
                if (wrap != null)
                {
                    register = wrap.GetMethod("__Register", StaticFlags, null, new[] { typeof(IntPtr) }, null);
                    break;
                }
            }
            wraps[type] = register;
            return register;
        }

        // meta, meta+1, meta+2, meta+3: metatable, methods, getters, setters (left on the stack).
        // A wrapped type falls back to its base type's members; a reflected type resolves its own.
        internal void FinishObjectMeta(KLua s, Type type, int meta, CSFunction resolveGet, CSFunction resolveSet, bool useBase)
        {
            s.PushString("__index");
            PushHelper(s, "index");
            s.PushCopy(meta + 1);
            s.PushCopy(meta + 2);
            PushOrNil(s, resolveGet);
            PushBaseField(s, type, "__index", useBase);
            s.PCall(4, 1, 0);
            s.RawSet(meta);

            s.PushString("__newindex");
            PushHelper(s, "newindex");
            s.PushCopy(meta + 3);
            PushOrNil(s, resolveSet);
            PushBaseField(s, type, "__newindex", useBase);
            s.PCall(3, 1, 0);
            s.RawSet(meta);

            SetIfAbsent(s, meta, "__gc", gcRef);
            SetIfAbsent(s, meta, "__eq", eqRef);
            s.PushCopy(meta);
            metaPointers.Add(s.ToPointer(-1));
            typeMetas[type] = s.Ref(LuaRegistry.Index);
        }

        void PushOrNil(KLua s, CSFunction fn)
        {
            if (fn == null)
                s.PushNil();
            else
                PushFunction(s, fn);
        }

        void PushBaseField(KLua s, Type type, string field, bool useBase)
        {
            Type baseType = type.BaseType ?? (type == typeof(object) ? null : typeof(object));
            if (!useBase || baseType == null)
            {
                s.PushNil();
                return;
            }
            PushTypeMeta(s, baseType);
            s.PushString(field);
            s.RawGet(-2);
            s.Remove(-2);
        }

        static void SetIfAbsent(KLua s, int table, string name, int reference)
        {
            s.PushString(name);
            if (s.RawGet(table) == LuaType.Nil)
            {
                s.PushString(name);
                s.RawGetInteger(LuaRegistry.Index, reference);
                s.RawSet(table);
            }
            s.Pop(1);
        }

        // cls, cls+1, cls+2, cls+3: class table, its metatable, static getters, static setters (popped).
        internal void FinishClass(KLua s, Type type, int cls, CSFunction resolveGet, CSFunction resolveSet)
        {
            s.PushString("__index");
            PushHelper(s, "clsindex");
            s.PushCopy(cls);
            s.PushCopy(cls + 2);
            PushFunction(s, resolveGet);
            s.PCall(3, 1, 0);
            s.RawSet(cls + 1);

            s.PushString("__newindex");
            PushHelper(s, "newindex");
            s.PushCopy(cls + 3);
            PushOrNil(s, resolveSet);
            s.PushNil();
            s.PushBoolean(true);
            s.PCall(4, 1, 0);
            s.RawSet(cls + 1);

            s.PushCopy(cls + 1);
            s.SetMetaTable(cls);
            s.PushCopy(cls);
            classPointers[s.ToPointer(-1)] = type;
            classTables[type] = s.Ref(LuaRegistry.Index);
            s.SetTop(cls - 1);
        }

        // ---- reflection: resolve(key) returns (1, function or constant) or (2, getter) ----

        // Object side (isStatic false) or class side; the class side always resolves nested types,
        // its other statics only for a type without a wrap.
        internal int ResolveGet(Type type, IntPtr L, bool isStatic, bool wrapped)
        {
            KLua s = State(L);
            string key = Key(s);
            if (key == null)
                return 0;
            if (isStatic)
            {
                Type nested = type.GetNestedType(key, BindingFlags.Public);
                if (nested != null)
                {
                    s.PushInteger(1);
                    PushClass(s, nested);
                    return 2;
                }
                if (wrapped)
                    return 0;
            }
            BindingFlags flags = isStatic ? StaticFlags : InstanceFlags;
            MethodInfo[] methods = Order(type.GetMethods(flags | BindingFlags.FlattenHierarchy).Where(m => m.Name == key && !m.IsGenericMethodDefinition));
            if (methods.Length > 0)
            {
                s.PushInteger(1);
                PushFunction(s, L2 => CallMethod(L2, methods, isStatic));
                return 2;
            }
            EventInfo ev = type.GetEvent(key, flags | BindingFlags.FlattenHierarchy);
            if (ev != null)
            {
                s.PushInteger(1);
                PushFunction(s, L2 => AddOrRemove(L2, ev, isStatic));
                return 2;
            }
            FieldInfo field = FindField(type, key, flags);
            if (field != null && field.IsLiteral)
            {
                s.PushInteger(1);
                Push(s, field.GetValue(null));
                return 2;
            }
            PropertyInfo prop = field == null ? FindProperty(type, key, flags) : null;
            if (field == null && prop?.GetGetMethod() == null)
                return 0;
            s.PushInteger(2);
            PushFunction(s, L2 =>
            {
                KLua st = State(L2);
                object target = isStatic ? null : Receiver(st);
                Push(st, field != null ? field.GetValue(target) : prop.GetValue(target));
                return 1;
            });
            return 2;
        }

        // A setter for a writable field or property; an object's setter takes (obj, value), a
        // static one (value).
        int ResolveSet(Type type, IntPtr L, bool isStatic)
        {
            KLua s = State(L);
            string key = Key(s);
            if (key == null)
                return 0;
            BindingFlags flags = isStatic ? StaticFlags : InstanceFlags;
            int arg = isStatic ? 1 : 2;
            FieldInfo field = FindField(type, key, flags);
            if (field != null && (field.IsInitOnly || field.IsLiteral))
                field = null;
            PropertyInfo prop = field == null ? FindProperty(type, key, flags) : null;
            if (field == null && prop?.GetSetMethod() == null)
                return 0;
            PushFunction(s, L2 =>
            {
                KLua st = State(L2);
                object target = isStatic ? null : Receiver(st);
                if (field != null)
                    field.SetValue(target, ToObject(st, arg, field.FieldType));
                else
                    prop.SetValue(target, ToObject(st, arg, prop.PropertyType));
                return 0;
            });
            return 1;
        }

        static string Key(KLua s)
        {
            return s.Type(1) == LuaType.String ? s.ToString(1, false) : null;
        }

        object Receiver(KLua s)
        {
            object o = GetCSObj(s, 1);
            if (o == null)
                throw new InvalidOperationException("expected a C# object as the first argument (call with ':')");
            return o;
        }

        // The most derived declaration wins when a member is hidden with `new`.
        static FieldInfo FindField(Type type, string name, BindingFlags flags)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags | BindingFlags.DeclaredOnly);
                if (f != null)
                    return f;
            }
            return null;
        }

        static PropertyInfo FindProperty(Type type, string name, BindingFlags flags)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperties(flags | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetIndexParameters().Length == 0);
                if (p != null)
                    return p;
            }
            return null;
        }

        static T[] Order<T>(IEnumerable<T> methods) where T : MethodBase
        {
            return methods.OrderBy(m => IsParams(m.GetParameters()) ? 1 : 0).ThenBy(m => m.GetParameters().Length).ToArray();
        }

        static bool IsParams(ParameterInfo[] ps)
        {
            return ps.Length > 0 && ps[ps.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
        }

        // ---- calls by reflection: the first overload whose parameters fit the Lua arguments ----

        int CallMethod(IntPtr L, MethodInfo[] methods, bool isStatic)
        {
            KLua s = State(L);
            int top = s.GetTop();
            object target = isStatic ? null : Receiver(s);
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = MatchArgs(s, ps, isStatic ? 1 : 2, top);
                if (args == null)
                    continue;
                object ret = m.Invoke(target, args);
                int n = 0;
                if (m.ReturnType != typeof(void))
                {
                    Push(s, ret);
                    n++;
                }
                for (int i = 0; i < ps.Length; i++)
                {
                    if (ps[i].ParameterType.IsByRef)
                    {
                        Push(s, args[i]);
                        n++;
                    }
                }
                return n;
            }
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to " + methods[0].DeclaringType.Name + "." + methods[0].Name);
        }

        // An event as a function taking (obj, op, fn), a static one (op, fn): '+' adds fn as the
        // event's delegate type, '-' removes it (ToDelegate gives the same delegate for the same fn).
        int AddOrRemove(IntPtr L, EventInfo ev, bool isStatic)
        {
            KLua s = State(L);
            object target = isStatic ? null : Receiver(s);
            int op = isStatic ? 1 : 2;
            Delegate d = s.GetTop() == op + 1 ? ToObject(s, op + 1, ev.EventHandlerType) as Delegate : null;
            if (d != null && ToText(s, op) == "+")
                ev.AddEventHandler(target, d);
            else if (d != null && ToText(s, op) == "-")
                ev.RemoveEventHandler(target, d);
            else
                return LuaDLL.Lua.luaL_error(L, "invalid arguments to " + ev.DeclaringType.Name + "." + ev.Name);
            return 0;
        }

        int Construct(Type type, IntPtr L)
        {
            KLua s = State(L);
            int top = s.GetTop();
            foreach (ConstructorInfo c in Order(type.GetConstructors()))
            {
                object[] args = MatchArgs(s, c.GetParameters(), 2, top);
                if (args != null)
                {
                    Push(s, c.Invoke(args));
                    return 1;
                }
            }
            if (type.IsValueType && top == 1)
            {
                Push(s, Activator.CreateInstance(type));
                return 1;
            }
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to " + type.Name + " constructor");
        }

        // Lua arguments first..top converted to the parameters, or null when they do not fit.
        // Out parameters take no argument; optional ones take their default; params gathers the rest.
        object[] MatchArgs(KLua s, ParameterInfo[] ps, int first, int top)
        {
            object[] args = new object[ps.Length];
            int next = first;
            for (int i = 0; i < ps.Length; i++)
            {
                ParameterInfo p = ps[i];
                Type pt = p.ParameterType;
                if (pt.IsByRef)
                {
                    pt = pt.GetElementType();
                    if (p.IsOut)
                    {
                        args[i] = Default(pt);
                        continue;
                    }
                }
                if (i == ps.Length - 1 && IsParams(ps))
                {
                    Type e = pt.GetElementType();
                    if (top - next == 0 && s.Type(next) == LuaType.UserData && Assignable(s, next, pt))
                    {
                        args[i] = ToObject(s, next++, pt);
                        continue;
                    }
                    Array rest = Array.CreateInstance(e, Math.Max(0, top - next + 1));
                    for (int j = 0; next <= top; j++, next++)
                    {
                        if (!Assignable(s, next, e))
                            return null;
                        rest.SetValue(ToObject(s, next, e), j);
                    }
                    args[i] = rest;
                    continue;
                }
                if (next > top)
                {
                    if (!p.IsOptional)
                        return null;
                    args[i] = p.HasDefaultValue && p.DefaultValue != null ? p.DefaultValue : Default(pt);
                    continue;
                }
                if (!Assignable(s, next, pt))
                    return null;
                args[i] = ToObject(s, next++, pt);
            }
            return next > top ? args : null;
        }

        // ---- CS and typeof ----

        int GetClass(IntPtr L)
        {
            KLua s = State(L);
            Type type = FindType(s.ToString(1, false));
            if (type == null)
                return 0;
            PushClass(s, type);
            return 1;
        }

        int TypeOf(IntPtr L)
        {
            KLua s = State(L);
            if (s.Type(1) == LuaType.Table && classPointers.TryGetValue(s.ToPointer(1), out Type type))
            {
                Push(s, type);
                return 1;
            }
            return LuaDLL.Lua.luaL_error(L, "typeof expects a class table such as CS.UnityEngine.GameObject");
        }

        // A type by full name in any loaded assembly; on a miss, the assemblies the loaded ones
        // reference are loaded (once per new set of loaded assemblies) and searched too.
        static Type FindType(string name)
        {
            if (typesByName.TryGetValue(name, out Type type))
                return type;
            type = ScanAssemblies(name);
            if (type == null && AppDomain.CurrentDomain.GetAssemblies().Length != assembliesScanned)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                    {
                        try
                        {
                            Assembly.Load(reference);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                assembliesScanned = AppDomain.CurrentDomain.GetAssemblies().Length;
                type = ScanAssemblies(name);
            }
            if (type != null)
                typesByName[name] = type;
            return type;
        }

        static Type ScanAssemblies(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name, false);
                if (type != null)
                    return type;
            }
            return null;
        }
    }
}
