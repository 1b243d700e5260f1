/*
 * Keeps per-game local state and downloaded images (icons, ad pictures, banners) in step with the
 * server summary held in GameManager.SummaryInfo. GameStateInfo holds one game's state code, icon
 * record and ad picture records. Its download coroutines compare local versions with the
 * summary's, fetch missing or newer files through FileDownload, update the records and raise
 * events. LocalGameStateInfo maps game names to those records and to banner records, stores the
 * whole object as JSON under persistentDataPath, and decodes stored files into textures.
 * DownloadIcon and DownloadAdPic need SummaryInfo to be set and the game to be present in its
 * gameconfig; DownloadBanner waits for SummaryInfo itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssetBundleBrowser;
using AssetBundleBrowser.AssetBundlePacker;
using TORVILOR;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace MainApp
{
    /// <summary>
    /// One game's locally kept state; its public fields are what LocalGameStateInfo writes to and
    /// reads from its JSON file.
    /// </summary>
    public class GameStateInfo
    {
        public string gameName;
        /// <summary>
        /// Stored as int and exposed as GameState through the accessors below.
        /// </summary>
        public int gameState;
        public string showName;
        public bool isNewGame;
        public long version;
        public IconInfo iconInfo = new IconInfo();

        /// <summary>
        /// Index i mirrors the summary's adPic[i]. DownloadAdPic grows this list in that order, and
        /// GetAdPicTexture(string, int) reads it by the same index.
        /// </summary>
        public List<AdPicInfo> adPic = new List<AdPicInfo>();

        public GameStateInfo()
        {
        }

        #region  CallBack Define

        public delegate Event DownloadAdPicCallback(AdPicInfo adPicInfo, int sortNo);

        public delegate Event DownloadIconCallback(IconInfo iconinfo);

        public delegate Event OnGameStateChange(string gamename);


        public event DownloadAdPicCallback OnAdPicDownloadCallback;

        public event DownloadIconCallback OnIconDownloadCallback;

        public event OnGameStateChange OnGameStateChangeCallback;

        #endregion

        public GameState GetGameState()
        {
            return (GameState)gameState;
        }

        /// <summary>
        /// Listeners get the game name after every set, even when the value does not change.
        /// </summary>
        public void SetGameState(GameState state)
        {
            gameState = (int)state;
            if (OnGameStateChangeCallback != null)
                OnGameStateChangeCallback(gameName);
        }

        /// <summary>
        /// Builds a new texture on each call from the icon folder path plus the stored filename;
        /// returns null when that file does not exist.
        /// </summary>
        public Texture2D GetIcon()
        {
            var filename = GamePath.GetIconFolder(gameName) + iconInfo.filename;
            Debug.Log(filename);
            if (File.Exists(filename))
            {
                var fileData = File.ReadAllBytes(filename);
                var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                ImageConversion.LoadImage(tex, fileData); //..this will auto-resize the texture dimensions.
                return tex;
            }

            return null;
        }

        public IEnumerator DownloadIcon()
        {
            var gameResInfo = GameManager.Instance.SummaryInfo.gameconfig[gameName];
            var filename = GamePath.GetIconFolder(gameName) + iconInfo.filename;
            var newVersion = gameResInfo.icon.version;
            var nowVersion = iconInfo.version;
            // Downloads when the file is missing or the summary's version is higher. For example,
            // local 3 and summary 4 fetches from url_prefix/icon/<game>/4/ into the icon folder;
            // equal versions with the file present do nothing.
            if (!File.Exists(filename) || newVersion > nowVersion)
            {
                var file_download_ = new FileDownload(
                    gameResInfo.url_prefix + "/icon/" + gameName + "/" + gameResInfo.icon.version + "/",
                    GamePath.GetIconFolder(gameName), gameResInfo.icon.filename);
                file_download_.Start();
                while (!file_download_.IsDone)
                {
                    yield return null;
                }

                // On failure the record is not updated and no event fires, so a later call tries
                // again.
                if (file_download_.IsFailed)
                {
                    Debug.LogError("download error icon :" + gameName + " error: download Error url:" +
                                   file_download_.URL + file_download_.FileName);
                    yield break;
                }

                file_download_ = null;
                // The record takes the summary's version and filename only after success; the
                // existence check above used the old local filename.
                iconInfo.version = newVersion;
                iconInfo.filename = gameResInfo.icon.filename;
                if (OnIconDownloadCallback != null)
                    OnIconDownloadCallback(iconInfo);
                Debug.Log("save icon :" + gameName);
            }

            yield return null;
        }


        /// <summary>
        /// Walks the summary's ad list by index. It reuses local record i, or appends a new one
        /// with version 0 so that any higher summary version triggers a download. Only entries
        /// whose summary type is "image" are fetched.
        /// </summary>
        public IEnumerator DownloadAdPic()
        {
            var gameResInfo = GameManager.Instance.SummaryInfo.gameconfig[gameName];
            string rootPath = GamePath.GetAdPicFolder(gameName);
            int count = gameResInfo.adPic.Count;
            for (var i = 0; i < count; i++)
            {
                AdPicInfo newAdPicInfo = gameResInfo.adPic[i];
                AdPicInfo localAdPicInfo = null;
                if (adPic.Count > i)
                {
                    localAdPicInfo = adPic[i];
                    // subtype is refreshed even when nothing downloads, because
                    // GetAdPicTexture(string, string) groups records by it.
                    localAdPicInfo.subtype = newAdPicInfo.subtype;
                }
                else
                {
                    localAdPicInfo = new AdPicInfo();
                    localAdPicInfo.filename = newAdPicInfo.filename;
                    localAdPicInfo.type = newAdPicInfo.type;
                    localAdPicInfo.subtype = newAdPicInfo.subtype;
                    localAdPicInfo.version = 0;
                    adPic.Add(localAdPicInfo);
                }

                var filename = rootPath + newAdPicInfo.filename;
                var newVersion = newAdPicInfo.version;
                var nowVersion = localAdPicInfo.version;
                if (newAdPicInfo.type == "image")
                {
                    // A download runs when the file is missing, the version is newer, or the local
                    // record is typed video while the summary says image.
                    if (!File.Exists(filename) || newVersion > nowVersion ||
                        (newAdPicInfo.type == "image" && localAdPicInfo.type == "video"))
                    {
                        // Fetched from url_prefix/adc/<subtype>/<game>/<version>/ into the game's
                        // ad picture folder.
                        var file_download_ = new FileDownload(gameResInfo.url_prefix + "/adc/" + newAdPicInfo.subtype + "/" +
                                                              gameName + "/" + newAdPicInfo.version + "/", rootPath,
                            newAdPicInfo.filename);
                        file_download_.Start();
                        while (!file_download_.IsDone)
                        {
                            yield return null;
                        }

                        if (file_download_.IsFailed)
                        {
                            Debug.LogError("download error AdPic :" + gameName + " error: download Error" +
                                           file_download_.URL + file_download_.FileName);
                            // A failure ends the whole loop, so later entries are not checked in
                            // this pass; records already appended stay in adPic.
                            yield break;
                        }

                        file_download_ = null;
                        localAdPicInfo.version = newVersion;
                        localAdPicInfo.filename = newAdPicInfo.filename;
                        Debug.Log("save AdPic :" + gameName);
                        if (OnAdPicDownloadCallback != null)
                            OnAdPicDownloadCallback(localAdPicInfo, i);
                    }
                    else if (localAdPicInfo.filename != newAdPicInfo.filename)
                    {
                        localAdPicInfo.version = newVersion;
                        localAdPicInfo.filename = newAdPicInfo.filename;
                        if (OnAdPicDownloadCallback != null)
                            OnAdPicDownloadCallback(localAdPicInfo, i);
                    }
                }
            }

            yield return null;
        }
    }

    public class LocalGameStateInfo
    {
        /// <summary>
        /// A single fixed file holds every game's state; Load and Save both use this path.
        /// </summary>
        private static readonly string localGameStateInfoFileName =
            Path.Combine(Application.persistentDataPath, "localgamestateinfo.json");

        public MainAppStateInfo mLocalMainAppStateInfo;

        /// <summary>
        /// Keyed by game name; values are shared with callers, so changes to them are stored on the
        /// next Save.
        /// </summary>
        public Dictionary<string, GameStateInfo> mLocalGameStateInfo = new Dictionary<string, GameStateInfo>();
        public Dictionary<string, BannerInfo> mLocalBannerInfoDic = new Dictionary<string, BannerInfo>();

        #region  CallBack Define

        public delegate Event DownloadBannerCallback(BannerInfo bannerInfo);


        public event DownloadBannerCallback OnBannerDownloadCallback;

        #endregion

        /// <summary>
        /// Returns an empty instance when the file is missing or parses to null, so callers get a
        /// non-null object. There is no try/catch, so read or parse exceptions propagate.
        /// </summary>
        public static LocalGameStateInfo Load()
        {
            if (File.Exists(localGameStateInfoFileName))
            {
                var text = WJUtils.ReadFileAllText(localGameStateInfoFileName);
                var localGameStateInfo = SimpleJson.SimpleJson.DeserializeObject<LocalGameStateInfo>(text);
                if (localGameStateInfo == null)
                {
                    return new LocalGameStateInfo();
                }

                return localGameStateInfo;
            }

            return new LocalGameStateInfo();
        }

        /// <summary>
        /// Overwrites the whole file with the current object, banners and every game's records
        /// included.
        /// </summary>
        public void Save()
        {
            var start = DateTime.Now;
            var text = SimpleJson.SimpleJson.SerializeObject(this);
            File.WriteAllText(localGameStateInfoFileName, text);
            Debug.Log($"LocalGameStateInfo Save use {(DateTime.Now - start).Milliseconds}ms");
        }

        public List<string> GetGameList()
        {
            // Returns a copy of the keys, so the dictionary can change while a caller iterates the
            // list.
            return mLocalGameStateInfo.Keys.ToList();
        }

        public GameStateInfo GetGameStateInfo(string gamename)
        {
            GameStateInfo gameStateInfo;
            if (mLocalGameStateInfo.TryGetValue(gamename, out gameStateInfo))
            {
                return gameStateInfo;
            }

            return null;
        }

        public BannerInfo GetBannerInfo(string gamename)
        {
            BannerInfo bannerinfo;
            if (mLocalBannerInfoDic.TryGetValue(gamename, out bannerinfo))
            {
                return bannerinfo;
            }

            return null;
        }

        public Texture2D GetBannerTexture(string gameName)
        {
            // GetBannerInfo gives null for an unknown game, so a banner record must exist before
            // this is called.
            var filename = GamePath.GetBannerFolder(gameName) + GetBannerInfo(gameName).filename;
            if (File.Exists(filename))
            {
                var fileData = File.ReadAllBytes(filename);
                var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                ImageConversion.LoadImage(tex, fileData); //..this will auto-resize the texture dimensions.
                return tex;
            }

            return null;
        }

        public List<Texture2D> GetAdPicTexture(string gameName, string subType)
        {
            var gameInfo = GetGameStateInfo(gameName);
            var adpickInfoList = gameInfo.adPic;
            // Groups records by subtype. For example, subtypes [a, b, a] give a → records 0 and 2,
            // and b → record 1. An unknown subtype returns null. Files not on disk are skipped, so
            // the list can be shorter than the group or empty.
            var dic = adpickInfoList.GroupBy(t => t.subtype).ToDictionary(t => t.Key);
            if (dic.ContainsKey(subType))
            {
                var subTypePics = dic[subType].ToList();
                var list = new List<Texture2D>();
                for (var i = 0; i < subTypePics.Count; i++)
                {
                    var t = subTypePics[i];
                    var filename = GamePath.GetAdPicFolder(gameName) + t.filename;
                    if (File.Exists(filename))
                    {
                        var fileData = File.ReadAllBytes(filename);
                        var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                        ImageConversion.LoadImage(tex, fileData); //..this will auto-resize the texture dimensions.
                        list.Add(tex);
                    }
                }

                return list;
            }

            return null;
        }

        public Texture2D GetAdPicTexture(string gameName, int sortNo)
        {
            var gameInfo = GetGameStateInfo(gameName);
            var adpickInfoList = gameInfo.adPic;
            // sortNo is the adPic index, the same one passed with OnAdPicDownloadCallback; an
            // index past the end returns null, as does a missing file.
            if (sortNo >= adpickInfoList.Count)
            {
                return null;
            }

            var filename = GamePath.GetAdPicFolder(gameName) + adpickInfoList[sortNo].filename;
            if (File.Exists(filename))
            {
                var fileData = File.ReadAllBytes(filename);
                var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                ImageConversion.LoadImage(tex, fileData); //..this will auto-resize the texture dimensions.

                return tex;
            }

            return null;
        }

        public IEnumerator DownloadBanner()
        {
            // Polls once per frame until the summary has arrived.
            yield return new WaitUntil(() => GameManager.Instance.SummaryInfo != null);
            List<BannerInfo> newBannerInfoList = GameManager.Instance.SummaryInfo.banner;
            foreach (var newBannerInfo in newBannerInfoList)
            {
                BannerInfo localBannerInfo = null;
                // Banner records are keyed by app name; a new app gets a record with version left
                // at its default, and a download follows if the file is missing or the summary
                // version is higher.
                mLocalBannerInfoDic.TryGetValue(newBannerInfo.app, out localBannerInfo);
                if (localBannerInfo == null)
                {
                    localBannerInfo = new BannerInfo();
                    localBannerInfo.app = newBannerInfo.app;
                    localBannerInfo.filename = newBannerInfo.filename;
                    localBannerInfo.url_prefix = newBannerInfo.url_prefix;
                    mLocalBannerInfoDic.Add(newBannerInfo.app, localBannerInfo);
                }

                var fileName = GamePath.GetBannerFolder(newBannerInfo.app) + newBannerInfo.filename;
                var newVersion = newBannerInfo.version;
                var nowVersion = localBannerInfo.version;
                // Same rule as icons: a missing file or a higher version downloads from
                // url_prefix/banner/<app>/<version>/.
                if (!File.Exists(fileName) || newVersion > nowVersion)
                {
                    var file_download_ = new FileDownload(
                        newBannerInfo.url_prefix + "/banner/" + newBannerInfo.app + "/" + newBannerInfo.version + "/",
                        GamePath.GetBannerFolder(newBannerInfo.app), newBannerInfo.filename);
                    file_download_.Start();
                    while (!file_download_.IsDone)
                    {
                        yield return null;
                    }

                    if (file_download_.IsFailed)
                    {
                        Debug.LogError("download error banner :" + newBannerInfo.filename + " error: download Error" +
                                       file_download_.URL + file_download_.FileName);
                        // Exiting here skips Save, so record changes from earlier banners in this
                        // pass stay in memory only until some later Save.
                        yield break;
                    }

                    file_download_ = null;
                    localBannerInfo.version = newVersion;
                    localBannerInfo.filename = newBannerInfo.filename;
                    mLocalBannerInfoDic[newBannerInfo.app] = localBannerInfo;
                    if (OnBannerDownloadCallback != null)
                        OnBannerDownloadCallback(localBannerInfo);
                    Debug.Log("save banner :" + newBannerInfo.filename);
                }
                else if (localBannerInfo.filename != newBannerInfo.filename)
                {
                    localBannerInfo.version = newVersion;
                    localBannerInfo.filename = newBannerInfo.filename;
                    mLocalBannerInfoDic[newBannerInfo.app] = localBannerInfo;
                    if (OnBannerDownloadCallback != null)
                        OnBannerDownloadCallback(localBannerInfo);
                }

                // One banner per frame.
                yield return null;
            }

            // Writes once after all banners; the write includes any icon and ad records changed in
            // memory since the last save.
            Save();
            yield return null;
        }
    }
}
