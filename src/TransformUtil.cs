/*
 * Records a snapshot of the object's local position, rotation and scale, plus the UIWidget depths
 * of it and all its descendants. It restores the snapshot later, either at once or through a
 * DOTween sequence. Awake takes the snapshot before SuperAwake, so subclasses already see saved
 * values. Sequences created here use the GameObject as id, which lets the Kill calls in
 * RestoreSavedTransform and ScaleAnimationFromSave cancel each other's running sequences.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class TransformUtil : MonoBehaviour
{
    public delegate void EventRestoreTransformFinish();

    protected Vector3 m_savedPostion = Vector3.zero;
    protected Quaternion m_savedRotation = new Quaternion();
    protected Vector3 m_savedScale;
    
    //Save Depth
    private Dictionary<GameObject, int> m_savedDepths = new Dictionary<GameObject, int>();

    /// <summary>
    /// Returned by GetSavedDepth when no depth is stored for the object.
    /// </summary>
    public static readonly int s_depthErr = -98765;

    /***********开放属性区域********/
    public Vector3 SavedPostion 
    {
        get{return m_savedPostion;}
        set{m_savedPostion = value;}
    }

    public Quaternion SavedRotation 
    {
        set{ m_savedRotation = value;}
        get{ return m_savedRotation;}
    }

    public Vector3 SavedScale 
    {
        get{return m_savedScale;}
        set{m_savedScale = value;}
    }

    protected void Awake()
    {
        this.SaveTransform();

        SuperAwake();
    }

    protected virtual void SuperAwake()
    {
    }

    protected void Start()
    {
        SuperStart();
    }
    
    protected virtual void SuperStart()
    {
    

    }

    /*
        这个保存需要设置父节点的Transform正确	
    */
    public virtual void SaveTransform()
    {
        // Depth is saved for this object's whole subtree. Earlier entries for the same objects are
        // replaced, and entries for objects no longer present are kept.
        this.SavePosition();
        this.SaveRotation();
        this.SaveScale();
        this.SaveDepth(gameObject);
    }

    /****
        返回值为0的时候表示完全没有不同
        返回值为1的时候表示Position不同
        返回值为3的时候表示Rotation不同
        返回值为5的时候表示Scale不同
        多项不同时返回各项之和
    
    	返回值非0的时候表示有不同
    *****/
    public virtual int IsTransformDifferent2Saved()
    {
        // Weights 1, 3 and 5 give distinct sums, so the result shows which parts differ: 4 means
        // position and rotation, 6 position and scale, 8 rotation and scale, and 9 all three.
        int ret = 0;
        
        if(transform.localPosition != m_savedPostion)
            ret+=1;

        if(transform.localRotation != m_savedRotation)
            ret+=3;

        if(transform.localScale != m_savedScale)
            ret+=5;

        return ret;
    }


    /// <summary>
    /// With t &lt;= 0 the transform snaps back at once. Otherwise position, scale and rotation each
    /// tween for t one after another, so the full restore takes 3t, and call runs at the end.
    /// </summary>
    public virtual void RestoreSavedTransform(float t=0f,bool depth = true,bool doKill = true, EventRestoreTransformFinish call=null)
    {

        // Kills tweens on this GameObject or its transform, this component's own sequences
        // (id this GameObject) included, so a running tween does not fight the restore.
        if(doKill)
        {
            DG.Tweening.DOTween.Kill(this.gameObject);
            DG.Tweening.DOTween.Kill(this.transform);
        }

        // The snap path sets position, rotation and scale directly; the callback runs only after
        // the depth restore below.
        if(t<=0)
        {
            RestoreSavedPosistion();
            RestoreSavedRotation();
            RestoreSavedScale();     
        }
        else
        {
            // Tweens run in the order position, scale, rotation, so with t = 0.5 the callback
            // fires after 1.5 seconds. Rotation tweens to the saved Euler angles with
            // RotateMode.Fast.
            Sequence s = DOTween.Sequence().SetId(this.gameObject);

            s.Append(
                this.transform.DOLocalMove(
                    m_savedPostion,
                    t,
                    false));

            s.Append(
              this.transform.DOScale(m_savedScale,t));

            s.Append(
                this.transform.DOLocalRotate(m_savedRotation.eulerAngles,t,RotateMode.Fast));
            if(call != null)
                s.OnComplete(() => call());
        }

        // Depth is restored at once, even while the transform is still tweening.
        if(depth)
            RestoreSavedDepth(this.gameObject);

        // On the immediate path, call runs synchronously before this method returns.
        if(t<=0 && call != null)
            call();
    }
    public virtual void SavePosition()
    {
        m_savedPostion = this.transform.localPosition;
    }

    /// <summary>
    /// Overloads that take a value let callers store a snapshot other than the current transform.
    /// </summary>
    public virtual void SavePosition(Vector3 position)
    {
        m_savedPostion = position;
    }

    public virtual void RestoreSavedPosistion()
    {
        this.transform.localPosition = m_savedPostion;
    }

    public virtual void SaveRotation()
    {
        this.m_savedRotation =  this.transform.localRotation;
    }
    public virtual void SaveRotation(Quaternion rotation)
    {
        this.m_savedRotation = rotation;
    }
    public virtual void RestoreSavedRotation()
    {
        this.transform.localRotation = this.m_savedRotation;
    }

    public virtual void SaveScale()
    {
        m_savedScale = this.transform.localScale;
    }
    public virtual void SaveScale(Vector3 scale)
    {
        m_savedScale = scale;
    }
    public virtual void RestoreSavedScale()
    {
        this.transform.localScale = m_savedScale;
    }

    //Save Depth relative
    public void SaveDepth(GameObject go)
    {
        // Save the original depth value
        UIWidget w = go.GetComponent<UIWidget>();
        // Only objects with a UIWidget get an entry; other objects are walked through but not
        // recorded.
        if (w != null)
            m_savedDepths[go] = w.depth;

        // Recurse the depth saving
        for (int i = 0; i < go.transform.childCount; i++)
        {
            Transform child = go.transform.GetChild(i);
            SaveDepth(child.gameObject);
        }
    }
    public void RestoreSavedDepth(GameObject go)
    {
        // Restore the depth value
        UIWidget w = go.GetComponent<UIWidget>();
        // Widgets without a saved entry, such as children added after saving, keep their current
        // depth.
        if (w != null && m_savedDepths.ContainsKey(go))
            w.depth = m_savedDepths[go];

        // Recurse the depth restoration
        for (int i = 0; i < go.transform.childCount; i++)
        {
            Transform child = go.transform.GetChild(i);
            RestoreSavedDepth(child.gameObject);
        }
    }
    public int GetSavedDepth(GameObject obj)
    {
        if (obj && m_savedDepths.ContainsKey(obj))
            return m_savedDepths[obj];
        else
            return s_depthErr;
    }

    /// <summary>
    /// Stores the widget's current depth for this one object only, without recursing; nothing is
    /// stored when obj is null or has no UIWidget.
    /// </summary>
    public void SetSavedDepth(GameObject obj)
    {
        if (obj)
        {
            UIWidget w = obj.GetComponent<UIWidget>();
            if (w)
            {
                m_savedDepths[obj] = w.depth;
            }
        }
    }
    /// <summary>
    /// Stores an explicit depth even if obj has no UIWidget; RestoreSavedDepth applies it only if a
    /// widget exists by then.
    /// </summary>
    public void SetSavedDepth(GameObject obj, int depth)
    {
        if (obj)
        {
            m_savedDepths[obj] = depth;
        }
    }

    public void ScaleAnimationFromSave(Vector3 scaleFromSave1, Vector3 scaleFromSave2, float t1, float t2,bool stopAll = true)
    {
       if(stopAll)
       {
            DOTween.Kill(this.gameObject);
            DOTween.Kill(this.transform);
       }

    
        // Two scale tweens run back to back, taking t1 then t2. Each targets the saved scale
        // combined with its factor by GameUtils.VectorMulVector1st.
        Sequence s = DOTween.Sequence().SetId(this.gameObject);

        s.Append(this.transform.DOScale(GameUtils.VectorMulVector1st(m_savedScale,scaleFromSave1),t1));
        s.Append(this.transform.DOScale(GameUtils.VectorMulVector1st(m_savedScale,scaleFromSave2),t2));
    }


}
