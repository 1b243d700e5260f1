// Stand-in for the xLua runtime (XLua): a small replacement over KeraLua (Lua 5.4), not xLua's code.
// LuaEnv (a Lua state with the standard libraries), LuaTable, LuaFunction and LuaException.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using KeraLua;
using KLua = KeraLua.Lua;

namespace XLua
{
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }

    public class LuaEnv : IDisposable
    {
        public delegate byte[] CustomLoader(ref string filepath);

        internal readonly KLua L;
        internal readonly ObjectTranslator translator;
        internal readonly ConcurrentQueue<int> droppedRefs = new ConcurrentQueue<int>();
        internal bool disposed;
        readonly List<CustomLoader> loaders = new List<CustomLoader>();
        readonly LuaTable global;
        // The helpers t[k] and t[k] = v, called in protected mode by LuaTable.Get and Set.
        internal readonly LuaFunction getField, setField;

        public LuaEnv()
        {
            L = new KLua(true);
            L.Encoding = Encoding.UTF8;
            translator = new ObjectTranslator(this, L);
            ObjectTranslatorPool.Instance.Add(L.Handle, translator);
            translator.Init(Searcher);
            L.RawGetInteger(LuaRegistry.Index, (long)LuaRegistryIndex.Globals);
            global = new LuaTable(L.Ref(LuaRegistry.Index), this);
            translator.PushHelper(L, "get");
            getField = new LuaFunction(L.Ref(LuaRegistry.Index), this);
            translator.PushHelper(L, "set");
            setField = new LuaFunction(L.Ref(LuaRegistry.Index), this);
        }

        public LuaTable Global
        {
            get { return global; }
        }

        public LuaTable NewTable()
        {
            CheckAlive();
            L.NewTable();
            return new LuaTable(L.Ref(LuaRegistry.Index), this);
        }

        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            CheckAlive();
            int top = L.GetTop();
            if (L.LoadBuffer(Encoding.UTF8.GetBytes(chunk), chunkName) != LuaStatus.OK)
                throw translator.Error(L, top);
            if (env != null)
            {
                env.Push(L);
                L.SetUpValue(-2, 1);
            }
            if (L.PCall(0, -1, 0) != LuaStatus.OK)
                throw translator.Error(L, top);
            return translator.Results(L, top);
        }

        public void AddLoader(CustomLoader loader)
        {
            loaders.Add(loader);
        }

        // Releases the Lua references of LuaTable/LuaFunction objects that C# has dropped.
        public void Tick()
        {
            if (disposed)
                return;
            while (droppedRefs.TryDequeue(out int r))
                L.Unref(LuaRegistry.Index, r);
            translator.PurgeDelegates();
        }

        public void FullGc()
        {
            CheckAlive();
            L.GarbageCollector(LuaGC.Collect, 0);
        }

        public void Dispose()
        {
            if (disposed)
                return;
            // As xLua: dropped delegates are collected first, and a live one refuses the dispose.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Tick();
            if (!translator.AllDelegatesReleased())
                throw new InvalidOperationException("try to dispose a LuaEnv with C# callback!");
            disposed = true;
            L.Dispose();
            ObjectTranslatorPool.Instance.Remove(translator);
        }

        internal void CheckAlive()
        {
            if (disposed)
                throw new ObjectDisposedException("LuaEnv", "the LuaEnv has been disposed");
        }

        // Calls a Lua function in protected mode; ret null: every result as its natural C# value,
        // typeof(void): none, another type: the first result converted to it.
        internal object[] Call(LuaBase fn, object[] args, Type ret)
        {
            CheckAlive();
            int top = L.GetTop();
            fn.Push(L);
            int n = args == null ? 0 : args.Length;
            L.CheckStack(n + 8);
            for (int i = 0; i < n; i++)
                translator.Push(L, args[i]);
            int want = ret == null ? -1 : ret == typeof(void) ? 0 : 1;
            if (L.PCall(n, want, 0) != LuaStatus.OK)
                throw translator.Error(L, top);
            if (ret == null)
                return translator.Results(L, top);
            object value = ret == typeof(void) ? null : translator.ToObject(L, top + 1, ret);
            L.SetTop(top);
            return new object[] { value };
        }

        // The searcher put in package.searchers before the file searchers: tries each loader.
        int Searcher(IntPtr ptr)
        {
            KLua s = translator.State(ptr);
            string name = ObjectTranslator.ToText(s, 1);
            foreach (CustomLoader loader in loaders.ToArray())
            {
                string path = name;
                byte[] code = loader(ref path);
                if (code == null)
                    continue;
                if (s.LoadBuffer(code, "@" + path) != LuaStatus.OK)
                    return LuaDLL.Lua.luaL_error(ptr, "error loading module '" + name + "' from " + path + ":\n\t" + ObjectTranslator.ErrorText(translator, s, -1));
                s.PushString(path);
                return 2;
            }
            // This is the message Lua shows when no custom loader has the module. The file
            // searchers behind it are then tried. This stub adds no searchers beyond the custom
            // loaders, whereas xLua under Unity also looks in Resources and StreamingAssets.
            s.PushString("\n\tno custom loader found '" + name + "'");
            return 1;
        }
    }

    // A C# handle on a Lua value, kept in the Lua registry until disposed or collected.
    public abstract class LuaBase : IDisposable
    {
        internal readonly int luaReference;
        internal readonly LuaEnv luaEnv;
        bool disposed;

        internal LuaBase(int reference, LuaEnv env)
        {
            luaReference = reference;
            luaEnv = env;
        }

        ~LuaBase()
        {
            if (!disposed && !luaEnv.disposed)
                luaEnv.droppedRefs.Enqueue(luaReference);
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            GC.SuppressFinalize(this);
            if (!luaEnv.disposed)
                luaEnv.L.Unref(LuaRegistry.Index, luaReference);
        }

        internal void Push(KLua s)
        {
            s.RawGetInteger(LuaRegistry.Index, luaReference);
        }
    }

    public class LuaTable : LuaBase
    {
        internal LuaTable(int reference, LuaEnv env) : base(reference, env)
        {
        }

        public TValue Get<TValue>(string key)
        {
            Get(key, out TValue value);
            return value;
        }

        public void Get<TKey, TValue>(TKey key, out TValue value)
        {
            value = (TValue)luaEnv.Call(luaEnv.getField, new object[] { this, key }, typeof(TValue))[0];
        }

        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            luaEnv.Call(luaEnv.setField, new object[] { this, key, value }, typeof(void));
        }

        public void SetMetaTable(LuaTable metaTable)
        {
            luaEnv.CheckAlive();
            KLua s = luaEnv.L;
            Push(s);
            metaTable.Push(s);
            s.SetMetaTable(-2);
            s.Pop(1);
        }
    }

    public class LuaFunction : LuaBase
    {
        internal LuaFunction(int reference, LuaEnv env) : base(reference, env)
        {
        }

        public object[] Call(params object[] args)
        {
            return luaEnv.Call(this, args, null);
        }
    }

    // What a C# delegate made from a Lua function calls.
    public sealed class DelegateBridge
    {
        /// <summary>
        /// xLua's DelegateBridge is itself a LuaBase that holds the function's registry reference
        /// and has typed call methods. This one wraps a LuaFunction and routes every call through
        /// LuaEnv.Call with boxed arguments.
        /// </summary>
        readonly LuaFunction fn;
        readonly Type ret;

        internal DelegateBridge(LuaFunction fn, Type ret)
        {
            this.fn = fn;
            this.ret = ret;
        }

        public object Invoke(object[] args)
        {
            return fn.luaEnv.Call(fn, args, ret)[0];
        }
    }
}
