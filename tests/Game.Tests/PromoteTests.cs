using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using MoreGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class PromoteTests : StandInTest
    {
        public PromoteTests()
        {
            // Requests to the listed hosts are answered from files under web/, matched by path,
            // and the report endpoint replies act 0.
            ServeWeb("moregame.promo.example", "cpm.promo.example", "track.example", "img.example");
            WriteFile("web/v2/promo", "{\"act\":0,\"msg\":\"ok\"}");
        }

        // The promotion server's replies: banners, tables and an interstitial named app.
        void Serve(int banners, int tables, string app = "Inter", int act = 0, bool open = true)
        {
            // Each entry gets a name, banner picture, icon picture and store link numbered from 1;
            // for example t2 has picture t2.png and icon t2i.png.
            string Item(string kind, int i) => "{appName:'" + kind + i + "',desc:'about',icon:'http://img.example/" + kind + i + "i.png',banPic:'http://img.example/"
                + kind + i + ".png',link:'http://store.example/" + kind + i + "',appId:'com." + kind + i + "'}";
            string Items(string kind, int n) => string.Join(",", Enumerable.Range(1, n).Select(i => Item(kind, i)));
            // The JSON is written with single quotes that are then turned into double quotes.
            // ifMoreGameOpen is the flag the more-games button waits for.
            WriteFile("web/moregame_manage/app/an/ad_manage_info/v0827", ("{act:0,data:{ifMoreGameOpen:" + (open ? "true" : "false")
                + ",appBannerData:[" + Items("b", banners) + "],appTableData:[" + Items("t", tables) + "]}}").Replace('\'', '"'));
            // An act other than 0 makes the manager keep its earlier interstitial and log msg.
            WriteFile("web/cross_promote_manage/app/an/ad_manage_info", ("{act:" + act + ",msg:'m',data:{appName:'" + app + "',appId:'com.inter',"
                + "image:{landscapeUrl:'http://img.example/land.png',portraitUrl:'http://img.example/port.png'}}}").Replace('\'', '"'));
        }

        // The pictures: banners 80x40, icons 70x70, interstitials 160x90 and 90x160.
        void Pictures()
        {
            // Six pictures of each kind are written, enough for any count a test serves.
            for (int i = 1; i <= 6; i++)
                foreach (string kind in new[] { "b", "t" })
                {
                    WriteBytes("web/" + kind + i + ".png", Png(80, 40, new Color32(200, 0, 0, 255)));
                    WriteBytes("web/" + kind + i + "i.png", Png(70, 70, new Color32(0, 200, 0, 255)));
                }
            WriteBytes("web/land.png", Png(160, 90, new Color32(0, 0, 200, 255)));
            WriteBytes("web/port.png", Png(90, 160, new Color32(0, 0, 200, 255)));
        }

        /// <summary>
        /// Counts report requests that carry that action type and a quoted location such as
        /// "table_2".
        /// </summary>
        int Reports(string action, string location) => Requests().Count(l => l.Contains("\"actionType\":\"" + action + "\"") && l.Contains("\"" + location + "\""));

        /// <summary>
        /// The manager caches each downloaded picture under persistent/more_game by its file name.
        /// </summary>
        bool Cached(string name) => File.Exists(PathOf("persistent/more_game/" + name));

        [Fact]
        public void DoInit_FetchesDataCachesImagesAndServesThem()
        {
            Serve(6, 2);
            Pictures();
            PromoteManager.Instance.DoInit();
            // Waiting for the last banner and the last table icon means every picture of this
            // reply has been cached.
            StepUntil(() => Cached("b6.png") && Cached("t2i.png"));
            string[] log = Requests();
            // The list request is a POST carrying the app's id, English as language and an IOS
            // device type; the interstitial request names the GooglePlay channel.
            Assert.Contains(log, l => l.StartsWith("POST /moregame_manage/app/an/ad_manage_info/v0827 ")
                && l.Contains("\"appId\":\"com.DefaultCompany.Game\"") && l.Contains("\"language\":\"en\"") && l.Contains("\"deviceType\":\"IOS\""));
            Assert.Contains(log, l => l.StartsWith("POST /cross_promote_manage/app/an/ad_manage_info ") && l.Contains("\"channel\":\"GooglePlay\""));
            // b1.png is downloaded exactly once.
            Assert.Single(log, l => l.StartsWith("GET /b1.png"));
            var manager = PromoteManager.Instance;
            var banners = manager.GetBanners();
            // Six banners are served and five come back. Each keeps its 80-wide picture and uses
            // the file name as its id.
            Assert.Equal(5, banners.Count);
            Assert.Equal(80, banners[0].banner.width);
            Assert.Equal("b1.png", banners[0].textureId);
            var tables = manager.GetTables();
            Assert.Equal(new[] { "t1", "t2" }, tables.Select(t => t.appName));
            Assert.All(tables, t => Assert.Equal(70, t.icon.width));
            // Table rows carry "Install" as their button text.
            Assert.Equal("Install", tables[0].buttonText);
            Assert.Equal(70, manager.GetTexAction().icon.width);
            // The interstitial picture is fetched separately; here the cached one is land.png, 160
            // wide.
            StepUntil(() => Cached("land.png"));
            var inter = manager.GetInterstitialInfo();
            Assert.Equal(160, inter.interstitial.width);
            Assert.Equal("Inter", inter.appName);
        }

        [Fact]
        public void Restart_ReadsTheIndexBackAndDropsMissingFiles()
        {
            Serve(1, 1);
            Pictures();
            var first = PromoteManager.Instance;
            // The first instance starts at session 1, and the one created after destroying it is
            // session 2.
            Assert.Equal(1, first.sessionId);
            first.DoInit();
            StepUntil(() => Cached("b1.png") && Cached("t1i.png"));
            // After the manager is destroyed, the index in PlayerPrefs lists each cached URL
            // followed by '|'.
            Object.DestroyImmediate(first.gameObject);
            string index = PlayerPrefs.GetString("more_game_texs");
            Assert.Contains("http://img.example/b1.png|", index);
            Assert.Contains("http://img.example/t1i.png|", index);

            // Removing one cached file and every served picture leaves only the cached table icon.
            File.Delete(PathOf("persistent/more_game/b1.png"));
            foreach (string png in Directory.GetFiles(PathOf("web"), "*.png")) File.Delete(png);
            var second = PromoteManager.Instance;
            Assert.Equal(2, second.sessionId);
            second.DoInit();
            // DoInit checks the index against the disk straight away and drops the entry whose
            // file is gone.
            Assert.DoesNotContain("b1.png", PlayerPrefs.GetString("more_game_texs"));
            StepUntil(() => second.GetTexAction() != null);
            // The table icon still loads from the cache. The banner has neither a cached file nor
            // a served one, so its picture stays null.
            Assert.Equal(70, second.GetTables()[0].icon.width);
            Assert.Null(second.GetBanners()[0].banner);
        }

        [Fact]
        public void InterstitialReplyWithAct1_KeepsThePreviousOne()
        {
            Serve(1, 1, "First");
            Pictures();
            var manager = PromoteManager.Instance;
            manager.DoInit();
            StepUntil(() => manager.GetInterstitialInfo() != null);
            Serve(1, 1, "Second", act: 1);
            // An act of 1 logs the failure with the server's msg and leaves the first interstitial
            // in place.
            StepUntil(() => StandIn.Logs.Any(l => l.Contains("Get Interstitial Failed m")), 15);
            Assert.Equal("First", manager.GetInterstitialInfo().appName);
            Serve(1, 1, "Third");
            // A third interstitial request shows the manager polls again after a failure, and the
            // next good reply replaces the data.
            StepUntil(() => Requests().Count(l => l.Contains("/cross_promote")) == 3, 15);
            StepUntil(() => manager.GetInterstitialInfo().appName == "Third");
            // A reply without an image block gives no picture.
            WriteFile("web/cross_promote_manage/app/an/ad_manage_info", "{\"act\":0,\"data\":{\"appName\":\"Bare\"}}");
            StepUntil(() => manager.GetInterstitialInfo().appName == "Bare", 15);
            Assert.Null(manager.GetInterstitialInfo().interstitial);
        }

        [Fact]
        public void Show_ButtonOpensThePanelWithBannersAndTables()
        {
            Serve(2, 2);
            Pictures();
            var manager = PromoteManager.Instance;
            manager.DoInit();
            StepUntil(() => Cached("b2.png") && Cached("t2i.png"));
            // Show returns the manager, whose UI script holds the button. English shows the en
            // version and hides zh.
            var ui = manager.Show().UIScript;
            var button = ui.MoreGameButton;
            Assert.True(button.en.gameObject.activeInHierarchy);
            Assert.False(button.zh.gameObject.activeSelf);
            // The button shows the 70-wide icon picture.
            Assert.Equal(70, button.en.transform.GetChild(0).GetComponent<RawImage>().texture.width);
            int closed = 0;
            // The button's Show takes the callback that runs when the panel later closes.
            button.Show(() => closed++);
            button.en.GetComponent<Button>().onClick.Invoke();
            // Clicking hides the button, and within a second the panel holds one child per banner
            // and one per table.
            Assert.False(button.gameObject.activeSelf);
            StandIn.RunFor(1f);
            Assert.Equal(2, ui.bannerRoot.childCount);
            Assert.Equal(2, ui.tableRoot.childCount);
            // Show reports arrive for banner_2 and table_2, and table_1 is reported once as well.
            StepUntil(() => Reports("show", "banner_2") + Reports("show", "table_2") == 2);
            var row = ui.tableRoot.GetChild(1).GetComponent<TableItemScript>();
            Assert.Equal(("t2", "Install"), (row.appName.text, row.buttonText.text));
            // Install on the second row opens t2's link and a tap on the first banner opens b1's;
            // each click is reported with its location.
            row.installButton.onClick.Invoke();
            ui.bannerRoot.GetChild(0).GetComponent<Button>().onClick.Invoke();
            Assert.Equal(new[] { "http://store.example/t2", "http://store.example/b1" }, StandIn.OpenedUrls);
            StepUntil(() => Reports("click", "table_2") + Reports("click", "banner_1") == 2);
            Assert.Equal(1, Reports("show", "table_1"));
            // The banners page on by themselves; the panel fits the safe area.
            var view = ui.bannerView.GetComponent<MoreGame.UI.PageView>();
            StepUntil(() => view.currentPage == 0);
            StepUntil(() => view.currentPage == 1);
            StandIn.RunFor(0.4f);
            // After paging to page 1 and 0.4 s of movement, the banner strip sits one view width
            // to the left.
            Assert.Equal(-ui.bannerView.rect.width, ui.bannerRoot.anchoredPosition.x, 2);
            StepUntil(() => view.currentPage == 0);
            // The panel's second child has its left anchor pinned to fit the safe area.
            Assert.Equal(0.0541872f, ((RectTransform)ui.transform.GetChild(1)).anchorMin.x, 5);
            ui.close.onClick.Invoke();
            StandIn.RunFor(1f);
            // Closing hides the panel, its background and the mask after the close animation, and
            // runs the button's callback once.
            Assert.False(ui.P2.gameObject.activeSelf || ui.bgPanel.gameObject.activeSelf || ui.Mask.gameObject.activeSelf);
            Assert.Equal(1, closed);
            // The shipped views name their sounds.
            Assert.DoesNotContain(StandIn.Logs, l => l.Contains("null AudioClip"));
        }

        [Fact]
        public void Show_WaitsForTheOpenFlagAndWithoutPicturesOpensTheDefaultUrl()
        {
            // With open false the data arrives but the button must stay hidden, and no pictures
            // are served.
            Serve(1, 1, open: false);
            var manager = PromoteManager.Instance;
            manager.DoInit();
            var button = manager.UIScript.MoreGameButton;
            var defaultIcon = button.DefaultIcon;
            Assert.NotNull(defaultIcon);
            // Opened before any data: an empty panel.
            manager.UIScript.OnClickMoreGame(null);
            StandIn.RunFor(1f);
            Assert.DoesNotContain(StandIn.Logs, l => l.Contains("Exception"));
            StepUntil(() => manager.GetTexAction() != null);
            Assert.False(manager.Show().UIScript.MoreGameButton.gameObject.activeSelf);
            Serve(1, 1);
            // Once a reply with the flag on is served, a later poll shows the button within 15 s.
            StepUntil(() => manager.Show().UIScript.MoreGameButton.gameObject.activeSelf, 15);
            var icon = button.en.transform.GetChild(0).GetComponent<RawImage>();
            // With no picture available the button keeps its default icon. A click then opens the
            // default store link instead of the panel and leaves the button visible.
            Assert.Same(defaultIcon, icon.texture);
            button.en.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(new[] { "http://store.example/more" }, StandIn.OpenedUrls);
            Assert.True(button.gameObject.activeSelf);
            // The icon is asked for again each second until it has come.
            Pictures();
            StepUntil(() => icon.texture != defaultIcon);
            // Hide hides the button, and the button's Show returns the button itself, active
            // again.
            manager.Hide();
            Assert.False(button.gameObject.activeSelf);
            Assert.True(button.Show().gameObject.activeSelf);
        }

        [Theory]
        [InlineData(1920, 1080)]
        [InlineData(1080, 1920)]
        public void ShowInterstitial_SlidesInAPanelSizedByThePicture(int width, int height)
        {
            StandIn.ScreenWidth = width;
            StandIn.ScreenHeight = height;
            Serve(1, 1);
            Pictures();
            var manager = PromoteManager.Instance;
            manager.DoInit();
            // One cycle on an empty cache fetches the picture ahead, so the first call opens it.
            StepUntil(() => Requests().Count(l => l.Contains("/v0827")) == 2, 15);
            manager.ShowInterstitial();
            var panel = Object.FindObjectOfType<InterstitialUIScript>();
            // The call fetches only the picture for the current orientation, and only once.
            Assert.Single(Requests(), l => l.StartsWith(width > height ? "GET /land.png" : "GET /port.png"));
            var rect = (RectTransform)panel.transform;
            manager.ShowInterstitial();
            // A second call while a panel is open adds no second panel.
            Assert.Single(rect.parent.GetComponentsInChildren<InterstitialUIScript>());
            StandIn.RunFor(0.4f);
            // After 0.4 s the panel has slid to y 0, and the interstitial leaves the mask off.
            Assert.Equal(0, rect.anchoredPosition.y, 3);
            Assert.False(manager.UIScript.Mask.gameObject.activeSelf);
            // The panel is 75 taller than its picture, and the picture keeps its ratio: at width w
            // a 160x90 picture is w*90/160 high and a 90x160 one is w*160/90.
            float picture = rect.rect.height - 75;
            Assert.Equal(width > height ? rect.rect.width * 90 / 160 : rect.rect.width * 160 / 90, picture, 2);
            Assert.Equal(picture, panel.image.rectTransform.rect.height, 2);
            StepUntil(() => Reports("show", "inter_1") == 1);
            panel.download.onClick.Invoke();
            panel.close.onClick.Invoke();
            StandIn.RunFor(0.6f);
            // Unity's == null is true once the panel object has been destroyed after closing.
            Assert.True(panel == null);
            // Closed, another may open.
            manager.ShowInterstitial();
            Object.FindObjectOfType<InterstitialUIScript>().close.onClick.Invoke();
            StandIn.RunFor(0.6f);
        }

        [Fact]
        public void ReportAd_PostsTheSignedReport()
        {
            // In a zone behind UTC.
            string zone = Environment.GetEnvironmentVariable("TZ");
            // POSIX zone names invert the sign, so Etc/GMT+5 is five hours behind UTC.
            // ClearCachedData makes .NET read the new zone.
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT+5");
            System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
            try
            {
                PromoteManager.Instance.ReportAd("com.t1", "click", "t1.png", "moregame", "moregame_promotion", "table_1");
            }
            finally
            {
                // The zone is restored before the request is sent, so the -05:00 checked below
                // must have been taken when ReportAd was called.
                Environment.SetEnvironmentVariable("TZ", zone);
                System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
            }
            StepUntil(() => Requests().Length == 1);
            string line = Requests()[0], body = line.Substring(line.IndexOf('{'));
            Assert.StartsWith("POST /v2/promo sign=", line);
            // The sign is the lower-case hex MD5 of the JSON body followed by the app's id, and
            // the request line's third field is "sign=" followed by it.
            string sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(body + "com.DefaultCompany.Game"))).ToLowerInvariant();
            Assert.Equal(sign, line.Split(' ')[2].Substring(5));
            var report = JsonUtility.FromJson<ReportRequestModel>(body);
            Assert.Equal(("com.t1", "click", "t1.png", "moregame", "table_1"), (report.promoteAppId, report.actionType, report.pictureId, report.adSource, report.adLocation));
            Assert.Equal(("GooglePlay", "IOS", "1.0", "com.DefaultCompany.Game"), (report.channel, report.deviceType, report.version, report.appId));
            // Five hours behind UTC is written as -05:00.
            Assert.Equal("-05:00", report.localTimeZone);
        }
    }
}
