/*
 * Checks how SummaryModel loads the server summary and falls back when that fails, and how
 * GameStateInfo and LocalGameStateInfo download icons, ad pictures and banners by version. A fake
 * web host and file tree stand in for the network and storage: files written under web/ answer
 * requests, Requests lists what was asked, and Run drives each load to its end. The constructor
 * serves two hosts and clears the static SummaryModel.isLoadFinish flag so that no earlier test's
 * load counts as finished.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MainApp;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MainAppDataTests : StandInTest
    {
        public MainAppDataTests()
        {
            ServeWeb("collection.example", "cdn.example");
            SummaryModel.isLoadFinish = false;
        }

        [Fact]
        public void SummaryLoad_TakesTheServersSummaryAndCachesIt()
        {
            // The summary names one game whose icon is at version 2.
            string json = "{\"appver\":\"2.0\",\"gamelist\":[\"Game001\"],\"gameconfig\":{\"Game001\":{\"version\":3,\"icon\":{\"version\":2,\"filename\":\"i.png\"}}}}";
            WriteFile("web/summary", json);
            Run(SummaryModel.Load("mainapp"));
            Assert.True(SummaryModel.isLoadFinish);
            SummaryModel summary = GameManager.Instance.SummaryInfo;
            Assert.Equal("2.0", summary.appver);
            Assert.Equal(2, summary.gameconfig["Game001"].icon.version);
            // The reply text is cached in PlayerPrefs under summaryJson exactly as it was
            // received.
            Assert.Equal(json, PlayerPrefs.GetString("summaryJson"));
            // The query carries platform, app name, language, channel, app version and a time of
            // 0; the sign parameter is cut off before comparing.
            Assert.Equal("GET /summary?p=android&a=mainapp&lang=english&channel=GooglePlay&v=1.0&t=0", Requests().Single().Split(" sign=")[0]);
        }

        [Theory]
        [InlineData(true, false, null, "cached")]
        [InlineData(true, false, "not json", "cached")]
        [InlineData(false, false, null, "bundled")]
        [InlineData(false, true, "{\"appver\":\"server\"}", "bundled")]
        [InlineData(false, false, null, null)]
        public void SummaryLoad_FallsBackWhenTheServerFails(bool hotFix, bool singleGameApp, string reply, string expected)
        {
            (Setting.IsNeedHotFix, Setting.isSingleGameApp) = (hotFix, singleGameApp);
            // In a hot-fix build, a missing or unparsable reply falls back to the PlayerPrefs
            // copy. Without hot fix the StreamingAssets file is used, and a single-game app never
            // asks the server even when a reply is waiting. With neither copy present, the summary
            // stays null but loading still counts as finished.
            if (reply != null) WriteFile("web/summary", reply);
            if (expected != null)
            {
                PlayerPrefs.SetString("summaryJson", "{\"appver\":\"cached\"}");
                WriteFile("Assets/StreamingAssets/summary.json", "{\"appver\":\"bundled\"}");
            }
            Run(SummaryModel.Load("mainapp"));
            Assert.True(SummaryModel.isLoadFinish);
            Assert.Equal(expected, GameManager.Instance.SummaryInfo?.appver);
            // A failed or skipped server load leaves the cached summaryJson unchanged.
            if (expected != null) Assert.Equal("{\"appver\":\"cached\"}", PlayerPrefs.GetString("summaryJson"));
            // Only the single-game app makes no request.
            Assert.Equal(singleGameApp ? 0 : 1, Requests().Length);
        }

        /// <summary>
        /// Builds a summary for Game001 with chosen icon, ad-picture and banner versions; both ad
        /// entries are loading pictures of one version, one of them a video.
        /// </summary>
        static SummaryModel Summary(long icon, long pic, int banner) => new SummaryModel
        {
            gameconfig = new Dictionary<string, AppResInfo>
            {
                ["Game001"] = new AppResInfo
                {
                    url_prefix = "http://cdn.example",
                    icon = new IconInfo { version = icon, filename = "icon.png" },
                    adPic = new List<AdPicInfo>
                    {
                        new AdPicInfo { version = pic, filename = "ad.png", subtype = "loading" },
                        new AdPicInfo { version = pic, filename = "ad.mp4", subtype = "loading", type = "video" }
                    }
                }
            },
            banner = new List<BannerInfo> { new BannerInfo { app = "Game001", version = banner, url_prefix = "http://cdn.example", filename = "banner.png" } }
        };

        [Fact]
        public void GameStateDownloads_FetchOnlyNewOrNewerFiles()
        {
            // The version folder in each fake path must match the summary's version to be served;
            // icon widths 70 and 72 tell versions 2 and 3 apart.
            WriteBytes("web/icon/Game001/2/icon.png", Png(70, 70, new Color32(0, 200, 0, 255)));
            WriteBytes("web/icon/Game001/3/icon.png", Png(72, 72, new Color32(0, 200, 0, 255)));
            WriteBytes("web/adc/loading/Game001/1/ad.png", Png(90, 50, new Color32(0, 0, 200, 255)));
            GameManager.Instance.SummaryInfo = Summary(2, 1, 1);
            var info = new GameStateInfo { gameName = "Game001" };
            var calls = new List<string>();
            info.OnIconDownloadCallback += i => { calls.Add("icon " + i.version); return null; };
            info.OnAdPicDownloadCallback += (p, n) => { calls.Add("pic " + p.filename + " " + n); return null; };

            Run(info.DownloadIcon());
            Run(info.DownloadAdPic());
            // Each callback fires once per finished download, and the ad-picture callback gets 0
            // as its second argument.
            Assert.Equal(new[] { "icon 2", "pic ad.png 0" }, calls);
            Assert.Equal(70, info.GetIcon().width);
            Assert.True(File.Exists(PathOf("persistent/AdPic/Game001/ad.png")));
            Assert.Equal(2, Requests().Length); // the video is not fetched

            // The same versions again: nothing fetched; a newer icon: fetched; a missing one: failed.
            Run(info.DownloadIcon());
            Run(info.DownloadAdPic());
            // Unchanged versions cause no new requests.
            Assert.Equal(2, Requests().Length);
            GameManager.Instance.SummaryInfo = Summary(3, 1, 1);
            Run(info.DownloadIcon());
            Assert.Equal(72, info.GetIcon().width);
            // Version 4 has no file, so this download fails: no callback fires, the stored icon
            // stays at version 3, and an error is logged.
            GameManager.Instance.SummaryInfo = Summary(4, 1, 1);
            Run(info.DownloadIcon());
            Assert.Equal(new[] { "icon 2", "pic ad.png 0", "icon 3" }, calls);
            Assert.Equal(3, info.iconInfo.version);
            Assert.Contains(StandIn.Logs, l => l.Contains("download error icon :Game001"));
        }

        // LocalGameStateInfo keeps its file's path from its first use: only this test may touch it.
        [Fact]
        public void LocalGameState_DownloadsBannersSavesAndLoads()
        {
            // The fake host holds only version 1 of the banner and of the ad picture.
            WriteBytes("web/banner/Game001/1/banner.png", Png(100, 40, new Color32(200, 0, 0, 255)));
            WriteBytes("web/adc/loading/Game001/1/ad.png", Png(90, 50, new Color32(0, 0, 200, 255)));
            GameManager.Instance.SummaryInfo = Summary(2, 1, 1);
            var local = new LocalGameStateInfo();
            var game = new GameStateInfo { gameName = "Game001", showName = "One" };
            local.mLocalGameStateInfo["Game001"] = game;
            // The ad picture is fetched first so that the loaded state can return its texture
            // later.
            Run(game.DownloadAdPic());
            int banners = 0;
            local.OnBannerDownloadCallback += b => { banners++; return null; };
            Run(local.DownloadBanner());
            // The second call finds the same banner version and neither fetches nor calls back, so
            // the two requests are one banner and one ad picture.
            Run(local.DownloadBanner());
            Assert.Equal(1, banners);
            Assert.Equal(2, Requests().Length);

            // Load reads back what the earlier calls stored: banner info, the game's show name,
            // and both textures, with the ad picture reachable by subtype or by index.
            LocalGameStateInfo loaded = LocalGameStateInfo.Load();
            Assert.Equal(1, loaded.GetBannerInfo("Game001").version);
            Assert.Equal("One", loaded.GetGameStateInfo("Game001").showName);
            Assert.Equal(100, loaded.GetBannerTexture("Game001").width);
            Assert.Equal(90, loaded.GetAdPicTexture("Game001", "loading").Single().width);
            Assert.Equal(90, loaded.GetAdPicTexture("Game001", 0).width);
        }
    }
}
