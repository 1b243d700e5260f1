/*
 * SetAction stores the source and the default, then ShowNext asks the source for a model and puts
 * its icon, or the default, on the RawImage. While no icon is shown, Update calls ShowNext again
 * each second; a click asks for the next model at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MoreGame{
    /// <summary>
    /// 在同物体的RawImage上显示getTex给出的图标；还没有图标（图片在下载中）时显示默认图标，并每秒重试。
    /// </summary>
    public class IconScript : MonoBehaviour{

        const float RETRY_INTERVAL = 1f;

        Func<DisplayModel> mGetTex;
        Texture2D mDefaultIcon;
        bool mHasIcon;
        float mRetryTime;

        public void SetAction(Func<DisplayModel> getTex,Texture2D defaultIcon){
            mGetTex = getTex;
            mDefaultIcon = defaultIcon;
            ShowNext();
        }

        /// <summary>
        /// 点击后换下一个图标
        /// </summary>
        public void OnClicked(){
            ShowNext();
        }

        void Update(){
            if(mHasIcon || mGetTex == null){
                return;
            }
            mRetryTime += Time.deltaTime;
            // Once an icon is shown, mHasIcon stops these retries until a later ShowNext gets
            // none.
            if(mRetryTime >= RETRY_INTERVAL){
                ShowNext();
            }
        }

        void ShowNext(){
            mRetryTime = 0;
            var dm = mGetTex != null ? mGetTex() : null;
            var tex = dm != null ? dm.icon : null;
            mHasIcon = tex != null;
            GetComponent<RawImage>().texture = mHasIcon ? tex : mDefaultIcon;
        }
    }
}
