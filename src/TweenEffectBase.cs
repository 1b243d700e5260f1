/*
 * Base for tween effects. Start calls the virtual PlayTween when m_autoPlay is set. Subclasses
 * raise OnOncePlayFinish or OnAllPlayFinish through the Super methods, which return false when
 * there is no subscriber. Otherwise they return the handler's result, and with several handlers
 * that is the last handler's result.
 */
using UnityEngine;
using DG.Tweening;

public class TweenEffectBase : MonoBehaviour
{
    [Header("激活以后自动播放")]
    public bool m_autoPlay;

    public delegate bool EventPlayFinish(TweenEffectBase sender);
    public event EventPlayFinish OnOncePlayFinish;
    public event EventPlayFinish OnAllPlayFinish;

    // Use this for initialization
    private void Awake()
    {
        SuperAwake();
    }

    protected virtual void SuperAwake()
    {

    }

    void Start()
    {
        SuperStart();
    }

    protected virtual void SuperStart()
    {
        if (m_autoPlay)
        {
            PlayTween();
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        SuperUpdate();
    }

    protected virtual void SuperUpdate()
    {
    }

    public virtual void PlayTween()
    {
    }

    public virtual void StopAllTween()
    {
        // Kills only tweens whose id is this GameObject.
        DOTween.Kill(this.gameObject);
    }

    protected virtual bool SuperOnOncePlayFinish()
    {
        if (null == OnOncePlayFinish)
            return false;

        return OnOncePlayFinish(this);
    }

    protected virtual bool SuperOnAllPlayFinish()
    {
        if (null == OnAllPlayFinish)
            return false;

        return OnAllPlayFinish(this);
    }
}
