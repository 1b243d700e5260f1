/*
 * Static helpers wrapping UnityWebRequest for image downloads, JSON GET and POST calls, a blocking
 * POST, and request signing. Each logs network, HTTP or parse failures and does not throw them;
 * callbacks run only after a successful, non-empty response. The signed POST adds a "sign" header
 * built by GetSignValue from the body and app key.
 */
using SevenZip.Compression.LZMA;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace MoreGame
{
    public class Requests
    {
        /// <summary>
        /// Downloads a texture and passes it with its url, so one callback can serve many requests.
        /// </summary>
        public static IEnumerator RequestImage(string url, Action<Texture2D, string> callback)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogWarning("You are request a null/empty url of image!");
            }
            else
            {
                using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
                {
                    yield return request.SendWebRequest();
                    if (request.isHttpError || request.isNetworkError)
                    {
                        Debug.LogWarning(request.url + "  <- MOREGAME: " + request.error);
                    }
                    else
                    {
                        try
                        {
                            Texture2D tex = DownloadHandlerTexture.GetContent(request);
                            // Textures 64 pixels wide or less are destroyed and never reach the
                            // callback.
                            if (tex && tex.width > 64)
                            {
                                if (callback != null)
                                {
                                    callback(tex, url);
                                }
                            }
                            else if (tex)
                            {
                                UnityEngine.Object.Destroy(tex);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError(ex);
                        }
                    }
                }
            }
            // Ends every path with one more yielded frame.
            yield return null;
        }

        /// <summary>
        /// GET with redirects disabled; on error or empty body the callback is not called.
        /// </summary>
        public static IEnumerator RequestInfo<T>(string url, Action<T> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                request.redirectLimit = 0;
                yield return request.SendWebRequest();
                if (request.isHttpError || request.isNetworkError)
                {
                    Debug.LogWarning(request.url + "  <- MOREGAME: " + request.error);
                }
                else
                {
                    try
                    {
                        string json = request.downloadHandler.text;
                        if (!string.IsNullOrEmpty(json))
                        {
                            T model = JsonUtility.FromJson<T>(json);
                            if (callback != null)
                            {
                                callback(model);
                            }
                        }
                        else
                        {
                            Debug.LogError(request.url + "  <- MOREGAME: response->" + json);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(ex);  
                    }
                }
            }
        }

        /// <summary>
        /// Blocking POST: the loop spins the calling thread until the request finishes, so the
        /// callback runs before the method returns.
        /// </summary>
        public static void SyncRequestInfo<T>(string url, string data, Action<T> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(data);
                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                request.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SendWebRequest();
                while (!request.isDone) { }
                if (request.isHttpError || request.isNetworkError)
                {
                    Debug.LogError(request.url + "  <- MOREGAME: " + request.error + " " + request.downloadHandler.text);
                }
                else
                {
                    try
                    {
                        string json = request.downloadHandler.text;
                        if (!string.IsNullOrEmpty(json))
                        {
                            T model = JsonUtility.FromJson<T>(json);
                            if (callback != null)
                            {
                                callback(model);
                            }
                        }
                        else
                        {
                            Debug.LogError(request.url + "  <- MOREGAME: response->" + json);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Signed JSON POST allowing one redirect. The callback also gets the request so callers
        /// can read its status and headers. Unlike the other helpers, an empty body is skipped
        /// without logging.
        /// </summary>
        public static IEnumerator RequestInfo<T>(string url, string data, Action<UnityWebRequest, T> callback, string appKey = null)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                request.redirectLimit = 1;
                byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(data);
                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                request.SetRequestHeader("Content-Type", "application/json;charset=utf-8");

                // With no app key the request is sent without a "sign" header.
                if (!string.IsNullOrEmpty(appKey))
                {
                    string sign = GetSignValue(appKey, data);
                    Debug.Log("KEY: signed  <-  " + data);
                    request.SetRequestHeader("sign", sign);
                }

                request.downloadHandler = new DownloadHandlerBuffer();
                yield return request.SendWebRequest();
                if (request.isHttpError || request.isNetworkError)
                {
                    Debug.LogError(request.url + "  \n< " + request.responseCode + "  <- MOREGAME: " + request.error + " "
                        + request.downloadHandler.text);
                }
                else
                {
                    try
                    {
                        string json = request.downloadHandler.text;
                        if (!string.IsNullOrEmpty(json))
                        {
                            T model = JsonUtility.FromJson<T>(json);
                            if (callback != null)
                            {
                                callback(request, model);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Parse failures log the response text alongside the message.
                        Debug.LogError(request.url + "\n-> " + ex.Message + "\n" + request.downloadHandler.text);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches item pictures one after another. hasRequested is set even when the download
        /// fails, so a failed picture is not retried on later passes.
        /// </summary>
        public static IEnumerator RequestAppImages<T>(ICollection<T> items, Action<Texture2D, string> callback) where T : MoreGame.MoreGameBaseItem
        {
            foreach (T item in items)
            {
                if (!item.hasRequested)
                {
                    yield return Requests.RequestImage(item.pictureURL, callback);
                    item.hasRequested = true;
                }
            }
        }

        /// <summary>
        /// Lowercased WJUtils.Md5 of the body followed by the app key; it must use the exact bytes
        /// sent, as RequestInfo does.
        /// </summary>
        public static string GetSignValue(string appKey, string body)
        {
            return WJUtils.Md5(body + appKey).ToLower();
        }
    }
}
