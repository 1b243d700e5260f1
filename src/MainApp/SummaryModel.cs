/*
 * Holds data classes mirroring the summary JSON (banners, game order, and per-game and main-app
 * resource info), plus a coroutine that fills GameManager.Instance.SummaryInfo from it. Load tries
 * three sources in order: a network request, the copy last saved in PlayerPrefs, then summary.json
 * in StreamingAssets. A successful network parse also saves the raw text to PlayerPrefs for later
 * runs. isLoadFinish is set on every exit, including total failure, so it signals only that Load
 * has ended.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using System;
using TORVILOR;
using System.Linq;

namespace MainApp
{
    /// <summary>
    /// Field names double as JSON keys for SimpleJson, so renaming a field breaks parsing.
    /// </summary>
    public class BannerInfo
    {
        public int version;
        public string app = string.Empty;
        public string url_prefix = string.Empty;
        public string filename = string.Empty;
    }

    public class AdPicInfo
    {
        public long version = 0;
        public string type = "image";
        public string filename = string.Empty;
        public string subtype = string.Empty;   // restart_resume_waiting

    }

    public class IconInfo
    {
        public long version;
        public string filename = string.Empty;
    }

    public class AppResInfo
    {
        public long version;
        public string minMainVersion;
        public string md5_AssetBundle;
        public string md5_ResourcesManifest_cfg;
        public IconInfo icon;
        /// <summary>
        /// The last entry is shown on the game loading page.
        /// </summary>
        public List<AdPicInfo> adPic; // 游戏加载页的资讯图，放在最后一个
        public string url_prefix; // icon地址通过这个
        public string ab_urlprefix; // assetbundle地址通过这个
        public string showName; // 显示名字
        public int purchase_type = 0; // 0 本地，1 eagleon
    }

    //当前主程序的版本与资源信息
    public class MainAppResInfo
    {
        public string minVersion;
        public long version;
        public string md5_AssetBundle;
        public string md5_ResourcesManifest_cfg;
        public string url_prefix; // MainApp的md5_文件地址通过这个
        public string ab_urlprefix; // assetbundle地址通过这个
    }

	public class SummaryModel 
    {
        /// <summary>
        /// Static and never reset, so it stays true after the first Load finishes.
        /// </summary>
        public static bool isLoadFinish = false;

        public List<BannerInfo> banner;
        public List<string> gamelist; // 显示的顺序
        public string appver;
        public int forceUpdate;
        public string upurl;
        public string img_prefix;
        public MainAppResInfo mainapp;
        /// <summary>
        /// Keyed per game; gamelist gives the display order of the games.
        /// </summary>
        public Dictionary<string, AppResInfo> gameconfig;
        public string otherinfo; // 备用
        public long infoVersion; // 备用

        public static IEnumerator Load(string mainAppName) 
        {
            bool developmentBuild = Debug.isDebugBuild;
            var urlprefix = string.Empty;
            // The production host is used for release builds and for debug builds with
            // isUseProductionServerInDebug set; otherwise a local server is used.
            if (!developmentBuild || (developmentBuild && SettingReader.ScriptableObject.isUseProductionServerInDebug))
            {
                urlprefix = "https://collection.example";
            }
            else
            {
                urlprefix = "http://192.168.0.23:1234";
            }
			// Placeholders are filled in order: host, platform, app name, language, channel, app
			// version, staging flag.
			var urlFormat = "{0}/summary?p={1}&a={2}&lang={3}&channel={4}&v={5}&t={6}";
			var platform = string.Empty;

			platform = "android";

			var language = SettingReader.ScriptableObject.Language.ToString().ToLower();
			// Any language whose lowercased name contains "chinese" maps to "chinese"; every other
			// language maps to "english".
			if (language.Contains("chinese"))
			{
				language = "chinese";
			}
			else
			{
				language = "english";
			}

			var channel = WJUtils.GetChannelName();
			var version = WJUtils.GetThisAppVerName();

			var staging = SettingReader.ScriptableObject.IsStaging ? "1" : "0";

			var url = "";
			url = string.Format(urlFormat, urlprefix, platform, mainAppName, language, channel, version, staging);

			string resultJson = string.Empty;

            // 非一个APP的情况下，运行网络获取
            if (!string.IsNullOrEmpty(url) && 
                !SettingReader.ScriptableObject.isSingleGameApp)
            {
				Debug.Log("REQUEST: " + url);
                UnityWebRequest www = new UnityWebRequest(url);
                www.downloadHandler = new DownloadHandlerBuffer();
				// Requests time out after 5 seconds; network or HTTP errors leave resultJson
				// empty, so Load falls through to the cache.
				www.timeout = 5;

                yield return www.SendWebRequest();

				if (www.isNetworkError || www.isHttpError)
				{
					Debug.LogError(www.error + " url:" + www.url);
					resultJson = string.Empty;
				}
				else
				{
					resultJson = www.downloadHandler.text;
				}
				www.Dispose();

				if (!string.IsNullOrEmpty(resultJson))
				{
					Debug.Log("-->" + resultJson);

					SummaryModel summary = null;
					// A parse error is logged and treated as a failed download, and the cached
					// copy is overwritten only after a successful parse.
					try
					{
						summary = SimpleJson.SimpleJson.DeserializeObject<SummaryModel>(resultJson);
					}
					catch (Exception e)
					{
						Debug.LogError(e);
					}

					if (summary != null)
					{
						// 保存summary
						PlayerPrefs.SetString("summaryJson", resultJson);
						GameManager.Instance.SummaryInfo = summary;
						isLoadFinish = true;
						yield break;
					}
				}
            }


			Debug.LogError("->" + url + "\n<-" + resultJson + "\n从网络下载数据失败，接下来尝试PlayPrefs数据");

			// 从PlayerPrefs读取
			resultJson = PlayerPrefs.GetString("summaryJson", string.Empty);

			// The cached copy is used only when IsNeedHotFix is set; otherwise Load goes straight
			// to StreamingAssets.
			if (!string.IsNullOrEmpty(resultJson) && SettingReader.ScriptableObject.IsNeedHotFix)
			{
				var summaryobj = SimpleJson.SimpleJson.DeserializeObject<SummaryModel>(resultJson);
				GameManager.Instance.SummaryInfo = summaryobj;
				isLoadFinish = true;
				yield break;
			}


			Debug.LogError("<-" + resultJson + "\n从PlayPrefs读取失败，接下来尝试本地StreamingAssets");

			// 从 StreamingAssets 下读取默认数据，第一次加载或用缓存读取失败
			resultJson = WJUtils.ReadStreamingAssetsFileAllText("summary.json");
			if (!string.IsNullOrEmpty(resultJson))
			{
				var summaryobj = SimpleJson.SimpleJson.DeserializeObject<SummaryModel>(resultJson);
				GameManager.Instance.SummaryInfo = summaryobj;
				isLoadFinish = true;
				yield break;
			}

            // With no source available, SummaryInfo keeps its previous value, yet isLoadFinish is
            // still set.
            Debug.LogError("No Summary GameInfo!");
            isLoadFinish = true;
		}
	}
}
