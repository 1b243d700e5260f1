/*
 * Drives CanvasUtil through a quad seen by a camera and checks several things: brush stamps on its
 * render texture, the tile counter behind the draw percentage, the pre-draw listener, clearing,
 * texture swaps with saving, and material lookup. Every test builds its canvas through Canvas().
 * That method writes the brush, textures and shaders under the G1 game folder before CanvasUtil
 * loads them. Positions go in either as rays from RayAt or as world points on the quad, and
 * results are read back one pixel at a time through Pixel.
 */
using AssetBundleBrowser.AssetBundlePacker;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CanvasUtilTests : StandInTest
    {
        static readonly Color Blue = new Color(0, 0, 1, 1);
        static readonly Color32 Painted = new Color32(0, 0, 255, 255), Empty = new Color32(0, 0, 0, 0);

        // A 2×2 quad at z = 0 facing a camera at z = -10, painted by CanvasUtil (256 px, 5×5 tiles).
        CanvasUtil Canvas()
        {
            // The files below are written under Assets/Game/G1 to match this folder name, and
            // later calls such as SetMainTexture("Textures/main.png") give paths relative to that
            // folder.
            ResourcesManager.SetGameFolderName("G1");
            WriteBytes("Assets/Game/G1/UI/Paint/Brush.png", Png(8, 8, new Color32(255, 255, 255, 255)));
            WriteBytes("Assets/Game/G1/Textures/none_texture.png", Png(4, 4, new Color32(255, 255, 255, 255)));
            WriteFile("Assets/Game/G1/Shader/WJDrawTexture.shader", "Shader \"LBShader/Draw Texture\" {}");
            // Blend One Zero is ShaderLab's replace mode: the drawn colour overwrites the
            // destination instead of mixing with it.
            WriteFile("Assets/Game/G1/Shader/LBCoverDest.shader", "Shader \"LBShader/CoverDest\" {\n    Blend One Zero\n}");
            // Sits on the same z = -10 plane that RayAt starts its rays from.
            new GameObject("Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);

            var go = new GameObject("Canvas");
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("none"));
            var canvas = go.AddComponent<CanvasUtil>();
            // No MeshCollider is added here, so this lookup relies on adding CanvasUtil having
            // brought one along. Its mesh maps x and y in -1..1 to uv (x + 1) / 2.
            go.GetComponent<MeshCollider>().sharedMesh = new Mesh
            {
                vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(-1, 1, 0), new Vector3(1, 1, 0) },
                uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) },
                triangles = new[] { 0, 3, 1, 3, 0, 2 },
            };
            canvas.SetDefaultCanvasMaterial();
            StandIn.Step();
            return canvas;
        }

        /// <summary>
        /// Turns a uv on the quad into a ray along the camera's view. For example, (0.25, 0.75)
        /// starts at (-0.5, 0.5, -10) and lands at that uv, which is pixel (64, 192) of the 256-px
        /// texture. Values outside 0..1, as in RayAt(2, 2), start off the quad and miss it.
        /// </summary>
        static Ray RayAt(float u, float v) => new Ray(new Vector3(u * 2 - 1, v * 2 - 1, -10), Vector3.forward);

        // The render texture's pixel at (x, y), y from the bottom.
        static Color32 Pixel(CanvasUtil canvas, int x, int y)
        {
            // ReadPixels copies from whichever RenderTexture is active, so the canvas's texture is
            // made active for the read and the active slot is reset afterwards.
            RenderTexture.active = canvas.mRenderTexture;
            var one = new Texture2D(1, 1);
            one.ReadPixels(new Rect(x, y, 1, 1), 0, 0);
            RenderTexture.active = null;
            return one.GetPixels32()[0];
        }

        [Fact]
        public void BrushStampsWhereTheRayHitsAndCountsEachTileOnce()
        {
            CanvasUtil canvas = Canvas();
            // (64, 192) is where the first stamp lands. (64, 64) lies in the other half, and (69,
            // 192) is 5 px to its right, outside a size-one brush.
            Assert.Equal(Empty, Pixel(canvas, 64, 192));
            Assert.True(canvas.DrawPoint(RayAt(0.25f, 0.75f), Blue, Vector2.one));
            Assert.Equal(Painted, Pixel(canvas, 64, 192));
            Assert.Equal(Empty, Pixel(canvas, 64, 64));
            Assert.Equal(Empty, Pixel(canvas, 69, 192));
            // uv (0.3, 0.7) is pixel (76.8, 179.2). With 256 / 5 = 51.2 px tiles that is still
            // column 1, row 3, the tile of the first stamp, so the count stays at 1.
            canvas.DrawPoint(RayAt(0.3f, 0.7f), Blue, Vector2.one);
            Assert.Equal(1, canvas.FillCount);

            // A world point on the quad: (0.5, -0.5, 0) is uv (0.75, 0.25), pixel (192, 64), tile
            // column 3, row 1. A size of 2 reaches pixel 198, 6 px off centre, where the size-one
            // brush left 5 px empty.
            Assert.True(canvas.DrawPoint(new Vector3(0.5f, -0.5f, 0), Blue, new Vector2(2, 2)));
            Assert.Equal(Painted, Pixel(canvas, 198, 64));
            Assert.Equal(2, canvas.FillCount);
            // Two of the 5 × 5 = 25 tiles are filled, giving 0.08. The threshold is met at
            // equality, while the parameterless call's threshold lies above it.
            Assert.Equal(2 / 25f, canvas.GetDrawPercentage());
            Assert.True(canvas.IsFinishDraw(0.08f));
            Assert.False(canvas.IsFinishDraw());
            Assert.False(canvas.DrawPoint(RayAt(2, 2), Blue, Vector2.one));
        }

        [Fact]
        public void ListenerSkipsTheStampAndClearsResetPixelsOrCount()
        {
            CanvasUtil canvas = Canvas();
            bool skip = true;
            // The lambda reads skip each time it is called, so flipping the local below changes
            // the listener's answer without subscribing again. Returning true skips the stamp.
            canvas.OnDrawRendererBefore += sender => skip;
            Assert.False(canvas.DrawPoint(RayAt(0.25f, 0.75f), Blue, Vector2.one));
            Assert.Equal(Empty, Pixel(canvas, 64, 192));
            Assert.Equal(0, canvas.FillCount);

            skip = false;
            canvas.DrawPoint(RayAt(0.25f, 0.75f), Blue, Vector2.one);
            // Only the pixels go: the filled tile stays counted, and drawing into it again adds
            // nothing.
            canvas.ClearDrawRender();
            Assert.Equal(Empty, Pixel(canvas, 64, 192));
            Assert.Equal(1, canvas.FillCount);

            canvas.DrawPoint(RayAt(0.25f, 0.75f), Blue, Vector2.one);
            Assert.Equal(1, canvas.FillCount);
            // Clear resets both the pixels and the tile count, so the same tile counts anew.
            canvas.Clear();
            Assert.Equal(Empty, Pixel(canvas, 64, 192));
            Assert.Equal(0, canvas.FillCount);
            canvas.DrawPoint(RayAt(0.25f, 0.75f), Blue, Vector2.one);
            Assert.Equal(1, canvas.FillCount);
        }

        [Fact]
        public void SwapsTexturesAndSavesTheStrokesUpright()
        {
            CanvasUtil canvas = Canvas();
            // 16×8, bottom half green, top half yellow.
            var picture = new Texture2D(16, 8);
            var pixels = new Color32[128];
            // Pixel arrays run row by row from the bottom, so i < 64 fills rows 0 to 3 and the
            // rest fills rows 4 to 7.
            for (int i = 0; i < 128; i++) pixels[i] = i < 64 ? new Color32(0, 255, 0, 255) : new Color32(255, 255, 0, 255);
            picture.SetPixels32(pixels);
            WriteBytes("Assets/Game/G1/Textures/main.png", picture.EncodeToPNG());
            WriteBytes("Assets/Game/G1/Textures/target.png", Png(4, 4, new Color32(9, 9, 9, 255)));
            WriteFile("Assets/Game/G1/Shader/CanvasCleanEffectSave.shader", "Shader \"Custom/CanvasCleanEffectSave\" {}");
            WriteFile("Assets/Game/G1/Shader/CanvasDrawColorWithAlphaAddEffectSave.shader", "Shader \"Custom/CanvasDrawColorWithAlphaAddEffectSave\" {}");

            // Both paths are relative to the game folder set in Canvas().
            canvas.SetMainTexture("Textures/main.png");
            canvas.SetTargetTexture("Textures/target.png");
            Assert.Equal(16, canvas.CanvasMaterial.GetTexture("_MainTex").width);
            Assert.Equal(4, canvas.CanvasMaterial.GetTexture("_TargetTex").width);

            // 32-px strokes on the 256-px draw layer; each covers saved pixels (3, 5), (4, 5) or (11, 1), (12, 1).
            canvas.DrawPoint(RayAt(0.25f, 0.75f), Blue, new Vector2(4, 4));
            canvas.DrawPoint(RayAt(0.75f, 0.25f), Color.red, new Vector2(4, 4));
            foreach (string shader in new[] { CanvasUtil.mCanvasCleanEffectSaveShader, "Custom/CanvasDrawColorWithAlphaAddEffectSave" })
            {
                // The clean effect shows the target under the strokes; the other save shows their colours.
                bool clean = shader == CanvasUtil.mCanvasCleanEffectSaveShader;
                var expected = (Color32[])pixels.Clone();
                // An index is y · 16 + x, so 83 and 84 are (3, 5) and (4, 5), and 27 and 28 are
                // (11, 1) and (12, 1). Every other pixel of the picture must come through
                // unchanged.
                expected[83] = expected[84] = clean ? new Color32(9, 9, 9, 255) : Painted;
                expected[27] = expected[28] = clean ? new Color32(9, 9, 9, 255) : new Color32(255, 0, 0, 255);
                canvas.SaveTextureShader = shader;
                var saved = new Texture2D(16, 8);
                // Both save calls write into the 16 × 8 texture they are handed, and both must
                // give the same upright pixels for the shader in use.
                canvas.Save2Texture(ref saved);
                Assert.Equal(expected, saved.GetPixels32());
                var result = new Texture2D(16, 8);
                canvas.SaveResultToTexture(ref result);
                Assert.Equal(expected, result.GetPixels32());
            }
        }

        [Theory]
        [InlineData("Custom/CanvasCleanEffect", "CanvasCleanEffect")]
        [InlineData(CanvasUtil.mCanvasDrawColorShader, "CanvasDrawColorEffect")]
        [InlineData("Custom/CanvasDrawColorEffectInEyelash", "CanvasDrawColorEffectInEyelash")]
        public void GetMaterialFallsBackToItsOwnMaterialFile(string shaderName, string material)
        {
            CanvasUtil canvas = Canvas();
            foreach (string file in new[] { "CanvasCleanEffect", "CanvasDrawColorEffect", "CanvasDrawColorEffectInEyelash" })
                WriteFile("Assets/Game/G1/Material/" + file + ".mat", "{\"shader\":\"M/" + file + "\"}");
            // Each .mat names an M/ shader unlike the one asked for, so a matching material name
            // shows the file was chosen from the requested shader name. ?. turns a null result
            // into a failed comparison rather than an exception.
            Assert.Equal(material, canvas.GetMaterial(shaderName)?.name);
        }
    }
}
