/*
 * Wraps the legacy Animation component on the same GameObject: Awake gathers every clip name and
 * attaches a clip-end event, Start plays when m_activePlay is set, and each clip end reaches
 * SuperOnOncePlayFinish, which raises OnOncePlayFinish. Awake, Start and Update only forward to
 * virtual Super* hooks that subclasses override. StartAnimation and ResetInit fall back to the
 * first entry of m_animationNameArray when no name, or an unknown one, is given.
 */
using UnityEngine;
using System.Collections.Generic;



//动画播放控制类
public class AnimationControlBase : MonoBehaviour
{
	protected Animation		  m_animation;

	[Header("默认Active以后就播放动画")]
	public bool 			  m_activePlay = false;
	[Header("控制器")]
	public List<string>		  m_animationNameArray = new List<string>();
	[Header("动画播放的速度")]
	public float 			  m_playSpeed = 1.0f;

	public delegate bool EventPlayFinish(AnimationControlBase sender);
	public event EventPlayFinish    OnOncePlayFinish;
	public event EventPlayFinish    OnAllPlayFinish;
	
	void Awake ()
	{
		SuperAwake();
	}
	protected virtual void SuperAwake()
	{
		if (!m_animation)
		{
			m_animation = gameObject.GetComponent<Animation>();
		}
		if (m_animation)
		{
			// Names are appended after any set in the inspector, so element 0, the fallback clip,
			// is the first inspector entry when there is one.
			foreach(AnimationState aniState in m_animation)
			{
				//收集所有动画片段名称
				m_animationNameArray.Add(aniState.name);

				//设置完成回调
				AnimationEvent fun = new AnimationEvent();
				// Fires at the clip's last frame and calls SuperOnOncePlayFinish by name. AddEvent
				// changes the shared clip, so the event is added only if no earlier Awake added it.
				fun.functionName = "SuperOnOncePlayFinish";
				fun.time = aniState.clip.length;
				fun.stringParameter = aniState.clip.name;
				if (!System.Array.Exists(aniState.clip.events, e => e.functionName == fun.functionName && e.time == fun.time))
					aniState.clip.AddEvent(fun);
			}
		}
	}

	void Start ()
	{
		SuperStart();
	}
	protected virtual void SuperStart()
	{
		if (m_activePlay)
		{
			StartAnimation();
		}
	}
	
	void Update ()
	{
		SuperUpdate();
	}
	protected virtual void SuperUpdate()
	{
	}

	public virtual bool StartAnimation(string clipName = "")
	{
		// Fails when there is no Animation component, or when no name is given and there is no
		// fallback clip, or when the fallback names no clip.
		if(!m_animation || ((string.Empty == clipName) && (0 >= m_animationNameArray.Count)))
		{
			return false;
		}

		AnimationState aniState = null;
		string playName = string.Empty;
		if (string.Empty != clipName)
		{
			playName = clipName;
			// The Animation indexer gives null for an unknown name, which the next check turns
			// into the fallback clip.
			aniState = m_animation[playName];
		}
		
		//没有找到动画片段
		if (!aniState)
		{
			playName = m_animationNameArray[0];
			aniState = m_animation[playName];
		}

		if (!aniState)
		{
			return false;
		}

		m_animation.Play(playName);
		aniState.enabled = true;
		return true;
	}
	public virtual void StopAnimation(string name = "")
	{
		if (!m_animation)
		{
			return;
		}
		if (string.Empty == name)
		{
			m_animation.Stop();
		}else
		{
			m_animation.Stop(name);
		}
	}

	//重新初始化
	public virtual void ResetInit(string clipName = "", bool enableState = false)
	{
		if(!m_animation || ((string.Empty == clipName) && (0 >= m_animationNameArray.Count)))
		{
			return;
		}
		AnimationState aniState = null;
		string playName = string.Empty;
		if (string.Empty != clipName)
		{
			playName = clipName;
			aniState = m_animation[playName];
		}
		
		//没有找到动画片段
		if (!aniState)
		{
			playName = m_animationNameArray[0];
			aniState = m_animation[playName];
		}

		if (!aniState)
		{
			return;
		}

		m_animation.Play(playName);
		aniState.time = 0;
		// Sample applies the rewound pose at once; enableState false, the default, then leaves the
		// clip frozen on its first frame instead of playing on.
		m_animation.Sample();
		aniState.enabled = enableState;
	}

	protected virtual bool SuperOnOncePlayFinish()
	{
		if (null != OnOncePlayFinish)
		{
			// With several subscribers the delegate call returns the last handler's result.
			return OnOncePlayFinish(this);
		}
		return false;
	}
	protected virtual bool SuperOnAllPlayFinish()
	{
		if (null != OnAllPlayFinish)
		{
			return OnAllPlayFinish(this);
		}
		return false;
	}
	protected virtual void SuperAnimationPlayFinish(string clipName)
	{
		
	}

	public float GetRandomFloatNumber(Vector2 range)
	{
		float min = Mathf.Abs(range.x);
		float max = Mathf.Abs(range.y);
		
		if (min >= max)
		{
			// The absolute values are ordered so either element may be the lower bound: (5,3) and
			// (3,5) both give 3 + 2 * GameUtils.Random0_1().
			return max + (min-max)*GameUtils.Random0_1();
		} else
		{
			return min + (max-min)*GameUtils.Random0_1();
		}
	}

	public int GetRandomIntNumber(Vector2 range)
	{
		int min = (int)Mathf.Abs(range.x);
		int max = (int)Mathf.Abs(range.y);
		
		if (min >= max)
		{
			// One is added to the span before it goes to WJUtils.RandomInt: (1,2) gives 1 +
			// WJUtils.RandomInt(2).
			return max + WJUtils.RandomInt(min+1-max);
		} else
		{
			return min + WJUtils.RandomInt(max+1-min);
		}
	}
}
