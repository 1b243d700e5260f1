/*
 * Inspector array of TweenConfig entries that returns one by index, or null when the array is
 * missing or the index is too large.
 */
using UnityEngine;

public class TweenConfigArray : MonoBehaviour {

    [Header("保存一个GameObject有多少tween的数组")]
    public TweenConfig[] m_configArray;

    public TweenConfig GetFromArray(int index)
    {
        if(m_configArray== null)
            return null;

        if(index >= m_configArray.Length)
            return null;

        return m_configArray[index];
    }

}
