using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;
using Xunit;

namespace Game.Tests
{
    /// <summary>The generated wraps reached from Lua, and Parabola.</summary>
    public class LuaWrapTests : StandInTest
    {
        /// <summary>
        /// One Lua state serves the whole test instance, so globals a chunk sets (onFinish, points,
        /// finished) can still be read by later chunks in the same test.
        /// </summary>
        readonly LuaEnv env = new LuaEnv();

        /// <summary>
        /// Sets each given global before running the chunk so the chunk can name it, and returns
        /// only the chunk's first return value, or null when it returns nothing; integer Lua
        /// results arrive as long, hence the 1L and 11L asserts.
        /// </summary>
        object Lua(string chunk, params (string name, object value)[] globals)
        {
            foreach (var g in globals) env.Global.Set(g.name, g.value);
            object[] results = env.DoString(chunk);
            return results.Length > 0 ? results[0] : null;
        }

        public override void Dispose()
        {
            base.Dispose();
            env.Dispose();
        }

        // The generated wraps reached from Lua: enum values and __CastFrom, fields and methods.
        [Fact]
        public void WrapsReachEnumsFieldsAndMethodsFromLua()
        {
            Assert.Equal(AnchorType.TopRight, Lua("return CS.AnchorType.TopRight"));
            // __CastFrom takes either an integer or a member name; here 3 maps to Center.
            Assert.Equal(true, Lua("return CS.AnchorType.__CastFrom(3) == CS.AnchorType.Center and CS.AnchorType.__CastFrom('TopLeft') == CS.AnchorType.TopLeft"));
            // An unknown member name raises a LuaException that carries the wrap's error text.
            var error = Assert.Throws<LuaException>(() => Lua("return CS.AnchorType.__CastFrom('Middle')"));
            Assert.Contains("invalid string for AnchorType!", error.Message);

            var touch = new GameObject("Finger").AddComponent<FollowTouch>();
            // Mul1st with spring 10 and increment 0.3: 40 units away are steps 10, 13 and 16.9.
            Lua("touch.m_tweenMove = false touch:DoTouch(CS.UnityEngine.Vector3(40, -5, 0), CS.FollowTouch.TouchType.Moving)", ("touch", touch));
            // The chunk turns m_tweenMove off before DoTouch, and the position is checked at once:
            // x moves to 3 and y stays 0 despite the -5 target.
            Near(new Vector3(3, 0, 0), touch.transform.localPosition);

            var button = new GameObject("More").AddComponent<MoreGameButtonScript>();
            button.zh = new GameObject("zh").AddComponent<RawImage>();
            // Writes a string field and reads a component field through the wrap; Hide must return
            // the button itself.
            Assert.Equal(true, Lua("btn.DefaultURL = 'https://games.example/more' return btn.zh.name == 'zh' and btn:Hide() == btn", ("btn", button)));
            Assert.Equal("https://games.example/more", button.DefaultURL);
            // The Lua write lands on the C# field, and Hide deactivates the GameObject.
            Assert.False(button.gameObject.activeSelf);
        }

        [Fact]
        public void ParabolaRunsFromLuaAndRaisesItsEventUntilRemoved()
        {
            var parabola = new GameObject("Ball").AddComponent<Parabola>();
            // Subscribes with '+', then runs three points with one linear ease over 0.5 s;
            // finished counts each OnPlayFinish raise.
            Lua("finished = 0 onFinish = function(sender) finished = finished + 1 end " +
                "points = {CS.UnityEngine.Vector3(0, 0, 0), CS.UnityEngine.Vector3(1, 2, 0), CS.UnityEngine.Vector3(2, 0, 0)} " +
                "p:OnPlayFinish('+', onFinish) p:Run(points, {CS.DG.Tweening.Ease.Linear}, 0.5)", ("p", parabola));
            // 0.6 s passes the 0.5 s total, so the ball rests on the last point.
            StandIn.RunFor(0.6f);
            Near(new Vector3(2, 0, 0), parabola.transform.position);
            // After '-' removes the handler, Run(true) plays the path the other way and ends at
            // the first point, and the count stays at 1.
            Assert.Equal(1L, Lua("p:OnPlayFinish('-', onFinish) p:Run(true) return finished"));
            StandIn.RunFor(0.6f);
            Near(Vector3.zero, parabola.transform.position);
            Assert.Equal(1L, Lua("return finished"));
            // Here a count of 10 yields 11 path points.
            Assert.Equal(11L, Lua("return CS.Parabola.DrawPathHelper(points, 10).Count"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ParabolaPassesItsControlPointsOverTheTotalTime(bool useTween)
        {
            var parabola = new GameObject("Ball").AddComponent<Parabola>();
            // Both the tween and the non-tween paths must give the same positions at the same
            // times.
            parabola.mUseTween = useTween;
            parabola.mTotalTime = 1f;
            parabola.mContolPointArray = new List<Vector3> { Vector3.zero, new Vector3(1, 2, 0), new Vector3(2, 0, 0) };
            int finished = 0;
            parabola.OnPlayFinish += sender => finished++;
            parabola.Run();
            StandIn.RunFor(0.5f);
            // At half the 1 s total the ball is on the middle control point and the percentage is
            // about 0.5.
            Near(new Vector3(1, 2, 0), parabola.transform.position);
            Assert.InRange(parabola.GetMovePercentage(), 0.49f, 0.51f);
            // The offset from the current position to the last point: (2,0,0) minus (1,2,0) gives
            // (1,-2,0).
            Near(new Vector3(1, -2, 0), parabola.GetDistanceTo2Last());
            StandIn.RunFor(0.55f);
            Near(new Vector3(2, 0, 0), parabola.transform.position);
            // Past the total time the percentage stops at exactly 1 and the event fires only once.
            Assert.Equal(1f, parabola.GetMovePercentage());
            Assert.Equal(1, finished);
        }

        [Fact]
        public void ParabolaFollowsControlObjectsBackwardsRotatesAndDestroysItself()
        {
            var parabola = new GameObject("Ball").AddComponent<Parabola>();
            var start = new GameObject("Start");
            var end = new GameObject("End");
            end.transform.position = new Vector3(4, 0, 0);
            // Control objects stand in for points; with no total time set, the ball is halfway to
            // (4,0,0) by 0.5 s.
            parabola.mControlGameObjectArray = new List<GameObject> { start, end };
            parabola.mRotationGo = parabola.gameObject;
            parabola.EnableRotation(true, 90f);
            parabola.mAutoDestroy = true;
            parabola.Run(true);
            StandIn.RunFor(0.5f);
            Near(new Vector3(2, 0, 0), parabola.transform.position);
            // With rotation enabled at 90 degrees, about 45 degrees of z is expected at halfway.
            Assert.InRange(parabola.transform.localEulerAngles.z, 44f, 46f);
            StandIn.RunFor(0.55f);
            // With mAutoDestroy the component is destroyed at the end, and Unity's overloaded ==
            // makes the destroyed reference equal null.
            Assert.True(parabola == null);
        }
    }
}
