// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// Transform (hierarchy, local and world pose) and RectTransform (anchored layout).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();
        Vector3 m_localPosition;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        internal Transform() { }

        public virtual Vector3 localPosition
        {
            get => m_localPosition;
            set => m_localPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_localRotation;
            set => m_localRotation = value;
        }

        public Vector3 localScale
        {
            get => m_localScale;
            set => m_localScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => m_localRotation.eulerAngles;
            set => m_localRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.TransformPoint(localPosition);
            set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(localPosition, m_localRotation, m_localScale);
                return m_parent == null ? m : m_parent.localToWorldMatrix * m;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
            return m_parent == null ? r : m_parent.TransformPoint(r);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            return Vector3.Scale(Inv(m_localScale), Quaternion.Inverse(m_localRotation) * (p - localPosition));
        }

        static Vector3 Inv(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

        public Transform parent => m_parent;

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null) t = t.m_parent;
                return t;
            }
        }

        public int childCount => m_children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
            return m_children[index];
        }

        /// <summary>A descendant by path ("A/B"), inactive ones included.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.m_children)
                    if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        internal bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_parent)
                if (t == parent) return true;
            return false;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_parent) return;
            if (parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("Cannot make a GameObject a child of itself or of its own children.");
                return;
            }
            GameObject go = gameObject;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            if (m_parent != null) m_parent.m_children.Remove(this);
            else Engine.Roots.Remove(go);
            m_parent = null;
            if (parent != null) Attach(parent);
            else if (!go.m_inert) Engine.Roots.Add(go);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                m_localScale = parent == null ? ws : Vector3.Scale(ws, Inv(parent.lossyScale));
            }
            Engine.ActiveChanged(go, was);
        }

        internal void Attach(Transform parent)
        {
            m_parent = parent;
            parent.m_children.Add(this);
        }

        public int GetSiblingIndex() => m_parent != null ? m_parent.m_children.IndexOf(this) : Engine.Roots.IndexOf(gameObject);

        public void SetSiblingIndex(int index)
        {
            if (m_parent == null)
            {
                if (Engine.Roots.Remove(gameObject))
                    Engine.Roots.Insert(System.Math.Clamp(index, 0, Engine.Roots.Count), gameObject);
                return;
            }
            List<Transform> list = m_parent.m_children;
            list.Remove(this);
            list.Insert(System.Math.Clamp(index, 0, list.Count), this);
        }

        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        internal void CopyPoseTo(Transform other)
        {
            other.m_localRotation = m_localRotation;
            other.m_localScale = m_localScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Unlike Unity's RectTransform, this stub has no public pivot property, so m_pivot stays
        /// at the centre for offsetMin, offsetMax, rect and the anchor reference.
        /// </summary>
        Vector2 m_anchoredPosition, m_sizeDelta = new Vector2(100, 100), m_pivot = new Vector2(0.5f, 0.5f);
        float m_z;

        internal RectTransform() { }

        public Vector2 anchorMin { get => m_anchorMin; set => m_anchorMin = value; }
        public Vector2 anchorMax { get => m_anchorMax; set => m_anchorMax = value; }
        public Vector2 anchoredPosition { get => m_anchoredPosition; set => m_anchoredPosition = value; }
        public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }

        public Vector2 offsetMin
        {
            get => m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot);
            set
            {
                Vector2 d = value - offsetMin;
                m_sizeDelta -= d;
                m_anchoredPosition += Vector2.Scale(d, Vector2.one - m_pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => m_anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot);
            set
            {
                Vector2 d = value - offsetMax;
                m_sizeDelta += d;
                m_anchoredPosition += Vector2.Scale(d, m_pivot);
            }
        }

        /// <summary>The rectangle in local space, pivot at the origin, sized from the parent's rect.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRect().size, m_anchorMax - m_anchorMin) + m_sizeDelta;
                return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
            }
        }

        // A root (or a child of a plain Transform) lays out in the screen, centred on the origin.
        Rect ParentRect() => m_parent is RectTransform p
            ? p.rect
            : new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);

        // Where anchoredPosition is measured from, in the parent's space.
        Vector2 AnchorReference()
        {
            Rect pr = ParentRect();
            Vector2 a = new Vector2(m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x,
                m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y);
            return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
        }

        public override Vector3 localPosition
        {
            get
            {
                Vector2 p = AnchorReference() + m_anchoredPosition;
                return new Vector3(p.x, p.y, m_z);
            }
            set
            {
                m_anchoredPosition = (Vector2)value - AnchorReference();
                m_z = value.z;
            }
        }

        // Turns a GameObject's plain Transform into a RectTransform in place.
        internal static RectTransform Replace(Transform old)
        {
            GameObject go = old.gameObject;
            var rt = new RectTransform { m_gameObject = go, m_children = old.m_children };
            old.CopyPoseTo(rt);
            rt.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            foreach (Transform c in rt.m_children) c.m_parent = rt;
            rt.localPosition = old.localPosition;
            go.m_components[0] = rt;
            old.m_destroyed = true;
            return rt;
        }
    }
}
