/*
 * Pulls this object from its rest position m_pos toward a touch point by a stepped, capped amount,
 * giving a lagging, spring-like feel. DoTouch routes a touch phase: Begin tweens to the offset in
 * 0.2 s, Moving jumps or tweens depending on m_tweenMove, and Restore returns to m_pos. Length1st
 * turns each axis's distance into a step count, where every step needs more distance than the
 * last, capped by m_xLength or m_yLength.
 */
#region using
using System;
using UnityEngine;
using DG.Tweening;
#endregion

[Serializable]
public class FollowTouch : MonoBehaviour
{
    #region 生命周期
    public enum TouchType
    {
        Begin,
        Moving,
        End_,
        
        Restore_
    }

    /// <summary>
    /// 移动算法
    /// </summary>
    public enum Type
    {
        Add1st,
        Mul1st
    }
    
    public delegate void EventBeforeDestroy(FollowTouch sender);
    /// <summary>
    /// A public delegate field invoked from OnDestroy with this component, letting an owner drop
    /// its reference.
    /// </summary>
    public  EventBeforeDestroy BeforeDestroy;
            
    /// <summary>
    /// 设置为true, 表示使用动画移动
    /// </summary>
    public bool                m_tweenMove;    
    
    /// <summary>
    /// 像递延数列之类每次相加减, 数列一样。
    /// </summary>
    public float               m_xLength    = 15f;
    public float               m_yLength    = 15f;
    /// <summary>
    /// Distance needed for the first step on each axis; 0 or less is treated as 1.
    /// </summary>
    public float               m_xSpring    = 10f;
    public float               m_ySpring    = 10f;
    /// <summary>
    /// Rest position captured in Awake; offsets are measured from here, not from the current
    /// position.
    /// </summary>
    public Vector3             m_pos        = Vector3.zero;
    public Type                m_type       = Type.Mul1st;
    /// <summary>
    /// In Mul1st mode, each step's required distance is multiplied by 1 plus this value.
    /// </summary>
    public float               m_increment  = 0.3f;
    public float               m_tweenMoveTime = 0.15f;
    public DG.Tweening.Ease    m_tweenMoveEase = DG.Tweening.Ease.Linear;
    void Awake()
    {
        SuperAwake();
    }
    protected void SuperAwake()
    {
        m_pos = transform.localPosition;       
    }
    void Start()
    {
        SuperStart();
    }
    protected virtual void SuperStart()
    {
    }

    void OnDestroy()
    {
        if ( BeforeDestroy != null )
        {
            BeforeDestroy(this);
        }
    }
    #endregion

    #region 功能
         
    public void DoTouch(Vector3 world, TouchType t)
    {
        switch ( t )
        {
            case TouchType.Begin:
                {
                    TouchBegin(world);
                }
                break;
            case TouchType.Moving:
                {
                    OnMoving(world);
                }
                break;
            case TouchType.End_:
                {
                    TouchEnd(world);
                }
                break;            
            case TouchType.Restore_:
                {
                    Restore();
                }
                break;
        }
    }

    public void TouchBegin(Vector3 world)
    {
        // Killing the running tween stops a previous move or Restore from competing with this one.
        DG.Tweening.DOTween.Kill(transform);
        Vector3 local = GameUtils.World2Location(gameObject, world);
        Vector3 endPostion = m_pos;
        // The step count from Length1st is used directly as the offset in local units.
        float x = Length1st(m_pos.x, local.x, true);
        endPostion.x += x;
        float y = Length1st(m_pos.y, local.y, false);
        endPostion.y += y;
        transform.DOLocalMove(endPostion, 0.2f).SetEase(DG.Tweening.Ease.InSine);
    }

    protected virtual void OnMoving(Vector3 world)
    {
        DG.Tweening.DOTween.Kill(transform);
        Vector3 local = GameUtils.World2Location(gameObject, world);
        Vector3 endPostion = m_pos;
        float x = Length1st(m_pos.x, local.x, true);
        endPostion.x += x;
        float y = Length1st(m_pos.y, local.y, false);
        endPostion.y += y;
        if (m_tweenMove)
        {
            transform.DOLocalMove(endPostion, m_tweenMoveTime).SetEase(m_tweenMoveEase);
        }
        else
        {
            transform.localPosition = endPostion;
        }
    }
    
    /// <summary>
    /// This gets its result by counting steps. For example, with spring 10 and a distance of 35 in
    /// Add1st mode, the thresholds are 10 and then 20, leaving 5, which is less than 30, so the
    /// result is 2. In Mul1st mode with increment 0.3, the thresholds are 10 and then 13, leaving
    /// 12, which is less than 16.9, so the result is also 2. The sign of control minus self gives
    /// the direction.
    /// </summary>
    protected virtual float Length1st(float self, float control, bool x)
    {
        float f = control - self;
        if ( f == 0 )
        {
            return 0;
        }
        int sign = 1;
        if ( f < 0 )
        {
            sign = -1;
        }
        f = Mathf.Abs(f);

        float result = 0;
        float spring = m_xSpring;
        if ( x == false )
        {
            spring = m_ySpring;
        }
        // A spring of 0 would keep repeat at 0 in Add1st mode, so f >= repeat would always hold
        // and the loop would never end.
        if ( spring <= 0 )
        {
            spring = 1;
        }

        if ( m_type == Type.Add1st )
        {
            float repeat = spring;
            while( f >= repeat )
            {
                result++;
                f -= repeat;
                repeat = repeat + spring;
            }
        }
        else if ( m_type == Type.Mul1st )
        {
            float repeat = spring;
            while ( f >= repeat )
            {
                result++;
                f -= repeat;
                repeat = repeat * (1 + m_increment);
            }
        }
        
        // The cap limits the offset on each axis to at most m_xLength or m_yLength units from
        // m_pos, 15 by default.
        if ( x )
        {
            result = result > m_xLength ? m_xLength : result;
        }
        else
        {
            result = result > m_yLength ? m_yLength : result;
        }
        return result * sign;
    }

    /// <summary>
    /// Empty here, so the End_ phase does nothing unless a subclass overrides it; Restore_ is the
    /// phase that returns to m_pos.
    /// </summary>
    protected virtual void TouchEnd(Vector3 world)
    {
    }

    public virtual void Restore(float t = 0.2f)
    {
        DG.Tweening.DOTween.Kill(transform);
        // A duration of 0 or less snaps back instead of tweening.
        if ( t > 0 )
        {
            transform.DOLocalMove(m_pos, t).SetEase(DG.Tweening.Ease.InSine);
        }
        else
        {
            transform.localPosition = m_pos;
        }
    }
    #endregion
}
