/*
 * Shows a hint graphic by playing a legacy Animation clip and repeating it after an idle interval.
 * Awake saves the local scale and position, hides the object by scaling it to zero, and adds an
 * event at the end of the clip that calls AniFinish. Update counts time only while the clip is not
 * playing and calls Play once m_interval has passed; Play restores the scale, optionally moves to
 * a random entry of m_tipsObjectList and starts the clip. AniFinish and Stop hide it again and can
 * put it back at the saved position, and AniFinish raises OnPlayFinish with the clip name.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 提示性图片
/// </summary>
public class CircleTip : MonoBehaviour
{
    public enum GrounpType
    {
        Single ,
        SequeneGroup,
        RandomGroup
    }

    #region MoveToGameObject
    /// <summary>
    /// Target object, clip name, duration in seconds and DOTween ease for one move.
    /// </summary>
    [System.Serializable]
    public class MoveToGameObject
    {
        public GameObject go;
        public string     clipName  = string.Empty;
        public float      time      = 0.3f;
        public Ease       ease      = Ease.InOutSine;
    }
    #endregion


    #region Event
    /// <summary>
    /// Raised from AniFinish with the name of the clip that ended.
    /// </summary>
    public delegate void EventPlayFinish( CircleTip sender, string clipName );
    public event EventPlayFinish OnPlayFinish;
    #endregion

    /// <summary>
    /// 动画
    /// </summary>
    [Header( "动画" )]
    public   Animation     m_animation;
    /// <summary>
    /// 是否开启循环
    /// </summary>
    [Header( "是否开启循环" )]
    public   bool          m_updateOpen      = true;
    /// <summary>
    /// 间隔几秒提示
    /// </summary>
    [Header( "间隔几秒提示" )]
    public   float         m_interval        = 3.0f;
    /// <summary>
    /// 动画启动的位置组
    /// </summary>
    [Header( "动画启动的位置组" )]
    public   List<GameObject> m_fromList;
    /// <summary>
    /// 移动组 
    /// </summary>
    [Header( "移动组" )]
    public   List<MoveToGameObject> m_moveList;
    
    /// <summary>
    /// 动画名字
    /// </summary>
    [Header( "动画名字" )]
    public   string        m_aniName         = "CircleTip";
    /// <summary>
    /// 如果是移动的提示,是否在开始播放的时候移动到初始位置
    /// </summary>
    [Header( "如果是移动的提示,是否在开始播放的时候移动到初始位置" )]
    public bool            m_autoMoveSavePosition = true;
    /// <summary>
    /// 是否被提示对象控制
    /// </summary>
    [Header( "是否被提示对象控制" )]
    public bool m_useTipsObject;
    /// <summary>
    /// 如果被移动对象控制,是否移动到被控制的对象上再播放动画(仅仅限制再single类型)
    /// </summary>
    [Header( "如果被移动对象控制,是否移动到被控制的对象上再播放动画(仅仅限制再single类型)" )]
    public bool m_moveToTipsObjectPlay;
    /// <summary>
    /// Candidate positions for Play when m_moveToTipsObjectPlay is set, and the list CanPlay checks
    /// when m_useTipsObject is set.
    /// </summary>
    public List<GameObject> m_tipsObjectList;


    /// <summary>
    /// 暂存时间
    /// </summary>
    public   float         m_time            = 0.0f;
    /// <summary>
    /// Local position and scale captured in Awake; Play restores the scale, and AniFinish and Stop
    /// restore the position when m_autoMoveSavePosition is set.
    /// </summary>
    protected Vector2      m_position        = Vector3.zero;
    protected Vector3      m_scale           = Vector3.one;

	// Use this for initialization
	void Awake () {
        SuperAwake();
	}

    protected void SuperAwake()
    {
        // Builds an AnimationEvent at the clip's end that calls funName with the clip name as its
        // string argument; returns false if the Animation has no clip with that name.
        System.Func<string , string, bool> func = (strClip,funName) =>
        {
            AnimationClip clip = m_animation.GetClip( strClip );
            if ( !clip )
            {
                return false;
            }
            AnimationEvent evt = new AnimationEvent();
            evt.functionName = funName;
            evt.time         = clip.length;
            evt.stringParameter = strClip;
            // The clip is shared, so the event is added only if no earlier Awake added it.
            if ( !System.Array.Exists( clip.events, e => e.functionName == funName && e.time == clip.length ) )
            {
                clip.AddEvent( evt );
            }
            return true;
        };

        // The component on this object replaces any Animation assigned in the inspector.
        m_animation = gameObject.GetComponent<Animation>();
        func( m_aniName, "AniFinish" );
     
        m_scale   = this.transform.localScale;
        m_position = this.transform.localPosition;
        // Hidden by zero scale until Play shows it.
        this.transform.localScale = Vector3.zero;

        // Looping stays on only when a clip name is set; with an empty name it is turned off and
        // the animation is stopped.
        if ( m_updateOpen )
        {
            if ( !string.IsNullOrEmpty( m_aniName ) )
            {
                m_updateOpen = true;
            }
            else
            {
                m_updateOpen = false;
                m_animation.Stop();
            }
        }
    }


	// Use this for initialization
	void Start () {
        SuperStart();
	}

    protected void SuperStart()
    { }

    /// <summary>
    /// 播放动画
    /// </summary>
    /// <param name="name"></param>
    public void PlayAnimation( string name )
    {
        if ( string.IsNullOrEmpty( name ) )
        {
            return;
        }
        if ( m_animation )
        {
            m_animation.Play( name );
        }
    }

    /// <summary>
    /// 主动切换Update是否有效，playOnce 如果播放一次动画
    /// </summary>
    /// <param name="b"></param>
    /// <param name="playOnce"></param>
    public void ActiveUpdate(bool b, bool playOnce = false)
    {
        // With playOnce, Play starts the clip at once whatever b is, unless it is already playing.
        m_updateOpen = b;
        if (playOnce)
        {
            Play();
        }
    }


	// Update is called once per frame
	protected void Update () {

        if ( m_updateOpen && m_animation )
        {
            // Time is counted only between plays, so with m_interval 3 and a 1 second clip the
            // hint starts about every 4 seconds.
            if ( !m_animation.isPlaying )
            {
                m_time += Time.deltaTime;
                if ( m_time >= m_interval )
                {
                    //计时中会产生小误差.没有关系
                    m_time = 0.0f;
                    Play();
                }
            }
        }
	}

    /// <summary>
    /// 播放动画
    /// </summary>
    public void Play()
    {
        if ( m_animation )
        {
            if ( !m_animation.isPlaying )
            {
                this.transform.localScale = m_scale;
                // Moving needs m_moveToTipsObjectPlay and a non-empty list; a destroyed entry
                // leaves the object where it is.
                if ( null != m_tipsObjectList && m_tipsObjectList.Count > 0 && m_moveToTipsObjectPlay )
                {
                    int index = WJUtils.RandomInt( m_tipsObjectList.Count );
                    GameObject tipsGo = m_tipsObjectList[index];
                    if ( tipsGo )
                    {
                        // The chosen object's world position is converted by
                        // GameUtils.World2Location into a local position for this object.
                        this.transform.localPosition = GameUtils.World2Location( gameObject,tipsGo.transform.position, false );
                    }
                }
                PlayAnimation( m_aniName );
            }
        }
    }

    /// <summary>
    /// 是否可以播放？
    /// </summary>
    public bool CanPlay()
    {
        // Without m_useTipsObject playing is always allowed; otherwise the tips list must exist
        // and hold at least one entry.
        if ( !m_useTipsObject )
        {
            return true;
        }

        if ( null == m_tipsObjectList )
        {
            return false;
        }
        return m_tipsObjectList.Count > 0;
    }

    /// <summary>
    /// 如果层级嵌套的话.会有问题
    /// </summary>
    public void AniFinish( string clipName )
    {
        // Called by the clip-end event added in Awake; the object is hidden and the animation
        // stopped before listeners run, so a listener can call Play again.
        if ( m_autoMoveSavePosition )
        {
            this.transform.localPosition = m_position;
        }
        this.transform.localScale    = Vector3.zero;
        m_animation.Stop();
        if ( null != OnPlayFinish )
        {
            OnPlayFinish( this , clipName );
        }
    }

    /// <summary>
    /// 停止动画.重置时间
    /// </summary>
    public virtual void Stop( bool resetTime = true ,bool closeUpdate = true )
    {
        // Tweens on this transform are killed first so a running tween does not overwrite the
        // scale and position reset below.
        transform.DOKill();
        if ( m_animation )
        {
            m_animation.Stop();
        }
        this.transform.localScale = Vector3.zero;
        if ( m_autoMoveSavePosition )
        {
            this.transform.localPosition = m_position;
        }
        // With the defaults the loop is turned off and the timer zeroed; passing false for
        // resetTime keeps the elapsed time, so the next hint comes sooner once looping resumes.
        if ( closeUpdate )
        {
            m_updateOpen = false;
        }
        if ( resetTime )
        {
            m_time = 0.0f;
        }
    }

    /// <summary>
    /// Stops the clip only; scale, position, timer and loop flag stay as they are.
    /// </summary>
    public virtual void StopAnimation()
    {
        if ( m_animation )
        {
            m_animation.Stop();
        }
    }

    public void RemoveTipsObject(GameObject go)
    {
        if ( !go || null == m_tipsObjectList )
        {
            return;
        }
        // The loop only checks whether go is present; Remove then deletes its first occurrence, so
        // at most one entry is removed per call.
        for ( int i = m_tipsObjectList.Count - 1;i>=0;--i )
        {
            if ( go == m_tipsObjectList[i] )
            {
                m_tipsObjectList.Remove( go );
                break;
            }
        }
    }
}
