// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// UnityEngine.Object: identity, Unity's null semantics, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Gives each object an id and a name and makes == and bool treat destroyed objects as null. It
    /// queues destruction or runs it at once through Engine. It clones objects: a GameObject or
    /// component is cloned with its whole subtree by CloneTree, FieldCloner remaps the clone's
    /// references, and the new root is then made live in Engine.Roots.
    /// </summary>
    public class Object
    {
        static int s_nextId;

        int m_id = Interlocked.Increment(ref s_nextId);
        string m_name = "";
        internal bool m_destroyed;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => m_name;
        internal virtual void SetName(string value) { m_name = value; }

        public int GetInstanceID() => m_id;

        /// <summary>Called on a plain object's clone after Instantiate copied its fields.</summary>
        internal virtual void OnCloned() { }

        internal static bool IsAlive(Object o) => (object)o != null && !o.m_destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null, bn = (object)b == null;
            if (an && bn) return true;
            if (bn) return !IsAlive(a);
            if (an) return !IsAlive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => IsAlive(o);

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode() => m_id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if ((object)obj != null) Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if ((object)obj != null) Engine.DestroyNow(obj);
        }

        /// <summary>
        /// This stub marks the root of the target's hierarchy, unlike Unity, which only warns and
        /// does nothing for an object that is not a root.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        /// <summary>The first component of the type on an active object of the scene.</summary>
        public static Object FindObjectOfType(Type type)
        {
            // Only GameObjects and components in the scene are searched, so types such as
            // ScriptableObject give null here, unlike Unity, which also finds loaded instances of
            // those.
            foreach (GameObject root in Engine.Roots.ToArray())
            {
                if (!root.activeSelf) continue;
                if (type == typeof(GameObject)) return root;
                Component c = root.GetComponentInChildren(type, false);
                if (c != null) return c;
            }
            return null;
        }

        public static Object Instantiate(Object original) => Clone(original);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);

        static Object Clone(Object original)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A plain object is copied shallowly, so its arrays and lists stay shared with the
                // original, unlike Unity, which copies serialized data.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_id = Interlocked.Increment(ref s_nextId);
                copy.m_name = original.name + "(Clone)";
                copy.OnCloned();
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            root.m_name = source.name + "(Clone)";
            var cloner = new FieldCloner(map);
            foreach (Object o in map.Values)
                if (o is Component c) cloner.RemapFields(c, 0);

            foreach (Object o in map.Values)
                if (o is GameObject g) g.m_inert = false;
            Engine.Roots.Add(root);
            if (root.activeInHierarchy) Engine.Activate(root);
            return map[original];
        }

        // Copies a GameObject and its components (all fields, by MemberwiseClone), inert until built.
        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = (GameObject)source.MemberwiseClone();
            go.m_id = Interlocked.Increment(ref s_nextId);
            go.m_destroyed = false;
            go.m_dying = false;
            go.m_inert = true;
            go.m_dontDestroy = false;
            go.m_components = new List<Component>();
            map[source] = go;
            foreach (Component c in source.m_components)
            {
                Component cc = (Component)c.MemberwiseClone();
                cc.m_id = Interlocked.Increment(ref s_nextId);
                cc.m_gameObject = go;
                if (cc is Behaviour b) b.ResetLifecycle();
                go.m_components.Add(cc);
                map[c] = cc;
            }
            Transform t = go.transform;
            t.m_parent = null;
            t.m_children = new List<Transform>();
            foreach (Transform child in source.transform.m_children)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.transform.m_parent = t;
                t.m_children.Add(cg.transform);
            }
            return go;
        }

        /// <summary>
        /// Rewrites a clone's fields: references to cloned objects point at the clones; arrays,
        /// lists and [Serializable] class values are copied (Unity copies serialized data).
        /// </summary>
        sealed class FieldCloner
        {
            static readonly MethodInfo s_memberwise =
                typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            readonly Dictionary<Object, Object> m_map;

            internal FieldCloner(Dictionary<Object, Object> map) { m_map = map; }

            internal void RemapFields(object target, int depth)
            {
                for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                {
                    // The engine's own bookkeeping (ids, hierarchy, lifecycle) was set by CloneTree.
                    if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) ||
                        t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform))
                        continue;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                        BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string)) continue;
                        object v = f.GetValue(target);
                        object nv = Copy(v, depth);
                        if (!ReferenceEquals(v, nv)) f.SetValue(target, nv);
                    }
                }
            }

            object Copy(object v, int depth)
            {
                switch (v)
                {
                    case null:
                        return null;
                    case Object o:
                        return m_map.TryGetValue(o, out Object r) ? r : o;
                    case Array a:
                        Array na = (Array)a.Clone();
                        if (!a.GetType().GetElementType().IsValueType)
                            for (int i = 0; i < na.Length; i++) na.SetValue(Copy(na.GetValue(i), depth), i);
                        return na;
                }
                Type t = v.GetType();
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList list = (IList)Activator.CreateInstance(t);
                    foreach (object e in (IList)v) list.Add(Copy(e, depth));
                    return list;
                }
                if (depth < 10 && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) &&
                    !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System"))
                {
                    object copy = s_memberwise.Invoke(v, null);
                    RemapFields(copy, depth + 1);
                    return copy;
                }
                return v;
            }
        }
    }
}
