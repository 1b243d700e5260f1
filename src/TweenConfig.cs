/*
 * Serializable time, ease and delay for one tween, edited in the inspector.
 */
using UnityEngine;
using System;

[Serializable]
public class TweenConfig
{   
    public float time;
    public DG.Tweening.Ease ease;
    public float delay;
}
