/*
 * Drives the "more games" button. Show wires the Chinese and English variants to the same icon
 * source from PromoteManager and activates the one matching the language. When the promote UI has
 * valid data, a click plays the popup sound and opens the menu; otherwise it plays the click sound
 * and opens DefaultURL. Either way, the icon and the OnClick callback are notified.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

using MoreGame;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using DG.Tweening;
public class MoreGameButtonScript:MonoBehaviour{
    
    public RawImage zh;

    public RawImage en;

    public Action OnClick;

    public Texture2D DefaultIcon;
    public string DefaultURL;

    public AudioClip clickSound;
    public AudioClip popupSound;

    AudioSource mAudioSource{
        // Looks the component up again on every access.
        get{
            return GetComponent<AudioSource>();
        }
    }

    bool isChinese{
        get{
            return PromoteManager.Instance.isChinese;
        }
    }

    void SetupUI(RawImage image, Func<DisplayModel> getTexAction, Action onClickClose = null){
        var button = image.GetComponent<Button>();
        // Expects each variant's first child to carry an IconScript.
        var icon = image.transform.GetChild(0).GetComponent<IconScript>();
        // Clearing listeners first keeps repeated Show calls from stacking click handlers.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(()=>{
            if(PromoteManager.Instance.UIScript.IsDataValid()){
                mAudioSource.PlayOneShot(popupSound);
                PromoteManager.Instance.UIScript.OnClickMoreGame(onClickClose);
            }else{
                mAudioSource.PlayOneShot(clickSound);
                Application.OpenURL(DefaultURL);
            }
            icon.OnClicked();
            if(OnClick != null){
                OnClick();
            }
        });
        // The icon gets the texture source and a fallback icon for when no texture is available.
        icon.SetAction(getTexAction,DefaultIcon);
    }

    public MoreGameButtonScript Show(Action onClickClose = null){
        var action = new Func<DisplayModel> (PromoteManager.Instance.GetTexAction);
        SetupUI(zh, action, onClickClose);
        SetupUI(en, action, onClickClose);
        zh.gameObject.SetActive(isChinese);
        en.gameObject.SetActive(!isChinese);
        gameObject.SetActive(true);
        return this;
    }

    public MoreGameButtonScript Hide(){
        gameObject.SetActive(false);
        return this;
    }
    
}
