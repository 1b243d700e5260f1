using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Animation and animator loops, wobble, blink, cross-fade and jump.</summary>
    public class MotionTests : StandInTest
    {
        static AnimationClip Clip(string name, float length) => new AnimationClip { name = name, length = length };

        static Animation Animated(GameObject go, params string[] clips)
        {
            var animation = go.AddComponent<Animation>();
            // Every clip added here lasts 0.5 s.
            foreach (string clip in clips)
                animation.AddClip(Clip(clip, 0.5f), clip);
            return animation;
        }

        // An animator with one 0.25 s clip, looped three times by AnimatorControl01.
        static AnimatorControl01 Looper(out Animator animator)
        {
            var go = new GameObject("Hero");
            animator = go.AddComponent<Animator>();
            // The controller's only clip lasts 0.25 s, so three loops span 0.75 s.
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { Clip("Idle", 0.25f) } };
            var control = go.AddComponent<AnimatorControl01>();
            control.m_activePlay = true;
            control.m_loopTime = 3;
            return control;
        }

        static UIWidget Widget(string name) => new GameObject(name).AddComponent<UIWidget>();

        [Fact]
        public void AnimationControl01PlaysBatchesOfLoopsWithIntervals()
        {
            var go = new GameObject("Bird");
            Animation animation = Animated(go, "Wave");
            var control = go.AddComponent<AnimationControl01>();
            control.m_activePlay = true;
            // With each range fixed, the first play starts at 0.3 s, loop ends fall at 0.8 s and
            // 1.3 s, and after a 1 s wait the next batch starts at 2.3 s, between the 2.2 s and
            // 2.5 s checks.
            control.m_fristRandomPlayInterval = new Vector2(0.3f, 0.3f);
            control.m_playLoops = new Vector2(2, 2);
            control.m_playInterval = new Vector2(1, 1);
            int ends = 0;
            control.OnOncePlayFinish += s => { ends++; return false; };

            StandIn.RunFor(0.25f);
            Assert.False(animation.isPlaying);
            StandIn.RunFor(0.2f);               // 0.45: the delayed first play
            Assert.True(animation.IsPlaying("Wave"));
            StandIn.RunFor(0.55f);              // 1.0: one clip end, the second loop plays
            Assert.Equal(1, ends);
            Assert.True(animation.isPlaying);
            StandIn.RunFor(0.5f);               // 1.5: the batch of two is over
            Assert.Equal(2, ends);
            Assert.False(animation.isPlaying);
            StandIn.RunFor(0.7f);               // 2.2: still waiting the interval
            Assert.False(animation.isPlaying);
            StandIn.RunFor(0.3f);               // 2.5: the next batch
            Assert.True(animation.isPlaying);

            // StopAnimation ends playback and cancels the pending batch: nothing plays and no end
            // is counted in the next 3 s.
            control.StopAnimation();
            StandIn.RunFor(3f);
            Assert.False(animation.isPlaying);
            Assert.Equal(2, ends);
        }

        [Fact]
        public void AnimationControl02PlaysAfterItsDelayAndFallsBackToFirstClip()
        {
            var go = new GameObject("Cat");
            Animation animation = Animated(go, "Blink", "Jump");
            var control = go.AddComponent<AnimationControl02>();
            control.m_activePlay = true;
            // Only the first delay is set, so play begins at 0.4 s, between the 0.35 s and 0.45 s
            // checks.
            control.m_fristRandomPlayInterval = new Vector2(0.4f, 0.4f);

            StandIn.RunFor(0.35f);
            Assert.False(animation.isPlaying);
            StandIn.RunFor(0.1f);
            // With no name given, the first clip added, Blink, plays.
            Assert.True(animation.IsPlaying("Blink"));

            Assert.True(control.StartAnimation("Jump"));
            Assert.True(animation.IsPlaying("Jump"));
            // An unknown name still returns true and falls back to the first clip, replacing the
            // one that was playing.
            Assert.True(control.StartAnimation("Missing"));
            Assert.True(animation.IsPlaying("Blink"));
            Assert.False(animation.IsPlaying("Jump"));
        }

        [Fact]
        public void AnimationControlsSharingAClipEndOncePerPass()
        {
            // One clip object is added to two Animations; the handler on the second controller
            // must see its pass end exactly once in 0.6 s, just past the clip's 0.5 s.
            AnimationClip wave = Clip("Wave", 0.5f);
            AnimationControlBase control = null;
            foreach (string name in new[] { "Bird", "Bird (1)" })
            {
                var go = new GameObject(name);
                go.AddComponent<Animation>().AddClip(wave, "Wave");
                control = go.AddComponent<AnimationControlBase>();
            }
            int ends = 0;
            control.OnOncePlayFinish += s => { ends++; return false; };

            Assert.True(control.StartAnimation());
            StandIn.RunFor(0.6f);
            Assert.Equal(1, ends);
        }

        [Fact]
        public void AnimatorControl01LoopsThenRaisesAllFinishResetsAndStops()
        {
            AnimatorControl01 control = Looper(out Animator animator);
            int once = 0, all = 0;
            control.OnOncePlayFinish += s => { once++; return false; };
            control.OnAllPlayFinish += s => { all++; return false; };

            // Passes end at 0.25 s and 0.5 s, so two by 0.6 s; the third, at 0.75 s, raises
            // OnAllPlayFinish, sets speed to 0 and rewinds the state to normalized time 0.
            StandIn.RunFor(0.6f);
            Assert.Equal(2, once);
            Assert.Equal(0, all);
            StandIn.RunFor(0.4f);
            Assert.Equal(3, once);
            Assert.Equal(1, all);
            Assert.Equal(0f, animator.speed);
            Assert.Equal(0f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
            // Once stopped, no further passes are counted.
            StandIn.RunFor(1f);
            Assert.Equal(3, once);
        }

        [Fact]
        public void AnimatorControl01OnceHandlerReturningTrueStopsIt()
        {
            AnimatorControl01 control = Looper(out Animator animator);
            int once = 0, all = 0;
            // Returning true stops the animator at the first pass end, 0.25 s: speed is still 1 at
            // 0.2 s and 0 at 0.4 s, and OnAllPlayFinish never fires.
            control.OnOncePlayFinish += s => { once++; return true; };
            control.OnAllPlayFinish += s => { all++; return false; };

            StandIn.RunFor(0.2f);
            Assert.Equal(1f, animator.speed);
            StandIn.RunFor(0.2f);
            Assert.Equal(0f, animator.speed);
            Assert.Equal(0, all);
            StandIn.RunFor(0.5f);               // stopped: the finished pass is not counted again
            Assert.Equal(1, once);
        }

        // Awake reads the fields, so they are set while the object is inactive.
        static Tween01 Wobbler(Vector3 rest, System.Action<Tween01> setup)
        {
            var go = new GameObject("Leaf");
            // An inactive object delays Awake until SetActive(true), which comes after setup has
            // filled the fields.
            go.SetActive(false);
            go.transform.localPosition = rest;
            var tween = go.AddComponent<Tween01>();
            setup(tween);
            go.SetActive(true);
            return tween;
        }

        /// <summary>
        /// Maps z from 0..360 to -180..180, so 350 reads as -10 and swings below zero compare as
        /// negative.
        /// </summary>
        static float Z(Transform t) => t.localEulerAngles.z > 180 ? t.localEulerAngles.z - 360 : t.localEulerAngles.z;

        [Fact]
        public void Tween01WobblesAroundRestPoseAndRestores()
        {
            // Only the z range is set; the expected extremes put x between 10 and 11.5 and y
            // between 5 and 5.5 above the rest pose, with z between 0 and 20.
            Tween01 tween = Wobbler(new Vector3(10, 5, 2), t => t.m_ZRange = new Vector2(20, 0));
            Transform tr = tween.transform;
            float minX = 99, maxX = -99, minY = 99, maxY = -99, minZ = 99, maxZ = -99;
            // Samples the pose after each of 60 frames and keeps the extremes.
            for (int i = 0; i < 60; i++)
            {
                StandIn.Step();
                Vector3 p = tr.localPosition;
                minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
                minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
                minZ = Mathf.Min(minZ, Z(tr)); maxZ = Mathf.Max(maxZ, Z(tr));
            }
            Assert.InRange(minX, 9.98f, 10.02f);
            Assert.InRange(maxX, 11.48f, 11.52f);
            Assert.InRange(minY, 4.98f, 5.02f);
            Assert.InRange(maxY, 5.48f, 5.52f);
            Assert.InRange(minZ, -0.1f, 0.3f);
            Assert.InRange(maxZ, 19.7f, 20.1f);

            // Stopping with all three flags true restores the rest pose: position exactly (10,5,2)
            // and z 0.
            tween.StopAllTween(true, true, true);
            StandIn.RunFor(0.5f);
            Assert.Equal(new Vector3(10, 5, 2), tr.localPosition);
            Assert.Equal(0f, Z(tr), 3);
        }

        [Fact]
        public void Tween01RandomZStartAtTheSecondEndSwingsWithinItsRange()
        {
            // Rand picks either end: wake leaves until one starts at the second end (-20).
            Transform leaf = null;
            // Each try builds a new leaf; the loop ends once a leaf's z is 0 or below, or after 64
            // tries, and leaves from earlier tries stay in the scene.
            for (int i = 0; i < 64 && (leaf == null || Z(leaf) > 0); i++)
                leaf = Wobbler(Vector3.zero, t =>
                {
                    t.m_XMoveOpen = t.m_YMoveOpen = false;
                    t.m_ZRange = new Vector2(20, -20);
                    t.m_ZstartOffset = Tween01.StartOffset.Rand;
                }).transform;
            Assert.Equal(-20f, Z(leaf), 3);
            // Starting at -20, the swing must reach both ends within 30 frames.
            float min = 0, max = 0;
            for (int i = 0; i < 30; i++)
            {
                StandIn.Step();
                (min, max) = (Mathf.Min(min, Z(leaf)), Mathf.Max(max, Z(leaf)));
            }
            Assert.InRange(min, -20.5f, -19.5f);
            Assert.InRange(max, 19.5f, 20.5f);
        }

        static Tween02 Blinker(UIWidget widget)
        {
            // Every range has equal ends: a 0.5 s wait, then a 0.2 s fade toward alpha 0.2, for
            // one loop.
            var tween = widget.gameObject.AddComponent<Tween02>();
            tween.m_TweenAlpha = 0.2f;
            tween.m_alphaChangeInterval = new Vector2(0.5f, 0.5f);
            tween.m_alphaChangeTime = new Vector2(0.2f, 0.2f);
            tween.m_alphaChangeLoops = new Vector2(1, 1);
            return tween;
        }

        [Fact]
        public void Tween02BlinksWidgetAlphaAndStartsAgainAfterInterval()
        {
            UIWidget widget = Widget("Star");
            Tween02 tween = Blinker(widget);

            // Alpha stays 1 through the wait, is near 0.2 at 0.7 s, is back at 1 by 1.0 s, and is
            // fading again at 1.6 s after another wait.
            StandIn.RunFor(0.45f);
            Assert.Equal(1f, widget.alpha);
            StandIn.RunFor(0.25f);              // 0.7: faded out
            Assert.InRange(widget.alpha, 0.2f, 0.3f);
            StandIn.RunFor(0.3f);               // 1.0: yoyo back, then reset
            Assert.Equal(1f, widget.alpha);
            StandIn.RunFor(0.6f);               // 1.6: the second blink
            Assert.InRange(widget.alpha, 0.2f, 0.5f);

            // StopAllTween freezes alpha where it is rather than restoring it.
            tween.StopAllTween();
            float alpha = widget.alpha;
            StandIn.RunFor(2f);
            Assert.Equal(alpha, widget.alpha);
        }

        [Fact]
        public void Tween02TweensBackToDefaultAlphaWhenAsked()
        {
            UIWidget widget = Widget("Star");
            Tween02 tween = Blinker(widget);
            // With Restart and m_finishTweenToDefault, the fade ends at 0.7 s and a second tween
            // carries alpha to 0.6 instead of 1.
            tween.m_finishTweenToDefault = true;
            tween.m_alphaChangeLoopsType = DG.Tweening.LoopType.Restart;
            tween.m_defaultAlpha = 0.6f;

            StandIn.RunFor(0.75f);              // 0.75: the fade done, tweening back
            Assert.InRange(widget.alpha, 0.2f, 0.35f);
            StandIn.RunFor(0.3f);               // 1.05: at the default alpha
            Assert.Equal(0.6f, widget.alpha, 3);
            StandIn.RunFor(0.6f);               // 1.65: the next fade
            Assert.InRange(widget.alpha, 0.2f, 0.5f);
        }

        static Tween03 CrossFader(GameObject[] group1, GameObject[] group2)
        {
            var tween = new GameObject("Sky").AddComponent<Tween03>();
            tween.m_group1 = group1;
            tween.m_group2 = group2;
            // A 0.5 s wait followed by a 0.2 s cross-fade, with each range fixed.
            tween.m_alphaChangeInterval = new Vector2(0.5f, 0.5f);
            tween.m_alphaChangeTime = new Vector2(0.2f, 0.2f);
            return tween;
        }

        [Fact]
        public void Tween03CrossFadesTwoGroupsAndSwapsBack()
        {
            UIWidget day = Widget("Day"), night = Widget("Night");
            night.gameObject.SetActive(false);
            Tween03 tween = CrossFader(new[] { day.gameObject }, new[] { night.gameObject });

            // After one frame the hidden group is active at alpha 0, while group 1 stays at 1.
            StandIn.Step();
            Assert.Equal(1f, day.alpha);
            Assert.Equal(0f, night.alpha);
            Assert.True(night.gameObject.activeSelf);
            // By 0.8 s, past the 0.5 s wait and 0.2 s fade, group 2 is shown and group 1 is
            // hidden; a further 0.7 s swaps them back.
            StandIn.RunFor(0.8f);
            Assert.Equal(0f, day.alpha);
            Assert.Equal(1f, night.alpha);
            Assert.False(tween.m_group1Visible);
            StandIn.RunFor(0.7f);
            Assert.Equal(1f, day.alpha);
            Assert.Equal(0f, night.alpha);
        }

        [Fact]
        public void Tween03FadesTheOnlyGroupWhenTheOtherIsNull()
        {
            UIWidget night = Widget("Night");
            // A null group 1 is skipped, and group 2 still fades in and out on the same schedule.
            CrossFader(null, new[] { night.gameObject });

            StandIn.Step();
            Assert.Equal(0f, night.alpha);
            StandIn.RunFor(0.8f);
            Assert.Equal(1f, night.alpha);
            StandIn.RunFor(0.7f);
            Assert.Equal(0f, night.alpha);
        }

        [Fact]
        public void TweenJump01ArcsToEndValueAndRaisesAllFinish()
        {
            var go = new GameObject("Frog");
            var jump = go.AddComponent<TweenJump01>();
            // m_autoPlay starts the jump with no call, using a power of 50 over 0.5 s.
            jump.m_autoPlay = true;
            jump.m_endValue = new Vector3(100, 0, 0);
            jump.m_jumpPower = 50;
            jump.m_duration = 0.5f;
            int finished = 0;
            jump.OnAllPlayFinish += s => { finished++; return false; };

            StandIn.RunFor(0.27f);
            // At 0.27 s, just past halfway, y lies between 30 and 50, no higher than the jump
            // power.
            Assert.InRange(go.transform.localPosition.y, 30f, 50f);
            Assert.Equal(0, finished);
            StandIn.RunFor(0.4f);
            // At the end the frog sits exactly on m_endValue, and OnAllPlayFinish has fired once.
            Assert.Equal(new Vector3(100, 0, 0), go.transform.localPosition);
            Assert.Equal(1, finished);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TweenJump01LandsOnItsEndObject(bool world)
        {
            var pond = new GameObject("Pond");
            // The parent's (5,5,0) offset separates world from local: the pad, which has no
            // parent, is at (30,-10,0) both ways. A world jump therefore puts the frog at local
            // (25,-15,0), and a local jump puts it at world (35,-5,0).
            pond.transform.position = new Vector3(5, 5, 0);
            var frog = new GameObject("Frog");
            frog.transform.SetParent(pond.transform, false);
            var pad = new GameObject("Pad");
            pad.transform.position = new Vector3(30, -10, 0);
            var jump = frog.AddComponent<TweenJump01>();
            jump.m_endGameObject = pad;
            jump.m_useWorld = world;
            jump.m_duration = 0.3f;

            jump.PlayTween();
            StandIn.RunFor(0.5f);
            if (world)
                Assert.Equal(pad.transform.position, frog.transform.position);
            else
                Assert.Equal(pad.transform.localPosition, frog.transform.localPosition);
        }

        [Fact]
        public void TweenJump01StopAllTweenEndsWithoutFinish()
        {
            var jump = new GameObject("Frog").AddComponent<TweenJump01>();
            jump.m_endValue = new Vector3(100, 0, 0);
            jump.m_duration = 0.5f;
            int finished = 0;
            jump.OnAllPlayFinish += s => { finished++; return false; };

            jump.PlayTween();
            StandIn.RunFor(0.2f);
            // Stopping mid-arc keeps the current position and never raises OnAllPlayFinish.
            jump.StopAllTween();
            Vector3 stopped = jump.transform.localPosition;
            StandIn.RunFor(0.6f);
            Assert.Equal(stopped, jump.transform.localPosition);
            Assert.Equal(0, finished);
        }
    }
}
