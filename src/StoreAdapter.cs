/*
 * Decides how a store item is unlocked and drives its gold price tag. RefershLock runs from Start
 * unless m_startRefresh is off. It loads the item's template by m_Key through the inherited Super
 * calls and sorts it into a LockType. IsUnlock, IsGoldLock and IsTemplateGoldLock read that
 * result. GoldBuy pays, removes the tag and raises OnGet. The price tag is either assigned
 * directly or found by name among the children.
 */
using UnityEngine;

public class StoreAdapter : Cs2LuaMessage
{
    private bool DebugNoLock = false;
    /// <summary>
    /// OnGet fires only after a successful GoldBuy, with this adapter as the sender.
    /// </summary>
    public delegate void EventGet(StoreAdapter sender);
    public event EventGet OnGet;
    [Header("对应的图片或者精灵")]
    public GameObject m_mainObject;
    [Header("ScrollTemplete里面对应的Key")]
    public string m_Key = string.Empty;
    public const string s_key = "Gold";
    public GameObject m_goldPriceTag = null;
    [Header("StartRefresh,有时候需要选择手动刷新点,这里就设置成false,外部手动调用RefershLock()")]
    public bool m_startRefresh = true;
    [Header("解锁时候需要移出的PriceTag, 不手动设置的话,会自动根据m_goldPriceGameObjectName去搜索")]
    public string m_goldPriceGameObjectName = "Price";

    [Header("LockType, 会更具配置表选 不需要改")]
    public LockType m_lockType = LockType.None;
    public enum LockType
    {
        IAP,
        GetFree,
        IAPAndGetFree,
        Gold,
        None,
    }
    /* data */
    public ScrollItemTemplateData m_template = null;
	protected bool m_goldBuy = false;
	protected int m_goldCost = 0;
    public bool IsGoldBuy
    {
	    get
	    {
		    return m_goldBuy;
	    }
    }
    public int GoldCost
    {
	    get
	    {
		    return m_goldCost;
	    }
    }

    public ScrollItemTemplateData TemplateData
    {
        set{
            m_template = value;
        }
        get{
            return m_template;
        }
    }

    private void Awake()
    {
        SuperAwake();
    }

    protected virtual void SuperAwake()
    {
        
    }

    private void Start()
    {
        SuperStart();
    }
    
    protected virtual void SuperStart()
    {
        if(m_startRefresh)
            RefershLock();
    }

    public void RefershLock()
    {
        // Looks the tag up by name only when no reference is set yet, then destroys it; callers do
        // not use the returned bool.
        var destroyPriceTag = new System.Func<bool>(() => {
            if(m_goldPriceTag==null)
                m_goldPriceTag = WJUtils.FindGameObjectByNameInAllChildren(this.gameObject,m_goldPriceGameObjectName);

            if(m_goldPriceTag!=null)
                GameObject.Destroy(m_goldPriceTag);

            return true;
        });

        //Debug Direct Unlock
        if(DebugNoLock || string.IsNullOrEmpty(m_Key))
        {
            destroyPriceTag();
            m_lockType = LockType.None;
            return;
        }

        // The template is built once from the config string and reused on later refreshes; an
        // empty string leaves it null.
        if(m_template == null)
        {
            var config = SuperGetScrollItemTemplate(m_Key);  
            if(!string.IsNullOrEmpty(config))
            {
                m_template=new ScrollItemTemplateData(config);
            }
        }

        if(m_template == null)
        {
            destroyPriceTag();
            m_lockType = LockType.None;
            return;
        }

        // Free or IAP items never show a gold price: locked and free gives IAPAndGetFree, locked
        // only gives IAP, and unlocked and free gives GetFree.
        if(m_template.IsLocked && m_template.CanGetFree)
        {
            destroyPriceTag();
            m_lockType = LockType.IAPAndGetFree;
            return;
        }

        if(m_template.IsLocked && !m_template.CanGetFree)
        {  
            destroyPriceTag();
          
            m_lockType = LockType.IAP;
            return;
        }

        if(!m_template.IsLocked && m_template.CanGetFree)
        {
            destroyPriceTag();

            m_lockType = LockType.GetFree;
            return;
        }

        // When the gold cost is 0 or less, m_lockType keeps its previous value, so with the
        // default None the tag is destroyed at the end.
        m_goldCost = m_template.GoldCosted;
        if(m_goldCost>0)
        {
            m_goldBuy = GetGoldBuy();
            m_lockType = LockType.Gold;

        }

        // For a gold item the tag is removed if the item is already bought. Otherwise the tag is
        // shown and its Num child's UILabel gets the cost, so 50 becomes "50".
        if(m_lockType == LockType.Gold)
        {
	        if(!m_goldPriceTag)
		        m_goldPriceTag = WJUtils.FindGameObjectByNameInAllChildren(this.gameObject,m_goldPriceGameObjectName);


            if(IsGoldBuy)
            {
                if(m_goldPriceTag!=null)
                    GameObject.Destroy(m_goldPriceTag);
            }
	        else if(m_goldPriceTag !=null)
	        {
	            m_goldPriceTag.SetActive(true);

		        GameObject objNum = WJUtils.FindGameObjectByNameInAllChildren(m_goldPriceTag,"Num");
		        if(objNum)
		        {
			        var label = objNum.GetComponent<UILabel>();
			        if(label)
			        {
				        label.text = m_goldCost.ToString();
			        }                    
		        }
	        }
        }
        

        if(m_lockType == LockType.None){
            destroyPriceTag();
        }
    }

    /// <summary>
    /// Only a Gold item that has not been bought returns false; every other type counts as
    /// unlocked.
    /// </summary>
    public bool IsUnlock()
    {
        //都是免费的, 表示已经解锁
        if(m_lockType == LockType.IAPAndGetFree)
            return true;

        if(m_lockType == LockType.IAP)
            return true;

        if(m_lockType == LockType.GetFree)
            return true;

        //金币已经付过钱了。
        if(m_lockType == LockType.Gold)
            return IsGoldBuy;

        return true;
    }

    /*
    检查是否需要使用金币的解锁。
    */

    //For IAP Template
    public bool IsTemplateGoldLock()
    {
        // Reads the template and asks for the purchase state again instead of using m_lockType or
        // the cached m_goldBuy; a null template gives false.
        if(string.IsNullOrEmpty(m_Key))
            return false;

        if(m_template!=null && m_template.GoldCosted>0 )
            return !GetGoldBuy();

        return false;
    }


    //For Other Scroll Template
    public bool IsGoldLock()
    {
        // Uses the cached flag from the last refresh or GoldBuy.
        return m_lockType == LockType.Gold && !IsGoldBuy;
    }

    public bool GetGoldBuy()
    {
        return SuperIsGameCost(m_Key);
    }

    public bool CanGoldBuy()
    {
        return SuperCanGameCost(m_Key);
    }

    public void GoldBuy()
    {
        // m_lockType stays Gold after a purchase; IsGoldLock turns false through m_goldBuy.
        if(SuperGameCost(m_Key))
        {
            if(m_goldPriceTag!=null)
                GameObject.Destroy(m_goldPriceTag);

            m_goldBuy = true;

            if(null != OnGet)
                OnGet(this);
        }
    }
}
