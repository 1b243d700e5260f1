/*
 * Makes a widget flicker in alpha at intervals. StartTween waits a fixed or random delay through
 * Invoke, and then PlayTween tweens the alpha of the UIWidget color toward m_TweenAlpha, using a
 * fixed or random duration and loop count. When that finishes, the alpha is restored either
 * instantly or by a second tween, and StartTween is called again. The cycle repeats until
 * StopAllTween kills the tweens by GameObject id and cancels the pending Invoke.
 */
using UnityEngine;
using DG.Tweening;

public class Tween02 : MonoBehaviour
{
    [Header("结束时的color")]
    public float m_TweenAlpha;

    [Header("是否随机Alpah变化的时间,不随机默认使用alphaChangeTime的x, 随机的话使用alphaChangeTime[x - y]区间的值")]
    public bool m_randomAlphaChangeTime;

    [Header("是否在Tween结束以后用Tween恢复默认alpha,此项为false的话color = color的方式")]
    public bool m_finishTweenToDefault;

    [Header("主要用于Go在一定的时间Alpha 0 - 1变化")]
    [Header("开始时的Color")]
    public float m_defaultAlpha = 1f;

    [Header("每次Alpha变化之间的间隔")]
    public Vector2 m_alphaChangeInterval = new Vector2(3, 8);

    [Header("是否随机Alpha变化的间隔时间,不随机默认使用alphaChangeInterval的x, 随机的话使用alphaChangeInterval[x - y]区间的值")]
    public bool m_randomAlphaChangeInterval = true;

    [Header("Alpha变化的时间")]
    public Vector2 m_alphaChangeTime = new Vector2(0.1f, 0.1f);

    [Header("每次Alpha变化的Loops,循环的次数")]
    public Vector2 m_alphaChangeLoops = new Vector2(1, 2);

    [Header("是否随机Alpha变化的Loops,不随机默认使用alphaChangeLoop的x, 随机的话使用alphaChangeLoops[x - y]区间的值")]
    public bool m_randomAlphaChangeLoops = true;

    [Header("LoopType")]
    public LoopType m_alphaChangeLoopsType = LoopType.Yoyo;
    
    [Header("启动自动开始")]
    public bool m_autoStart = true;

    protected float m_oldAlpha = 1f;

    // Use this for initialization
    private void Awake()
    {
        SuperAwake();
    }

    protected virtual void SuperAwake()
    {

    }

    void Start()
    {
        SuperStart();
    }

    protected virtual void SuperStart()
    {
        if (m_autoStart)
        {
            StartTween();
        }
    }

    public void StartTween()
    {
        float delayedTime = Mathf.Abs(m_alphaChangeInterval.x);
        if (m_randomAlphaChangeInterval)
        {
            delayedTime = GetRandomFloatNumber(m_alphaChangeInterval);
        }

        // Invoke finds PlayTween by its name as a string, so the method name and this string must
        // match.
        Invoke("PlayTween", delayedTime);
    }

    public void PlayTween()
    {
        float t = Mathf.Abs(m_alphaChangeTime.x);
        if (m_randomAlphaChangeTime)
        {
            t = GetRandomFloatNumber(m_alphaChangeTime);
        }

        int loop = (int)Mathf.Abs(m_alphaChangeLoops.x);
        if (m_randomAlphaChangeLoops)
        {
            loop = GetRandomIntNumber(m_alphaChangeLoops);
        }

        if (m_alphaChangeLoopsType == LoopType.Yoyo)
        {
            // Doubles the count for Yoyo so each requested loop is a full fade and return; for
            // example, 1 loop becomes 2 yoyo passes and ends back at the starting alpha.
            loop = loop * 2;
        }

        UIWidget uw = GetComponent<UIWidget>();
        // Without a UIWidget, no tween runs and StartTween is not called again, so the cycle ends
        // here.
        if (uw)
        {
            DOTween.ToAlpha(() => uw.color, x => uw.color = x, m_TweenAlpha, t).SetId(gameObject).SetLoops(loop, m_alphaChangeLoopsType).OnComplete(() =>
            {
                if (!m_finishTweenToDefault)
                {
                    // The instant restore also sets RGB to white, not only the alpha.
                    uw.color = new Color(1f, 1f, 1f, m_defaultAlpha);
                    StartTween();
                }
                else
                {
                    DOTween.ToAlpha(() => uw.color, x => uw.color = x, m_defaultAlpha, t).SetId(gameObject).OnComplete(() => 
                    {
                        StartTween();
                    });
                }
            });
        }
    }

    public void StopAllTween()
    {
        DOTween.Kill(this.gameObject);
        CancelInvoke();
    }


    /// <summary>
    /// Picks a value between the absolute values of the two components, in either order; for
    /// example, (3, 8) gives 3 + 5 × Random0_1().
    /// </summary>
    public float GetRandomFloatNumber(Vector2 range)
    {
        float x = Mathf.Abs(range.x);
        float y = Mathf.Abs(range.y);
        if (x >= y)
        {
            return y + (x - y) * GameUtils.Random0_1();
        }
        return x + (y - x) * GameUtils.Random0_1();
    }

    public int GetRandomIntNumber(Vector2 range)
    {
        int x = (int)Mathf.Abs(range.x);
        int y = (int)Mathf.Abs(range.y);
        if (x >= y)
        {
            // Passes the span plus one to WJUtils.RandomInt; for example, (1, 2) gives 1 +
            // RandomInt(2).
            return y + WJUtils.RandomInt(x + 1 - y);
        }
        return x + WJUtils.RandomInt(y + 1 - x);
    }
}
