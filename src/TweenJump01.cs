/*
 * Jumps the object to a target position in world or local space, chosen by m_useWorld, and raises
 * OnAllPlayFinish when the jump completes.
 */
using UnityEngine;
using DG.Tweening;

public class TweenJump01 : TweenEffectBase
{
    [Header("结束点的位置")]
    public Vector3 m_endValue;

    [Header("结束的定点的gameObject")]
    public GameObject m_endGameObject;

    [Header("是否使用世界坐标")]
    public bool m_useWorld;

    [Header("力量")]
    public float m_jumpPower = 250.0f;

    [Header("跳跃的次数")]
    public int m_numJumps = 1;

    [Header("时间")]
    public float m_duration = 1.25f;

    [Header("snapping")]
    public bool m_snapping = true;

    [Header("Ease")]
    public Ease m_ease = Ease.InOutSine;

    protected override void SuperAwake()
    {
        base.SuperAwake();
    }

    protected override void SuperStart()
    {
        base.SuperStart();
    }

    public override void PlayTween()
    {
        // When set, the target object's position overwrites m_endValue on every play, and it is
        // read in the same space the jump will use.
        if (m_endGameObject)
        {
            if (m_useWorld)
            {
                m_endValue = m_endGameObject.transform.position;
            }
            else
            {
                m_endValue = m_endGameObject.transform.localPosition;
            }
        }

        if (m_useWorld)
        {
            // The GameObject id lets the base StopAllTween cancel the jump; a jump killed that way
            // does not run OnComplete, so no finish event is raised.
            transform.DOJump(m_endValue, m_jumpPower, m_numJumps, m_duration, m_snapping).SetEase(m_ease)
            .OnComplete(() => 
            {
                SuperOnAllPlayFinish();
            }).SetId(gameObject);
        }
        else
        {
            transform.DOLocalJump(m_endValue, m_jumpPower, m_numJumps, m_duration, m_snapping).SetEase(m_ease)
            .OnComplete(() =>
            {
                SuperOnAllPlayFinish();
            }).SetId(gameObject);
        }
        
    }
}
