/*
 * Runs the cross-promotion backend as a singleton. DoInit creates a persistent PromoteUI and
 * starts DoWork, a loop that fetches more-game data and interstitial data, downloads their images,
 * then waits 10 seconds. Images are cached as PNG files under persistentDataPath, and the
 * URL-to-path map is persisted in PlayerPrefs as "url|path" lines. GetTexture reads a cached file
 * synchronously, or starts a download and returns null, so a texture shows up only on a later
 * call. The getters turn the fetched data into DisplayModel objects for the UI, and Show and
 * ShowInterstitial initialize lazily.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TORVILOR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
namespace MoreGame{




    public class PromoteManager : MonoSingleton<PromoteManager>{


        /// <summary>
        /// PlayerPrefs key for the serialized URL-to-path map that InitDict reads and SaveDict
        /// writes.
        /// </summary>
        static string CACHE_KEY = "more_game_texs";

        /// <summary>
        /// 更多游戏数据
        /// </summary>
        MoreGameDataModel mMoreGameData;

        /// <summary>
        /// 插屏广告数据
        /// </summary>
        InterstitialDataModel mInterstitialData;

        /// <summary>
        /// 全屏菜单UI
        /// </summary>
        PromoteUIScript mUIScript;

        /// <summary>
        /// Guards DoInit so that the UI and the DoWork loop are created once per manager.
        /// </summary>
        bool isInited;

        /// <summary>
        /// 缓存的图片链接 -> 本地路径
        /// </summary>
        readonly Dictionary<string, string> mCachedTextures = new Dictionary<string, string>();

        /// <summary>
        /// Overwritten on every isChinese read, so it holds the language of the most recent check.
        /// </summary>
        SystemLanguage mLanguage = SystemLanguage.English;

        void Awake(){
        }
        
        void Start(){}

        public PromoteUIScript UIScript{
            get{ return mUIScript; }
        }

        public bool isChinese{
            get{
                // The channel is queried again on every access, not cached.
                mLanguage = WJChannelUtils.GetLanguageByChannel();
                return mLanguage == SystemLanguage.Chinese;
            }
        }

        

       

        /// <summary>
        /// 获取Banner类型广告
        /// </summary>
        public List<DisplayModel> GetBanners(){
            var list = new List<DisplayModel>();
            // Caps the list at five entries. For example, 8 banners give 5 models and 3 banners
            // give 3.
            int length = Mathf.Min(5, mMoreGameData.appBannerData.Count);
            for(int i = 0; i < length; ++i){
                var banner = mMoreGameData.appBannerData[i];
                var displayData = new DisplayModel{
                    appName = banner.appName,
                    icon = GetTexture(banner.icon),
                    desc = banner.desc,
                    banner = GetTexture(banner.banPic),
                    textureId = banner.banPic.Split('/').Last(),
                    launchUrl = banner.launchUrl,
                    packageName = banner.appId,
                    link = banner.link
                };
                list.Add(displayData);
            }
            return list;
        }

        /// <summary>
        /// 获取Table类型广告
        /// </summary>
        public List<DisplayModel> GetTables(){
            var list = new List<DisplayModel>();
            // Unlike GetBanners, every table entry is returned.
            int length = mMoreGameData.appTableData.Count;
            for(int i = 0; i < length; ++i){
                var table = mMoreGameData.appTableData[i];
                var displayData = new DisplayModel{
                    appName = table.appName,
                    icon = GetTexture(table.icon),
                    desc = table.desc,
                    banner = GetTexture(table.banPic),
                    buttonText = isChinese ? "安装" : "Install",
                    textureId = table.banPic.Split('/').Last(),
                    launchUrl = table.launchUrl,
                    packageName = table.appId,
                    link = table.link
                };
                list.Add(displayData);
            }
            return list;
        }

        /// <summary>
        /// 获取插屏广告数据
        /// </summary>
        public DisplayModel GetInterstitialInfo(){
            var interstitial = mInterstitialData;
            if(interstitial == null){
                return null;
            }
            return new DisplayModel{
                appName = interstitial.appName,
                interstitial = interstitial.image == null ? null :
                               GetTexture(Screen.width > Screen.height ? 
                                              interstitial.image.landscapeUrl : 
                                              interstitial.image.portraitUrl),
                launchUrl = interstitial.appLaunchUrl,
                packageName = interstitial.appId,
                link = interstitial.appLink
            };
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void DoInit(){
            if(isInited){
                return;
            }
            // Set before any work, so repeated calls return at once.
            isInited = true;
            var go = Instantiate(Resources.Load<GameObject>("PromoteUI"));
            // Keeps the promote UI alive across scene loads.
            DontDestroyOnLoad(go);
            mUIScript = go.GetComponent<PromoteUIScript>();
            // Starts the fetch loop, which runs for as long as this component does.
            StartCoroutine(DoWork());
        }

        public void ShowInterstitial(){
            // Unity's null check also treats a destroyed UI as missing and sends it through
            // DoInit.
            if(!mUIScript){
                DoInit();
            }
            mUIScript.OpenInterstitial();
        }

        public DisplayModel GetTexAction(){
            // Returns null when nothing has been fetched yet. It returns an empty model when no
            // random table item or icon URL is available, and otherwise the icon texture, which
            // may be null while it downloads.
            if(mMoreGameData != null){
                var apps = mMoreGameData.appTableData;
                var table = MoreGameUtils.GetRandom<TableItem>(apps);
                if(table == null){
                    return new DisplayModel();
                }
                var icon = table.icon;
                if(string.IsNullOrEmpty(icon)){
                    return new DisplayModel();
                }
                var tex = GetTexture(icon);
                return new DisplayModel{
                    icon = tex,
                    textureId = icon.Split('/').Last()
                };
            }
            return null;
        }

        public PromoteManager Show(){
            if(!mUIScript){
                DoInit();
            }
            // The menu opens only when the server has enabled it. The method groups are passed so
            // that the UI reads current data each time it needs it.
            if(mMoreGameData != null && mMoreGameData.ifMoreGameOpen){
                mUIScript.OpenP1(isChinese, GetTexAction, GetBanners, GetTables);
            }
            return this;
        }

        public PromoteManager Hide(){
            mUIScript.CloseAll();
            return this;
        }
        #region 图片相关

        void InitDict(){
            // Rebuilds the map from PlayerPrefs and keeps only entries whose file still exists.
            mCachedTextures.Clear();
            string dictString = PlayerPrefs.GetString(CACHE_KEY,string.Empty);
            if(string.IsNullOrEmpty(dictString)){
                return;
            }
            var lines = dictString.Split('\n');
            foreach(var content in lines){
                var propties = content.Split('|');
                // Lines that do not split into exactly url and path, including the empty trailing
                // line, are skipped.
                if(propties.Length == 2){
                    var url = propties[0];
                    var path = propties[1];
                    if(File.Exists(path)){
                        mCachedTextures.Add(url,path);
                    }
                }
            }
            // Writes the pruned map back, so entries for deleted files are dropped from
            // PlayerPrefs too.
            SaveDict();
        }

        void SaveDict(){
            var builder = new StringBuilder();
            foreach(var url in mCachedTextures.Keys){
                var line = url + "|" + mCachedTextures[url];
                builder.AppendLine(line);
            }
            PlayerPrefs.SetString(CACHE_KEY,builder.ToString());
            PlayerPrefs.Save();
        }

        Texture2D GetTexture(string url){
            if(string.IsNullOrEmpty(url)){
                return null;
            }

            // A cache hit loads the file into a new Texture2D each call, so every caller gets its
            // own texture instance.
            if(mCachedTextures.ContainsKey(url)){
                var path = mCachedTextures[url];
                if(MoreGameUtils.IsCacheValid(path)){
                    try{
                        var tex = new Texture2D(2,2,TextureFormat.ARGB32,false);
                        tex.LoadImage(File.ReadAllBytes(path),false);
                        tex.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
                        // The instance ID gives each loaded texture a distinct name.
                        tex.name = tex.GetInstanceID().ToString();
                        return tex;
                    }catch(Exception e){
                        // A read or decode failure is logged and yields null without removing the
                        // cache entry.
                        Debug.LogError(e);
                        return null;
                    }
                }
            }
            // On a miss, or when the cached file is no longer valid, a download starts and null is
            // returned. OnTextureFetched records the result for later calls.
            StartCoroutine(Requests.RequestImage(url,OnTextureFetched));
            return null;
        }

        string SaveImage(Texture2D texture,string name){
            var dir = Application.persistentDataPath + "/more_game";
            if(!Directory.Exists(dir)){
                Directory.CreateDirectory(dir);
            }
            // The file is named after the URL's last segment, so URLs ending in the same segment
            // share a file and the later download overwrites it.
            var fileName = dir + "/" + name;
            if(File.Exists(fileName)){
                File.Delete(fileName);
            }
            File.WriteAllBytes(fileName,texture.EncodeToPNG());
            // Once the PNG is written, only the path is kept, and the downloaded texture is freed
            // at once.
            DestroyImmediate(texture);
            GC.Collect();
            return fileName;
        }

        void OnTextureFetched(Texture2D t,string url){
            var name = url.Split('/').Last();
            var saveName = SaveImage(t,name);
            // Updates the map in memory only. It reaches PlayerPrefs on the next SaveDict, from
            // InitDict or OnDestroy.
            mCachedTextures[url] = saveName;
        }

        #endregion

        #region 请求参数

        int _sessionId = -1;

        public string sessionFlag{get{return sessionId.ToString();}}
        public int sessionId{
            get{
                // The first read on each instance increments the stored counter. For example, a
                // stored 4 becomes 5, and a missing key gives 1. Later reads return the cached
                // value.
                if(_sessionId < 1){
                    const string sessionIdKey = "session_id";
                    _sessionId = PlayerPrefs.GetInt(sessionIdKey,-1);
                    if(_sessionId != -1){
                        _sessionId += 1;
                    }else{
                        _sessionId = 1;
                    }
                    PlayerPrefs.SetInt(sessionIdKey,_sessionId);
                }
                return _sessionId;
            }
        }
        /// <summary>
        /// 包体渠道号
        /// </summary>
        /// <value>The channel.</value>
        public string channel{get{return WJUtils.GetChannelName();}}
        /// <summary>
        /// bundleId / 包体名(Bundle Identifier)
        /// </summary>
        /// <value>The app identifier.</value>
        public string appId{get{return WJUtils.GetAppBundleID();}}
        /// <summary>
        /// 语言
        /// </summary>
        /// <value>The language.</value>
        public string language{
            get{
                return isChinese ? "cn" : "en";
            }
        }
        /// <summary>
        /// 操作系统Android/IOS
        /// </summary>
        /// <value>The device model.</value>
        public string deviceModel{get{ return "IOS";}}
        /// <summary>
        /// 设备唯一Id
        /// </summary>
        /// <value>The udid.</value>
        public string udid{get{return WJUtils.GetDeviceUID();}}
        /// <summary>
        /// App版本
        /// </summary>
        /// <value>The version.</value>
        public string version{get{return WJUtils.GetThisAppVerName();}}
        /// <summary>
        /// appKey
        /// </summary>
        /// <value>The app key.</value>
        public string appKey{get{return appId; }}
        #endregion

        public void ReportAd(string promoteAppId,string actionType,string pictureId,string adSource,string adShowType,string adLocation){
            // Starts the report as a coroutine and does not wait for its result.
            StartCoroutine(Report.ReportAd(appKey,udid,appId,promoteAppId,deviceModel,channel,version,actionType,adSource,adShowType,pictureId,adLocation));
        }

        IEnumerator DoWork(){

            // The cache map has to be loaded before any downloads so that RequestImage can skip
            // files already present.
            InitDict();
            while(true){

                #region 请求资源
                #region 获取 更多游戏数据
                {                    
                    var request = new MoreGameRequestModel{
                        appId = appId,
                        channel = channel,
                        installList = new string[]{ },
                        language = isChinese ? "cn" : "en",
                        deviceType = deviceModel,
                        udid = udid
                    };
                    // Each request is yielded, so the two fetches run one after the other within a
                    // cycle. The more-game data is replaced by whatever the response carries.
                    yield return Requests.RequestInfo<MoreGameResponseModel>("http://moregame.promo.example/moregame_manage/app/an/ad_manage_info/v0827",JsonUtility.ToJson(request),(r,t)=>{
                        mMoreGameData = t.data;
                    });
                }
                #endregion

                #region 获取 插屏广告信息
                {
                    var request = new InterstitialRequestModel{
                        appId = appId,
                        channel = channel,
                        installList = new string[]{ },
                        language = isChinese ? "cn" : "en"
                    };
                    yield return Requests.RequestInfo<InterstitialResponseModel>("http://cpm.promo.example/cross_promote_manage/app/an/ad_manage_info",JsonUtility.ToJson(request),(r,t)=>{
                        // An act of 1 is treated as a failure and logged, and the previous
                        // interstitial data is kept.
                        if(t.act == 1){
                            Debug.LogError(r.url + " -> Get Interstitial Failed " + t.msg);
                        }else{
                            mInterstitialData = t.data;
                        }
                    });
                }
                #endregion
            
                #region 下载图片
                // Images are fetched after both info requests, using the data from this cycle.
                if(mMoreGameData != null){
                    // 下载Table图片
                    yield return Requests.RequestAppImages(mMoreGameData.appTableData,OnTextureFetched);
                    // 下载Banner图片
                    yield return Requests.RequestAppImages(mMoreGameData.appBannerData,OnTextureFetched);
                }
                // 缓存插屏广告
                if(mInterstitialData != null && mInterstitialData.image != null){
                    // Only the image matching the current orientation is cached, the same choice
                    // GetInterstitialInfo makes.
                    yield return RequestImage(
                       Screen.width > Screen.height ? 
                           mInterstitialData.image.landscapeUrl : 
                           mInterstitialData.image.portraitUrl,
                        OnTextureFetched
                   );
                }

                #endregion
                #endregion


                // The next cycle starts 10 seconds after this one finishes, not on a fixed
                // schedule.
                yield return new WaitForSeconds(10f);
                
            }
        }
        

        /// <summary>
        /// Downloads a URL that is not in the map or whose cached file is no longer valid. A valid
        /// cached file is not fetched again.
        /// </summary>
        IEnumerator RequestImage(string url,Action<Texture2D,string> callback){
            if(!mCachedTextures.ContainsKey(url) || !MoreGameUtils.IsCacheValid(mCachedTextures[url])){
                yield return Requests.RequestImage(url,callback);
            }
            // Yields one more frame whether or not a download ran.
            yield return null;
        }

        public override void OnDestroy(){
            // Persists the map so that entries added by downloads in this session survive to the
            // next launch.
            SaveDict();
            base.OnDestroy();
        }
    
    }
}
