/*
 * Makes this object copy another object's local movement, scaled and optionally clamped per axis.
 * ReloadPostion, called from Awake, records both objects' starting local positions. Each Update
 * adds, on every axis with a non-zero scale, the followed object's displacement since that record
 * times m_followScale to this object's own start, clamping the result when that axis's limit flag
 * is set.
 */
using UnityEngine;

public class FollowMoving01 : MonoBehaviour
{
    /// <summary>
    /// 跟随移动的物体
    /// </summary>
    [Header("跟随移动的目标")]
    public GameObject m_followObject;
    #region 最大移动位置
    /// <summary>
    /// 这组数据是一个限制移动的范围
    /// 比如屏幕我只能移动10厘米
    /// 设置这组数据之后物体就不能移动超过这个这个位置
    /// </summary>
    [Header("是否使用x方向移动的最大最小位置,当前物体超过了这个位置就不再移动")]
    /// <summary>
    /// x方向的移动位置是否开启
    /// </summary>
    public bool m_maxX = false;
    [Header("是否使用y方向移动的最大最小位置,当前物体超过了这个位置就不再移动")]
    /// <summary>
    /// y方向最大可以移动的位置是否开启
    /// </summary>
    public bool m_maxY = false;
    [Header("是否使用z方向移动的最大最小位置,当前物体超过了这个位置就不再移动")]
    /// <summary>
    /// z方向最大可以移动的位置是否开启
    /// </summary>
    public bool m_maxZ = false;
    #endregion

    /// <summary>
    /// 这一组位置决定了物体跟随另外的物体移动
    /// 0.5倍表示物体移动一半的距离
    /// -1表示物体相反
    /// </summary>
    [Header("跟随移动的比列 x y z, 0表示不更随移动")]
    [Header("小余0表示反向移动, 比如只更随x移动,速度是0.75倍")]
    [Header("就填0.75, 0, 0")]
    public Vector3 m_followScale = Vector3.one;
    /// <summary>
    /// x方向物体移动的最大和最小位置
    /// </summary>
    [Header("x方向移动的最大最小的位置x表示最小位置,y表示最大位置")]
    public Vector2 m_maxPositionX = Vector2.zero;
    [Header("y方向移动的最大最小的位置x表示最小位置,y表示最大位置")]
    /// <summary>
    /// y方向物体移动的最大和最小位置
    /// </summary>
    public Vector2 m_maxPositionY = Vector2.zero;
    [Header("z方向移动的最大最小的位置y表示最小位置,y表示最大位置")]
    /// <summary>
    /// z方向物体移动的最大和最小位置
    /// </summary>
    public Vector2 m_maxPositionZ = Vector2.zero;

    #region 程序
    /// <summary>
    /// 开始的时候位置
    /// </summary>
    protected Vector3 m_startPosition = Vector3.zero;
    /// <summary>
    /// 跟随物体开始的位置
    /// </summary>
    protected Vector3 m_followObjectStartPosition = Vector3.zero;
    #endregion

    void Awake()
    {
        SuperAwake();
    }
    protected virtual void SuperAwake()
    {
        ReloadPostion();
    }
    void Start()
    {
        SuperStart();
    }
    protected virtual void SuperStart()
    {
        
    }

    /// <summary>
    /// Call this again after either object is repositioned by other code; otherwise displacement
    /// keeps being measured from the positions recorded in Awake.
    /// </summary>
    public void ReloadPostion()
    {
        if(m_followObject)
        {
            m_followObjectStartPosition = m_followObject.transform.localPosition;
        }
        m_startPosition = transform.localPosition;
    }
    void Update()
    {
        SuperUpdate();
    }
    protected virtual void SuperUpdate()
    {
        if(!m_followObject)
        {
            return;
        }
        Vector3 followLocal = m_followObject.transform.localPosition;
        Vector3 transformStart = m_startPosition;
        // An axis with scale 0 keeps its recorded start value, so this object cannot drift on that
        // axis.
        if (m_followScale.x != 0)
        {
            transformStart.x = GetOnePosition(transformStart.x, m_followObjectStartPosition.x, followLocal.x, m_followScale.x, m_maxX, m_maxPositionX);
        }
        if(m_followScale.y != 0)
        {
            transformStart.y = GetOnePosition(transformStart.y, m_followObjectStartPosition.y, followLocal.y, m_followScale.y, m_maxY, m_maxPositionY);
        }
        if (m_followScale.z != 0)
		{
			transformStart.z = GetOnePosition(transformStart.z, m_followObjectStartPosition.z, followLocal.z, m_followScale.z, m_maxZ, m_maxPositionZ);
		}
		transform.localPosition = transformStart;
    }

    /// <summary>
    /// Returns start plus the scaled displacement, clamped if max is set. For example, start 10,
    /// followStart 0, followCur 4 and scale 0.75 give 13; a range of (0, 12) clamps that to 12.
    /// </summary>
    public float GetOnePosition(float start, float followStart, float followCur, float scale, bool max, Vector2 maxPostion)
    {
        if(scale == 0)
        {
            return start;
        }
        float distance = followCur - followStart;
        distance *= scale;
        float result = start + distance;

        if (max)
        {
            float s = maxPostion.x;
            float l = maxPostion.y;
            // Swapping the bounds means the Vector2 order does not matter, so (12, 0) acts like
            // (0, 12).
            if (s>l)
            {
                s = maxPostion.y;
                l = maxPostion.x;
            }
            
            if (result < s)
            {
                result = s;
            }
            if (result > l)
            {
                result = l;
            }
        }

        return result;
    }
}
