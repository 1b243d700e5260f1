/*
 * A one-shot file fetch: the constructor stores URL prefix, folder and name, Start sends a GET for
 * URL + FileName, and reading IsDone after the request completes writes the body to folder +
 * FileName or marks IsFailed. Nothing runs by itself, so the caller must keep polling IsDone.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// Downloads URL + FileName into folder + FileName. Start it, then poll IsDone and IsFailed.
    /// </summary>
    public class FileDownload
    {
        public string URL { get; private set; }
        public string FileName { get; private set; }

        public bool IsFailed { get; private set; }

        /// <summary>
        /// True once the reply is in and the file is written (or the download failed).
        /// </summary>
        public bool IsDone
        {
            get
            {
                // The reply is handled on the first read after the request completes; Finish runs
                // at most once because it sets m_IsDone.
                if (!m_IsDone && m_Request != null && m_Request.isDone) Finish();
                return m_IsDone;
            }
        }

        private readonly string m_Folder;
        private UnityWebRequest m_Request;
        private bool m_IsDone;

        public FileDownload(string url_prefix, string folder, string file_name)
        {
            URL = url_prefix;
            m_Folder = folder;
            FileName = file_name;
        }

        public void Start()
        {
            m_Request = UnityWebRequest.Get(URL + FileName);
            m_Request.SendWebRequest();
        }

        private void Finish()
        {
            if (m_Request.isNetworkError || m_Request.isHttpError)
            {
                Debug.LogWarning("FileDownload failed: " + m_Request.error + " url:" + URL + FileName);
                IsFailed = true;
            }
            else
            {
                // Plain concatenation, so the folder needs its trailing '/', as GamePath's folders
                // have; subfolders inside FileName are created next.
                string path = m_Folder + FileName;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, m_Request.downloadHandler.data);
            }
            m_Request.Dispose();
            m_Request = null;
            m_IsDone = true;
        }
    }
}
