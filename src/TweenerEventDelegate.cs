using System;
using UnityEngine;

[Serializable]
public class TweenerEventDelegate : MonoBehaviour
{
    /// <summary>
    /// Get notified when the tween gets completed.
    /// </summary>
    public delegate bool EventTweenerNormal(GameObject sender);
    /// <summary>
    /// Raised only through OnPlayedFinished, which passes whatever object the caller supplies.
    /// </summary>
    public event EventTweenerNormal OnTweenerFinished;

    public void OnPlayedFinished(GameObject sender)
    {
        if (OnTweenerFinished != null)
        {
            OnTweenerFinished(sender);
        }
    }
}
