/*
 * Sends one ad event (show, click and so on) as a JSON body to a fixed tracking address through
 * Requests.RequestInfo, signed with appKey. The response is parsed but no callback is given, so
 * the result is ignored.
 */
using SevenZip.Compression.LZMA;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace MoreGame
{
    public class Report
    {
        public static IEnumerator ReportAd(string appKey, string udid, string appId, string promoteAppId, string deviceType, string channel, string version,
            string actionType, string adSource, string adShowType, string pictureId, string adLocation)
        {
            string data = JsonUtility.ToJson(new ReportRequestModel()
            {
                udid = udid,
                appId = appId,
                promoteAppId = promoteAppId,
                deviceType = deviceType,
                channel = channel,
                version = version,
                actionType = actionType,
                adSource = adSource,
                adShowType = adShowType,
                pictureId = pictureId,
                adLocation = adLocation,
                localTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                localTimeZone = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours.ToString("+00;-00") + ":00"
            });
            string url = "http://track.example/v2/promo";
            yield return Requests.RequestInfo<ReportResponseModel>(url, data, null, appKey);
        }
    }
}
