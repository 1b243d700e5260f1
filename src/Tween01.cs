/*
 * Gives a GameObject a looping jitter. Awake records the local position and Euler angles, then
 * shifts X, Y and the Z rotation to one end of their configured ranges. Start then builds one
 * DOTween sequence for each enabled axis, and each sequence swings back and forth between the two
 * ends. GetStartOffset chooses the end and records the choice in m_ZOffset, which the rotation
 * sequence reads to pick its direction. Every sequence uses the GameObject as its id, so
 * StopAllTween can kill them all in one call and can also restore the recorded values.
 */
using UnityEngine;
using DG.Tweening;

public class Tween01 : MonoBehaviour
{
    /// <summary>
    /// Extra pause in seconds added after each back-and-forth pass of the X sequence, but only when
    /// it is greater than zero; the Y and Z interval fields work the same way.
    /// </summary>
    [Header("每循环一次中间的间隔")]
    public float m_XInterval;

    [Header("每循环一次中间的间隔")]
    public float m_YInterval;
    [Header("每循环一次中间的间隔")]
    public float m_ZInterval;

    [Header("主要用于Go在一定范围内规则的抖动")]
    [Header("是否开启移动X--------------->")]
    public bool m_XMoveOpen = true;

    [Header("移动X的范围")]
    public Vector2 m_XRange = new Vector2(1.5f, 0);

    [Header("移动X的时间")]
    public float m_XTime = 0.1f;

    [Header("移动X的Ease")]
    public Ease m_XEase = Ease.InOutSine;

    [Header("启动设置位置偏向range的(x, y) 或者随机偏向")]
    public StartOffset m_XstartOffset = StartOffset.X;

    /// <summary>
    /// Passed to SetLoops; -1 makes DOTween loop the sequence forever.
    /// </summary>
    [Header("循环次数-1无限循环")]
    public int m_XLoopTime = -1;

    [Header("循环的类型")]
    public LoopType m_XLoopType = LoopType.Yoyo;



    [Header("是否开启移动Y--------------->")]
    public bool m_YMoveOpen = true;

    [Header("移动Y的范围")]
    public Vector2 m_YRange = new Vector2(0.5f, 0);

    [Header("移动X的时间")]
    public float m_YTime = 0.1f;

    [Header("移动X的Ease")]
    public Ease m_YEase = Ease.InOutSine;

    [Header("启动设置位置偏向range的(x, y) 或者随机偏向")]
    public StartOffset m_YstartOffset = StartOffset.X;

    [Header("循环次数-1无限循环")]
    public int m_YLoopTime = -1;

    [Header("循环的类型")]
    public LoopType m_YLoopType = LoopType.Yoyo;

    [Header("是否开启旋转Z--------------->")]
    public bool m_ZRotationOpen = true;

    [Header("旋转Z的范围")]
    public Vector2 m_ZRange = new Vector2(0.5f, 0);

    [Header("旋转Z的时间")]
    public float m_ZTime = 0.1f;

    [Header("旋转Z的Ease")]
    public Ease m_ZEase = Ease.InOutSine;

    [Header("启动设置位置偏向range的(x, y) 或者随机偏向")]
    public StartOffset m_ZstartOffset = StartOffset.X;

    [Header("循环次数-1无限循环")]
    public int m_ZLoopTime = -1;

    [Header("RotationModel")]
    public RotateMode m_ZRotationModel = RotateMode.LocalAxisAdd;

    [Header("循环的类型")]
    public LoopType m_ZLoopType = LoopType.Yoyo;

    /// <summary>
    /// Local position and Euler angles captured in SuperAwake before any offset is applied; all
    /// range ends are measured from these.
    /// </summary>
    protected Vector3 m_OldPostion = Vector3.zero;
    protected Vector3 m_OldEulerAngles = Vector3.zero;
    /// <summary>
    /// Which end the rotation starts at, written by GetStartOffset and read by StartTween to order
    /// the two rotation steps.
    /// </summary>
    protected StartOffset m_ZOffset = StartOffset.X;

    public enum StartOffset
    {
        None = 0,
        X,
        Y,
        Rand
    }

    private void Awake()
    {
        SuperAwake();
    }

    protected virtual void SuperAwake()
    {
        // Recorded before the offsets are applied, so StartTween and StopAllTween work from the
        // untouched pose.
        m_OldPostion = transform.localPosition;
        m_OldEulerAngles = transform.localEulerAngles;

        Vector3 position = m_OldPostion;
        // x
        if (m_XMoveOpen)
        {
            position.x = GetStartOffset(position.x, m_XRange.x, m_XRange.y, m_XstartOffset);
        }
        // y
        if (m_YMoveOpen)
        {
            position.y = GetStartOffset(position.y, m_YRange.x, m_YRange.y, m_YstartOffset);
        }
        transform.localPosition = position;

        // eulerAngles
        if (m_ZRotationOpen)
        {
            Vector3 eulerAngles = m_OldEulerAngles;
            // Called last and with isZ set, so m_ZOffset holds the rotation's choice when rotation
            // is enabled; with rotation off, it keeps whatever the earlier calls left.
            eulerAngles.z = GetStartOffset(eulerAngles.z, m_ZRange.x, m_ZRange.y, m_ZstartOffset, true);
            transform.localEulerAngles = eulerAngles;
        }
    }

    void Start()
    {
        SuperStart();
    }

    protected virtual void SuperStart()
    {
        StartTween();
    }
    

    public void StartTween()
    {
        // x
        if (m_XMoveOpen)
        {
            // float
            float start = m_OldPostion.x + m_XRange.x;
            float final = m_OldPostion.x + m_XRange.y;
            float fromValue = transform.localPosition.x;

            Sequence moveX = DOTween.Sequence();

            // startOffset
            if (Mathf.Abs(start - fromValue) <= float.Epsilon)
            {
                // The object already sits at the start end (for example, offset X with range (1.5,
                // 0) puts it at old.x + 1.5), so it moves to the final end first and then returns.
                moveX.Append(transform.DOLocalMoveX(final, m_XTime).SetEase(m_XEase));
                moveX.Append(transform.DOLocalMoveX(start, m_XTime).SetEase(m_XEase));
            }
            else
            {
                // Otherwise it moves to the start end first; for example, offset Y leaves it at
                // old.x with range (1.5, 0), so it goes to old.x + 1.5 and then back to old.x.
                moveX.Append(transform.DOLocalMoveX(start, m_XTime).SetEase(m_XEase));
                moveX.Append(transform.DOLocalMoveX(final, m_XTime).SetEase(m_XEase));
            }

            if (m_XInterval > 0)
            {
                moveX.AppendInterval(m_XInterval);
            }
            moveX.SetLoops(m_XLoopTime, m_XLoopType);
            // The id lets DOTween.Kill(gameObject) in StopAllTween find this sequence.
            moveX.SetId(gameObject);
        }

        // y
        if (m_YMoveOpen)
        {
            // float
            float start = m_OldPostion.y + m_YRange.x;
            float final = m_OldPostion.y + m_YRange.y;
            float fromValue = transform.localPosition.y;

            Sequence moveY = DOTween.Sequence();

            // startOffset
            if (Mathf.Abs(start - fromValue) <= float.Epsilon)
            {
                moveY.Append(transform.DOLocalMoveY(final, m_YTime).SetEase(m_YEase));
                moveY.Append(transform.DOLocalMoveY(start, m_YTime).SetEase(m_YEase));
            }
            else
            {
                moveY.Append(transform.DOLocalMoveY(start, m_YTime).SetEase(m_YEase));
                moveY.Append(transform.DOLocalMoveY(final, m_YTime).SetEase(m_YEase));
            }

            if (m_YInterval > 0)
            {
                moveY.AppendInterval(m_YInterval);
            }
            moveY.SetLoops(m_YLoopTime, m_YLoopType);
            moveY.SetId(gameObject);
        }

        // z
        if (m_ZRotationOpen)
        {
            // vector3
            Vector3 start = m_OldEulerAngles + new Vector3(0, 0, m_ZRange.x);
            // Rotation uses relative amounts, not target angles: with range (0.5, 0), final -
            // start is (0, 0, -0.5) and start - final is (0, 0, 0.5).
            Vector3 final = m_OldEulerAngles + new Vector3(0, 0, m_ZRange.y);
            Vector3 fromValue = transform.localEulerAngles;

            Sequence rotationZ = DOTween.Sequence();

            // startOffset
            if (m_ZOffset == StartOffset.X || m_ZOffset == StartOffset.None)
            {
                // Starting at the x end (or with None), it first rotates by final - start (-0.5 in
                // the example) and then by start - final. Blendable tweens combine with other
                // blendable tweens on the same transform.
                rotationZ.Append(transform.DOBlendableLocalRotateBy(final - start, m_ZTime, m_ZRotationModel).SetEase(m_ZEase));
                rotationZ.Append(transform.DOBlendableLocalRotateBy(start - final, m_ZTime, m_ZRotationModel).SetEase(m_ZEase));
            }
            else
            {
                // Starting at the y end reverses the order, so it rotates +0.5 first and then -0.5
                // in the example.
                rotationZ.Append(transform.DOBlendableLocalRotateBy(start - final, m_ZTime, m_ZRotationModel).SetEase(m_ZEase));
                rotationZ.Append(transform.DOBlendableLocalRotateBy(final - start, m_ZTime, m_ZRotationModel).SetEase(m_ZEase));
            }

            if (m_ZInterval > 0)
            {
                rotationZ.AppendInterval(m_ZInterval);
            }
            rotationZ.SetLoops(m_ZLoopTime, m_ZLoopType);
            rotationZ.SetId(gameObject);
        }
    }

    public void StopAllTween(bool resetX = false, bool resetY = false, bool resetZ = false)
    {
        // Kills all three sequences at once through their shared GameObject id; the flags then
        // optionally snap each axis back to the pose recorded in SuperAwake.
        DOTween.Kill(this.gameObject);

        Vector3 position = transform.localPosition;
        if (resetX)
        {
            position.x = m_OldPostion.x;
        }

        if (resetY)
        {
            position.y = m_OldPostion.y;
        }

        transform.localPosition = position;

        if (resetZ)
        {
            transform.localEulerAngles = m_OldEulerAngles;
        }
    }

    /// <summary>
    /// Returns number shifted by x, by y or not at all, according to offset. Rand picks x when
    /// GameUtils.Random0_1() returns at most 0.5, and y otherwise. The fixed cases always write
    /// m_ZOffset, while Rand writes it only when isZ is set.
    /// </summary>
    public float GetStartOffset(float number, float x, float y, StartOffset offset, bool isZ = false)
    {
        if (offset == StartOffset.None)
        {
            m_ZOffset = StartOffset.None;
            return number;
        }

        if (offset == StartOffset.X)
        {
            m_ZOffset = StartOffset.X;
            return number + x;
        }

        if (offset == StartOffset.Y)
        {
            m_ZOffset = StartOffset.Y;
            return number + y;
        }

        if (GameUtils.Random0_1() <= 0.5f)
        {
            if (isZ)
            {
                m_ZOffset = StartOffset.X;
            }

            return number + x;
        }

        if (isZ)
        {
            m_ZOffset = StartOffset.Y;
        }
        return number + y;
    }
}
