/*
 * Tests the CircleTip and FingerTip hint components on a board placed at x=100, so a target given
 * in world space shows up as a local offset 100 smaller in x. Each hint starts inactive with an
 * Animation of 0.3 s clips, has its component fields set, and is then activated. The tests time
 * clip starts against m_interval and check that a hint is at scale 2 while playing and at scale
 * zero and its rest position between plays. They also follow the OnBeforePlay, OnPlayFinish and
 * OnAllPlayFinish events, tip-object gating in CanPlay, sequence groups, and play lists with move,
 * finish and fade settings.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>CircleTip and FingerTip hints, their clips ending by animation events.</summary>
    public class HintTests : StandInTest
    {
        /// <summary>
        /// Parent of every hint; its x offset of 100 makes the world-to-local conversion visible in
        /// the position checks.
        /// </summary>
        readonly GameObject board;

        public HintTests()
        {
            board = new GameObject("Board");
            board.transform.localPosition = new Vector3(100, 0, 0);
        }

        // An inactive hint under the board, holding an Animation with the named clips (0.3 s each);
        // the test configures its component and then activates it, as a prefab instance wakes.
        GameObject Hint(Vector3 position, params string[] clips)
        {
            var go = new GameObject("Hint");
            // Deactivated before configuration so the component wakes only after the test has set
            // its fields.
            go.SetActive(false);
            go.transform.SetParent(board.transform, false);
            go.transform.localPosition = position;
            // Scale 2 is what the tests expect while a clip plays; zero marks the hint as hidden.
            go.transform.localScale = new Vector3(2, 2, 2);
            var animation = go.AddComponent<Animation>();
            foreach (string clip in clips)
                animation.AddClip(new AnimationClip { name = clip, length = 0.3f }, clip);
            return go;
        }

        /// <summary>
        /// A target in world coordinates; for example, (130, 20) under the board at x=100 maps to
        /// local (30, 20).
        /// </summary>
        GameObject Spot(string name, float x, float y)
        {
            var go = new GameObject(name);
            go.transform.position = new Vector3(x, y, 0);
            return go;
        }

        [Fact]
        public void CircleTipShowsOnTipsObjectAfterIntervalAndHidesAtItsClipsEnd()
        {
            GameObject go = Hint(new Vector3(1, 1, 0), "Pulse");
            GameObject target = Spot("Target", 130, 20);
            var tip = go.AddComponent<CircleTip>();
            tip.m_aniName = "Pulse";
            tip.m_interval = 1;
            tip.m_useTipsObject = true;
            tip.m_moveToTipsObjectPlay = true;
            tip.m_tipsObjectList = new List<GameObject> { target };
            var finished = new List<string>();
            tip.OnPlayFinish += (sender, clip) => finished.Add(clip);
            go.SetActive(true);
            var animation = go.GetComponent<Animation>();
            // Activation hides the hint at once by zeroing its scale, before any interval has
            // passed.
            Assert.Equal(Vector3.zero, go.transform.localScale);

            StepUntil(() => animation.isPlaying);
            // With m_interval 1, the first play starts about one second after activation.
            Assert.InRange(Time.time, 0.98f, 1.05f);
            Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);
            // m_moveToTipsObjectPlay puts the hint on the target while playing: world (130, 20)
            // minus the board's 100 in x gives local (30, 20).
            Near(new Vector3(30, 20, 0), go.transform.localPosition);
            StepUntil(() => !animation.isPlaying);
            Assert.Equal(new[] { "Pulse" }, finished);
            Assert.Equal(Vector3.zero, go.transform.localScale);
            // After the clip, the hint returns to its configured local position and is hidden
            // again.
            Assert.Equal(new Vector3(1, 1, 0), go.transform.localPosition);
            // Second play: the first clip ran from about 1.0 s to 1.3 s, and the 1 s interval
            // added to that gives the 2.28 to 2.36 window.
            StepUntil(() => animation.isPlaying);
            Assert.InRange(Time.time, 2.28f, 2.36f);     // the interval counts from the clip's end

            Assert.True(tip.CanPlay());
            // With m_useTipsObject set and its only target removed, CanPlay turns false.
            tip.RemoveTipsObject(target);
            Assert.False(tip.CanPlay());
            tip.Stop();
            Assert.False(animation.isPlaying);
            Assert.Equal(Vector3.zero, go.transform.localScale);
            // Two seconds covers more than one interval plus a clip, so a still-stopped animation
            // shows that Stop also cancels the scheduled plays.
            StandIn.RunFor(2);
            Assert.False(animation.isPlaying);
        }

        [Fact]
        public void FingerTipSinglePlaysEachIntervalUnlessDraggedAndStops()
        {
            GameObject go = Hint(new Vector3(1, 1, 0), "HandClick");
            var tip = go.AddComponent<FingerTip>();
            tip.m_aniName = "HandClick";
            tip.m_interval = 0.5f;
            var played = new List<string>();
            tip.OnBeforePlay += (sender, clip) => played.Add("before " + clip);
            tip.OnPlayFinish += (sender, clip) => played.Add("finish " + clip);
            go.SetActive(true);
            var animation = go.GetComponent<Animation>();

            StepUntil(() => animation.isPlaying);
            Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);
            StepUntil(() => !animation.isPlaying);
            Assert.Equal(Vector3.zero, go.transform.localScale);
            Assert.Equal(new Vector3(1, 1, 0), go.transform.localPosition);
            StepUntil(() => animation.isPlaying);
            // 0.5 s interval: the first play runs from about 0.5 s to 0.8 s, so the second starts
            // near 1.3 s.
            Assert.InRange(Time.time, 1.28f, 1.36f);
            // OnBeforePlay fires at each start and OnPlayFinish at each end, so two starts and one
            // end give these three entries in this order.
            Assert.Equal(new[] { "before HandClick", "finish HandClick", "before HandClick" }, played);

            tip.m_useTipsObject = true;
            tip.m_tipsObjectList = new List<GameObject> { board };
            // While the board target is dragged, CanPlay is false unless m_dragTips allows hints
            // during a drag.
            tip.m_isDrag = true;
            Assert.False(tip.CanPlay());
            tip.m_dragTips = true;
            Assert.True(tip.CanPlay());
            tip.Stop();
            StandIn.RunFor(2);
            Assert.False(animation.isPlaying);
            Assert.Equal(Vector3.zero, go.transform.localScale);
        }

        [Fact]
        public void FingerTipSequencePlaysItsClipsInOrderMovingBetweenObjects()
        {
            GameObject go = Hint(Vector3.zero, "HandIn", "HandClick");
            GameObject button = Spot("Button", 110, 10);
            var tip = go.AddComponent<FingerTip>();
            // SequeneGroup plays the m_nameList clips one after another from a single Play call.
            tip.m_grounpType = FingerTip.GrounpType.SequeneGroup;
            tip.m_nameList = new List<string> { "HandIn", "HandClick" };
            // The entry tied to HandIn makes the test expect, after HandIn ends, a 0.2 s wait and
            // the hint moved to Button's local (10, 10) for HandClick.
            tip.m_moveList = new List<FingerTip.MoveToGameObject>
            {
                new FingerTip.MoveToGameObject { clipName = "HandIn", go = button, time = 0.2f },
            };
            var finished = new List<string>();
            tip.OnPlayFinish += (sender, clip) => finished.Add(clip);
            go.SetActive(true);
            var animation = go.GetComponent<Animation>();

            // Play starts the first clip immediately, with no interval wait.
            tip.Play();
            Assert.True(animation.IsPlaying("HandIn"));
            StepUntil(() => !animation.isPlaying);
            float end = Time.time;
            StepUntil(() => animation.IsPlaying("HandClick"));
            Assert.InRange(Time.time - end, 0.18f, 0.24f);
            Near(new Vector3(10, 10, 0), go.transform.localPosition);
            StepUntil(() => !animation.isPlaying);
            Assert.Equal(new[] { "HandIn", "HandClick" }, finished);
            // After the last clip, the hint is back at its rest position and hidden.
            Assert.Equal(Vector3.zero, go.transform.localPosition);
            Assert.Equal(Vector3.zero, go.transform.localScale);
        }

        [Fact]
        public void FingerTipPlayListMovesToEachFinishObjectFadesTheHandAndEnds()
        {
            GameObject go = Hint(Vector3.zero, "HandMove", "HandClick");
            var hand = new GameObject("Hand").AddComponent<UISprite>();
            hand.transform.SetParent(go.transform, false);
            var tip = go.AddComponent<FingerTip>();
            // PlayList steps through the m_moveList entries in order, each naming its clip and
            // optional objects and timings.
            tip.m_grounpType = FingerTip.GrounpType.PlayList;
            tip.m_moveList = new List<FingerTip.MoveToGameObject>
            {
                new FingerTip.MoveToGameObject { clipName = "HandMove", finishTime = 0.2f, fadeOutHandTime = 0.1f },
                new FingerTip.MoveToGameObject { clipName = "HandClick", time = 0.2f },
            };
            // Entry 0 starts at From, local (5, 5), and travels to its finish object To, local
            // (20, 5); entry 1 moves to Next, local (40, 30).
            tip.SetMoveToObject(Spot("From", 105, 5), 0);
            tip.SetFinishObject(Spot("To", 120, 5), 0);
            tip.SetMoveToObject(Spot("Next", 140, 30), 1);
            string allFinished = null;
            tip.OnAllPlayFinish += (sender, clip) => allFinished = clip;
            go.SetActive(true);
            var animation = go.GetComponent<Animation>();

            tip.Play();
            Assert.True(animation.IsPlaying("HandMove"));
            Near(new Vector3(5, 5, 0), go.transform.localPosition);
            // m_updateOpen is false while the list runs and true again once it has finished.
            Assert.False(tip.m_updateOpen);
            // By the first frame in which the hand's alpha drops below 1, the hint already sits at
            // To.
            StepUntil(() => hand.color.a < 1);
            Near(new Vector3(20, 5, 0), go.transform.localPosition);
            StepUntil(() => animation.IsPlaying("HandClick"));
            // When HandClick begins, the hand is fully faded and the hint has jumped to Next.
            Assert.Equal(0, hand.color.a);
            Near(new Vector3(40, 30, 0), go.transform.localPosition);
            // OnAllPlayFinish reports a clip name once the whole list ends; here it is the last
            // entry's HandClick.
            StepUntil(() => allFinished != null);
            Assert.Equal("HandClick", allFinished);
            Assert.Equal(Vector3.zero, go.transform.localPosition);
            Assert.Equal(Vector3.zero, go.transform.localScale);
            Assert.True(tip.m_updateOpen);

            // The next cycle shows the faded hand again; a last entry repeating a name ends the list.
            tip.m_moveList.Add(new FingerTip.MoveToGameObject { clipName = "HandMove", go = Spot("Back", 100, 0) });
            allFinished = null;
            tip.Play();
            // Play restores the hand's alpha to 1 at once.
            Assert.Equal(1, hand.color.a);
            StandIn.RunFor(2);
            // Within two seconds, the extended list finishes, reports HandMove and leaves no clip
            // playing.
            Assert.Equal("HandMove", allFinished);
            Assert.False(animation.isPlaying);
        }
    }
}
