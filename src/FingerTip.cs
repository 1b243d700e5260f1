/*
 * A finger-hint component that periodically shows a hand and plays its Animation clips in one of
 * several group modes. Awake hooks AniFinish onto the end of the hand clips, saves the rest
 * position, scale and hand pose, and hides the object by zeroing its scale. Update counts idle
 * time while no clip plays and calls Play once m_interval is reached. Play restores the scale,
 * places the hand and starts the first clip for the mode. Each clip-end event reaches AniFinish,
 * which hides the hand, chains to the next name, or walks the m_moveList entries with DOTween
 * moves and fades; Stop kills those tweens and returns to the hidden rest state.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 点击提示
/// </summary>
public class FingerTip : MonoBehaviour
{
    /// <summary>
    /// 事件
    /// </summary>
    public delegate void EventTip(FingerTip sender, string clipName);
    /// <summary>
    /// Raised by AniFinish after every clip-end event it handles, whatever the mode, with the clip
    /// that ended.
    /// </summary>
    public event EventTip OnPlayFinish;                     // 播放完成
    /// <summary>
    /// Raised only when a PlayList run ends, from the SetStop closure in AniFinishPlayList.
    /// </summary>
    public event EventTip OnAllPlayFinish;                  // 播放完成
    /// <summary>
    /// Raised by PlayAnimation after the clip has been started, with that clip's name.
    /// </summary>
    public event EventTip OnBeforePlay;                     // 播放之前
    /// <summary>
    /// Raised at the very top of Play with an empty name, before any mode logic, so a handler can
    /// change fields such as m_tipsObjectList or m_moveList that Play reads next.
    /// </summary>
    public event EventTip OnBeforePlaySetting;              // 播放之前设置一下

    #region 动画片
    /// <summary>
    /// 手指动画片
    /// </summary>
    [Header("动画")]
    public Animation m_animation;

    /// <summary>
    /// 动画组
    /// </summary>
    public enum GrounpType
    {
        Single,                                                     // 单个片段
        SequeneGroup,                                               // 连续片段
        RandomGroup,                                                // 随机片段
        /// <summary>
        /// Driven by m_moveList entries rather than m_nameList, with moves and fades between clips.
        /// </summary>
        PlayList                                                    // 带高级数据的动画片段
    }

    /// <summary>
    /// 是否是动画组
    /// </summary>
    [Header("动画是单个还是一组")]
    public GrounpType m_grounpType = GrounpType.Single;

    /// <summary>
    /// 动画的类型名字
    /// </summary>
    [Header("动画组的名字")]
    public List<string> m_nameList = null;
    #endregion

    #region 移动(适用于playList)
    /// <summary>
    /// 移动到一个GameObject的数据
    /// 只针对组合里的方法生效
    /// </summary>
    [System.Serializable]
    public class MoveToGameObject
    {
        /// <summary>
        /// For entry 0, Play places the hand here before the clip. For later entries, playNext
        /// moves here before playing the clip. In SequeneGroup mode, the entry whose clipName
        /// matches the finished clip moves here instead.
        /// </summary>
        public GameObject go = null;                            // 移动到的对象
        /// <summary>
        /// Seconds of the DOTween move to go; 0 or less places the hand there at once.
        /// </summary>
        public float time = 0;                                  // 动画的时间
        public Ease ease;                                       // 插值算法

        // 动画最后停留的位置
        // 动画片段播放完成,这里必须填写一项,等待播放完成下一个片段
        public GameObject finishGo = null;                      // 动画最后停留的对象
        /// <summary>
        /// Seconds of the move to finishGo; 0 or less jumps there directly.
        /// </summary>
        public float finishTime = 0;                            // 播放下一个片段的时间
        public Ease finishEase;                                 // 插值算法

        // 使用动画片段的名字
        // 是finishGo移动完成并且播放完成fadeOutHandTime的时间过后播放下一个片段
        public string clipName = string.Empty;                  // 片段名字

        // 动画完成后,最后停止的位置
        // 不填写的话就是原来的位置,填写的话就是finishGo长存的位置
        public float fadeOutHandTime = -1;                      // 如果大于等于0,表示用多长时间消失手指,小于0表示不消失,在finishGo中停留,再播放下一个片段
    }

    /// <summary>
    /// 移动多个点
    /// </summary>
    [Header("移动组")]
    public List<MoveToGameObject> m_moveList;

    #endregion

    #region 控制
    /// <summary>
    /// 如果使用将不会播放,如果没有就可以播放
    /// 只有移动物体的目标和片段数量一致才播放
    /// </summary>
    [Header("是否被提示对象控制")]
    public bool m_useTipsObject = false;

    /// <summary>
    /// 如果被移动对象控制,是否移动到被控制的对象上再播放动画(仅仅限制再single类型)
    /// </summary>
    [Header("如果被移动对象控制,是否移动到被控制的对象上再播放动画(仅仅限制再single类型)")]
    public bool m_moveToTipsObjectPlay = false;

    /// <summary>
    /// 设置为ture,表示在提示是否在拖拽状态是还是可以播放
    /// 设置为false,表示如果拖拽状态就不播放了
    /// </summary>
    [Header("拖拽的时候是否能提示")]
    public bool m_dragTips = false;

    /// <summary>
    /// 如果处于拖拽状态就不会提示了
    /// </summary>
    [Header("是否正被拖拽")]
    public bool m_isDrag = false;

    /// <summary>
    /// 当前响应的的对象
    /// </summary>
    public List<GameObject> m_tipsObjectList;
    #endregion

    #region 程序
    /// <summary>
    /// 计算时间用
    /// 程序使用
    /// </summary>
    [Header("程序使用")]
    public float m_time = 0;

    /// <summary>
    /// 是否开启了循环
    /// 开启之后按照时间或者让动画系统多次播放
    /// </summary>
    [Header("是否开启循环")]
    public bool m_updateOpen = true;

    /// <summary>
    /// 当先循环完成了是否自动启动下次循环
    /// </summary>
    [Header("当先循环完成了是否自动启动下次循环")]
    public bool m_autoStartNextUpdate = true;

    /// <summary>
    /// 在开始动画的时候是否把Panel.alpha设置为1
    /// </summary>
    [Header("开始一次新的动画时候是否把Panel.alpha设置成1 针对最后一个动画是HandDisappear")]
    public bool m_antoResetPanelAlpha = true;
    #endregion

    #region 公用属性字段功能
    /// <summary>
    /// 多少秒播放一次
    /// </summary>
    [Header("间隔几秒提示")]
    public float m_interval = 3;

    /// <summary>
    /// 动画的名字
    /// </summary>
    [Header("动画名字")]
    public string m_aniName = string.Empty;

    /// <summary>
    /// 自动恢复移动提示的位置
    /// </summary>
    [Header("如果是移动的提示,是否在开始播放的时候移动到初始位置")]
    public bool m_autoMoveSavePosition = true;
    #endregion

    #region 保留
    /// <summary>
    /// Local pose of the child named "Hand" captured in Awake; PlayAnimation writes it back before
    /// each clip so a clip that moved or rotated the hand starts from the same pose.
    /// </summary>
    protected Vector3 m_handsPosition = Vector3.zero;
    protected Vector3 m_handsAngles = Vector3.zero;
    #endregion

    #region unity 声明周期
    /// <summary>
    /// Rest position captured in Awake and restored by Stop, AniFinishSingle and the SetStop
    /// closures. As a Vector2 it keeps only x and y, so writing it back to localPosition sets z to
    /// 0.
    /// </summary>
    public Vector2 m_position = Vector3.zero;
    /// <summary>
    /// Visible size saved in Awake; the object stays at zero scale, hidden, until Play copies this
    /// back.
    /// </summary>
    public Vector3 m_scale = Vector3.one;
    void Awake()
    {
        SuperAwake();
    }
    protected void SuperAwake()
    {
        // Appends an event at the clip's last frame that calls AniFinish with the clip name;
        // returns false when the clip is missing so absent clips are skipped. The clip is shared,
        // so the event is added only if no earlier Awake added it.
        Func<string, string, bool> func = (strClip, funName)=>
        {
            // m_animation is read when the lambda runs, not when it is created, so it already
            // holds the component fetched below.
            AnimationClip clip = m_animation.GetClip(strClip);
            if (!clip)
            {
                return false;
            }
            AnimationEvent _animationEvent = new AnimationEvent();
            _animationEvent.functionName = funName;
            _animationEvent.time = clip.length;//时间是动画播放到的时刻，这里我选择指定动画最后时刻
            _animationEvent.stringParameter = strClip; //参数也是自定义的，需要的话可以设置成int，float等等
            if (!Array.Exists(clip.events, e => e.functionName == funName && e.time == clip.length))
            {
                clip.AddEvent(_animationEvent);
            }
            return true;
        };

        // This must come before the func calls, since each call reads m_animation through the
        // lambda.
        m_animation = gameObject.GetComponent<Animation>();
        // Only these four clip names get the end event; a name the Animation lacks is skipped
        // because func returns false.
        func("HandClick", "AniFinish");
        func("HandMove", "AniFinish");
        func("HandIn", "AniFinish");
		func("HandDisappear", "AniFinish");

        m_scale = this.transform.localScale;
        m_position = transform.localPosition;
        // Zero scale hides the hint without deactivating the object, so Update keeps ticking.
        transform.localScale = Vector3.zero;
        // If no "Hand" child exists, the saved pose stays zero, and PlayAnimation's search for the
        // hand also fails, so no pose is written.
        GameObject go = GameUtils.FindGameObjectByName(gameObject, "Hand");
        if (go)
        {
            m_handsAngles = go.transform.localEulerAngles;
            m_handsPosition = go.transform.localPosition;
        }

        // With looping requested but nothing to play, the loop is switched off and any auto-played
        // clip is stopped. PlayList mode is not checked here.
        if (m_grounpType == GrounpType.Single)
        {
            if (m_updateOpen == true)
            {
                if (!string.IsNullOrEmpty(m_aniName))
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
        else if (m_grounpType == GrounpType.SequeneGroup || m_grounpType == GrounpType.RandomGroup)
        {
            if (m_updateOpen == true)
            {
                if (m_nameList != null && m_nameList.Count > 0)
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
    }
    
    void Start()
    {
        SuperStart();
    }
    protected void SuperStart()
    {
    }
    
    /// <summary>
    /// 外部开启手指循环
    /// </summary>
    /// <param name="b"></param>
    public void ActiveUpdate(bool b, bool playOnce = false)
    {
        // playOnce triggers Play immediately, whatever b is; in PlayList mode, Play clears
        // m_updateOpen again.
        this.m_updateOpen = b;
        if(playOnce)
        {
            Play();
        }
    }

    /// <summary>
    /// 每帧更新
    /// </summary>
    protected void Update()
    {
        // The timer only advances while no clip plays, so the interval counts from the end of the
        // last clip. For example, with m_interval 3, Play fires about three idle seconds after the
        // hand stops.
        if (m_updateOpen && m_animation && !m_animation.isPlaying)
        {
            m_time += Time.deltaTime;
            if (m_time >= m_interval)
            {
                m_time = 0;
                Play();
            }
        }
    }
    #endregion
    #region 表现功能
    /// <summary>
    /// 播放一个动画
    /// </summary>
    /// <param name="name"></param>
    public void PlayAnimation(string name, bool resetHandPosition = true)
    {
        // An empty name returns before any reset, so OnBeforePlay is not raised either.
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        // Restoring the hand pose, hand alpha and panel alpha is needed because a previous
        // HandDisappear clip or a fade in AniFinishPlayList can leave the hand moved or transparent.
        if (resetHandPosition)
        {
            GameObject hand = GameUtils.FindGameObjectByName(gameObject, "Hand");
            if (hand)
            {
                hand.transform.localPosition = m_handsPosition;
                hand.transform.localEulerAngles = m_handsAngles;
                UISprite handSprite = hand.GetComponent<UISprite>();
                if (handSprite)
                {
                    handSprite.alpha = 1;
                }
            }
            UIPanel panle = gameObject.GetComponent<UIPanel>();
            if (panle && m_antoResetPanelAlpha)
            {
                panle.alpha = 1;
            }
        }
        if (m_animation)
        {
            m_animation.Play(name);
        }
        // This is raised even when m_animation is missing and nothing actually played.
        if(OnBeforePlay != null)
        {
            OnBeforePlay(this, name);
        }
    }

    /// <summary>
    /// 用动画播放的里面的随机挑选一种动画播放
    /// </summary>
    public void Play()
    {
        if(OnBeforePlaySetting != null)
        {
            OnBeforePlaySetting(this, string.Empty);
        }
        if (m_grounpType == GrounpType.Single)
        {
            // The isPlaying check keeps a timer or external call from restarting a clip that is
            // still running.
            if ( m_animation && !m_animation.isPlaying)
            {
                transform.localScale = m_scale;
                if (m_tipsObjectList != null && m_tipsObjectList.Count > 0 && m_moveToTipsObjectPlay)
                {
                    // One target is picked at random through WJUtils.RandomInt; a destroyed or
                    // null entry leaves the position unchanged.
                    int i = WJUtils.RandomInt(m_tipsObjectList.Count);
                    GameObject go = m_tipsObjectList[i];
                    if (go)
                    {
                        transform.localPosition = GameUtils.World2Location(gameObject, go.transform.position, false);
                    }
                }
                PlayAnimation(m_aniName);
            }
        }
        else if (m_grounpType == GrounpType.SequeneGroup)
        {
            if (m_nameList != null && m_nameList.Count >= 1)
            {
                // A sequence always starts from its first name; AniFinishSequene chains the rest.
                string name = m_nameList[0];
                if (!string.IsNullOrEmpty(name))
                {
                    if (m_autoMoveSavePosition)
                    {
                        // The saved rest position is applied first, then replaced by a random
                        // m_fromList start when that list has entries.
                        transform.localPosition = m_position;
                    }
                    transform.localScale = m_scale;
                    if (m_fromList != null && m_fromList.Count > 0)
                    {
                        int i = WJUtils.RandomInt(m_fromList.Count);
                        transform.localPosition = GameUtils.World2Location(gameObject, m_fromList[i].transform.position, false);
                    }
                    PlayAnimation(name);
                }
            }
        }
        else if (m_grounpType == GrounpType.PlayList)
        {
            // A run begins at entry 0 and needs its clipName; go is optional and only sets the
            // start position.
            if (m_moveList != null && m_moveList.Count >= 1)
            {
                MoveToGameObject go = m_moveList[0];
                if (go != null)
                {
                    string name = go.clipName;
                    if (!string.IsNullOrEmpty(name))
                    {
                        if (go.go)
                        {
                            transform.localPosition = GameUtils.World2Location(gameObject, go.go.transform.position, false);
                        }
                        transform.localScale = m_scale;
                        PlayAnimation(name);
                        // Clearing the loop flag keeps Update from starting a second run while
                        // tweens move the hand between clips, because no clip is playing then.
                        // AniFinishPlayList's SetStop restores it according to
                        // m_autoStartNextUpdate.
                        m_updateOpen = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 判断是否有权限播放提示
    /// </summary>
    public bool CanPlay()
    {
        // The checks run in order. Without tips-object control, playing is always allowed.
        // Otherwise it needs a non-null list, no drag unless m_dragTips, and at least one target.
        // For example, m_useTipsObject true, m_isDrag true and m_dragTips false give false even
        // with targets.
        if(m_useTipsObject == false)
        {
            return true;
        }
        if(m_tipsObjectList == null)
        {
            return false;
        }
        if(m_dragTips == false && m_isDrag)
        {
            return false;
        }
        return m_tipsObjectList.Count > 0;
    }
    #endregion

    #region 回调
    /// <summary>
    /// 播放完动画
    /// </summary>
    /// <param name="clipName">动画名字</param>
    public void AniFinish(string clipName)
    {
        // Reached through the animation events that SuperAwake appends, which pass the clip name.
        // RandomGroup has no branch here, so for it only OnPlayFinish is raised.
        if (m_grounpType == GrounpType.Single)
        {
            AniFinishSingle(clipName);
        }
        else if (m_grounpType == GrounpType.SequeneGroup)
        {
            AniFinishSequene(clipName);
        }
        else if (m_grounpType == GrounpType.PlayList)
        {
            AniFinishPlayList(clipName);
        }
        if (this.OnPlayFinish != null)
        {
            OnPlayFinish(this, clipName);
        }
    }
    
    public virtual void AniFinishSingle(string clipName )
    {
        // The hand returns to rest and is hidden; m_updateOpen is untouched, so the timer replays
        // it after m_interval.
        transform.localPosition = m_position;
        transform.localScale = Vector3.zero;
        m_animation.Stop();
    }

    public virtual void AniFinishSequene(string clipName)
    {
        MoveToGameObject currGo = null;
        // The first m_moveList entry with the same clipName supplies an optional move target
        // between sequence clips.
        foreach(MoveToGameObject mo in m_moveList)
        {
            if(mo.clipName == clipName)
            {
                currGo = mo;
                break;
            }
        }
        string nextClip = string.Empty;
        // The loop breaks only on a match that has a successor, so the first such match wins. For
        // example, in [HandIn, HandClick], HandIn gives HandClick, while HandClick is last and
        // gives empty, which leads to SetStop.
        for(int i = 0; i < m_nameList.Count; i++)
        {
            if(clipName == m_nameList[i])
            {
                if(i + 1 < m_nameList.Count)
                {
                    nextClip = m_nameList[i + 1];
                    break;
                }
            }
        }
        // Unlike the PlayList version, this leaves m_updateOpen alone and raises no
        // OnAllPlayFinish, so the timer simply restarts the sequence.
        Func<bool> SetStop = ()=>
        {
            if(m_autoMoveSavePosition == true)
            {
                transform.localPosition = m_position;
            }
            transform.localScale = Vector3.zero;
            m_animation.Stop();
            return true;
        };
        if (currGo != null && currGo.go)
        {
            m_animation.Stop();
            // Killing earlier tweens on the transform stops an unfinished move from fighting the
            // new one.
            DOTween.Kill(transform);
            if (currGo.time > 0)
            {
                transform.DOLocalMove(GameUtils.World2Location(gameObject, currGo.go.transform.position, false), currGo.time).SetEase(currGo.ease)
                    .OnComplete(()=>
                    {
                        if (!string.IsNullOrEmpty(nextClip))
                        {
                            // This calls m_animation.Play directly rather than PlayAnimation, so
                            // the hand pose and alpha are not reset and OnBeforePlay is not raised
                            // between sequence steps.
                            m_animation.Play(nextClip);
                        }
                        else
                        {
                            SetStop();
                        }
                    });
            }
            else
            {
                transform.localPosition = GameUtils.World2Location(gameObject, currGo.go.transform.position, false);

                if (!string.IsNullOrEmpty(nextClip))
                {
                    m_animation.Play(nextClip);
                }
                else
                {
                    SetStop();
                }
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(nextClip))
            {
                m_animation.Play(nextClip);
            }
            else
            {
                SetStop();
            }
        }
    }

    /// <summary>
    /// In a play list, each entry moves to finishGo, optionally fades the hand, then moves to the
    /// next entry's go and plays its clip. If a clip name repeats, the last match and its follower
    /// win, so a name repeated by the last entry ends the list there.
    /// </summary>
    public virtual void AniFinishPlayList(string clipName)
    {
        // current is the entry whose clip just ended, and next is the entry after it in the list.
        MoveToGameObject current = null;
        MoveToGameObject next = null;

        for(int i = 0; i < m_moveList.Count; i++)
        {
            if(m_moveList[i].clipName == clipName)
            {
                current = m_moveList[i];
                // The follower goes with the match, so a last match at the list's end has none.
                next = null;
                if (i + 1 < m_moveList.Count)
                {
                    next = m_moveList[i + 1];
                }
            }
        }

        // Ends a run by hiding the hand at rest and re-enabling or disabling the timer according
        // to m_autoStartNextUpdate. It then reports the last clip through OnAllPlayFinish.
        Func<bool> SetStop = () =>
        {
            if (m_autoMoveSavePosition == true)
            {
                transform.localPosition = m_position;
            }
            transform.localScale = Vector3.zero;
            m_animation.Stop();
            if (m_autoStartNextUpdate)
            {
                m_updateOpen = true;
            }
            else
            {
                m_updateOpen = false;
            }
            if (OnAllPlayFinish != null)
            {
                OnAllPlayFinish(this, clipName);
            }
            return true;
        };
        // A clip name with no matching entry ends the run at once.
        if(current == null)
        {
            SetStop();
            return;
        }

        // Stops the clip and moves to next.go, by tween or jump, then plays next.clipName. If
        // there is no next entry, no go, or an empty clip name, the run ends.
        Func<bool> playNext = ()=>
        {
            if(next == null)
            {
                return SetStop();
            }
            else
            {
                m_animation.Stop();
                if (next.go)
                {
                    if (next.time > 0)
                    {
                        transform.DOLocalMove(GameUtils.World2Location(gameObject,next.go.transform.position), next.time).SetEase(next.ease)
                        .OnComplete(() =>
                        {
                            if (string.IsNullOrEmpty(next.clipName) == false)
                            {
                                // This is a direct clip play, so a hand faded by fadeOutHandTime
                                // is not reset to alpha 1 here.
                                m_animation.Play(next.clipName);
                            }
                            else
                            {
                                SetStop();
                            }
                        });
                    }
                    else
                    {
                        transform.localPosition = GameUtils.World2Location(gameObject, next.go.transform.position);
                        if (string.IsNullOrEmpty(next.clipName) == false)
                        {
                            m_animation.Play(next.clipName);
                        }
                        else
                        {
                            SetStop();
                        }
                    }
                }
                else
                {
                    SetStop();
                }
            }
            return true;
        };

        // The hand sprite is fetched once for the fades; without it, fadeOutHandTime is ignored
        // and the step continues immediately.
        UISprite hand = GameUtils.GetComponent<UISprite>(gameObject, "Hand");
        
        // There are three paths: reach finishGo and then optionally fade; fade in place; or go
        // straight on. For example, take [{go A, clip HandIn, finishGo B, finishTime 0.5, fade
        // 0.3}, {go C, time 0.4, clip HandClick}]. After HandIn ends, the hand tweens to B for 0.5
        // s and fades for 0.3 s, then tweens to C for 0.4 s and plays HandClick. HandClick's end
        // has no finishGo and no fade, so playNext finds no next entry and calls SetStop.
        if(current.finishGo)
        {
            DOTween.Kill(transform);
            if (current.finishTime > 0)
            {
                transform.DOLocalMove(GameUtils.World2Location(gameObject,current.finishGo.transform.position), current.finishTime).SetEase(current.finishEase)
                .OnComplete(() =>
                {
                    // A fadeOutHandTime below 0 means the hand stays visible at finishGo; 0 or
                    // more fades its alpha to 0 over that many seconds before the next step. The
                    // next PlayAnimation resets panel alpha and this sprite's alpha.
                    if (current.fadeOutHandTime >= 0 && hand)
                    {
                        // The fade is tagged with the sprite as its id, so this Kill and the one
                        // in Stop can cancel an unfinished fade before its callback runs playNext.
                        DOTween.Kill(hand);
                        DOTween.ToAlpha(() => hand.color, x => hand.color = x, 0, current.fadeOutHandTime).SetId(hand)
                        .OnComplete(() =>
                        {
                            playNext();
                        });
                    }
                    else
                    {
                        playNext();
                    }
                });
            }
            else
            {
                transform.localPosition = GameUtils.World2Location(gameObject, current.finishGo.transform.position);
                if (current.fadeOutHandTime >= 0 && hand)
                {
                    DOTween.Kill(hand);
                    DOTween.ToAlpha(() => hand.color, x => hand.color = x, 0, current.fadeOutHandTime).SetId(hand)
                    .OnComplete(() =>
                    {
                        playNext();
                    });
                }
                else
                {
                    playNext();
                }
            }
        }
        else if(current.fadeOutHandTime >= 0 && hand)
        {
            DOTween.Kill(hand);
            DOTween.ToAlpha(() => hand.color, x => hand.color = x, 0, current.fadeOutHandTime).SetId(hand)
            .OnComplete(() =>
            {
                playNext();
            });
        }
        else
        {
            playNext();
        }
    }
    #endregion

    #region 方法
    /// <summary>
    /// 停止动画
    /// </summary>
    /// <param name="resetTime">是否复位循环的时间</param>
    /// <param name="closeUpdate">是否停止循环</param>
    public virtual void Stop(bool resetTime = true, bool closeUpdate = true)
    {
        // Kills any pending move tween and hand fade first so its completion callback cannot
        // restart a clip after the stop.
        DOTween.Kill(transform);
        // Killing by the hand sprite reaches the fades because they were tagged with SetId(hand).
        DOTween.Kill(GameUtils.GetComponent<UISprite>(gameObject, "Hand"));
        if (m_animation)
        {
            m_animation.Stop();
        }
        // The zero scale and rest position match the hidden state that Awake sets up.
        transform.localScale = Vector3.zero;
        transform.localPosition = m_position;
        if (closeUpdate)
        {
            m_updateOpen = false;
        }
        // Passing false keeps the idle time already counted. For example, Stop(false, false) at
        // m_time 2 with m_interval 3 lets Play fire after about one more idle second.
        if(resetTime)
        {
            m_time = 0;
        }
    }
    /// <summary>
    /// 只停止动画播放
    /// </summary>
    public virtual void StopAnimation()
    {
        // Only the clip stops. Tweens, scale, position and the loop flag stay, so an unfinished
        // move or fade callback can still start a clip.
        if (m_animation)
        {
            m_animation.Stop();
        }
    }

    /// <summary>
    /// 移除提示跟随的物体
    /// </summary>
    public void RemoveTipsObject(GameObject go)
    {
        if(m_tipsObjectList == null || !go)
        {
            return ;
        }
        // Only one entry is removed per call. With duplicates, List.Remove takes the first equal
        // element rather than the one found at i.
        for(int i = m_tipsObjectList.Count - 1; i >= 0; i--)
        {
            if(go == m_tipsObjectList[i])
            {
                m_tipsObjectList.Remove(go);
                break;
            }
        }
    }

    /// <summary>
    /// 指定一个GameObject的位置
    /// 限制使用playlist形式
    /// 用于说明每个点的位置,避免了重新修改prefab
    /// </summary>
    /// <param name="go"></param>
    /// <param name="index"></param>
    public void SetMoveToObject(GameObject go, int index)
    {
        if(m_moveList == null || !go)
        {
            return;
        }
        // An index at or past Count is ignored. The assigned go is read by Play for entry 0 and by
        // playNext and AniFinishSequene for the others.
        if(m_moveList.Count > index )
        {
            m_moveList[index].go = go;
        }
    }

    /// <summary>
    /// 指定一个finish的对象
    /// </summary>
    /// <param name="go"></param>
    /// <param name="index"></param>
    public void SetFinishObject(GameObject go, int index)
    {
        if (m_moveList == null || !go)
        {
            return;
        }
        if (m_moveList.Count > index)
        {
            m_moveList[index].finishGo = go;
        }
    }
    #endregion

    /// <summary>
    /// Used only by SequeneGroup in Play, where a random entry's position replaces m_position as
    /// the start point.
    /// </summary>
    [Header("动画启动的位置组")]
    public List < GameObject > m_fromList      =   null       ;                    // 动画开始的位置
}
