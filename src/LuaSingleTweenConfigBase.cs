/*
 * Inspector-only data for one tween: duration, delay, a Vector3 for a Transform property, an ease,
 * a sound key and any number of particle entries. It holds no behaviour, and readers take the
 * fields directly.
 */
using UnityEngine;
using DG.Tweening;
using System;
public class LuaSingleTweenConfigBase : MonoBehaviour
{
    [Header("时间")]
    public float m_duration;

    [Header("Delay")]
    public float m_delay;


    [Header("Vecotr3数据,用于Transform的3个属性")]
    public Vector3 m_vector3 = new Vector3(1.25f, 1.25f, 1.25f);

    [Header("Eaes")]
    public Ease m_ease = DG.Tweening.Ease.Linear;

    [Header("音效文件Key")]
    public string m_soundKey = string.Empty;

    /// <summary>
    /// Serializable, so each entry of m_particle can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class LuaSingleTweenParticleConifg
    {
         [Header("方式1:场景中的粒子,此项有的话就默认不会使用方式2")]
        public ParticleSystem m_particle;

        [Header("粒子的父节点(方式2)")]
        public GameObject m_particleParent;

        [Header("粒子的位置是否使用插件中的位置")]
        public bool m_useDefinePosition = false;

        [Header("方式2:通过粒子预制创建")]
        public string m_particlePath = string.Empty;

        [Header("粒子的音效")]
        public string m_soundKey = string.Empty;

        [Header("粒子的位置X [X - Y]")]
        public Vector2 m_particlePositionX = Vector2.zero;

        [Header("粒子的位置Y [x - y]")]
        public Vector2 m_particlePositionY = Vector2.zero;

        [Header("粒子播放以后计时销毁时间 <=0不销毁 >0 销毁 ")]
        public float m_particleDestroyDuration = -1;

    }

    public LuaSingleTweenParticleConifg[] m_particle;
}
