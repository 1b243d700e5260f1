/*
 * Plays a legacy Animation clip in bursts: AnimationControl01 picks a loop count, replays the clip
 * that many times, then waits an interval and starts a new burst, while AnimationControl02 only
 * adds a delayed first play. The clip-end event set up by the base class calls
 * SuperOnOncePlayFinish, which counts the pass, rewinds the clip, and either replays it or
 * schedules PlayAnimation through Invoke. StopAnimation cancels that pending Invoke before
 * stopping.
 */
using UnityEngine;


//动画播放控制类
public class AnimationControl01 : AnimationControlBase
{
	[Header ("每次播放动画之间的间隔")]
	public Vector2  m_playInterval = new Vector2(3f,5f);
	[Header ("是否随机播放动画的间隔")]
	public bool		m_randomPlayInterval = true;

	[Header ("每次播放动画的次数")]
	public Vector2  m_playLoops = new Vector2(1f,2f);
	[Header ("是否随机每次播放的次数")]
	public bool		m_randomPlayLoops = true;
	protected int   m_loopsCounts = 0;
	protected int   m_currentLoopsCounts = 0;

	[Header ("第一次播放是否随机时间延迟播放 ture = 随机 false立即")]
	public bool 	m_firstRandomTimePlay = true;
	[Header ("第一次随机播放的时间间隔")]
	public Vector2 	m_fristRandomPlayInterval = new Vector2 (0.2f, 1f);

	//继承
	protected override void  SuperStart()
	{
		if (m_activePlay)
		{
			if (m_firstRandomTimePlay)
			{
				CancelInvoke();
				float playInterval = GetRandomFloatNumber(m_fristRandomPlayInterval);
				// Invoke finds PlayAnimation by its name, so renaming that method stops the
				// delayed start.
				Invoke("PlayAnimation",playInterval);
			}else
			{
				// Without the delay StartAnimation runs directly and m_loopsCounts stays 0, so the
				// first clip end already counts as a finished burst and schedules PlayAnimation.
				StartAnimation();
			}
		}
	}
	public virtual float GetPlayInterval(){
		float playInterval = 0f;
		if (m_randomPlayInterval)
		{
			playInterval = GetRandomFloatNumber(m_playInterval);
		}else
		{
			playInterval = Mathf.Abs(m_playInterval.x);
		}
		return playInterval;
	}
	//开始播放动画
	public virtual void PlayAnimation()
	{
		if (m_randomPlayLoops)
		{
			m_loopsCounts = GetRandomIntNumber(m_playLoops);
		}else
		{
			m_loopsCounts = (int)Mathf.Abs(m_playLoops.x);
		}
		m_currentLoopsCounts = 0;
		StartAnimation();
	}
	
	protected override bool  SuperOnOncePlayFinish()
	{
		m_currentLoopsCounts += 1;
		// ResetInit rewinds the clip to frame 0 and disables its state, so between bursts the
		// object holds the first pose; with a loop count of 2 the clip plays twice before the
		// Invoke.
		ResetInit();
		if (m_currentLoopsCounts >= m_loopsCounts)
		{
			Invoke("PlayAnimation",GetPlayInterval());
		}else
		{
			StartAnimation();
		}
		return base.SuperOnOncePlayFinish();
	}

	public override void StopAnimation(string name = "")
	{
		CancelInvoke();
		base.StopAnimation(name);
	}
}


//动画播放控制类
public class AnimationControl02 : AnimationControlBase
{
	protected int 	m_loopsCounts 		 = 0;
	protected int   m_currentLoopsCounts = 0;

	[Header ("第一次播放是否随机时间延迟播放 ture = 随机 false立即")]
	public bool 	m_firstRandomTimePlay = true;
	[Header ("第一次随机播放的时间间隔")]
	public Vector2 	m_fristRandomPlayInterval = new Vector2 (0.2f, 1f);

	//继承
	protected override void  SuperStart()
	{
		if (m_activePlay)
		{
			if (m_firstRandomTimePlay)
			{
				CancelInvoke();
				float playInterval = GetRandomFloatNumber(m_fristRandomPlayInterval);
				Invoke("PlayAnimation",playInterval);
			}else
			{
				StartAnimation();
			}
		}
	}
	//开始播放动画
	public virtual void PlayAnimation()
	{
		StartAnimation();
	}
}
