using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Animator控制器
/// </summary>
public class AnimatorControlBase : MonoBehaviour
{
    /// <summary>
    /// 控制器结构
    /// </summary>
    [Serializable]
    public class ControlAttribute
    {
        [Header( "播放动画的名字" )]
        public string stateName = string.Empty;
        [Header( "延迟播放的时间" )]
        public float  delay     = 0.0f;
    }

    /// <summary>
    /// 动画播放完成
    /// </summary>
    /// <param name="sender"></param>
    /// <returns> 重播,true / false </returns>
    public delegate bool EventPlayFinish( AnimatorControlBase sender );
    /// <summary>
    /// 动画播放完成
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="param"> 传递参数 </param>
    public delegate void EventStatePlayFinish( AnimatorControlBase sender ,string param );
    public  event EventPlayFinish OnOncePlayFinish;
    public  event EventPlayFinish OnAllPlayFinish;
    public  event EventStatePlayFinish OnStatePlayFinish;

    protected Animator m_animator;
    [Header( "默认Active以后就播放动画" )]
    public bool        m_activePlay;
    [Header( "动画播放的速度" )]
    public float       m_playSpeed   = 1.0f;
    [Header( "控制器" )]
    public List<ControlAttribute>   m_control;
    [Header( "默认播放动画的名字(可以不填，启动会自动读取)，如果有多个请控制器控制" )]
    public string      m_stateName = string.Empty;

    //第一个动画片段的名字
    private string     m_fristAnimationName  = string.Empty;

	// Use this for initialization
	void Awake () {
        SuperAwake();
	}

    protected virtual void SuperAwake()
    {
        if ( !m_animator )
        {
            m_animator = gameObject.GetComponent<Animator>();
        }
        if ( m_animator )
        {
            // Speed 0 freezes the animator on its first frame; nothing plays until StartAnimator
            // sets the speed back to m_playSpeed.
            m_animator.speed = 0.0f;

            // Reads the clip on layer 0 at Awake; this throws if the controller has no clip
            // playing there, so an Animator here needs a default state with a clip. An animator
            // that has not evaluated a first frame yet reports no clip, so a zero-length Update
            // evaluates it first.
            AnimatorClipInfo[] clipInfo = m_animator.GetCurrentAnimatorClipInfo(0);
            if ( 0 == clipInfo.Length )
            {
                m_animator.Update( 0.0f );
                clipInfo = m_animator.GetCurrentAnimatorClipInfo(0);
            }
            m_fristAnimationName = clipInfo[0].clip.name;
            // An empty m_stateName in the inspector falls back to the first clip's name.
            if ( string.Empty == m_stateName )
            {
                m_stateName = m_fristAnimationName;
            }
        }
    }

	// Use this for initialization
	void Start () {
        SuperStart();
        // Start runs after every Awake, so subclasses can finish setup in SuperStart before the
        // automatic play begins.
        if ( m_activePlay )
        {
            StartAnimator();
        }
	}

    protected virtual void SuperStart()
    { }

	// Update is called once per frame
	void Update () {
        SuperUpdate();
	}

    protected virtual void SuperUpdate()
    { }

    /// <summary>
    /// 开始播放动画
    /// </summary>
    public virtual bool StartAnimator()
    {
        if ( !m_animator )
        {
            return false;
        }
        // Playing only means restoring the speed; the state and its time are left where they were,
        // so Stop then Start resumes instead of restarting.
        m_animator.speed = m_playSpeed;
        return true;
    }

    /// <summary>
    /// 停止播放动画
    /// </summary>
    public virtual void StopAnimator()
    {
        if ( !m_animator )
        {
            return;
        }

        m_animator.speed = 0.0f;
    }

    /// <summary>
    /// An empty clipName replays the clip that was current at Awake. This method does not check
    /// m_animator, so it must only be called when an Animator exists.
    /// </summary>
    public virtual void ResetInit( string clipName = "", int layer = 0, float normalizedTime = 0.0f )
    {
        //重设动画
        if ( string.Empty == clipName )
        {
            m_animator.Play( m_fristAnimationName, layer, normalizedTime );
        }
        else
        {
            m_animator.Play( clipName, layer, normalizedTime );
        }
        // A zero-length Update applies the new state and time at once, so the pose is right before
        // the next frame even while speed is 0.
        m_animator.Update( 0.0f );
    }

    /// <summary>
    /// 动画播放完成显示
    /// </summary>
    /// <returns> 复播true / false </returns>
    protected virtual bool SuperOnOncePlayFinish()
    {
        //事件监听
        if ( null == OnOncePlayFinish )
        {
            return false;
        }
        // With several listeners, only the last listener's return value decides whether to replay.
        return OnOncePlayFinish( this );
    }

    /// <summary>
    /// 动画循环播放完成显示
    /// </summary>
    /// <returns> 重播true / false </returns>
    protected virtual bool SuperOnAllPlayFinish()
    {
        //事件监听
        if ( null == OnAllPlayFinish )
        {
            return false;
        }
        return OnAllPlayFinish( this );
    }

    public virtual void SuperStatePlayFinish( string param )
    {
        //事件监听
        if ( null == OnStatePlayFinish )
        {
            return;
        }
        OnStatePlayFinish( this ,param);
    }
}
