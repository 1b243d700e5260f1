/*
 * Fills one promotion list row from a DisplayModel. A "show" event is reported on each Setup, and
 * clicking install reports "click" and opens the model's link. Both events use location "table_"
 * plus the 1-based index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoreGame
{
    public class TableItemScript : MonoBehaviour
    {
        public RawImage icon;
        public Text appName, desc, buttonText;
        public Button installButton;

        public void Setup(DisplayModel dm, int index)
        {
            // Clearing first keeps reused rows from stacking click handlers.
            installButton.onClick.RemoveAllListeners();
            installButton.onClick.AddListener(() =>
            {
                PromoteManager.Instance.ReportAd(dm.packageName, 
                    "click", dm.textureId, "moregame", "moregame_promotion", 
                    "table_"+index);
                WJUtils.OpenURL(dm.link);
            });
            icon.texture = dm.icon;
            appName.text = dm.appName;
            desc.text = dm.desc;
            buttonText.text = dm.buttonText;
            PromoteManager.Instance.ReportAd(dm.packageName, 
                "show", dm.textureId, "moregame", "moregame_promotion", 
                "table_"+index);
        }

        void Update()
        {

        }
    }
}
