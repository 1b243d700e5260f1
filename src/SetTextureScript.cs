/*
 * Base hook that supplies a material by index for DynamicAsset. GetMaterial returns null here, so
 * SetTexture and DynamicAsset's fallback can only texture a material that a subclass returns.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetTextureScript : MonoBehaviour
{
    public virtual Material GetMaterial(int index)
    {
        return null;
    }

    public virtual void SetTexture(Texture2D texture, int index)
    {
        Material material = GetMaterial(index);
        material.SetTexture("_MainTex", texture);
    }
}
