// Stand-in for the Spine runtime for Unity (Spine.Unity): plain components and assets with the
// members this project calls, not Spine's code. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    // Skeleton data: the atlases its attachments come from.
    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAssetBase[] atlasAssets = new AtlasAssetBase[0];
    }

    public abstract class AtlasAssetBase : ScriptableObject
    {
    }

    // A Spine atlas: one material per atlas page.
    public class SpineAtlasAsset : AtlasAssetBase
    {
        public Material[] materials = new Material[0];

        public int MaterialCount
        {
            get { return materials == null ? 0 : materials.Length; }
        }
    }

    // Renders a skeleton; CustomMaterialOverride replaces an atlas material by another when drawn.
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        // Whether Initialize found skeleton data.
        public bool valid;

        readonly Dictionary<Material, Material> customMaterialOverride = new Dictionary<Material, Material>();

        public SkeletonDataAsset SkeletonDataAsset
        {
            get { return skeletonDataAsset; }
        }

        public Dictionary<Material, Material> CustomMaterialOverride
        {
            get { return customMaterialOverride; }
        }

        // Builds the skeleton from skeletonDataAsset; an already built one is only rebuilt when
        // overwrite is true.
        public void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            valid = skeletonDataAsset != null;
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
    }

    // A skeleton drawn in a UI canvas; OverrideTexture replaces its atlas texture.
    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public bool valid;
        public Texture OverrideTexture;

        public void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            valid = skeletonDataAsset != null;
        }
    }
}
