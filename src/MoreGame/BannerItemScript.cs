/*
 * Sets up one promotional banner tile: Setup shows the model's banner texture, reports a "show"
 * event and wires the button so each click reports a "click" event and opens the model's link.
 */
using UnityEngine;
using UnityEngine.UI;
 
namespace MoreGame
{
    /**
     *   banner item箱子上的脚本
    **/
 
    public class BannerItemScript : MonoBehaviour
    {
        private RawImage _rawImage;

        private RawImage mRawImage
        {
            get
            {
                // The RawImage is looked up on first use and then cached.
                if (_rawImage == null)
                {
                    _rawImage = this.GetComponent<RawImage>();
                }
                return _rawImage;
            }
        }

        public void Setup(DisplayModel dm, int index)
        {
            var b = this.GetComponent<Button>();
            // Clearing old listeners first stops a reused tile from also reporting and opening
            // earlier models' links on click.
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(delegate {
                PromoteManager.Instance.ReportAd(dm.packageName,"click",dm.textureId,"moregame","moregame_promotion","banner_"+index);
                WJUtils.OpenURL(dm.link);
            });
            mRawImage.texture = dm.banner;
            PromoteManager.Instance.ReportAd(dm.packageName,"show",dm.textureId,"moregame","moregame_promotion","banner_"+index);

        }

        // Update is called once per frame
        void Update()
        {

        }

    }
 
}
