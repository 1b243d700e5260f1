/*
 * Moves the object around a fixed local centre, captured in Awake, on a circle or ellipse while
 * m_updateOpen is set. Each FixedUpdate advances an angle and writes the centre plus the offset to
 * localPosition. Stop halts the motion, zeroes the angle and can snap the object back to the
 * centre.
 */
using UnityEngine;

public class CircleTween01 : MonoBehaviour {

	[Header("是否开启圆周运动")]
	public bool m_updateOpen = true;

	[Header("true圆周运动 false椭圆运动")]
	public bool m_isCircle = true;

	[Header("圆周运动的半径")]
    public float m_radius = 10f;


	[Header("圆弧运动的长宽比(椭圆)")]
    public float m_width = 10f;
    public float m_height = 10f;

    protected float m_angle=0f;

    [Header("逆时针旋转")]
    public bool m_antiClockwise = false;

    [Header("运动速度")]
    public float m_speedScale = 10f;

    protected Vector3 m_oldPosition = Vector3.zero;

	void Awake ()
	{
        SuperAwake();
    }

	protected virtual void SuperAwake()
	{
        // The centre of the motion; Stop(true) puts the object back here.
        m_oldPosition = transform.localPosition;	
	}

    void Start()
    {
        SuperStart();
    }

    protected virtual void SuperStart()
    {
    }

	public void StartUpdate()
	{
		this.m_updateOpen = true;
	}

	public void Stop(bool resetOldPosition = false)
	{
		this.m_updateOpen = false;
		if(resetOldPosition)
			transform.localPosition = m_oldPosition;

	    m_angle = 0;
	}

    void FixedUpdate ()
    {
        if(!m_updateOpen)
            return;

        // Inside FixedUpdate, Time.deltaTime is the fixed step, so with 0.02 s and speed 10 the
        // angle grows 0.002 radians per step.
        m_angle += Time.deltaTime * m_speedScale / 100;
        // The angle goes back to 0 once it reaches this threshold, which keeps it bounded.
        if(m_angle >= 6.283175384194358)
            m_angle = 0;
        
        float x =0f;
        float y =0f;

		if(m_isCircle)
		{
		        x = m_radius * Mathf.Cos(m_angle);
		        y = m_radius * Mathf.Sin(m_angle);
		}
		else
		{
				x = m_width * Mathf.Cos(m_angle);
		        y = m_height * Mathf.Sin(m_angle);
		}
        // In the default clockwise mode the x offset is mirrored, so at angle 0 with radius 10 the
        // offset is (-10, 0, 0).
        if(!m_antiClockwise)
            x = -x;
        

        transform.localPosition = m_oldPosition +new Vector3(x,y,0);
    }


}
