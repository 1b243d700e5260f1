/*
 * Serializable tween settings keyed by name, each with a float index, time, delay and ease. They
 * are exposed both as public fields for the inspector and through wrapping properties.
 * ToLuaGameConfigList holds them in an inspector list and finds one by name or by list position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
    配置了DG.Pro的配置后，（GameVoice可以扩展） 我们就可以通过这里增量配置一些Tween.

    
*/
[Serializable] 
public class ToLuaGameConfig
{
    public string name=string.Empty;

    public float index=0f;

    public float tweenTime=0f;

    public float tweenDelayTime=0f;

    public DG.Tweening.Ease tweenEase=DG.Tweening.Ease.Linear;

    public string Name
    {
        get{
            return name;
        }
        set{
            name = value;
        }
    }

    public float Index
    {
        get{
            return index;
        }
        set{
            index= value;
        }
    }

    public float TweenTime
    {
        set{
            tweenTime = value;
        }
        get{
            return tweenTime;
        }
    }

    public float TweenDelayTime
    {
        set{
            tweenDelayTime = value;
        }
        get{
            return tweenDelayTime;
        }
    }

    public DG.Tweening.Ease TweenEase
    {
        set{
            tweenEase = value;
        }
        get{
            return tweenEase;
        }
    }
}


public class ToLuaGameConfigList : MonoBehaviour {


    [Header("所有的Tween的配置列表，注意名字不要一样")]
    public List<ToLuaGameConfig> m_configList = new List<ToLuaGameConfig>();

    public ToLuaGameConfig GetFromName(string name)
    {
        // Linear scan that returns the first entry whose Name matches exactly, so with duplicate
        // names the later entries are never found; returns null when none match.
        foreach(var value in m_configList)
        {
            if(value.Name == name)
            {
                return value;
            }
        }

        return null;
    }

    public ToLuaGameConfig GetFromIndex(int index)
    {
        // The argument is a list position, not the entry's float index field; out-of-range values,
        // negative ones included, give null.
        if(index < m_configList.Count && index >=0)
        {
            return m_configList[index];
        }

        return null;
    }
}
