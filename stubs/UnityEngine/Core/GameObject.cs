// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each object's components in a list whose first entry is its Transform, registers
    /// objects that are not inert in Engine.Roots, and passes activation, lifecycle, messages,
    /// coroutines and invokes on to Engine.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        // Inert: a prefab asset (or a clone being built): no lifecycle, not in the scene.
        internal bool m_inert;
        internal bool m_dontDestroy;
        internal bool m_dying;

        /// <summary>
        /// This stub accepts any string as a tag, unlike Unity, which throws when the tag is not
        /// defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool inert)
        {
            this.name = name;
            m_inert = inert;
            m_components.Add(new Transform { m_gameObject = this });
            if (!inert) Engine.Roots.Add(this);
        }

        public Transform transform => (Transform)m_components[0];
        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_parent)
                    if (!t.gameObject.m_activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform)) return transform as RectTransform ?? RectTransform.Replace(transform);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (!m_inert && c is Behaviour b && activeInHierarchy) Engine.AwakeAndEnable(b);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in transform.m_children)
            {
                if (!includeInactive && !child.gameObject.m_activeSelf) continue;
                c = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        /// <summary>
        /// Only the starting object's own activeSelf is checked, so a call on an object under an
        /// inactive parent still collects components, unlike Unity, where only objects active in
        /// the hierarchy count; GetComponentInChildren does check activeInHierarchy.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.m_activeSelf) return;
            foreach (Component c in go.m_components)
                if (c is T t) list.Add(t);
            foreach (Transform child in go.transform.m_children) Collect(child.gameObject, list, includeInactive);
        }

        /// <summary>Calls the method on every script of the object that has it (an error when none has).</summary>
        public void SendMessage(string methodName, object value) => Engine.SendMessage(this, methodName, value);

        /// <summary>An active object by name, or by path ("A/B") from a root.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject root in Engine.Roots.ToArray())
            {
                if (!root.m_activeSelf) continue;
                GameObject found = name.Contains('/') ? FindPath(root, name) : FindByName(root, name);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject FindPath(GameObject root, string path)
        {
            string p = path.TrimStart('/');
            int slash = p.IndexOf('/');
            if (root.name != p.Substring(0, slash)) return null;
            Transform t = root.transform.Find(p.Substring(slash + 1));
            return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
        }

        static GameObject FindByName(GameObject go, string name)
        {
            if (go.name == name) return go;
            foreach (Transform child in go.transform.m_children)
            {
                if (!child.gameObject.m_activeSelf) continue;
                GameObject found = FindByName(child.gameObject, name);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;

        internal override string GetName() => m_gameObject != null ? m_gameObject.name : base.GetName();

        internal override void SetName(string value)
        {
            if (m_gameObject != null) m_gameObject.name = value;
            else base.SetName(value);
        }

        public bool CompareTag(string tag) => m_gameObject.tag == tag;
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        internal bool m_awoken, m_onEnabled, m_started;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_gameObject == null || m_gameObject.m_inert || m_destroyed) return;
                if (!value) Engine.Disable(this);
                else if (m_awoken) Engine.AwakeAndEnable(this);
            }
        }

        internal void ResetLifecycle()
        {
            m_awoken = m_onEnabled = m_started = false;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Engine.StopCoroutine(routine);
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
    }
}
