/*
 * Exercises DynamicAsset, which loads a sheet texture through the DynamicAssetManager singleton.
 * It hands that texture, or a sprite cut from it by DynamicAssetData, to the renderer on its
 * GameObject: UI images, mesh, sprite and skinned renderers, a SetTextureScript subclass, or Spine
 * skeletons. The manager shares one texture per path among its users and counts them, and
 * LogStatusInfo is how the tests read that count; the texture is destroyed once its last user is
 * gone. Data() writes a PNG sheet and describes two sprites on it, and User() builds an inactive
 * object so the fields are set before the components wake. Later tests cover a missing file, the
 * transparent sprite, and editing and cutting the sheet data itself.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DynamicAssetTests : StandInTest
    {
        /// <summary>
        /// The sheet is read from this .bytes name even though Data writes PNG bytes into it.
        /// </summary>
        const string Sheet = "Assets/Game/G1/UI/sheet.bytes";

        DynamicAssetData Data(string path, int size)
        {
            // Each sheet is a solid size × size PNG, and the tests look only at its width.
            WriteBytes(path, Png(size, size, new Color32(200, 40, 40, 255)));
            var data = ScriptableObject.CreateInstance<DynamicAssetData>();
            data.path = path;
            data.Add("btn", new Rect(8, 8, 16, 32));
            // Pivots here are normalised, while Sprite.pivot reports pixels: (0, 1) on the 16 × 32
            // "btn" rect comes out as (0, 32).
            data.sprites[0].pivot = new Vector2(0, 1);
            data.Add("icon", new Rect(0, 0, 8, 8));
            return data;
        }

        // A user as a prefab would bring it: the renderer and DynamicAsset set up, then activated.
        static DynamicAsset User(Type kind, DynamicAssetData data, string sprite = null, Material mat = null)
        {
            var go = new GameObject(kind.Name);
            // While the object is inactive Unity defers Awake and OnEnable of components added to
            // it. DynamicAsset therefore first runs at SetActive(true), with assetData,
            // materialIndex and spriteName already in place.
            go.SetActive(false);
            Component renderer = go.AddComponent(kind);
            if (renderer is Renderer r) r.sharedMaterial = mat;
            if (renderer is Slots slots) slots.material = mat;
            var asset = go.AddComponent<DynamicAsset>();
            asset.assetData = data;
            asset.materialIndex = 0;
            // Left unset when no sprite is given, so the component keeps its own default name.
            if (sprite != null) asset.spriteName = sprite;
            go.SetActive(true);
            return asset;
        }

        class Slots : SetTextureScript
        {
            public Material material;
            /// <summary>
            /// Answers with the one material for any index, so the test can read the texture from
            /// mat.mainTexture.
            /// </summary>
            public override Material GetMaterial(int index) => material;
        }

        [Fact]
        public void UsersShareOneCountedTextureReleasedOnDestroy()
        {
            DynamicAssetData data = Data(Sheet, 64);
            DynamicAsset image = User(typeof(Image), data, "btn");
            DynamicAsset raw = User(typeof(RawImage), data);
            var mat = new Material((Shader)null);
            DynamicAsset mesh = User(typeof(MeshRenderer), data, null, mat);
            StandIn.Step();

            Sprite sprite = image.GetComponent<Image>().sprite;
            Assert.Equal(new Rect(8, 8, 16, 32), sprite.rect);
            Assert.Equal(new Vector2(0, 32), sprite.pivot);
            Texture2D texture = sprite.texture;
            // Assert.Same: all three users hold the very same Texture2D object, not copies of the
            // sheet.
            Assert.Same(texture, raw.GetComponent<RawImage>().texture);
            Assert.Same(texture, mat.mainTexture);
            // Three users of one path, read from the manager's status text.
            Assert.Contains("References: 3 <-- ", DynamicAssetManager.Instance.LogStatusInfo());
            Assert.Contains(Sheet, DynamicAssetManager.Instance.LogStatusInfo());
            // A forced reload on the same path keeps the count.
            raw.LoadTexture(true);
            Assert.Contains("References: 3 <-- ", DynamicAssetManager.Instance.LogStatusInfo());

            // Setting spriteName re-cuts the Image's sprite at once, without a frame passing. An
            // empty name leaves the Image with no sprite.
            image.spriteName = "icon";
            Assert.Equal(new Rect(0, 0, 8, 8), image.GetComponent<Image>().sprite.rect);
            image.spriteName = "";
            Assert.Null(image.GetComponent<Image>().sprite);

            // Object.Destroy takes effect at the end of the frame, so a Step follows each one
            // before the count is read.
            UnityEngine.Object.Destroy(image.gameObject);
            StandIn.Step();
            Assert.Contains("References: 2 <-- ", DynamicAssetManager.Instance.LogStatusInfo());
            // texture != null uses Unity's overloaded equality, which reports a destroyed texture
            // as null. Assert.NotNull would only check the C# reference.
            Assert.True(texture != null);
            UnityEngine.Object.Destroy(mesh.gameObject);
            StandIn.Step();
            // The last user's reload does not let its texture go.
            raw.LoadTexture(true);
            StandIn.Step();
            Assert.True(texture != null);
            UnityEngine.Object.Destroy(raw.gameObject);
            StandIn.Step();
            // Two frames pass after the last user is destroyed before the texture is checked as
            // destroyed and the manager lists no textures.
            StandIn.Step();
            Assert.True(texture == null);
            Assert.StartsWith("Total Textures: 0 ", DynamicAssetManager.Instance.LogStatusInfo());
        }

        [Theory]
        [InlineData(typeof(SpriteRenderer))]
        [InlineData(typeof(SkinnedMeshRenderer))]
        [InlineData(typeof(Slots))]
        public void OtherRenderersGetTheSheet(Type kind)
        {
            var mat = new Material((Shader)null);
            // No frame is stepped: activation alone has already given the renderer its texture.
            DynamicAsset asset = User(kind, Data(Sheet, 64), "btn", mat);
            // Only the SpriteRenderer case gets the sheet through a sprite. The others put it on
            // the material passed to User, so mat.mainTexture is read there.
            var sprite = asset.GetComponent<SpriteRenderer>();
            Texture texture = sprite != null ? sprite.sprite.texture : mat.mainTexture;
            Assert.Equal(64, texture.width);
            // target is what receives the texture: the SpriteRenderer, the material of Slots, or
            // the renderer component itself.
            Assert.Same(sprite != null ? sprite : kind == typeof(Slots) ? mat : asset.GetComponent(kind), asset.target);
        }

        // A plain mesh with the default index -1 is left alone; an Image fed by targetPath alone has no sheet to cut.
        [Fact]
        public void MeshWithoutIndexAndImageWithoutSheetThrowNothing()
        {
            WriteBytes(Sheet, Png(16, 16, new Color32(0, 0, 255, 255)));
            var mat = new Material((Shader)null);
            DynamicAsset mesh = User(typeof(MeshRenderer), null, null, mat);
            // This index and the targetPath values below are set after activation, and the loads
            // they trigger are checked after one frame.
            mesh.materialIndex = -1;
            DynamicAsset image = User(typeof(Image), null);
            mesh.targetPath = image.targetPath = Sheet;
            StandIn.Step();
            Assert.Null(mat.mainTexture);
            Assert.Null(image.GetComponent<Image>().sprite);
            // The Image's DynamicAsset still holds the loaded 16 × 16 texture as mainTexture; only
            // the sprite is missing.
            Assert.Equal(16, image.mainTexture.width);
            Assert.DoesNotContain(StandIn.Logs, l => l.StartsWith("Exception"));
        }

        // Each reload on a Spine mesh destroys the material instance it replaces.
        [Fact]
        public void SpineMeshReloadDestroysTheReplacedMaterial()
        {
            var atlas = ScriptableObject.CreateInstance<SpineAtlasAsset>();
            var original = new Material((Shader)null);
            atlas.materials = new[] { original };
            var go = new GameObject("Spine");
            go.AddComponent<MeshRenderer>();
            var skeleton = go.AddComponent<SkeletonAnimation>();
            skeleton.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            skeleton.skeletonDataAsset.atlasAssets = new AtlasAssetBase[] { atlas };
            // Added straight to an active object, with materialIndex and assetData set only
            // afterwards, rather than through User.
            DynamicAsset asset = go.AddComponent<DynamicAsset>();
            asset.materialIndex = 0;
            asset.assetData = Data(Sheet, 64);
            // The explicit load puts a material instance into CustomMaterialOverride, keyed by the
            // atlas's original material and carrying the sheet as its texture.
            asset.LoadTexture();
            Material first = skeleton.CustomMaterialOverride[original];
            Assert.Same(asset.mainTexture, first.mainTexture);
            StandIn.Step();
            Assert.True(first == null);
            Assert.True(skeleton.CustomMaterialOverride[original] != null);
        }

        [Fact]
        public void SpineSkeletonSwapLoadsTheNewSheetAndReleasesTheOld()
        {
            DynamicAsset spine = User(typeof(SkeletonGraphic), Data(Sheet, 64));
            StandIn.Step();
            var graphic = spine.GetComponent<SkeletonGraphic>();
            Texture old = graphic.OverrideTexture;
            Assert.Equal(64, old.width);

            var skeleton = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            // The skeleton is replaced during the call. The new 48-px sheet and the release of the
            // old one are seen only after two frames.
            spine.ChangeSpineSkeleton(skeleton, Data("Assets/Game/G1/UI/other.bytes", 48));
            Assert.Same(skeleton, graphic.skeletonDataAsset);
            Assert.True(graphic.valid);
            StandIn.Step();
            StandIn.Step();
            Assert.Equal(48, graphic.OverrideTexture.width);
            // This object was the only user of the Sheet texture, so moving it to another path
            // destroys that texture.
            Assert.True(old == null);

            // On a SkeletonAnimation object the target is its MeshRenderer; the swap reaches the skeleton.
            var go = new GameObject("Animation");
            go.AddComponent<MeshRenderer>();
            var animation = go.AddComponent<SkeletonAnimation>();
            DynamicAsset asset = go.AddComponent<DynamicAsset>();
            DynamicAssetData data = Data(Sheet, 64);
            // This DynamicAsset had no assetData before the swap, and the call also stores the
            // data it is given.
            asset.ChangeSpineSkeleton(skeleton, data);
            Assert.Same(skeleton, animation.skeletonDataAsset);
            Assert.True(animation.valid);
            Assert.Same(data, asset.assetData);
        }

        [Fact]
        public void MissingResourceLogsAndGivesNull()
        {
            // A path with no file behind it yields null, and the failure is logged with the exact
            // text matched below.
            Assert.Null(DynamicAssetManager.Instance.GetTexture("Assets/Game/G1/UI/none.bytes", false));
            Assert.Contains(StandIn.Logs, l => l.Contains("Load Faild:Assets/Game/G1/UI/none.bytes"));
        }

        [Fact]
        public void TransparentSpriteIsClearWithBottomLeftPivot()
        {
            Sprite sprite = DynamicAssetManager.transparentSprite;
            Assert.Equal(new Rect(0, 0, 2, 2), sprite.rect);
            Assert.Equal(Vector2.zero, sprite.pivot);
            Assert.All(sprite.texture.GetPixels32(), c => Assert.Equal(new Color32(255, 255, 255, 0), c));
        }

        [Fact]
        public void SheetDataSearchesAddsAndRemoves()
        {
            var data = ScriptableObject.CreateInstance<DynamicAssetData>();
            foreach (string name in new[] { "RedBtn_01", "btn_blue", "red", "big_BTN_red" })
                data.Add(name, new Rect(1, 1, 4, 4));
            // A name matches when it contains each word of the query regardless of case:
            // "btn_blue" lacks red and "red" lacks btn. The doubled space adds no extra condition,
            // and matches keep their insertion order.
            Assert.Equal(new[] { "RedBtn_01", "big_BTN_red" },
                data.GetListOfSprites("btn  red").ConvertAll(s => s.name));

            data.sprites[2].pivot = Vector2.zero;
            // Adding a name that already exists updates that entry in place. The count stays at 4,
            // index 2 takes the new rect, and the pivot set just before survives.
            data.Add("red", new Rect(2, 3, 5, 6), "guid");
            Assert.Equal(4, data.Count);
            Assert.Equal(new Rect(2, 3, 5, 6), data.RectAt(2).rect);
            Assert.Equal(Vector2.zero, data.RectAt(2).pivot);
            // An index past the end gives null instead of throwing.
            Assert.Null(data.RectAt(4));

            data.Remove(data.RectAt(0));
            // After the first removal the list is btn_blue, red, big_BTN_red. The list passed here
            // is built before anything is removed, so RectAt(0) and RectAt(1) are btn_blue and
            // red.
            data.Remove(new List<SpriteInfo> { data.RectAt(0), data.RectAt(1) });
            Assert.False(data.Contains("red"));
            Assert.True(data.Contains("big_BTN_red"));
            Assert.Equal(1, data.Count);
        }

        [Fact]
        public void SpriteInfoClampsItsRectAndReusesItsSpriteUntilDirty()
        {
            var texture = new Texture2D(64, 64);
            var info = new SpriteInfo { name = "a", rect = new Rect(40, -8, 40, 40) };
            Sprite sprite = info.CreateSprite(texture);
            // The rect is clipped to the 64 × 64 texture. x 40 leaves width 64 - 40 = 24, and y -8
            // moves to 0, cutting the height from 40 to 32.
            Assert.Equal(new Rect(40, 0, 24, 32), sprite.rect);
            // A second call with the same texture hands back the cached sprite.
            Assert.Same(sprite, info.CreateSprite(texture));

            info.rect = new Rect(0, 0, 0, 10);
            // Without the dirty flag the cached sprite would come back. A zero width makes the new
            // sprite span the whole texture.
            info.isDirty = true;
            Sprite whole = info.CreateSprite(texture);
            Assert.Equal(new Rect(0, 0, 64, 64), whole.rect);
            // Passing true forces a new sprite even though nothing changed.
            Assert.NotSame(whole, info.CreateSprite(texture, true));

            // The sheet cuts the sprite again for another texture, and for one reloaded after a release.
            var data = ScriptableObject.CreateInstance<DynamicAssetData>();
            data.Add("a", new Rect(0, 0, 8, 8));
            Assert.Same(texture, data.GetSprite("a", texture).texture);
            var other = new Texture2D(16, 16);
            Assert.Same(other, data.GetSprite("a", other).texture);
            // Destroyed at once, so the sprite cut for it is dead when the new texture asks for
            // the same SpriteInfo.
            UnityEngine.Object.DestroyImmediate(other);
            var reloaded = new Texture2D(16, 16);
            Assert.Same(reloaded, data.GetSprite(data.RectAt(0), reloaded).texture);
        }
    }
}
