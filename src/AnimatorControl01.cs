using UnityEngine;


//动画播放控制类
public class AnimatorControl01 : AnimatorControlBase
{

	[Header ("只针包含单state动画播放控制")]
	[Header ("动画循环的次数")]
	public int		m_loopTime = 1;
	protected int   m_curTime = 0;

	//继承
	protected override void SuperAwake()
	{
		base.SuperAwake();
	}
	protected override void SuperStart()
	{
		base.SuperStart();
	}
	protected override void SuperUpdate()
	{
		base.SuperUpdate();
		if(!m_animator)
		{
			return;
		}
		// normalizedTime of 1 or more means the current state on layer 0 has finished at least one
		// pass.
		if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			//循环完成一次
			m_curTime += 1;
			//播放完成回调
			bool result = SuperOnOncePlayFinish();
			// A handler that returns true takes over: the state is rewound, so the finished pass is
			// not seen again next frame, and the animator stops without the all-finish check.
			if (result)
			{
				//如果有其他处理
				m_animator.Play(m_stateName,0,0);
				StopAnimator();
			}else
			{
				if(m_curTime >= m_loopTime)
				{
					//播放完毕回调
					SuperOnAllPlayFinish();
					//重置动画
					ResetInit();
					//停止播放动画
					StopAnimator();
				}else
				{
					// Restarts the state from time 0, which resets normalizedTime so each loop is
					// counted once.
					m_animator.Play(m_stateName,0,0);
				}
			}
		}
	}
}
