using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NguiToolsTests : StandInTest
    {
        /// <summary>
        /// Receives the button's click by message name; taps counts how often Tap ran, so a test
        /// can check the handler fired once.
        /// </summary>
        public class Tapper : MonoBehaviour
        {
            public int taps;
            void Tap() { taps++; }
        }

        /// <summary>
        /// Every test in the class runs on a 480x270 full screen, and the expected pixel and NGUI
        /// values below come from these two numbers.
        /// </summary>
        public NguiToolsTests() { Screen.SetResolution(480, 270, true); }

        // "UI Root" laid out for 135 px (0.5 NGUI units a pixel), its UI camera showing a world unit a pixel.
        static Camera UiRoot()
        {
            var root = new GameObject("UI Root");
            // A manualHeight of 135 against the 270-pixel screen height gives the 0.5 NGUI units a
            // pixel used by the conversions.
            root.AddComponent<UIRoot>().manualHeight = 135;
            Camera ui = Cam("UICamera", root.transform);
            ui.orthographic = true;
            // An orthographic size of 135 is half the view height, so 270 world units fill 270
            // pixels and world offsets map one to one onto pixels.
            ui.orthographicSize = 135;
            ui.gameObject.AddComponent<UICamera>();
            return ui;
        }

        static Camera Cam(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            // With worldPositionStays false the camera keeps local coordinates, so the -10 below
            // is measured from the root.
            go.transform.SetParent(parent, false);
            // Ten units back on z keeps objects placed at z 0 in front of the camera.
            go.transform.localPosition = new Vector3(0, 0, -10);
            return go.AddComponent<Camera>();
        }

        [Fact]
        public void ConvertsUnitsAndMeasuresOnScreen()
        {
            // Without any UIRoot the conversion returns the pixel value unchanged and logs the
            // warning checked next.
            Assert.Equal(200f, WJNGUITools.Pixel2Ngui(200f));
            Assert.Contains(StandIn.Logs, l => l.Contains("Pixel2Ngui: not found UIRoot."));
            Camera ui = UiRoot();
            Camera world = Cam("Main Camera");
            world.gameObject.tag = "MainCamera";
            // 200 pixels times 135/270 gives 100 NGUI units. The vector form halves each component
            // the same way, and Ngui2Pixel doubles 100 back to 200.
            Assert.Equal(100f, WJNGUITools.Pixel2Ngui(200f));
            Assert.Equal(new Vector2(100, 50), WJNGUITools.Pixel2Ngui(new Vector2(200, 100)));
            Assert.Equal(200f, WJNGUITools.Ngui2Pixel(100f));

            var a = Child<UIWidget>(ui.transform.parent.gameObject, "A").gameObject;
            var b = Child<UIWidget>(ui.transform.parent.gameObject, "B").gameObject;
            b.transform.position = new Vector3(300, 400, 0);
            // A widget under the UI Root resolves to the UI camera, while a loose object resolves
            // to the camera tagged MainCamera.
            Assert.Same(ui, WJNGUITools.QueryCamera(a));
            Assert.Same(world, WJNGUITools.QueryCamera(new GameObject("Cube")));
            // B sits 300 and 400 world units from the screen centre (240, 135), which is pixel
            // (540, 535); halved into NGUI units that is (270, 267.5).
            Assert.Equal(new Vector3(270, 267.5f, 0), WJNGUITools.QueryPositionInScreen(b));
            // A stays at the origin, so the two are 500 pixels apart (a 300-400-500 triangle),
            // which is 250 NGUI units, compared to three decimals.
            Assert.Equal(250f, WJNGUITools.QueryDistanceInScreen(a, b), 3);
        }

        [Fact]
        public void CapturesWithA3DWatermarkAtTheBottomRight()
        {
            UiRoot();
            Camera cam = Cam("Main Camera");
            cam.gameObject.tag = "MainCamera";
            cam.clearFlags = CameraClearFlags.SolidColor;
            cam.backgroundColor = Color.red;
            // The watermark image is loaded by the name "Logo" from Resources, so it is written
            // under Assets/Resources first.
            WriteBytes("Assets/Resources/Logo.png", Png(64, 32, new Color32(0, 0, 255, 255)));

            Texture2D shot = WJNGUITools.CaptureScreenWithWaterMark3D("Logo");

            // The 3D watermark is built as the main camera's first child, and its material carries
            // the 64-pixel-wide logo texture.
            Transform mark = cam.transform.GetChild(0);
            Assert.Equal(64, mark.GetComponent<MeshRenderer>().material.mainTexture.width);
            // 64x32 NGUI units are 128x64 pixels, flush with the right and bottom edges.
            Vector3 corner = cam.WorldToScreenPoint(mark.TransformPoint(new Vector3(0.5f, -0.5f, 0)));
            Vector3 opposite = cam.WorldToScreenPoint(mark.TransformPoint(new Vector3(-0.5f, 0.5f, 0)));
            Assert.Equal(480f, corner.x, 1);
            Assert.Equal(0f, corner.y, 1);
            // 480 minus 128 is 352 and 0 plus 64 is 64, the far corner of a 128x64-pixel logo.
            Assert.Equal(352f, opposite.x, 1);
            Assert.Equal(64f, opposite.y, 1);
            // The shot covers the whole screen. Its first pixel is the bottom-left corner, away
            // from the watermark, so it shows the red clear colour.
            Assert.Equal((480, 270), (shot.width, shot.height));
            Assert.Equal(new Color32(255, 0, 0, 255), shot.GetPixels32()[0]);
            // One frame later the watermark has been removed from the camera again.
            StandIn.Step();
            Assert.Equal(0, cam.transform.childCount);
        }

        [Fact]
        public void AppendsTheWatermarkTemplateOnlyAfterACapture()
        {
            Camera ui = UiRoot();
            // The depth of 5 is set so the test can check it is put back after the watermark pass.
            ui.depth = 5;
            var template = new GameObject("Template");
            UITexture texture = Child<UITexture>(template, "Texture");
            // The template starts inactive; appending activates it, and the finished pass hides it
            // again.
            template.SetActive(false);
            // AppendWatermarkTemplate works from the most recent capture, so one must exist before
            // the call.
            Texture2D first = WJUtils.CaptureScreen();
            Texture2D got = null;

            // With 0.1 and -10 passed, the template shows at once, textured with the last capture
            // at the screen's 240x135 NGUI size, and the UI camera drops to depth -10.
            WJNGUITools.AppendWatermarkTemplate(template, t => got = t, 0.1f, -10);
            Assert.True(template.activeSelf);
            Assert.Same(first, texture.mainTexture);
            Assert.Equal((240, 135), (texture.width, texture.height));
            Assert.Equal(-10f, ui.depth);
            StandIn.Step();
            // One frame is not enough. The callback arrives only after 0.1 s, with a new capture,
            // the template hidden and the camera depth back at 5.
            Assert.Null(got);
            StandIn.RunFor(0.1f);
            Assert.NotNull(got);
            Assert.NotSame(first, got);
            Assert.False(template.activeSelf);
            Assert.Equal(5f, ui.depth);

            // Clearing the stored capture makes the next call stop with the logged request to
            // capture first: no callback comes and the template stays hidden.
            WJUtils.s_lastCSRender = null;
            got = null;
            WJNGUITools.AppendWatermarkTemplate(template, t => got = t);
            StandIn.RunFor(0.5f);
            Assert.Null(got);
            Assert.False(template.activeSelf);
            Assert.Contains(StandIn.Logs, l => l.Contains("Please use CaptureScreen before call me!"));
        }

        [Fact]
        public void AddsButtonsAndSpritesAndSwapsAtlases()
        {
            var atlas = new GameObject("Atlas").AddComponent<UIAtlas>();
            atlas.spriteList.Add(new UISpriteData { name = "play", width = 80, height = 40 });
            atlas.spriteList.Add(new UISpriteData { name = "star", width = 8, height = 8 });
            var panel = new GameObject("Panel");
            var tapper = panel.AddComponent<Tapper>();

            // The button is named after its sprite and draws at depth 3 at the atlas size of
            // 80x40, with a box collider of the same size. Its OnClick sends "Tap" to tapper.
            GameObject button = WJNGUITools.AddButton(panel, atlas, "play", 3, tapper, "Tap");
            UISprite play = button.GetComponentInChildren<UISprite>();
            Assert.True(button.activeSelf);
            Assert.Equal(("play", 3, 80, 40), (button.name, play.depth, play.width, play.height));
            Assert.Equal(new Vector3(80, 40, 0), button.GetComponent<BoxCollider>().size);
            Assert.Same(play.gameObject, button.GetComponent<UIButton>().tweenTarget);
            // SendMessage stands in for an NGUI click: OnClick on the button reaches Tapper.Tap.
            button.SendMessage("OnClick", null);
            Assert.Equal(1, tapper.taps);

            play.width = 90;
            // The clone copies the sprite's current width of 90 rather than the atlas's 80, and
            // takes depth 7 and Unity's "(Clone)" suffix.
            UISprite copy = WJNGUITools.CloneSprite(play, panel, 7);
            Assert.Equal(("play(Clone)", 7, 90, 40, "play"), (copy.name, copy.depth, copy.width, copy.height, copy.spriteName));
            UISprite star = WJNGUITools.AddSprite(panel, atlas, "star");
            // Passing an object that is not an atlas yields null instead of a sprite.
            Assert.Null(WJNGUITools.AddSprite(panel, panel, "star"));

            var fresh = new GameObject("Fresh").AddComponent<UIAtlas>();
            fresh.spriteList.Add(new UISpriteData { name = "play" });
            // The fresh atlas lists only "play". Both play sprites move to it, and the star sprite
            // keeps the old atlas.
            WJNGUITools.ChangeChildrenUISpriteAtlas(panel, fresh);
            Assert.Same(fresh, play.atlas);
            Assert.Same(fresh, copy.atlas);
            Assert.Same(atlas, star.atlas);
        }

        [Fact]
        public void FadesTintsAndReordersWidgetTrees()
        {
            var root = new GameObject("Root");
            UIWidget top = root.AddComponent<UIWidget>();
            var group = new GameObject("Group");
            group.transform.SetParent(root.transform, false);
            UIWidget child = Child<UIWidget>(group, "Child");
            UIWidget hidden = Child<UIWidget>(root, "Hidden");
            hidden.gameObject.SetActive(false);
            (top.depth, child.depth, hidden.depth) = (1, 2, 3);

            // Every widget in the tree gets 10 added to its depth, including the root's own, a
            // nested one and an inactive one: 1, 2 and 3 become 11, 12 and 13.
            WJNGUITools.SetChildrenZOrder(root, 10);
            Assert.Equal((11, 12, 13), (top.depth, child.depth, hidden.depth));

            WJNGUITools.FadeOutChildren(root, 0.5f);
            // Halfway through the 0.5 s fade the alpha is in between and the root is still active.
            StandIn.RunFor(0.25f);
            Assert.InRange(child.alpha, 0.1f, 0.9f);
            Assert.True(root.activeSelf);
            StandIn.RunFor(0.3f);
            // Once the fade ends, the active widgets are at alpha 0 and the root is deactivated,
            // while the inactive widget keeps alpha 1.
            Assert.Equal((0f, 0f, 1f), (top.alpha, child.alpha, hidden.alpha));
            Assert.False(root.activeSelf);

            child.alpha = 0.5f;
            // Fading in reactivates the root and restarts from alpha 0, even for a widget left at
            // 0.5, but does not reactivate the inactive child.
            WJNGUITools.FadeInChildren(root, 0.5f);
            Assert.True(root.activeSelf);
            Assert.Equal(0f, child.alpha);
            StandIn.RunFor(0.6f);
            Assert.Equal((1f, 1f), (top.alpha, child.alpha));
            Assert.False(hidden.gameObject.activeSelf);

            // Tinting moves each widget's color to red over 0.5 s.
            WJNGUITools.TintToChildren(root, Color.red, 0.5f);
            StandIn.RunFor(0.6f);
            Assert.Equal(Color.red, child.color);

            // No widget on the root and an inactive first child: the next child's fade still hides it.
            var bare = new GameObject("Bare");
            Child<UIWidget>(bare, "Off").gameObject.SetActive(false);
            Child<UIWidget>(bare, "On");
            WJNGUITools.FadeOutChildren(bare, 0.5f);
            StandIn.RunFor(0.6f);
            Assert.False(bare.activeSelf);
        }

        // A scroll view with a 300x300 panel and 500x500 of content.
        static UIScrollView ScrollView(UIScrollView.Movement movement)
        {
            var go = new GameObject("ScrollView");
            // The panel is 300x300 and the child content 500x500, leaving 200 units of overflow on
            // each axis.
            var panel = go.AddComponent<UIPanel>();
            (panel.width, panel.height) = (300, 300);
            UIWidget content = Child<UIWidget>(go, "Content");
            (content.width, content.height) = (500, 500);
            UIScrollView view = go.AddComponent<UIScrollView>();
            // movement limits scrolling to one axis, which decides whether y or x is checked
            // below.
            view.movement = movement;
            return view;
        }

        [Fact]
        public void MovesScrollViewsOutAndSlidesThemIn()
        {
            UIScrollView vertical = ScrollView(UIScrollView.Movement.Vertical);
            UIScrollView horizontal = ScrollView(UIScrollView.Movement.Horizontal);
            // Top (left) edges line up at -100 (+100); a move goes at most the 200 of overflow.
            WJNGUITools.MoveScrollView(vertical);
            WJNGUITools.MoveScrollView(horizontal, 0.2f);
            // Three seconds let both moves finish: the vertical view ends at y 100 and the
            // horizontal one at x 0.
            StandIn.RunFor(3f);
            Assert.Equal(100f, vertical.transform.localPosition.y, 1);
            Assert.Equal(0f, horizontal.transform.localPosition.x, 1);

            // At 0.4 s the view has not moved. Three seconds later it has travelled the full 200
            // of overflow, from 100 to -100.
            WJNGUITools.ScrollViewAutoScroll(vertical, 5f, 0.5f);
            Assert.Equal(100f, vertical.transform.localPosition.y, 1);
            StandIn.RunFor(0.4f);
            Assert.Equal(100f, vertical.transform.localPosition.y, 1);
            StandIn.RunFor(3f);
            Assert.Equal(-100f, vertical.transform.localPosition.y, 1);
        }
    }
}
