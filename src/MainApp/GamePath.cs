using UnityEngine;

namespace MainApp
{
    /// <summary>
    /// Where the downloaded pictures of each game are kept (folders end with '/').
    /// </summary>
    public static class GamePath
    {
        public static string GetIconFolder(string gameName)
        {
            return Application.persistentDataPath + "/Icon/" + gameName + "/";
        }

        public static string GetAdPicFolder(string gameName)
        {
            return Application.persistentDataPath + "/AdPic/" + gameName + "/";
        }

        public static string GetBannerFolder(string gameName)
        {
            return Application.persistentDataPath + "/Banner/" + gameName + "/";
        }
    }
}
