using UnityEngine.UI;

namespace MoreGame{
    /// <summary>
    /// 圆角图片（圆角由材质完成，没有自己的成员）
    /// </summary>
    public class RoundCornerRawImage : RawImage{
    }
}
