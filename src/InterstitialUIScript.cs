/*
 * Shows one promotional interstitial panel that slides up into the safe area and drops back down
 * when closed. Create asks the supplied callback for a DisplayModel and gives up if a panel is
 * already open or there is no image. Otherwise it instantiates the prefab, sizes the panel to the
 * image's aspect ratio for landscape or portrait screens, animates it in and reports a "show"
 * event through PromoteManager. The static isOpened flag is set in Awake and cleared in Close,
 * which keeps a second Create from stacking panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MoreGame;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InterstitialUIScript:MonoBehaviour{
    public Button close;
    public Button download;
    public RoundCornerRawImage image;
    public RawImage button_en;
    public RawImage button_zh;

    static Func<DisplayModel> getInterstitial;

    /// <summary>
    /// Shared by all instances. Awake sets it when the prefab is instantiated, and Close clears it
    /// just before the panel is destroyed.
    /// </summary>
    static bool isOpened;

    void Awake(){
        // Clears any listeners wired on the prefab, so a click only starts the slide-out.
        close.onClick.RemoveAllListeners();
        isOpened = true;
        close.onClick.AddListener(()=>{
            StartCoroutine(Close());
        });
    }

    /// <summary>
    /// Waits for the 0.5 s drop to finish before clearing the flag, so a Create call during the
    /// exit animation is still refused.
    /// </summary>
    IEnumerator Close(){
        yield return ((RectTransform)transform).DOAnchorPosY(-1000,0.5f).SetEase(Ease.InCubic).WaitForCompletion();
        isOpened = false;
        Destroy(gameObject);
    }

    public static void Create(Func<DisplayModel> displayModelAction,Action onClickDownload,RectTransform mask,Transform safeArea,bool isChinese){
        // The callback is stored before the checks, even when this call returns early.
        getInterstitial = displayModelAction;
        if(getInterstitial == null || isOpened){
            return;
        }
        var data = getInterstitial();
        if(data == null || !data.interstitial){
            return;
        }
        var texture = data.interstitial;
       
        mask.gameObject.SetActive(true);
        var go = GameObject.Instantiate(UnityEngine.Resources.Load<GameObject>("InterstitialPanel"));
        var script = go.GetComponent<InterstitialUIScript>();
        script.image.texture = texture;
        script.button_en.gameObject.SetActive(!isChinese);
        script.button_zh.gameObject.SetActive(isChinese);
        script.download.onClick.RemoveAllListeners();
        script.download.onClick.AddListener(()=>{
            if(onClickDownload != null){
                onClickDownload();
            }
        });
        var rect = script.GetComponent<RectTransform>();
        
        rect.SetParent(safeArea);
        rect.localScale = Vector3.one;
        rect.localPosition = Vector3.zero;
        

        rect.anchoredPosition = new Vector2(0,-1000);

        if(Screen.width > Screen.height){
            rect.offsetMin = new Vector2(20,rect.offsetMin.y);
            rect.offsetMax = new Vector2(-20,rect.offsetMax.y);
            
            rect.SetSiblingIndex(mask.GetSiblingIndex());
            var width = rect.rect.width;
            // Height follows the image's aspect ratio. For example, a 1000-wide panel and a
            // 1280x720 texture give 1000*720/1280 = 562.5, and the panel becomes 637.5 tall, with
            // 75 units beyond the image.
            var height = width * texture.height * 1f / texture.width;
            rect.sizeDelta = new Vector2(rect.sizeDelta.x,height + 75);
            script.image.rectTransform.sizeDelta = new Vector2(script.image.rectTransform.sizeDelta.x,height);
            script.download.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-10);
        }else{
            rect.anchorMin = new Vector2(0.5f,0);
            rect.anchorMax = new Vector2(0.5f,1);
            rect.offsetMin = new Vector2(rect.offsetMin.x,40);
            rect.offsetMax = new Vector2(rect.offsetMin.y,-40);

            rect.SetSiblingIndex(mask.GetSiblingIndex());
            var height = rect.rect.height;
            // Width is derived from the height left for the image. For example, a 1000-tall panel
            // and a 720x1280 texture give (1000-75)*720/1280 ≈ 520.3.
            var width = (height - 75) * texture.width * 1f / texture.height;
            rect.sizeDelta = new Vector2(width,rect.sizeDelta.y);
            rect.anchoredPosition = Vector2.zero;
            
            script.image.rectTransform.sizeDelta = new Vector2(0,height - 75 );
            script.download.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -10);
        }

        // The mask stays active for the whole slide-in and is hidden once it completes.
        rect.DOAnchorPosY(0,0.3f).SetEase(Ease.OutCubic).OnComplete(()=>{
            mask.gameObject.SetActive(false);
        });

        PromoteManager.Instance.ReportAd(data.packageName,"show",data.textureId,"inner","inter","inter_1");
    }
}
