/*
 * Tests LuaBehaviourMain, which runs the Lua class returned by its script, builds an instance with
 * New, and forwards Unity lifecycle and application events to it. It also tests the collision and
 * trigger message components, which pass physics messages on to the same Lua instance. Each hook
 * in Script appends a tag to the global events table in the main runtime, and Events joins the
 * tags with commas so a test can compare the whole order at once. The constructor resets that
 * table for each test.
 */
using UnityEngine;
using XLua;
using Xunit;

namespace Game.Tests
{
    /// <summary>LuaBehaviourMain and the Lua message components.</summary>
    public class LuaBehaviourTests : StandInTest
    {
        // A class with New(); each hook records itself in the global `events`.
        const string Script = "local C = {} C.__index = C " +
            "function C.New() return setmetatable({}, C) end " +
            "local function log(s) table.insert(events, s) end " +
            "function C:Awake() log('awake:' .. self.this.name .. ':' .. self.speed.floatValue .. ':' .. tostring(this == self.this)) end " +
            "function C:Start() log('start') end " +
            "function C:OnApplicationFocus(f) log('focus:' .. tostring(f)) end " +
            "function C:ApplicationDidEnterBackground() log('background') end " +
            "function C:ApplicationWillEnterForeground() log('foreground') end " +
            "function C:Delete() log('delete') end " +
            "function C:OnDestroy() log('destroy') end ";

        /// <summary>
        /// The main runtime's LuaEnv, in which every LuaBehaviourMain under test runs.
        /// </summary>
        readonly LuaEnv env;

        public LuaBehaviourTests()
        {
            env = XLuaManagerMain.Instance.GetLuaEnv();
            env.DoString("events = {}");
        }

        string Events() => (string)env.DoString("return table.concat(events, ',')")[0];

        /// <summary>
        /// Kept inactive while luaScript and injections are set, so Awake sees them on activation;
        /// the injection named speed appears as self.speed on the Lua instance.
        /// </summary>
        static LuaBehaviourMain Behaviour(string name, string script)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var behaviour = go.AddComponent<LuaBehaviourMain>();
            behaviour.luaScript = new TextAsset(script) { name = name };
            behaviour.injections = new[] { new Injection { name = "speed", floatValue = 2.5f } };
            go.SetActive(true);
            return behaviour;
        }

        [Fact]
        public void ScriptClassGetsThisInjectionsAndEveryHook()
        {
            // Awake logs the name Hero, speed 2.5, and that the global this equals self.this.
            LuaBehaviourMain behaviour = Behaviour("Hero", Script + "return C");
            StandIn.Step();
            StandIn.SetFocus(false);
            behaviour.ApplicationDidEnterBackground();
            behaviour.ApplicationWillEnterForeground();
            Object.Destroy(behaviour.gameObject);
            StandIn.Step();
            // Expected order: awake on activation, start after one frame, then focus, background
            // and foreground as triggered, then Delete before OnDestroy when destroyed.
            Assert.Equal("awake:Hero:2.5:true,start,focus:false,background,foreground,delete,destroy", Events());
        }

        [Fact]
        public void SetScriptStartsAMainAppScriptOnceAndRefusesAnother()
        {
            // The speed read is replaced because SetScript gives no injections.
            WriteFile("Assets/MainApp/LuaScripts/Panel.lua.txt", Script.Replace("self.speed.floatValue", "'-'") + "return C");
            var behaviour = new GameObject("Panel").AddComponent<LuaBehaviourMain>();
            behaviour.SetScript("LuaScripts/Panel.lua.txt");
            StandIn.Step();
            // The second call is refused with an error log and does not run the hooks again; the
            // events show only one awake and one start.
            behaviour.SetScript("LuaScripts/Panel.lua.txt");
            Assert.Equal("awake:Panel:-:true,start", Events());
            Assert.Contains(StandIn.Logs, l => l.StartsWith("Error") && l.Contains("the script was setup"));

            // A path with no file logs an error instead of throwing.
            new GameObject("Lost").AddComponent<LuaBehaviourMain>().SetScript("LuaScripts/Missing.lua.txt");
            Assert.Contains(StandIn.Logs, l => l.StartsWith("Error") && l.Contains("your script path is error"));
        }

        [Fact]
        public void MessageComponentsForwardCollisionsAndTriggersToTheLuaInstance()
        {
            // The Lua Awake adds the four message components and calls Setup with the behaviour;
            // each handler records the message name, whether self is a C instance, and the other
            // object's name.
            string forward = "function C:Awake() local go = self.this.gameObject " +
                "for _, name in ipairs({'LuaCollisionBehaviour', 'LuaTriggerBehaviour', 'LuaCollisionBehaviour2D', 'LuaTriggerBehaviour2D'}) do " +
                "go:AddComponent(typeof(CS[name])):Setup(self.this) end end " +
                "local function on(name) C[name] = function(self, other) " +
                "table.insert(events, name .. ':' .. tostring(getmetatable(self) == C) .. ':' .. other.gameObject.name) end end " +
                "for _, n in ipairs({'OnCollisionEnter', 'OnCollisionExit', 'OnTriggerEnter', 'OnTriggerStay', 'OnTriggerExit', " +
                "'OnCollisionEnter2D', 'OnCollisionExit2D', 'OnTriggerEnter2D', 'OnTriggerStay2D', 'OnTriggerExit2D'}) do on(n) end ";
            GameObject go = Behaviour("Ball", Script + forward + "return C").gameObject;
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            var floor = new GameObject("Floor").AddComponent<Collider2D>();

            // The recorded true shows each handler got the Lua instance as self; Wall and Floor
            // come from the collider passed in.
            go.SendMessage("OnCollisionEnter", new Collision(wall));
            go.SendMessage("OnTriggerStay", wall);
            go.SendMessage("OnCollisionExit2D", new Collision2D(floor));
            go.SendMessage("OnTriggerEnter2D", floor);
            Assert.Equal("OnCollisionEnter:true:Wall,OnTriggerStay:true:Wall,OnCollisionExit2D:true:Floor,OnTriggerEnter2D:true:Floor", Events());
        }
    }
}
