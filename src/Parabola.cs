/*
 * Run collects the points and Play turns them into a sampled curve, then sets up what drives
 * progress: with mUseTween a DOTween sequence with one tween per segment, otherwise the timer in
 * Update. Both feed SetProgress, which maps progress in segments to a position between two
 * samples. Finish places the object at the end, raises OnPlayFinish and, if asked, destroys the
 * object. Each new Play kills the previous sequence by its id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 抛物线运动: 沿控制点（或控制物体）生成的平滑曲线，在 mTotalTime 内移动本物体（世界坐标）。
/// 相邻控制点之间为一段，每段用时相同；mUseTween 时每段用 mEaseArray 中对应的缓动，否则匀速。
/// </summary>
public class Parabola : MonoBehaviour
{
    public delegate void EventPlayFinish(Parabola sender);
    public event EventPlayFinish OnPlayFinish;

    [Header("控制点(世界坐标), 控制物体为空时使用")]
    public List<Vector3> mContolPointArray = new List<Vector3>();
    [Header("控制物体, 不为空时使用它们的位置")]
    public List<GameObject> mControlGameObjectArray = new List<GameObject>();
    [Header("用DOTween按缓动移动, 否则匀速")]
    public bool mUseTween = true;
    [Header("每段的缓动, 不足时用最后一个, 为空时Linear")]
    public List<Ease> mEaseArray = new List<Ease>();
    public float mTotalTime = 1f;
    [Header("每段的采样数")]
    public int mSmoothAmountScale = 20;
    [Header("结束后销毁物体")]
    public bool mAutoDestroy = false;
    public bool mEnableRotation = false;
    [Header("旋转速度(度/秒, 绕Z轴)")]
    public float mRotationSpeed = 360f;
    public GameObject mRotationGo;

    /// <summary>
    /// 按行进方向采样的路径
    /// </summary>
    private List<Vector3> m_path;
    private int m_segmentCount;
    /// <summary>
    /// Captured at Play, so changing mSmoothAmountScale mid-run cannot misalign SetProgress with
    /// the sampled path.
    /// </summary>
    private int m_samplesPerSegment;
    /// <summary>
    /// 0 到 m_segmentCount: 已走过的段数（含缓动）
    /// </summary>
    private float m_progress;
    private float m_elapsed;
    private bool m_isRunning;
    private bool m_isTweening;

    /// <summary>
    /// 沿当前控制物体（或控制点）运动; isReverse 时从最后一个点走到第一个
    /// </summary>
    public void Run(bool isReverse = false)
    {
        // Control objects win over points; their positions are read now, so later moves are not
        // followed. The copy keeps Reverse from reordering mContolPointArray.
        List<Vector3> points = mControlGameObjectArray.Count > 0
            ? mControlGameObjectArray.ConvertAll(go => go.transform.position)
            : new List<Vector3>(mContolPointArray);
        Play(points, isReverse);
    }

    public void Run(List<Vector3> controlPointVecList, List<Ease> easeArr, float totalTime, int smoothAmountScale = 20, bool isReverse = false)
    {
        mContolPointArray = controlPointVecList;
        mEaseArray = easeArr;
        mTotalTime = totalTime;
        mSmoothAmountScale = smoothAmountScale;
        // A copy is played so reversing does not reorder the caller's list, which is now
        // mContolPointArray.
        Play(new List<Vector3>(controlPointVecList), isReverse);
    }

    public void EnableRotation(bool enable)
    {
        mEnableRotation = enable;
    }

    public void EnableRotation(bool enable, float speed)
    {
        mEnableRotation = enable;
        mRotationSpeed = speed;
    }

    /// <summary>
    /// 当前位置到路径终点的向量; 未运行过时为零
    /// </summary>
    public Vector3 GetDistanceTo2Last()
    {
        if (m_path == null || m_path.Count == 0)
        {
            return Vector3.zero;
        }
        return m_path[m_path.Count - 1] - transform.position;
    }

    /// <summary>
    /// 已走过路径的比例 0 到 1
    /// </summary>
    public float GetMovePercentage()
    {
        if (m_segmentCount == 0)
        {
            // Before any run this is 0; a run with fewer than two points counts as complete, 1.
            return m_path == null ? 0f : 1f;
        }
        return m_progress / m_segmentCount;
    }

    /// <summary>
    /// 经过所有点的平滑曲线（Catmull-Rom，两端重复端点），均匀采样 smoothAmount + 1 个点
    /// </summary>
    public static List<Vector3> DrawPathHelper(Vector3[] vecArray, int smoothAmount = 20)
    {
        int count = vecArray.Length;
        if (count < 2)
        {
            return new List<Vector3>(vecArray);
        }
        List<Vector3> path = new List<Vector3>();
        int segments = count - 1;
        // Example: 3 points and smoothAmount 40 give segments 2; i = 20 gives t = 1, seg 1, u 0,
        // exactly point 1; i = 40 gives t = 2, seg clamped to 1, u = 1, the last point.
        for (int i = 0; i <= smoothAmount; i++)
        {
            float t = (float)i / smoothAmount * segments;
            int seg = Math.Min((int)t, segments - 1);
            float u = t - seg;
            // At the ends the neighbour index is clamped, so the first and last points stand in
            // for the missing ones.
            Vector3 p0 = vecArray[Math.Max(seg - 1, 0)];
            Vector3 p1 = vecArray[seg];
            Vector3 p2 = vecArray[seg + 1];
            Vector3 p3 = vecArray[Math.Min(seg + 2, count - 1)];
            path.Add(CatmullRom(p0, p1, p2, p3, u));
        }
        return path;
    }

    private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float u)
    {
        float u2 = u * u;
        float u3 = u2 * u;
        // At u = 0 this gives p1 and at u = 1 p2, so the curve passes through every control point.
        return (p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * u2 + (p1 * 3f - p0 - p2 * 3f + p3) * u3) * 0.5f;
    }

    private void Play(List<Vector3> points, bool isReverse)
    {
        // Stops a sequence from an earlier run, found by its id this.
        DOTween.Kill(this);
        if (isReverse)
        {
            points.Reverse();
        }
        m_segmentCount = Math.Max(points.Count - 1, 0);
        m_samplesPerSegment = mSmoothAmountScale;
        // Each segment gets mSmoothAmountScale sample intervals; example: 3 points at scale 20
        // give 40 intervals and 41 samples.
        m_path = DrawPathHelper(points.ToArray(), m_segmentCount * m_samplesPerSegment);
        m_elapsed = 0f;
        m_isRunning = true;
        m_isTweening = false;
        if (m_path.Count == 0)
        {
            Debug.LogError("Parabola: no control point");
            m_isRunning = false;
            return;
        }
        SetProgress(0f);
        // One point or no time: the object jumps to the end and finishes within this call.
        if (m_segmentCount == 0 || mTotalTime <= 0f)
        {
            Finish();
            return;
        }
        if (mUseTween)
        {
            m_isTweening = true;
            // Equal time per segment; example: 1.2 s over 3 segments gives 0.4 s each.
            float segmentTime = mTotalTime / m_segmentCount;
            Sequence sequence = DOTween.Sequence();
            for (int i = 0; i < m_segmentCount; i++)
            {
                int segment = i;
                // Each segment tweens its own 0..1 fraction, so no start value is read from m_progress.
                sequence.Append(DOTween.To(() => 0f, x => SetProgress(segment + x), 1f, segmentTime).SetEase(GetEase(segment)));
            }
            // The id lets DOTween.Kill(this) stop the sequence on a new Play or on destroy.
            sequence.SetId(this);
            sequence.OnComplete(Finish);
        }
    }

    private Ease GetEase(int segment)
    {
        if (mEaseArray == null || mEaseArray.Count == 0)
        {
            return Ease.Linear;
        }
        // Segments beyond the list reuse its last ease.
        return mEaseArray[Math.Min(segment, mEaseArray.Count - 1)];
    }

    private void SetProgress(float progress)
    {
        m_progress = progress;
        if (m_path.Count == 1)
        {
            transform.position = m_path[0];
            return;
        }
        // Example: 2 segments at 20 samples and progress 2 give s = 40, i clamped to 39 and
        // fraction 1, the last sample; Vector3.Lerp clamps its fraction, so an ease that
        // overshoots stops at the sample ends.
        float s = progress * m_samplesPerSegment;
        int i = Math.Max(Math.Min((int)s, m_path.Count - 2), 0);
        transform.position = Vector3.Lerp(m_path[i], m_path[i + 1], s - i);
    }

    private void Finish()
    {
        m_isRunning = false;
        m_isTweening = false;
        // Snaps to the exact end, whatever the last frame or tween left.
        SetProgress(m_segmentCount);
        if (OnPlayFinish != null)
        {
            OnPlayFinish(this);
        }
        if (mAutoDestroy)
        {
            // Destroyed only after the event, so listeners still see the object.
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (!m_isRunning)
        {
            return;
        }
        if (mEnableRotation && mRotationGo != null)
        {
            // Spin happens only while running, at mRotationSpeed degrees per second about Z.
            mRotationGo.transform.localEulerAngles += new Vector3(0f, 0f, mRotationSpeed * Time.deltaTime);
        }
        // In tween mode the sequence moves the object; only uniform motion is timed here.
        if (!m_isTweening)
        {
            m_elapsed += Time.deltaTime;
            if (m_elapsed >= mTotalTime)
            {
                Finish();
            }
            else
            {
                // Example: 2 s total, 3 segments, 1 s elapsed give progress 1.5.
                SetProgress(m_elapsed / mTotalTime * m_segmentCount);
            }
        }
    }

    void OnDestroy()
    {
        // Stops the sequence so it no longer moves a destroyed transform.
        DOTween.Kill(this);
    }
}
