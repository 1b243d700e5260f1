/*
 * Defines the data shapes for the more-games and interstitial features. Every class is marked
 * serializable, with public fields, so Unity's serializer can write and read them. The request
 * models carry the device and app identity sent out. Each response wraps an act code, a msg string
 * and a data payload. Game entries keep image addresses as strings, and their concrete subclass
 * decides which address pictureURL returns.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MoreGame
{
    // 基础数据模型类
    [System.Serializable]
    public class MoreGameBaseItem
    {
        [SerializeField] public string desc; // 游戏描述
        [SerializeField] public string appName; // 游戏名
        [SerializeField] public string icon; // 游戏图标
        [SerializeField] public string banPic; // 游戏大图
        [SerializeField] public string launchUrl; // 游戏直接跳转链接
        [SerializeField] public string link; // 更多游戏商店链接
        [SerializeField] public string appId; // 游戏id
        /// <summary>
        /// Kept as a string here, unlike the bool isNew on DisplayModel, so it is not tested
        /// directly as a flag.
        /// </summary>
        [SerializeField] public string isNew; // 是否是新游戏
        [SerializeField] public string linkType; // 游戏私有协议字段
        /// <summary>
        /// Marked NonSerialized, so it is never written or read. An item produced by
        /// deserialization therefore always starts with false, and the flag only lives in memory
        /// for this run.
        /// </summary>
        [System.NonSerialized] public bool hasRequested; // 本次运行是否已请求过图片
        /// <summary>
        /// Chosen by runtime type: only a BannerItem yields banPic. A TableItem, or a plain
        /// MoreGameBaseItem, yields icon.
        /// </summary>
        public string pictureURL { get { return this is BannerItem ? banPic : icon; } } // 展示的图片: 方形用大图, 横版用图标
    }

    /// <summary>
    /// Adds no fields. The subclass exists so the runtime type can steer pictureURL, and
    /// appTableData stores its entries as this type.
    /// </summary>
    [System.Serializable] public class TableItem : MoreGameBaseItem { } // 横版(TABLE)
    [System.Serializable] public class BannerItem : MoreGameBaseItem { } // 方形(BANNER)

    [System.Serializable]
    public class MoreGameDataModel
    {
        [SerializeField] public bool ifMoreGameOpen;  // 是否开启更多游戏配置
        [SerializeField] public int bannerRolliInterval;  // 方形的banner展示时长
        [SerializeField] public int jumpOutTime; // 应用打开时长
        /// <summary>
        /// Each entry is stored as a BannerItem, so pictureURL on it returns banPic. Entries in
        /// appTableData are TableItem and return icon.
        /// </summary>
        [SerializeField] public List<BannerItem> appBannerData; // 方形数据
        [SerializeField] public List<TableItem> appTableData; // 横版数据
    }

    // 响应数据模型
    [System.Serializable]
    public class MoreGameResponseModel
    {
        [SerializeField] public int act;  // 活动开关
        [SerializeField] public string msg;  // 响应信息
        [SerializeField] public MoreGameDataModel data;  // 数据内容
    }

    // 请求数据模型
    [System.Serializable]
    public class MoreGameRequestModel
    {
        [SerializeField] public string channel; // 渠道名
        [SerializeField] public string appId; // 应用appId
        [SerializeField] public string language; // 语言
        [SerializeField] public string deviceType; // 设备类型
        [SerializeField] public string udid; // 设备udid
        [SerializeField] public string[] installList; // 设备安装列表
    }

    // 插屏请求数据模型
    [System.Serializable]
    public class InterstitialRequestModel
    {
        [SerializeField] public string appId; // 应用appId
        [SerializeField] public string channel; // 渠道名
        [SerializeField] public string deviceType; // 设备类型
        [SerializeField] public string udid; // 设备udid
        /// <summary>
        /// Stored as a string rather than a number, so whatever builds the request must format the
        /// timestamp itself.
        /// </summary>
        [SerializeField] public string launchTime; // 启动时间戳
        [SerializeField] public string language; // 语言信息
        [SerializeField] public string[] installList; // 安装列表信息
    }

    // 插屏图片信息
    [System.Serializable]
    public class InterstitialImageModel
    {
        [SerializeField] public string portraitUrl; // 竖版图地址
        [SerializeField] public string landscapeUrl; // 横版图地址
    }

    // 插屏数据
    [System.Serializable]
    public class InterstitialDataModel
    {
        [SerializeField] public InterstitialImageModel image; //  插屏图片信息
        [SerializeField] public bool ifAdOpen; // 是否开启插屏广告
        [SerializeField] public string appLink; // 应用更多链接
        [SerializeField] public string appName; // 应用名
        [SerializeField] public string appId; // 应用Id
        [SerializeField] public string appLaunchUrl; // 应用的直接更多链接
        [SerializeField] public string linkType; // 游戏私有协议字段
    }

    [System.Serializable]
    /// 插屏响应数据
    public class InterstitialResponseModel
    {
        /// <summary>
        /// Has the same act, msg and data shape as MoreGameResponseModel, but data holds
        /// interstitial fields instead of game lists.
        /// </summary>
        [SerializeField] public int act;
        [SerializeField] public string msg;
        [SerializeField] public InterstitialDataModel data;
    }

    [System.Serializable]
    /// 恶意屏蔽上传数据模型
    public class ReportRequestModel
    {
        [SerializeField] public string udid; // 设备udid
        [SerializeField] public string appId; // 使用sdk游戏的appId
        [SerializeField] public string promoteAppId; // 需要推广的应用Id
        [SerializeField] public string deviceType; // 设备类型
        [SerializeField] public string channel; // 渠道
        [SerializeField] public string version; // 用户游戏版本
        [SerializeField] public string actionType; // 操作类型行为
        [SerializeField] public string adSource; // ad来源
        [SerializeField] public string adShowType; // ad展示类型
        [SerializeField] public string pictureId; // 横版图id
        [SerializeField] public string adLocation; // 广告位，插屏用10。更多游戏用20
        [SerializeField] public string localTime; // 当地时间
        [SerializeField] public string localTimeZone; // 当地时区
    }

    // 恶意屏蔽响应上传模型
    [System.Serializable]
    public class ReportResponseModel
    {
        [SerializeField] public int act; // 动作标识
        [SerializeField] public string msg; // 提示信息
        /// <summary>
        /// Declared as plain object, so the field's type says nothing about what a reply's data
        /// contains.
        /// </summary>
        [SerializeField] public object data; // 上传结果，上传时为null
    }
}
