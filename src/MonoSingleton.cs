using UnityEngine;

/// <summary>
/// 单例组件基类: Instance 返回场景中的实例, 没有时创建一个以 T 命名的 GameObject.
/// Init 每个实例只执行一次, 无论实例由 Instance 创建还是放在 prefab 中; 根节点上的实例跨场景保留.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T m_instance;
    private bool m_isInited;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = FindObjectOfType<T>();
                if (m_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    m_instance = go.AddComponent<T>();
                }
                // A subclass may hide Awake, so the instance is initialised here as well.
                m_instance.InitOnce();
            }
            return m_instance;
        }
    }

    void Awake()
    {
        if (m_instance == null)
        {
            m_instance = (T)this;
        }
        InitOnce();
    }

    private void InitOnce()
    {
        if (m_isInited)
        {
            return;
        }
        m_isInited = true;
        if (transform.parent == null)
        {
            DontDestroyOnLoad(gameObject);
        }
        Init();
    }

    protected virtual void Init()
    {
    }

    public virtual void Dispose()
    {
    }

    public virtual void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }
}
