/*
 * Cross-fades two groups of widgets back and forth. SuperStart can activate each group and set its
 * starting alpha, then StartTween waits a fixed or random delay. PlayTween fades one group to 0
 * and the other to 1, and flips m_group1Visible for the next pass. Only the tween on one chosen
 * object schedules the next StartTween when it completes, and that keeps the alternation going.
 * Each tween uses its own object as its id, so StopAllTween kills them object by object and
 * cancels any pending PlayTween.
 */
using UnityEngine;
using DG.Tweening;

public class Tween03 : MonoBehaviour
{
    [Header("group1 alpha 0 - 1 ~ group2 alpha go 1 - 0 来回交替")]
    [Header("组1")]
    public GameObject[] m_group1;

    [Header("组2")]
    public GameObject[] m_group2;

    [Header("组1启动的时候默认alpha 此参数填负数表示不设置")]
    public float m_group2StartAlpha;



    [Header("是否随机Alpah变化的时间,不随机默认使用alphaChangeTime的x, 随机的话使用alphaChangeTime[x - y]区间的值")]
    public bool m_randomAlphaChangeTime;

    [Header("组1启动的时候默认alpha 此参数填负数表示不设置")]
    public float m_group1StartAlpha = 1;

    [Header("每次Alpha变化之间的间隔")]
    public Vector2 m_alphaChangeInterval = new Vector2(3, 8);

    [Header("是否随机Alpha变化的间隔时间,不随机默认使用alphaChangeInterval的x, 随机的话使用alphaChangeInterval[x - y]区间的值")]
    public bool m_randomAlphaChangeInterval = true;

    [Header("Alpha变化的时间")]
    public Vector2 m_alphaChangeTime = new Vector2(0.1f, 0.1f);

    [Header("启动自动开始")]
    public bool m_autoStart = true;

    /// <summary>
    /// True means group 1 is the one currently shown; the next PlayTween fades group 1 out and
    /// group 2 in, then flips this flag.
    /// </summary>
    [Header("程序用")]
    public bool m_group1Visible = true;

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

        // A negative start alpha skips the group and leaves its objects' state untouched.
        if (m_group1StartAlpha >= 0)
        {
            ActiveAndSetAlpha(m_group1, m_group1StartAlpha);
        }

        if (m_group2StartAlpha >= 0)
        {
            ActiveAndSetAlpha(m_group2, m_group2StartAlpha);
        }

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

        Invoke("PlayTween", delayedTime);
    }

    public void PlayTween()
    {
        float t = Mathf.Abs(m_alphaChangeTime.x);
        if (m_randomAlphaChangeTime)
        {
            t = GetRandomFloatNumber(m_alphaChangeTime);
        }

        // With the flag true, group 1 goes to 0 and group 2 to 1; the flag is flipped before any
        // tween starts, so the next pass does the opposite.
        float alpha1 = m_group1Visible ? 0 : 1;
        float alpha2 = m_group1Visible ? 1 : 0;
        m_group1Visible = !m_group1Visible;

        GameObject lastOne = null;
        // The last element of group 2 carries the callback that restarts the cycle. The last
        // element of group 1 is used instead when group 2 is null, empty or ends with null.
        if (null != m_group2 && m_group2.Length >= 1)
        {
            lastOne = m_group2[m_group2.Length - 1];
        }

        if (null == lastOne && null != m_group1 && m_group1.Length >= 1)
        {
            lastOne = m_group1[m_group1.Length - 1];
        }

        // A null group is treated as empty.
        foreach (GameObject item1 in m_group1 ?? new GameObject[0])
        {
            PlayTween(item1, alpha1, t, item1 == lastOne);
        }

        foreach (GameObject item2 in m_group2 ?? new GameObject[0])
        {
            PlayTween(item2, alpha2, t, item2 == lastOne);
        }
    }

    public void PlayTween(GameObject obj, float alpha, float t, bool isLastOne = false)
    {

        if (null == obj)
        {
            return;
        }

        UIWidget uw = obj.GetComponent<UIWidget>();
        if (null == uw)
        {
            return;
        }

        Tweener tweener = DOTween.ToAlpha(() => uw.color, c => uw.color = c, alpha, t);
        // Only the chosen object restarts the cycle; if it has no UIWidget, the early return above
        // means no callback is attached and the alternation stops after this pass.
        if (isLastOne)
        {
            tweener.OnComplete(() => 
            {
                StartTween();

            });
        }

        tweener.SetId(obj);
    }

    public void StopAllTween()
    {
        CancelInvoke("PlayTween");

        if (null != m_group1)
        {
            foreach (var item in m_group1)
            {
                DOTween.Kill(item);
            }
        }

        if (null != m_group2)
        {
            foreach (var item in m_group2)
            {
                DOTween.Kill(item);
            }
        }
    }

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
            return y + WJUtils.RandomInt(x + 1 - y);
        }
        return x + WJUtils.RandomInt(y + 1 - x);
    }

    public void ActiveAndSetAlpha(GameObject[] array, float alpha, bool active = true)
    {
        if (null == array)
        {
            return;
        }

        // Alpha is clamped to the range 0 to 1; for example, 1.5 becomes 1.
        if (alpha < 0)
        {
            alpha = 0;
        }

        if (alpha > 1)
        {
            alpha = 1;
        }

        for (int i = 0; i < array.Length; i++)
        {
            GameObject go = array[i];
            go.SetActive(active);
            GameUtils.SetAlpha(go, alpha);
        }
    }
}
