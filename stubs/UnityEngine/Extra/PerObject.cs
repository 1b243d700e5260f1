// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
using System;

namespace UnityEngine
{
    // Runtime state of one component (not serialized in Unity): a copy of the component's fields
    // (Instantiate) must not share it, so it is rebuilt when its owner is another object.
    internal struct PerObject<T> where T : class
    {
        T m_Value;
        int m_Owner;

        public T Get(Object owner, Func<T> make)
        {
            if (m_Value == null || m_Owner != owner.GetInstanceID())
            {
                m_Value = make();
                m_Owner = owner.GetInstanceID();
            }
            return m_Value;
        }
    }
}
