/*
 * Checks small motion helpers by stepping frames. These are an orbit or ellipse around an object's
 * starting point, an object that follows another's displacement scaled and clamped, and a touch
 * follower that moves in whole units counted from drag distance. TransformUtil's saved pose,
 * depths and tweened restores are checked too. FixedSteps drives the orbit in 0.02 s steps, while
 * the tween tests let time run with RunFor so DOTween sequences can finish. The last test loads a
 * prefab described as JSON from Resources and checks the config lookups and the finish event on
 * its components.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>CircleTween01, FollowMoving01, FollowTouch, TransformUtil and the config holders.</summary>
    public class FollowTests : StandInTest
    {
        static void FixedSteps(int n)
        {
            // n steps cover 0.02 · n seconds, so 50 steps are one second.
            for (int i = 0; i < n; i++) StandIn.Step(0.02f);
        }

        [Fact]
        public void CircleTweenOrbitsItsCentreAtTheSetSpeedAndStopReturnsIt()
        {
            var go = new GameObject("Moon");
            // This starting position becomes the orbit's centre. Angle 0 is the point (1, 4, 1) to
            // its left, and z never changes.
            go.transform.localPosition = new Vector3(3, 4, 1);
            var orbit = go.AddComponent<CircleTween01>();
            orbit.m_radius = 2;
            FixedSteps(50);     // 50 fixed steps of 0.02 s at speed 10: angle 0.1 rad, clockwise
            // At angle 0.1, x = 3 - 2 cos 0.1 ≈ 1.01 and y = 4 + 2 sin 0.1 ≈ 4.20. Rising from the
            // left side of the centre is the clockwise direction.
            Near(new Vector3(3 - 2 * Mathf.Cos(0.1f), 4 + 2 * Mathf.Sin(0.1f), 1), go.transform.localPosition);

            // Stop(true) puts the object back on the centre, and later steps leave it there until
            // StartUpdate.
            orbit.Stop(true);
            Assert.Equal(new Vector3(3, 4, 1), go.transform.localPosition);
            FixedSteps(5);
            Assert.Equal(new Vector3(3, 4, 1), go.transform.localPosition);

            // An ellipse, anticlockwise, starting again from angle 0.
            orbit.m_isCircle = false;
            orbit.m_antiClockwise = true;
            // Width and height act as half-axes, 4 cos and 1 sin, so the anticlockwise path starts
            // on the right of the centre and rises.
            orbit.m_width = 4;
            orbit.m_height = 1;
            orbit.StartUpdate();
            FixedSteps(100);
            // 100 steps are 2 s, which is 0.2 rad at the default speed.
            Near(new Vector3(3 + 4 * Mathf.Cos(0.2f), 4 + Mathf.Sin(0.2f), 1), go.transform.localPosition);
        }

        [Fact]
        public void CircleTweenWrapsAfterAFullTurnWithoutAJump()
        {
            var go = new GameObject("Moon");
            var orbit = go.AddComponent<CircleTween01>();
            orbit.m_radius = 1;
            orbit.m_speedScale = 100;   // 0.02 rad a step: a full turn in about 315 steps
            // last starts at the origin, the centre, so the first step's distance of about 1 is
            // exempt from the jump check.
            Vector3 last = Vector3.zero;
            for (int i = 0; i < 330; i++)
            {
                StandIn.Step(0.02f);
                Vector3 p = go.transform.localPosition;
                // At 0.02 rad a step on radius 1, each move is a chord of about 0.02, so anything
                // over 0.05 means the angle jumped, such as at the wrap.
                Assert.True((p - last).magnitude < 0.05f || i == 0, "jump at step " + i);
                // The distance from the centre stays 1 to three decimals all the way round.
                Assert.Equal(1f, p.magnitude, 3);
                last = p;
            }
            // 330 steps run past one full turn. The end point is checked, within 0.01, against an
            // angle of 15 steps of 0.02 rad.
            Near(new Vector3(-Mathf.Cos(15 * 0.02f), Mathf.Sin(15 * 0.02f), 0), last, 0.01f);
        }

        [Fact]
        public void FollowMovingFollowsItsTargetByTheScaleWithinTheLimits()
        {
            var target = new GameObject("Target");
            target.transform.localPosition = new Vector3(5, 0, 0);
            var go = new GameObject("Shadow");
            // Inactive while it is configured, so the follower starts from these positions once
            // activated, and the first frame leaves it where it is.
            go.SetActive(false);
            go.transform.localPosition = new Vector3(1, 2, 3);
            var follow = go.AddComponent<FollowMoving01>();
            follow.m_followObject = target;
            // A z scale of 0 keeps the follower's z at 3 whatever the target's z does, and -1
            // mirrors y.
            follow.m_followScale = new Vector3(0.5f, -1, 0);
            follow.m_maxY = true;
            follow.m_maxPositionY = new Vector2(3, 0);    // limits in either order
            go.SetActive(true);
            StandIn.Step();
            Assert.Equal(new Vector3(1, 2, 3), go.transform.localPosition);

            target.transform.localPosition = new Vector3(25, 0.5f, 9);
            StandIn.Step();
            // The target has moved (20, 0.5, 9) since activation. Scaled by (0.5, -1, 0) that is
            // (10, -0.5, 0), added to (1, 2, 3).
            Assert.Equal(new Vector3(11, 1.5f, 3), go.transform.localPosition);

            // A total move of (-20, 4, 9) scales to (-10, -4, 0). That would put y at 2 - 4 = -2,
            // below the lower limit 0 taken from (3, 0).
            target.transform.localPosition = new Vector3(-15, 4, 9);
            StandIn.Step();
            Assert.Equal(new Vector3(-9, 0, 3), go.transform.localPosition);   // y clamped to its minimum
        }

        [Fact]
        public void FollowTouchMovesByStepCountsCappedTweenedOrSnapped()
        {
            var board = new GameObject("Board");
            // The board is offset, so touch points are worked out in the board's local space. At
            // maps an offset from rest to the matching world point.
            board.transform.localPosition = new Vector3(100, 50, 0);
            var go = new GameObject("Piece");
            go.transform.SetParent(board.transform, false);
            go.transform.localPosition = new Vector3(2, 1, 7);
            var touch = go.AddComponent<FollowTouch>();
            Vector3 rest = go.transform.localPosition;
            Vector3 At(float dx, float dy) => board.transform.TransformPoint(rest + new Vector3(dx, dy, 0));

            // Mul1st (steps 10, 13, 16.9, 21.97, 28.56...): 40 → 3 steps, -65 → -4; begin always tweens.
            touch.DoTouch(At(40, -65), FollowTouch.TouchType.Begin);
            // Begin tweens, so right after the call nothing has moved.
            Assert.Equal(rest, go.transform.localPosition);
            StandIn.RunFor(0.25f);
            Near(rest + new Vector3(3, -4, 0), go.transform.localPosition);

            // Mul1st 100 → 5 steps; Add1st (steps 10, 20, 30, 40...) 100 → 4, and y 1000 → 13 capped to 5.
            touch.m_tweenMove = true;
            touch.m_yLength = 5;
            touch.DoTouch(At(100, 1000), FollowTouch.TouchType.Moving);
            StandIn.RunFor(0.2f);
            Near(rest + new Vector3(5, 5, 0), go.transform.localPosition);
            touch.m_type = FollowTouch.Type.Add1st;
            touch.m_tweenMove = false;
            // Add1st sums run 10, 30, 60, 100, so 100 reaches exactly the fourth. With m_tweenMove
            // off the piece snaps during the call, and x counts from rest, not from the previous
            // (5, 5).
            touch.DoTouch(At(-100, 1000), FollowTouch.TouchType.Moving);
            Near(rest + new Vector3(-4, 5, 0), go.transform.localPosition);
            touch.DoTouch(At(5, -5), FollowTouch.TouchType.Moving);   // under one step
            Near(rest, go.transform.localPosition);
        }

        [Fact]
        public void FollowTouchRestoreTweensOrSnapsBackAndKillsTheRunningMove()
        {
            var go = new GameObject("Piece");
            go.transform.localPosition = new Vector3(2, 1, 0);
            var touch = go.AddComponent<FollowTouch>();
            // With no parent the touch point is local: 40 up from (2, 1) is three Mul1st steps.
            touch.DoTouch(new Vector3(2, 41, 0), FollowTouch.TouchType.Begin);
            StandIn.RunFor(0.1f);
            Assert.NotEqual(new Vector3(2, 1, 0), go.transform.localPosition);

            // The point passed with Restore_ plays no part; the piece tweens back to rest.
            touch.DoTouch(Vector3.zero, FollowTouch.TouchType.Restore_);
            StandIn.RunFor(0.25f);
            Near(new Vector3(2, 1, 0), go.transform.localPosition);

            touch.DoTouch(new Vector3(2, 41, 0), FollowTouch.TouchType.Begin);
            StandIn.Step();
            // Restore(0) snaps back during the call and kills the Begin tween still running, which
            // would otherwise carry the piece away again over the next 0.3 s.
            touch.Restore(0);
            Assert.Equal(new Vector3(2, 1, 0), go.transform.localPosition);
            StandIn.RunFor(0.3f);
            Assert.Equal(new Vector3(2, 1, 0), go.transform.localPosition);
        }

        // A card under a rotated parent, with depths on itself and a child.
        static TransformUtil Card(out UIWidget card, out UIWidget label)
        {
            var table = new GameObject("Table");
            table.transform.localPosition = new Vector3(10, 0, 0);
            table.transform.localEulerAngles = new Vector3(0, 0, 90);
            var go = new GameObject("Card");
            go.transform.SetParent(table.transform, false);
            go.transform.localPosition = new Vector3(1, 2, 0);
            go.transform.localEulerAngles = new Vector3(0, 0, 30);
            go.transform.localScale = new Vector3(2, 2, 2);
            card = go.AddComponent<UIWidget>();
            card.depth = 5;
            var child = new GameObject("Label");
            child.transform.SetParent(go.transform, false);
            label = child.AddComponent<UIWidget>();
            label.depth = 6;
            // Added last, after the pose and depths above, which the tests then expect back as the
            // saved values. The rotated, offset parent shows the saved pose is local.
            return go.AddComponent<TransformUtil>();
        }

        static void Disturb(TransformUtil util)
        {
            util.transform.localPosition = new Vector3(4, 4, 0);
            util.transform.localScale = Vector3.one;
            util.transform.localEulerAngles = new Vector3(0, 0, 100);
        }

        [Fact]
        public void TransformUtilComparesAndRestoresAtOnceWithDepths()
        {
            TransformUtil util = Card(out UIWidget card, out UIWidget label);
            Assert.Equal(0, util.IsTransformDifferent2Saved());
            util.transform.localPosition = new Vector3(4, 4, 0);
            util.transform.localScale = Vector3.one;
            // Position and scale changed together count 6, and the rotation change below adds 3.
            Assert.Equal(6, util.IsTransformDifferent2Saved());
            util.transform.localEulerAngles = new Vector3(0, 0, 100);
            Assert.Equal(9, util.IsTransformDifferent2Saved());

            card.depth = 50;
            label.depth = 60;
            // badge is added after saving, so it has no saved depth: a restore leaves its 9, and
            // GetSavedDepth returns s_depthErr.
            var badge = new GameObject("Badge").AddComponent<UIWidget>();
            badge.transform.SetParent(util.transform, false);
            badge.depth = 9;
            int calls = 0;
            // A duration of 0 restores during the call and fires the callback once. The second
            // argument true also puts the saved depths back, while the tweened test passes false
            // and keeps depth 50.
            util.RestoreSavedTransform(0, true, true, () => calls++);
            Assert.Equal(1, calls);
            Assert.Equal(0, util.IsTransformDifferent2Saved());
            Assert.Equal(new Vector3(1, 2, 0), util.transform.localPosition);
            Assert.Equal((5, 6, 9), (card.depth, label.depth, badge.depth));
            Assert.Equal(TransformUtil.s_depthErr, util.GetSavedDepth(badge.gameObject));
        }

        [Fact]
        public void TransformUtilTweenedRestoreEndsOnTheSavedPoseThenCallsBack()
        {
            TransformUtil util = Card(out UIWidget card, out _);
            // A scale animation replaces a running one; a restore replaces a running scale animation.
            util.ScaleAnimationFromSave(new Vector3(3, 3, 3), new Vector3(4, 4, 4), 1, 1);
            StandIn.RunFor(0.1f);
            util.ScaleAnimationFromSave(Vector3.one, new Vector3(0.5f, 0.5f, 0.5f), 0.1f, 0.1f);
            // 0.3 s covers both 0.1 s times of the replacing call, and the scale ends on its first
            // argument, Vector3.one.
            StandIn.RunFor(0.3f);
            Assert.Equal(Vector3.one, util.transform.localScale);
            util.ScaleAnimationFromSave(new Vector3(3, 3, 3), new Vector3(4, 4, 4), 1, 1);
            Disturb(util);
            card.depth = 50;
            int calls = 0;
            // With 0.1 s the restore is not done after 0.2 s but is after 0.35 s, and the callback
            // fires once, at the end.
            util.RestoreSavedTransform(0.1f, false, true, () => calls++);
            StandIn.RunFor(0.2f);
            Assert.Equal(0, calls);
            Assert.NotEqual(0, util.IsTransformDifferent2Saved());
            StandIn.RunFor(0.15f);
            Assert.Equal(1, calls);
            Assert.Equal(0, util.IsTransformDifferent2Saved());
            Assert.Equal(50, card.depth);
            StandIn.RunFor(0.5f);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void ConfigHoldersFromAPrefabLookUpByNameAndIndexAndRaiseTheEvent()
        {
            // The prefab is JSON naming each component and its serialized fields, and strings such
            // as "OutBack" and "InSine" become DOTween Ease values.
            WriteFile("Assets/Resources/Configs.prefab", @"{""name"":""Configs"",""components"":[
                {""type"":""ToLuaGameConfigList"",""fields"":{""m_configList"":[
                    {""name"":""pop"",""index"":1,""tweenTime"":0.3,""tweenEase"":""OutBack""},
                    {""name"":""pop"",""tweenTime"":9},{""name"":""shake"",""tweenDelayTime"":0.5}]}},
                {""type"":""TweenConfigArray"",""fields"":{""m_configArray"":[{""time"":0.5,""ease"":""InSine"",""delay"":0.1}]}},
                {""type"":""TweenerEventDelegate""}]}");
            var go = Object.Instantiate(Resources.Load<GameObject>("Configs"));

            var list = go.GetComponent<ToLuaGameConfigList>();
            // Two entries share the name pop, and the first one, with tweenTime 0.3 rather than 9,
            // is returned.
            ToLuaGameConfig pop = list.GetFromName("pop");
            Assert.Equal((0.3f, Ease.OutBack, 1f), (pop.TweenTime, pop.TweenEase, pop.Index));
            Assert.Null(list.GetFromName("spin"));
            // GetFromIndex counts list positions from 0, so 2 is the shake entry, and 3, past the
            // end, gives null.
            Assert.Equal(0.5f, list.GetFromIndex(2).TweenDelayTime);
            Assert.Null(list.GetFromIndex(3));

            var array = go.GetComponent<TweenConfigArray>();
            Assert.Equal(Ease.InSine, array.GetFromArray(0).ease);
            // An index past the end of the array also gives null.
            Assert.Null(array.GetFromArray(1));

            var events = go.GetComponent<TweenerEventDelegate>();
            var senders = new List<GameObject>();
            // With no subscriber this call does nothing, and only the call after subscribing
            // reaches the handler, once, with the sender.
            events.OnPlayedFinished(go);
            events.OnTweenerFinished += sender => { senders.Add(sender); return true; };
            events.OnPlayedFinished(go);
            Assert.Equal(new[] { go }, senders);
        }
    }
}
