/*
 * Tests three platform pieces: the health notice shown for Chinese, camera rects that pillarbox
 * screens wider than 16:9, and store items whose lock type and gold price come from a Lua shop
 * class. The Lua class is written to disk and loaded by a LuaBehaviourMain. Each StoreAdapter is
 * set up against it and given one frame to read its template. Gold purchases are decided on the
 * Lua side, so a test changes the Lua field gold to let a second purchase succeed.
 */
using TORVILOR;
using UnityEngine;
using Xunit;
using LockType = StoreAdapter.LockType;

namespace Game.Tests
{
    public class PlatformTests : StandInTest
    {
        /// <summary>
        /// The object is built inactive so the flags and labels are assigned before the component's
        /// Awake or OnEnable runs on activation.
        /// </summary>
        static HealthNoticeControl HealthNotice(bool notice, bool codes)
        {
            var go = new GameObject("HealthNotice");
            go.SetActive(false);
            var control = go.AddComponent<HealthNoticeControl>();
            (control.showHealthNotice, control.showTorvilorGameCode) = (notice, codes);
            control.copyright1Lbl = Child<UILabel>(go, "1");
            control.copyright2Lbl = Child<UILabel>(go, "2");
            control.copyright3Lbl = Child<UILabel>(go, "3");
            go.SetActive(true);
            return control;
        }

        [Fact]
        public void HealthNoticeShowsForChineseWithItsCodes()
        {
            Setting.Language = SystemLanguage.Chinese;
            HealthNoticeControl shown = HealthNotice(true, true);
            Assert.True(shown.gameObject.activeSelf);
            // With codes on, each label shows two codes joined by one space: 1 and 2, 3 and 4, 5
            // and 6.
            Assert.Equal(shown.code1 + " " + shown.code2, shown.copyright1Lbl.text);
            Assert.Equal(shown.code3 + " " + shown.code4, shown.copyright2Lbl.text);
            Assert.Equal(shown.code5 + " " + shown.code6, shown.copyright3Lbl.text);
            HealthNoticeControl plain = HealthNotice(true, false);
            Assert.True(plain.gameObject.activeSelf);
            // With codes off the notice still shows, but the first and third labels are hidden.
            Assert.False(plain.copyright1Lbl.gameObject.activeSelf || plain.copyright3Lbl.gameObject.activeSelf);
            // Turning the notice off deactivates the whole object, even with codes on, and English
            // does the same below.
            Assert.False(HealthNotice(false, true).gameObject.activeSelf);

            Setting.Language = SystemLanguage.English;
            Assert.False(HealthNotice(true, true).gameObject.activeSelf);
        }

        static Camera Cam(string name)
        {
            var camera = new GameObject(name).AddComponent<Camera>();
            // Only the camera named "Main Camera" gets the MainCamera tag; the others stay
            // untagged and differ only by name.
            camera.gameObject.tag = name == "Main Camera" ? "MainCamera" : "Untagged";
            return camera;
        }

        static void AssertRect(Rect rect, float x, float w)
        {
            Assert.Equal(x, rect.x, 4);
            Assert.Equal(w, rect.width, 4);
            // Every rect checked keeps the full height, y 0 and height 1; only x and width vary.
            Assert.Equal((0f, 1f), (rect.y, rect.height));
        }

        [Fact]
        public void AndroidAdapterPillarboxesScreensWiderThan16By9()
        {
            // 2400x1080 is a 20:9 screen, wider than 16:9, which IsFullScreen reports as true.
            Screen.SetResolution(2400, 1080, true);
            Camera main = Cam("Main Camera"), bg = Cam("CameraBg"), shot = Cam("ScreenShot"), loading = Cam("CameraLoading");
            Assert.True(AndroidAdapter.IsFullScreen());
            AndroidAdapter.SetCameraRect();
            // At 1080 pixels high a 16:9 view is 1920 wide. 1920/2400 gives width 0.8, centred at
            // x = (1 - 0.8)/2 = 0.1, and the solid black clear paints the bars.
            AssertRect(main.rect, 0.1f, 0.8f);
            Assert.Equal((CameraClearFlags.SolidColor, Color.black), (main.clearFlags, main.backgroundColor));
            // The background camera keeps the full screen but also clears to black. The screenshot
            // and loading cameras keep the full rect, and the screenshot camera keeps its skybox.
            AssertRect(bg.rect, 0f, 1f);
            Assert.Equal((CameraClearFlags.SolidColor, Color.black), (bg.clearFlags, bg.backgroundColor));
            AssertRect(shot.rect, 0f, 1f);
            AssertRect(loading.rect, 0f, 1f);
            Assert.Equal(CameraClearFlags.Skybox, shot.clearFlags);

            // 2400x1080 is 1706.7 wide at a height of 768: the view keeps 1363 of it, centred.
            float fit = 2400f * 768f / 1080f / 1363f;
            AndroidAdapter.ResetMainCameraRect();
            // fit is about 1.252, so the view is about 0.799 wide and starts at about 0.101.
            AssertRect(main.rect, (1 - 1 / fit) / 2, 1 / fit);
            var rig = new GameObject("Rig");
            Camera rigCamera = Child<Camera>(rig, "Camera");
            // Adding the adapter to a rig gives the camera beneath it the same rect and a black
            // background.
            rig.AddComponent<AndroidAdapter>();
            AssertRect(rigCamera.rect, (1 - 1 / fit) / 2, 1 / fit);
            Assert.Equal(Color.black, rigCamera.backgroundColor);

            // 1920x1080 is exactly 16:9, so the screen is not full screen and cameras keep the
            // whole rect.
            Screen.SetResolution(1920, 1080, true);
            Camera plain = Cam("Other");
            Assert.False(AndroidAdapter.IsFullScreen());
            AndroidAdapter.SetCameraRect();
            AssertRect(plain.rect, 0f, 1f);
        }

        // The shop's Lua class: item templates, gold spent on the Lua side, paid items per the store.
        const string ShopLua = @"
local Shop = {}
Shop.__index = Shop
local items = { Free = '{""CanGetFree"":true}', Both = '{""IsLocked"":true,""CanGetFree"":true}', Hat = '{""GoldCosted"":30}' }
function Shop.New() return setmetatable({ gold = 20, bought = {} }, Shop) end
function Shop:GetScrollItemTemplate(key)
    if key == 'Pro' then return string.format('{""IsLocked"":%s}', tostring(not CS.Store.StoreService.IsPaid(key))) end
    return items[key] or ''
end
function Shop:IsGameCost(key) return self.bought[key] == true end
function Shop:CanGameCost(key) return self.gold >= 30 end
function Shop:GameCost(key)
    if self.gold < 30 then return false end
    self.gold = self.gold - 30
    self.bought[key] = true
    return true
end
function Shop:Delete() end
return Shop";

        LuaBehaviourMain Shop()
        {
            // LuaBehaviourMain loads scripts by a path under Assets/MainApp, so the file is
            // written there.
            WriteFile("Assets/MainApp/LuaScripts/Shop.lua.txt", ShopLua);
            var shop = new GameObject("Shop").AddComponent<LuaBehaviourMain>();
            shop.SetScript("LuaScripts/Shop.lua.txt");
            return shop;
        }

        // An item with its hidden price tag Price/Num, set up on the shop.
        static StoreAdapter Item(LuaBehaviourMain shop, string key)
        {
            var go = new GameObject(key);
            var price = new GameObject("Price");
            price.transform.SetParent(go.transform, false);
            Child<UILabel>(price, "Num");
            // The price tag starts hidden. A gold item shows it, and the others destroy it.
            price.SetActive(false);
            var item = go.AddComponent<StoreAdapter>();
            item.m_Key = key;
            item.Setup(shop);
            // One frame lets the item finish reading its template from Lua before the test looks
            // at it.
            StandIn.Step();
            return item;
        }

        [Theory]
        [InlineData("Pro", LockType.IAP)]
        [InlineData("Free", LockType.GetFree)]
        [InlineData("Both", LockType.IAPAndGetFree)]
        [InlineData("Plain", LockType.None)]
        public void StoreItemTakesItsLockTypeFromLuaAndLosesItsPriceTag(string key, LockType type)
        {
            // Pro is locked while the store reports it unpaid, giving IAP. CanGetFree gives
            // GetFree, both flags give IAPAndGetFree, and an empty template gives None.
            StoreAdapter item = Item(Shop(), key);
            Assert.Equal(type, item.m_lockType);
            // None of these is a gold item, so the price tag is destroyed and IsGoldLock is false.
            Assert.Null(item.transform.Find("Price"));
            Assert.False(item.IsGoldLock());
        }

        [Fact]
        public void GoldItemShowsItsPriceAndUnlocksOnlyWhenLuaSpendsTheGold()
        {
            LuaBehaviourMain shop = Shop();
            StoreAdapter hat = Item(shop, "Hat");
            int got = 0;
            hat.OnGet += sender => got++;
            GameObject price = hat.transform.Find("Price").gameObject;
            Assert.Equal(LockType.Gold, hat.m_lockType);
            Assert.True(price.activeSelf);
            // The price label shows GoldCosted, 30, and with 20 gold the Lua side says the item
            // cannot be bought yet.
            Assert.Equal("30", price.GetComponentInChildren<UILabel>().text);
            Assert.False(hat.IsUnlock() || hat.CanGoldBuy());

            // Buying with 20 gold fails in Lua: no OnGet fires, the price tag survives and the
            // gold lock stays.
            hat.GoldBuy();
            StandIn.Step();
            Assert.Equal(0, got);
            // Unity's bool conversion on price turns false once the object is destroyed, so this
            // also checks it still exists.
            Assert.True(price && hat.IsGoldLock());

            // Writing 50 into the Lua instance's gold field lets GameCost succeed, which spends 30
            // and marks the key as bought.
            shop.returnScriptEnv.Set("gold", 50);
            Assert.True(hat.CanGoldBuy());
            hat.GoldBuy();
            StandIn.Step();
            Assert.Equal(1, got);
            Assert.False(price);
            Assert.True(hat.IsUnlock() && hat.GetGoldBuy());
            // A new item for the same key on the same shop sees the Lua purchase record and drops
            // its price tag during setup.
            Assert.Null(Item(shop, "Hat").transform.Find("Price"));
        }
    }
}
